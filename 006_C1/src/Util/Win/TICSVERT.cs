/*
 * A single state code, normal, numbered 1, matching TICS for the vertical form.
 */
namespace C1.Util.Win {
    #region TICSVERT
    internal enum TICSVERT {
        TSVS_NORMAL = 1,
    }
    #endregion
}
