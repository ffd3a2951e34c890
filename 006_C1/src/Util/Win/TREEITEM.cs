/*
 * Five state codes from 1 to 5; the last one, 5, is selected without focus.
 */
namespace C1.Util.Win {
    #region TREEITEM
    internal enum TREEITEM {
        TREIS_NORMAL            = 1,
        TREIS_HOT               = 2,
        TREIS_SELECTED          = 3,
        TREIS_DISABLED          = 4,
        TREIS_SELECTEDNOTFOCUS  = 5,
    }
    #endregion
}
