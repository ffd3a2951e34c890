namespace C1.Util.Win {
    #region DrawTextFormatFlags
    /// <summary>
    /// DrawText and DrawThemeText format flags.
    /// </summary>
    internal enum DrawTextFormatFlags {
        DT_VCENTER              = 0x00000004,
        DT_WORDBREAK            = 0x00000010,
    }
    #endregion
}
