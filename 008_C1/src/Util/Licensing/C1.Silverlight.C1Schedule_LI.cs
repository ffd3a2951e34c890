/*
 * Creates a license checker for a control and, through a process-wide flag, shows the
 * refresh-version message from at most one control's Loaded event, passing along whether that
 * control is in design mode.
 */
using System;
using System.Windows;

namespace C1.Util.Licensing
{
    // ignore the warning
    #pragma warning disable
    internal static class LicenseValidation
    {
        private static Boolean _nagScreenDisplayed = false;

        internal static LicenseInfo Attach(Type type, FrameworkElement control)
        {
            var checker = CalendarLicenseProvider.CreateChecker(type, control, false);

            _nagScreenDisplayed |= checker.IsTimeExpired();

            // The flag is set before the message is shown, so each later Loaded event, from this
            // or any other attached control, skips the message.
            control.Loaded += (s, e) =>
            {
                if (!C1.Util.Licensing.LicenseValidation._nagScreenDisplayed)
                {
                    C1.Util.Licensing.LicenseValidation._nagScreenDisplayed = true;
                    var isDesignMode = System.ComponentModel.DesignerProperties.GetIsInDesignMode(control);
                    CalendarLicenseProvider.ShowMessageAboutRefreshVersion(type, checker, isDesignMode);
                }
            };

            return checker;
        }
    }

    internal enum LicenseCheckResult
    {
        Unlicensed,
        Licensed,
        Trial
    }
    #pragma warning restore
}
