/*
 * A single state code, normal, numbered 1; no zero value is defined.
 */
namespace C1.Util.Win {
    #region TRACK
    internal enum TRACK {
        TRS_NORMAL = 1,
    }
    #endregion
}
