/*
 * Five state codes from 1 to 5, matching THUMBLEFT's order and values one for one.
 */
namespace C1.Util.Win {
    #region THUMBRIGHT
    internal enum THUMBRIGHT {
        TUVRS_NORMAL     = 1,
        TUVRS_HOT        = 2,
        TUVRS_PRESSED    = 3,
        TUVRS_FOCUSED    = 4,
        TUVRS_DISABLED   = 5,
    }
    #endregion
}
