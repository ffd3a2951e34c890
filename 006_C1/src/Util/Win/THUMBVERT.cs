/*
 * Five state codes from 1 to 5, with the same order as the other thumb enums.
 */
namespace C1.Util.Win {
    #region THUMBVERT
    internal enum THUMBVERT {
        TUVS_NORMAL     = 1,
        TUVS_HOT        = 2,
        TUVS_PRESSED    = 3,
        TUVS_FOCUSED    = 4,
        TUVS_DISABLED   = 5,
    }
    #endregion
}
