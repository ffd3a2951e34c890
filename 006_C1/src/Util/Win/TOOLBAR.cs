/*
 * Six state codes from 1 to 6; the checked states follow disabled, and hot-checked is last.
 */
namespace C1.Util.Win {
    #region TOOLBAR
    internal enum TOOLBAR {
        TS_NORMAL       = 1,
        TS_HOT          = 2,
        TS_PRESSED      = 3,
        TS_DISABLED     = 4,
        TS_CHECKED      = 5,
        TS_HOTCHECKED   = 6,
    }
    #endregion
}
