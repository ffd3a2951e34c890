/*
 * Four state codes from 1 to 4: normal, hot, pressed, disabled, with no focused state.
 */
namespace C1.Util.Win {
    #region UP
    internal enum UP {
        UPS_NORMAL      = 1,
        UPS_HOT         = 2,
        UPS_PRESSED     = 3,
        UPS_DISABLED    = 4,
    }
    #endregion
}
