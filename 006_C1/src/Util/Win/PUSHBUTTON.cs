namespace C1.Util.Win {
    #region PUSHBUTTON
    /// <summary>
    /// States of the push button part.
    /// </summary>
    internal enum PUSHBUTTON {
        PBS_NORMAL              = 1,
        PBS_HOT                 = 2,
        PBS_PRESSED             = 3,
        PBS_DISABLED            = 4,
        PBS_DEFAULTED           = 5,
    }
    #endregion
}
