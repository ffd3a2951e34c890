using System;
using System.Collections;

/// <summary>
/// The string tables that <see cref="ResourceLocalizer"/> loads for a culture: descriptions,
/// categories, strings and control texts, keyed by resource key.
/// </summary>
internal static class ResourceStrings
{
    /// <summary>
    /// Fills the tables for the culture name given. The grid's texts are written in English, so
    /// English and every culture without a table of its own leave the tables empty and each lookup
    /// falls back to the text the caller holds.
    /// </summary>
    internal static void InitTables(Hashtable descriptions, Hashtable categories, Hashtable strings, Hashtable controls, string locale)
    {
        if (locale == null || locale.Length == 0 || locale.StartsWith("en", StringComparison.OrdinalIgnoreCase))
            return;
    }
}
