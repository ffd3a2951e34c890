namespace C1.Util.Win {
    #region LogPixel
    /// <summary>
    /// GetDeviceCaps indexes of the resolution.
    /// </summary>
    internal enum LogPixel {
        LOGPIXELSX              = 88,
        LOGPIXELSY              = 90,
    }
    #endregion
}
