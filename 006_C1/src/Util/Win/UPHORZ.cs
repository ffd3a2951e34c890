/*
 * Four state codes from 1 to 4, in the same order as UP.
 */
namespace C1.Util.Win {
    #region UPHORZ
    internal enum UPHORZ {
        UPHZS_NORMAL    = 1,
        UPHZS_HOT       = 2,
        UPHZS_PRESSED   = 3,
        UPHZS_DISABLED  = 4,
    }
    #endregion
}
