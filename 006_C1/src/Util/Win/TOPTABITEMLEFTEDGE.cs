/*
 * Five state codes from 1 to 5, mirroring TOPTABITEM value for value.
 */
namespace C1.Util.Win {
    #region TOPTABITEMLEFTEDGE
    internal enum TOPTABITEMLEFTEDGE {
        TTILES_NORMAL   = 1,
        TTILES_HOT      = 2,
        TTILES_SELECTED = 3,
        TTILES_DISABLED = 4,
        TTILES_FOCUSED  = 5,
    }
    #endregion
}
