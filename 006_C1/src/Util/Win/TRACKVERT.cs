/*
 * A single state code, normal, numbered 1, like TRACK for the vertical form.
 */
namespace C1.Util.Win {
    #region TRACKVERT
    internal enum TRACKVERT {
        TRVS_NORMAL = 1,
    }
    #endregion
}
