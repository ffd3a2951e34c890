/*
 * Five part codes from 1 to 5: standard and balloon, each followed by its titled form, then close.
 */
namespace C1.Util.Win {
    #region TOOLTIPPARTS
    internal enum TOOLTIPPARTS {
        TTP_STANDARD        = 1,
        TTP_STANDARDTITLE   = 2,
        TTP_BALLOON         = 3,
        TTP_BALLOONTITLE    = 4,
        TTP_CLOSE           = 5,
    }
    #endregion
}
