/*
 * Reports whether the WPF application is hosted in a browser, whether the code runs with full
 * trust, and whether it may use the clipboard. Each trust answer is worked out once, by demanding
 * a permission and catching SecurityException, and then cached in a static nullable field. The
 * clipboard check reads the full-trust result first and only falls back to its own narrower demand
 * when that result is false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Windows.Interop;

namespace C1.WPF
{
    // ignore the warning
    #pragma warning disable
    internal static class FeatureSupport
    {
        /// <summary>
        /// Null until the first HasFullTrust read; after that it holds the result for the rest of
        /// the process.
        /// </summary>
        private static Boolean? _demandStatus = null;
        private static Boolean? _clipboardStatus = null;
        private static Boolean _isBrowserHosted = BrowserInteropHelper.IsBrowserHosted;

        public static Boolean IsBrowserHosted
        {
            get
            {
                return FeatureSupport._isBrowserHosted;
            }
        }

        public static Boolean HasFullTrust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!FeatureSupport._demandStatus.HasValue)
                {
                    try
                    {
                        // Demanding an unrestricted set throws SecurityException when any
                        // permission is missing, and the catch records false.
                        new PermissionSet(PermissionState.Unrestricted).Demand();
                        FeatureSupport._demandStatus = true;
                    }
                    catch (SecurityException)
                    {
                        FeatureSupport._demandStatus = false;
                    }
                }

                return FeatureSupport._demandStatus.Value;
            }
        }

        public static Boolean HasClipboardAccess
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!FeatureSupport._clipboardStatus.HasValue)
                {
                    // Full trust already includes clipboard permission, so the narrower demand is
                    // skipped.
                    if (HasFullTrust)
                    {
                        FeatureSupport._clipboardStatus = true;
                    }
                    else
                    {
                        try
                        {
                            // Partial trust may still allow the clipboard, so only that permission
                            // is demanded.
                            new UIPermission(UIPermissionClipboard.AllClipboard).Demand();
                            FeatureSupport._clipboardStatus = true;
                        }
                        catch (SecurityException)
                        {
                            FeatureSupport._clipboardStatus = false;
                        }
                    }
                }

                return FeatureSupport._clipboardStatus.Value;
            }
        }
    }
    #pragma warning restore
}
