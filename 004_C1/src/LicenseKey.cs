using System;
using System.ComponentModel;

/// <summary>
/// A license key as <see cref="LicenseValidator"/> reads it. No key format is known here, so no
/// text parses as a key and no type carries a design-time key: every check ends in the
/// unlicensed result.
/// </summary>
internal class LicenseKey
{
    private string _text;
    private string _productCode;
    private DateTime _expires = DateTime.MinValue;

    /// <summary>
    /// Returns the design-time key of a type, or null when it has none.
    /// </summary>
    internal static LicenseKey a(Type type)
    {
        return null;
    }

    /// <summary>
    /// Parses a key text; a text that is not a valid key throws.
    /// </summary>
    internal void k(string text)
    {
        throw new LicenseException(typeof(LicenseKey), null, "Not a valid license key.");
    }

    /// <summary>
    /// The key text, as it is saved into the license context.
    /// </summary>
    internal string k()
    {
        return _text;
    }

    /// <summary>
    /// The product code the key is for.
    /// </summary>
    internal string g()
    {
        return _productCode;
    }

    /// <summary>
    /// True when the key has expired.
    /// </summary>
    internal bool p()
    {
        return DateTime.Today > _expires;
    }
}
