// Stand-in for Visual Studio's WPF designer API (assembly Microsoft.Windows.Design), which cannot be had here:
// Microsoft.Windows.Design.ToolboxBrowsableAttribute, only the members the design parts call.
using System;

namespace Microsoft.Windows.Design
{
	/// <summary>
	/// Says whether a type is shown in the designer's toolbox.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ToolboxBrowsableAttribute : Attribute
	{
		/// <summary>The type is hidden from the toolbox.</summary>
		public static readonly ToolboxBrowsableAttribute No = new ToolboxBrowsableAttribute(false);

		private bool _browsable;

		public ToolboxBrowsableAttribute(bool browsable)
		{
			_browsable = browsable;
		}

		/// <summary>Whether the type is shown in the toolbox.</summary>
		public bool Browsable
		{
			get { return _browsable; }
		}
	}
}
