namespace C1.Util.Win {
    #region COMBOBOX
    /// <summary>
    /// States of the combo box drop-down button part.
    /// </summary>
    internal enum COMBOBOX {
        CBXS_NORMAL             = 1,
        CBXS_HOT                = 2,
        CBXS_PRESSED            = 3,
        CBXS_DISABLED           = 4,
    }
    #endregion
}
