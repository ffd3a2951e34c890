namespace C1.Util.Win {
    #region CLASSES
    /// <summary>
    /// Theme class names: OpenThemeData gets the member name as its class list.
    /// </summary>
    internal enum CLASSES {
        BUTTON                  = 0,
        COMBOBOX                = 1,
        EDIT                    = 2,
    }
    #endregion
}
