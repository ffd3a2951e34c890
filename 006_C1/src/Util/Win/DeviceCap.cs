namespace C1.Util.Win {
    #region DeviceCap
    /// <summary>
    /// GetDeviceCaps indexes of the printable area's offset.
    /// </summary>
    internal enum DeviceCap {
        PHYSICALOFFSETX         = 112,
        PHYSICALOFFSETY         = 113,
    }
    #endregion
}
