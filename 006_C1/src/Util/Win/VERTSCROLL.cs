/*
 * Four state codes from 1 to 4; pushed holds the value 3.
 */
namespace C1.Util.Win {
    #region VERTSCROLL
    internal enum VERTSCROLL {
        VSS_NORMAL       = 1,
        VSS_HOT          = 2,
        VSS_PUSHED       = 3,
        VSS_DISABLED     = 4,
    }
    #endregion
}
