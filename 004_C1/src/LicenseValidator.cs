/*
 * Decides whether a type is licensed and whether to show a dialog about it. At design time the key
 * comes from the type through LicenseKey. At runtime it comes from saved ".licenses" data through
 * LicenseKeyLoader. An unlicensed result is handled at most once per process, guarded by the
 * static _nagHandled flag. Local web requests and design hosts running in Runtime usage mode are
 * exempt from the dialog. About and nag dialogs use AboutForm.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Microsoft.Win32;
using C1.Util.Licensing;

internal class LicenseValidator
{
    #region Static methods

    internal static LicenseResult GetLicense(Type type, object instance)
    {
        // Always allows the dialog to be shown.
        return GetLicenseAndPrompt(type, instance, true);
    }
    internal static LicenseResult GetLicenseAndPrompt(Type type, object instance, bool show)
    {
        LicenseContext context = LicenseManager.CurrentContext;
        bool designTime = IsDesignTime(context);
        LicenseResult result = designTime ? GetLicenseFromAttribute(type, context) : GetLicenseFromAssemblyFile(type, context);
        if (!result.IsLicensed)
        {
            // Design time detected from the host while the context reports Runtime mode suppresses
            // the dialog.
            if (designTime && context.UsageMode == LicenseUsageMode.Runtime)
            {
                _nagHandled = true;
            }
            // A runtime instance serving a local request also gets IsLicensedOverride, but its
            // status stays unlicensed.
            if (!designTime && IsLocalhostRequest(instance))
            {
                _nagHandled = true;
                result.IsLicensedOverride = true;
            }
        }
        // Once _nagHandled is true, no later call in the process shows anything for any type. If
        // showing is not allowed, the session is not interactive, or RecordUsage throws, the
        // result only gets IsMessageShown set.
        if (!result.IsLicensed && !_nagHandled)
        {
            if (show && Environment.UserInteractive)
            {
                try
                {
                    RecordUsage(type, result, designTime);
                    _nagHandled = true;
                }
                catch
                {
                }
            }
            if (!_nagHandled)
            {
                result.IsMessageShown = true;
                _nagHandled = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Within the first 30 usage days, the dialog is skipped when the stored value already equals
    /// today's hashed date, which limits it to once per day. From day 30 on it shows on every call.
    /// Only design-time calls store today's value. GetUsageDays itself records the start date on
    /// its first call.
    /// </summary>
    internal static void RecordUsage(Type type, LicenseResult result, bool designTime)
    {
        string valueName = string.Format("nag_{0}", type.Assembly).GetHashCode().ToString();
        string today = DateTime.Today.ToShortDateString().GetHashCode().ToString();
        string keyName = "Software\\VelteNor\\UsageData";
        if (result.GetUsageDays() < 30)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, false))
                    if (key != null)
                    {
                        string lastShown = key.GetValue(valueName) as string;
                        if (lastShown == today)
                            return;
                    }
            }
            catch
            {
            }
        }
        ShowNagDialog(type, result, designTime);
        if (designTime)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
                    if (key != null)
                        key.SetValue(valueName, today);
            }
            catch
            {
            }
        }
    }

    internal static LicenseResult GetLicenseFromAssemblyFile(Type type, LicenseContext context)
    {
        // The entry assembly's key is tried first, then loaded assemblies in reverse load order
        // until one returns a key.
        Assembly entryAssembly = Assembly.GetEntryAssembly();
        string licenseKey = LicenseKeyLoader.FindLicenseKey(context, type, entryAssembly);
        if (licenseKey == null)
        {
            Assembly[] reverseAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            Array.Reverse(reverseAssemblies);
            foreach (Assembly asm in reverseAssemblies)
            {
                if (!(entryAssembly is System.Reflection.Emit.AssemblyBuilder))
                {
                    licenseKey = LicenseKeyLoader.FindLicenseKey(context, type, asm);
                    if (licenseKey != null)
                        break;
                }
            }
        }

        if (licenseKey == null)
            return new LicenseResult(type, ViewMode.Compact);

        LicenseKey licenseInfo = null;
        // A key that fails to load through LicenseKey counts as no key and yields Compact.
        try
        {
            licenseInfo = new LicenseKey();
            licenseInfo.k(licenseKey);
        }
        catch
        {
            return new LicenseResult(type, ViewMode.Compact);
        }

        return new LicenseResult(type, ViewMode.Normal, licenseInfo);
    }
    internal static LicenseResult GetLicenseFromKey(Type type, object provider, Assembly assembly, string licenseKey)
    {
        // The assembly must carry a product info attribute before the key is even parsed.
        if (!HasProductInfo(assembly))
            return new LicenseResult(type, ViewMode.Compact);
        try
        {
            LicenseKey licinfo = new LicenseKey();
            licinfo.k(licenseKey);
            Assembly asm = type.Assembly;
            // The result is Normal only when some C1ProductInfoAttribute on the type's assembly
            // has a ProductCode equal to licinfo.g(). No match, or any exception, yields Compact.
            foreach (C1ProductInfoAttribute infoAtr in asm.GetCustomAttributes(typeof(C1ProductInfoAttribute), true))
            {
                if (infoAtr.ProductCode == licinfo.g())
                {
                    return new LicenseResult(type, ViewMode.Normal, licinfo);
                }
            }
        }
        catch
        {
            return new LicenseResult(type, ViewMode.Compact);
        }

        return new LicenseResult(type, ViewMode.Compact);

    }
    internal static LicenseResult GetLicenseFromAttribute(Type type, LicenseContext lictext)
    {
        // A null key gives Compact. p() returning true gives Outline with the key. Otherwise the
        // key is saved into the context, when there is one, and the result is Normal.
        LicenseKey licinfo = LicenseKey.a(type);
        if (licinfo == null)
            return new LicenseResult(type, ViewMode.Compact);
        if (licinfo.p())
            return new LicenseResult(type, ViewMode.Outline, licinfo);

        if (lictext != null)
            lictext.SetSavedLicenseKey(type, licinfo.k());

        return new LicenseResult(type, ViewMode.Normal, licinfo);
    }
    internal static void ShowAbout(object instance)
    {
        // No dialog is shown when neither the instance's type nor any of its bases belongs to an
        // assembly with product info.
        Type t = FindLicensedType(instance);
        if (t != null)
            ShowAboutDialog(t, null);
    }
    private static void ShowAboutDialog(Type type, LicenseResult result)
    {
        using (AboutForm form = new AboutForm(type, result))
            form.ShowDialog();
    }
    internal static void ShowNagDialog(Type type, LicenseResult result, bool showText)
    {
        using (AboutForm form = new AboutForm(type, result, showText))
            form.ShowDialog();
    }
    internal static Type FindLicensedType(object val)
    {
        // Walks from the instance's type up through its base types, stopping before object, and
        // returns the first whose assembly has product info. A null instance throws.
        for (Type t = val.GetType(); t != null && t != typeof(object); t = t.BaseType)
        {
            if (HasProductInfo(t.Assembly))
                return t;
        }
        return null;
    }
    private static bool HasProductInfo(Assembly assembly)
    {
        // Matches on the attribute's simple type name, not its identity, so an attribute of that
        // name from any namespace counts. Inherited attributes are not searched.
        foreach (Attribute attribute in assembly.GetCustomAttributes(false))
        {
            if (attribute.GetType().Name == "C1ProductInfoAttribute")
                return true;
        }
        return false;
    }
    private static bool IsLocalhostRequest(object context)
    {
        // Needs the ControlDomainPolicy permission. The instance's Context and then Request
        // properties are followed by reflection, public or not. A missing property leaves the
        // current object unchanged for the next step.
        if (System.Security.SecurityManager.IsGranted(new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.ControlDomainPolicy)))
        {
            BindingFlags bindingAttr = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            string[] properties = "Context.Request".Split('.');
            foreach (string property in properties)
            {
                if (context == null)
                {
                    break;
                }
                PropertyInfo property2 = context.GetType().GetProperty(property, bindingAttr);
                if (property2 != null)
                {
                    context = property2.GetValue(context, null);
                }
            }
            if (context != null)
            {
                PropertyInfo urlProperty = context.GetType().GetProperty("Url", bindingAttr);
                PropertyInfo isLocalProperty = context.GetType().GetProperty("IsLocal", bindingAttr);
                if (urlProperty == null || isLocalProperty == null)
                {
                    return false;
                }
                object isLocal = isLocalProperty.GetValue(context, null);
                if (!(isLocal is bool) || !(bool)isLocal)
                {
                    return false;
                }
                object url = urlProperty.GetValue(context, null);
                if (url != null)
                {
                    string input = url.ToString();
                    return input.StartsWith("http://localhost", StringComparison.OrdinalIgnoreCase);
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Design time is either the context's Designtime mode or, with the permission granted, a
    /// recognised host. A SecurityException during the host check counts as false.
    /// </summary>
    private static bool IsDesignTime(LicenseContext context)
    {
        if (context.UsageMode == LicenseUsageMode.Designtime)
            return true;
        if (System.Security.SecurityManager.IsGranted(new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.ControlDomainPolicy)))
        {
            try
            {
                return IsVisualStudioHost();
            }
            catch (System.Security.SecurityException)
            { }
        }
        return false;
    }
    private static bool IsVisualStudioHost()
    {
        // AppDomain.DomainManager exists from runtime version 2 on. The host is recognised when
        // the manager's name has a fixed namespace prefix and a fixed class-name suffix.
        if (Environment.Version.Major >= 2)
        {
            AppDomainManager domainManager = AppDomain.CurrentDomain.DomainManager;
            if (domainManager != null)
            {
                string name = domainManager.ToString();
                return name.StartsWith("Microsoft.VisualStudio.") && name.EndsWith(".VsAppDomainManager");
            }
        }
        return false;
    }
    #endregion // Static methods

    /// <summary>
    /// Process-wide and never reset: it is set by the first unlicensed outcome that handles or
    /// suppresses the dialog.
    /// </summary>
    private static bool _nagHandled = false;
}
