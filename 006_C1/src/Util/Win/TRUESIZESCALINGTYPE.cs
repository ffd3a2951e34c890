/*
 * Three scaling codes from 0 to 2; here zero is a real value and means none.
 */
namespace C1.Util.Win {
    #region TRUESIZESCALINGTYPE
    internal enum TRUESIZESCALINGTYPE {
        TSST_NONE   = 0,
        TSST_SIZE   = 1,
        TSST_DPI    = 2,
    }
    #endregion
}
