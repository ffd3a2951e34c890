// Stand-in for Visual Studio's WPF designer API (assembly Microsoft.Windows.Design), which cannot be had here:
// Microsoft.Windows.Design.Features.FeatureAttribute, only the members the design parts call.
using System;

namespace Microsoft.Windows.Design.Features
{
	/// <summary>
	/// Names a designer feature (context menu provider, initializer) for the type it is given to.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class FeatureAttribute : Attribute
	{
		private Type _featureProviderType;

		public FeatureAttribute(Type featureProviderType)
		{
			if (featureProviderType == null)
				throw new ArgumentNullException("featureProviderType");
			_featureProviderType = featureProviderType;
		}

		/// <summary>The feature provider's type.</summary>
		public Type FeatureProviderType
		{
			get { return _featureProviderType; }
		}

		// Several features may be given to one type: each attribute is distinct by its provider.
		public override object TypeId
		{
			get { return _featureProviderType; }
		}
	}
}
