using System;
using System.Reflection;
using C1.Util.Licensing;

namespace C1.WPF.TalleRen
{
	/// <summary>
	/// Licence check of the WPF components (the document and the report). Validate checks the
	/// licence of a new component and IsLicensed tells the result of the last check; since every
	/// check finds no licence, IsLicensed stays false and the nag watermark stays on.
	/// </summary>
	internal static class ProviderInfoWPF
	{
		private static bool s_isLicensed;

		/// <summary>
		/// Checks the licence of instance, a new component of type.
		/// </summary>
		internal static void Validate(Type type, object instance)
		{
			LicenseInfo info = ProviderInfo.Validate(type, instance, type.Assembly, null);
			s_isLicensed = !info.ShouldNag;
		}

		/// <summary>
		/// Gets whether the last check found a licence.
		/// </summary>
		internal static bool IsLicensed
		{
			get { return s_isLicensed; }
		}
	}
}
