/*
 * Five state codes from 1 to 5; here selected is 3 and focused comes last.
 */
namespace C1.Util.Win {
    #region TOPTABITEM
    internal enum TOPTABITEM {
        TTIS_NORMAL     = 1,
        TTIS_HOT        = 2,
        TTIS_SELECTED   = 3,
        TTIS_DISABLED   = 4,
        TTIS_FOCUSED    = 5,
    }
    #endregion
}
