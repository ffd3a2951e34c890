/*
 * Five state codes numbered 1 to 5, in order: normal, hot, pressed, focused, disabled.
 */
namespace C1.Util.Win {
    #region THUMBLEFT
    internal enum THUMBLEFT {
        TUVLS_NORMAL    = 1,
        TUVLS_HOT       = 2,
        TUVLS_PRESSED   = 3,
        TUVLS_FOCUSED   = 4,
        TUVLS_DISABLED  = 5,
    }
    #endregion
}
