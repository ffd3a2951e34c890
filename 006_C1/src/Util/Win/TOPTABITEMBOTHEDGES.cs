/*
 * Five state codes from 1 to 5, in TOPTABITEM's order: normal, hot, selected, disabled, focused.
 */
namespace C1.Util.Win {
    #region TOPTABITEMBOTHEDGES
    internal enum TOPTABITEMBOTHEDGES {
        TTIBES_NORMAL   = 1,
        TTIBES_HOT      = 2,
        TTIBES_SELECTED = 3,
        TTIBES_DISABLED = 4,
        TTIBES_FOCUSED  = 5,
    }
    #endregion
}
