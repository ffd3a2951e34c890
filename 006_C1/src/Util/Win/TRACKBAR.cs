/*
 * A single state code, normal, numbered 1, like TRACK and TRACKVERT.
 */
namespace C1.Util.Win {
    #region TRACKBAR
    internal enum TRACKBAR {
        TKS_NORMAL = 1,
    }
    #endregion
}
