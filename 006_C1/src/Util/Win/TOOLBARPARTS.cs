/*
 * Six part codes from 1 to 6: button, dropdown button, split button and its dropdown, then
 * horizontal and vertical separators.
 */
namespace C1.Util.Win {
    #region TOOLBARPARTS
    internal enum TOOLBARPARTS {
        TP_BUTTON               = 1,
        TP_DROPDOWNBUTTON       = 2,
        TP_SPLITBUTTON          = 3,
        TP_SPLITBUTTONDROPDOWN  = 4,
        TP_SEPARATOR            = 5,
        TP_SEPARATORVERT        = 6,
    }
    #endregion
}
