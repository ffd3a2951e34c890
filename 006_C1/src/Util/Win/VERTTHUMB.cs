/*
 * Four state codes from 1 to 4, in the same order as VERTSCROLL.
 */
namespace C1.Util.Win {
    #region VERTTHUMB
    internal enum VERTTHUMB {
        VTS_NORMAL       = 1,
        VTS_HOT          = 2,
        VTS_PUSHED       = 3,
        VTS_DISABLED     = 4,
    }
    #endregion
}
