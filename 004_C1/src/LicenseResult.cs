/*
 * Holds the outcome of one license check: the checked type, a status, an optional key, and flags
 * the validator sets. ViewMode is used as the status. Normal counts as licensed and Outline as
 * expired. The validator returns Compact when no usable key is found. GetUsageDays also keeps a
 * per-type start date in the current user's registry.
 */
using System;

/// <summary>
/// Status of a license check (see <see cref="LicenseResult"/>).
/// </summary>
internal enum ViewMode
{
	Normal = 0,
	Outline = 1,
	Compact = 2,
}

internal class LicenseResult
{
    #region Initialize

    internal LicenseResult(Type type, ViewMode status, LicenseKey key)
    {
        TargetType = type;
        Status = status;
        Key = key;
    }
    internal LicenseResult(Type type, ViewMode status)
        : this(type, status, null)
    {

    }

    #endregion // Initialize

    #region Properties

    internal ViewMode Status
    {
        get { return _status; }
        set { _status = value; }
    }
    internal LicenseKey Key
    {
        get { return _key; }
        set { _key = value; }
    }
    internal Type TargetType
    {
        get { return _targetType; }
        set { _targetType = value; }
    }
    /// <summary>
    /// Returns -1 when licensed. Otherwise the first call for a type stores today's date under a
    /// value named by a hash of the type name, and later calls return the days since then. A first
    /// call, a non-string value or any registry error gives 0; a date stored 10 days ago gives 10.
    /// </summary>
    internal int GetUsageDays()
    {
        if (Status == ViewMode.Normal)
            return -1;

        DateTime date = DateTime.Today;
        try
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\VelteNor\\UsageData"))
                if (key != null)
                {
                    string name = TargetType.ToString().GetHashCode().ToString();
                    object o = key.GetValue(name);
                    if (o == null)
                    {
                        key.SetValue(name, DateTime.Today.ToBinary().ToString());
                    }
                    else if (o is string)
                    {
                        date = DateTime.FromBinary(long.Parse((string)o));
                    }
                }
        }
        catch
        {
        }
        return (int)(DateTime.Today.Subtract(date).TotalDays);
    }
    internal bool IsMessageShown
    {
        get { return _messageShown; }
        set { _messageShown = value; }
    }
    internal bool IsLicensed
    {
        get { return Status == ViewMode.Normal; }
    }
    internal bool IsExpired
    {
        get { return Status == ViewMode.Outline; }
    }
    internal bool IsLicensedOverride
    {
        get { return _licensedOverride; }
        set { _licensedOverride = value; }
    }
    /// <summary>
    /// Same as IsLicensed.
    /// </summary>
    internal bool IsValid
    {
        get { return IsLicensed; }
    }
    /// <summary>
    /// Same as IsExpired.
    /// </summary>
    internal bool HasExpired
    {
        get { return IsExpired; }
    }
    #endregion // Properties

    #region Instance fields
    private ViewMode _status;
    private LicenseKey _key;
    private Type _targetType;
    private bool _messageShown;
    private bool _licensedOverride;
    #endregion // Instance fields		
}
