namespace C1.Util.Win {
    #region CHECKBOX
    /// <summary>
    /// States of the check box part: unchecked, checked, then mixed (indeterminate), four each.
    /// </summary>
    internal enum CHECKBOX {
        CBS_UNCHECKEDNORMAL     = 1,
        CBS_UNCHECKEDHOT        = 2,
        CBS_UNCHECKEDPRESSED    = 3,
        CBS_UNCHECKEDDISABLED   = 4,
        CBS_CHECKEDNORMAL       = 5,
        CBS_CHECKEDHOT          = 6,
        CBS_CHECKEDPRESSED      = 7,
        CBS_CHECKEDDISABLED     = 8,
        CBS_MIXEDNORMAL         = 9,
        CBS_MIXEDHOT            = 10,
        CBS_MIXEDPRESSED        = 11,
        CBS_MIXEDDISABLED       = 12,
    }
    #endregion
}
