namespace C1.Util.Win {
    #region RADIOBUTTON
    /// <summary>
    /// States of the radio button part: the unchecked states come first, then the checked ones.
    /// </summary>
    internal enum RADIOBUTTON {
        RBS_UNCHECKEDNORMAL     = 1,
        RBS_UNCHECKEDHOT        = 2,
        RBS_UNCHECKEDPRESSED    = 3,
        RBS_UNCHECKEDDISABLED   = 4,
        RBS_CHECKEDNORMAL       = 5,
        RBS_CHECKEDHOT          = 6,
        RBS_CHECKEDPRESSED      = 7,
        RBS_CHECKEDDISABLED     = 8,
    }
    #endregion
}
