/*
 * Three part codes from 1 to 3: tree item, glyph and branch.
 */
namespace C1.Util.Win {
    #region TREEVIEWPATS
    internal enum TREEVIEWPATS {
        TVP_TREEITEM    = 1,
        TVP_GLYPH       = 2,
        TVP_BRANCH      = 3,
    }
    #endregion
}
