/*
 * Five state codes from 1 to 5, mirroring TOPTABITEM and TOPTABITEMLEFTEDGE value for value.
 */
namespace C1.Util.Win {
    #region TOPTABITEMRIGHTEDGE
    internal enum TOPTABITEMRIGHTEDGE {
        TTIRES_NORMAL   = 1,
        TTIRES_HOT      = 2,
        TTIRES_SELECTED = 3,
        TTIRES_DISABLED = 4,
        TTIRES_FOCUSED  = 5,
    }
    #endregion
}
