using System;
using System.Reflection;
using System.Windows.Forms;

namespace C1.Util.Licensing
{
	/// <summary>
	/// The result of a licence check of a component. No licence is ever found, so ShouldNag is
	/// always true and the component shows its own unlicensed notice (the document's nag watermark).
	/// </summary>
	internal class LicenseInfo
	{
		/// <summary>
		/// Gets whether the component must show its unlicensed notice.
		/// </summary>
		internal bool ShouldNag
		{
			get { return true; }
		}
	}

	/// <summary>
	/// Licence checks of the components. There is no licence key and no licence file format, so
	/// every check finds no licence.
	/// </summary>
	internal static class ProviderInfo
	{
		/// <summary>
		/// Checks the licence of instance (of type) created by callingAssembly, with the run time
		/// key the caller passed on. No key is recognised, so the result is unlicensed.
		/// </summary>
		internal static LicenseInfo Validate(Type type, object instance, Assembly callingAssembly, string runtimeKey)
		{
			return new LicenseInfo();
		}

		/// <summary>
		/// Shows the product name, version and licence state of the product's assembly.
		/// </summary>
		internal static void ShowAboutBox(object product)
		{
			if (product == null)
				return;
			Assembly assembly = product.GetType().Assembly;
			AssemblyProductAttribute productName = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
			string name = productName != null ? productName.Product : assembly.GetName().Name;
			string text = string.Format("{0}\r\nVersion {1}\r\n\r\nThis copy is not licensed.", name, assembly.GetName().Version);
			MessageBox.Show(text, name, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
