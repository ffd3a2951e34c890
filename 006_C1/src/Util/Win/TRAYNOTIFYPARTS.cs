/*
 * Two part codes, 1 and 2: a plain background and an animated background.
 */
namespace C1.Util.Win {
    #region TRAYNOTIFYPARTS
    internal enum TRAYNOTIFYPARTS {
        TNP_BACKGROUND          = 1,
        TNP_ANIMBACKGROUND      = 2,
    }
    #endregion
}
