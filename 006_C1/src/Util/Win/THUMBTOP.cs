/*
 * Five state codes from 1 to 5, ordered exactly like THUMBLEFT and THUMBRIGHT.
 */
namespace C1.Util.Win {
    #region THUMBTOP
    internal enum THUMBTOP {
        TUTS_NORMAL     = 1,
        TUTS_HOT        = 2,
        TUTS_PRESSED    = 3,
        TUTS_FOCUSED    = 4,
        TUTS_DISABLED   = 5,
    }
    #endregion
}
