using System;
using System.Windows.Forms;
using System.Windows;
using System.ComponentModel.Design;

#region Product info

namespace C1.Util.Licensing
{
	/// <summary>
	/// Several product entries may label one assembly or class, and derived classes do not inherit
	/// the label.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
	internal class C1ProductInfoAttribute : Attribute
	{
		private string _productCode;
		private string _productGUID;

		#region constructor
		/// <summary>
		/// Constructs new product info object.
		/// </summary>
		/// <param name="productCode">Product code.</param>
		/// <param name="productGUID">ID that represents a group of products.</param>
		public C1ProductInfoAttribute(string productCode, string productGUID)
		{
			// Both values are stored as given, with no checks, so null is kept as null.
			this._productCode = productCode;
			this._productGUID = productGUID;
		}
		#endregion

		#region properties
		/// <summary>
		/// Product code.
		/// </summary>
		public string ProductCode
		{
			get { return _productCode; }
		}

		/// <summary>
		/// ID that represents a group of products.
		/// </summary>
		public string ProductGUID
		{
			get { return _productGUID; }
		}
		#endregion
	}
}
#endregion
