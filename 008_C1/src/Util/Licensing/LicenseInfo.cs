using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;

namespace C1.Util.Licensing
{
	/// <summary>
	/// The result of a licence check for one control type. No licence is ever found, so the result
	/// is always <see cref="LicenseCheckResult.Unlicensed"/>.
	/// </summary>
	internal class LicenseInfo
	{
		private readonly LicenseCheckResult _result;
		private readonly DateTime _expiry;

		internal LicenseInfo(LicenseCheckResult result, DateTime expiry)
		{
			_result = result;
			_expiry = expiry;
		}

		/// <summary>
		/// Gets whether the check found a licence.
		/// </summary>
		internal bool IsLicensed
		{
			get { return _result == LicenseCheckResult.Licensed; }
		}

		/// <summary>
		/// A trial licence whose period has passed is expired. Without a trial there is nothing
		/// to expire.
		/// </summary>
		internal bool IsTimeExpired()
		{
			return _result == LicenseCheckResult.Trial && DateTime.Today > _expiry;
		}
	}

	/// <summary>
	/// The licence provider of the calendar controls. It finds no licence.
	/// </summary>
	internal class CalendarLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// No licence key is available, so no licence is granted.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			if (allowExceptions)
			{
				throw new LicenseException(type, instance);
			}
			return null;
		}

		/// <summary>
		/// Checks the licence of a control type: the provider grants none, so the checker reports
		/// an unlicensed control.
		/// </summary>
		internal static LicenseInfo CreateChecker(Type type, FrameworkElement control, bool allowExceptions)
		{
			new CalendarLicenseProvider().GetLicense(LicenseManager.CurrentContext, type, control, allowExceptions);
			return new LicenseInfo(LicenseCheckResult.Unlicensed, DateTime.MinValue);
		}

		/// <summary>
		/// The nag message of an unlicensed control. It goes to the trace output; a message box
		/// is shown only at run time inside a running WPF application of an interactive session.
		/// </summary>
		internal static void ShowMessageAboutRefreshVersion(Type type, LicenseInfo checker, bool isDesignMode)
		{
			if (checker == null || checker.IsLicensed)
			{
				return;
			}

			string message = checker.IsTimeExpired()
				? string.Format("The evaluation period of {0} has expired. Please obtain a licence.", type.Name)
				: string.Format("{0} is not licensed. This copy is for evaluation only.", type.Name);
			Trace.WriteLine(message);

			if (!isDesignMode && Environment.UserInteractive && Application.Current != null)
			{
				MessageBox.Show(message, type.Name, MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}
	}

	/// <summary>
	/// The entry the controls call to check their licence.
	/// </summary>
	internal static class LicenseValidator
	{
		/// <summary>
		/// Checks the licence of a control type and hooks the nag message on the control's first
		/// Loaded event.
		/// </summary>
		internal static LicenseInfo Validate(Type type, FrameworkElement control)
		{
			return LicenseValidation.Attach(type, control);
		}
	}

	/// <summary>
	/// Version numbers of the product, used by the assembly attributes.
	/// </summary>
	internal static class ProductInfo
	{
		internal const string AssemblyVersion = "2.0.20071.0";
		internal const string FileVersion = "2.0.20071.0";
		internal const string Version = "2.0.20071.0";
	}
}
