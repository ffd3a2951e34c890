namespace C1.Util.Win {
    #region EDITTEXT
    /// <summary>
    /// States of the edit text part.
    /// </summary>
    internal enum EDITTEXT {
        ETS_NORMAL              = 1,
        ETS_HOT                 = 2,
        ETS_DISABLED            = 4,
        ETS_FOCUSED             = 5,
        ETS_READONLY            = 6,
    }
    #endregion
}
