/*
 * Three alignment codes from 0 to 2, running top, center, bottom.
 */
namespace C1.Util.Win {
    #region VALIGN
    internal enum VALIGN {
        VA_TOP      = 0,
        VA_CENTER   = 1,
        VA_BOTTOM   = 2,
    }
    #endregion
}
