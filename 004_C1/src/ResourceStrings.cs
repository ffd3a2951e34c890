using System;
using System.Collections;

/// <summary>
/// The string tables that <see cref="ResourceLocalizer"/> loads for a culture: descriptions,
/// categories, strings and control texts, keyed by resource key.
/// </summary>
internal static class ResourceStrings
{
    /// <summary>
    /// Fills the tables for the culture name given. The grid's texts are written in English and
    /// the tree holds no translated table for any culture, so the tables stay empty and each
    /// lookup falls back to the text the caller holds.
    /// </summary>
    internal static void InitTables(Hashtable descriptions, Hashtable categories, Hashtable strings, Hashtable controls, string locale)
    {
    }
}
