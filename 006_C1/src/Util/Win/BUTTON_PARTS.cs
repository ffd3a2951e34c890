namespace C1.Util.Win {
    #region BUTTON_PARTS
    /// <summary>
    /// Parts of the BUTTON theme class.
    /// </summary>
    internal enum BUTTON_PARTS {
        BP_RADIOBUTTON          = 2,
        BP_CHECKBOX             = 3,
    }
    #endregion
}
