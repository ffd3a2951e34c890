/*
 * A single state code, normal, numbered 1; no value is defined for zero.
 */
namespace C1.Util.Win {
    #region TICS
    internal enum TICS {
        TSS_NORMAL = 1,
    }
    #endregion
}
