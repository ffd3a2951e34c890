namespace C1.FenleVel
{
    /// <summary>
    /// Provides access to compatibility-related options.
    /// </summary>
    public class CompatibilityOptions
    {
        #region ** fields

        // bit flags
        internal const int c_flgWhiteRtfBackground = 0x1;
        /// <summary>
        /// Each option is one bit of _flags; a new option needs its own unused power of two, or it
        /// will share a bit with an existing one.
        /// </summary>
        internal const int c_flgHeaderFooterWidthAsTotalColumnWidth = 0x2;

        // default values
        internal const int c_DefFlags = 0;

        // default values
        internal const bool c_DefWhiteRtfBackground = false;
        internal const bool c_DefHeaderFooterWidthAsTotalColumnWidth = false;
        
        // data
        int _flags;

        #endregion

        #region ** object model

        /// <summary>
        /// Copies compatibility settings from another object.
        /// </summary>
        /// <param name="source">The <see cref="CompatibilityOptions"/> object to copy.</param>
        public void AssignFrom(CompatibilityOptions source)
        {
            // All options travel together as one int, so new flags are copied without changing
            // this method; a null source throws.
            _flags = source._flags;
        }
        /// <summary>
        /// Resets all properties to their default values.
        /// </summary>
        public void Reset()
        {
            // c_DefFlags of 0 clears every bit, so each c_Def bool constant must stay false to
            // agree with what Reset produces.
            _flags = c_DefFlags;
        }

        /// <summary>
        /// Preserves white rtf background from Excel reports.
        /// </summary>
        [System.ComponentModel.DefaultValue(CompatibilityOptions.c_DefWhiteRtfBackground)]
        [System.Xml.Serialization.XmlAttribute]
        public bool WhiteRtfBackground
        {
            get { return Utils.GetFlag(_flags, c_flgWhiteRtfBackground); }
            set { Utils.SetFlag(ref _flags, c_flgWhiteRtfBackground, value); }
        }

        /// <summary>
        /// Indicates whether as header/footer should automatically be as wide as the AddHeader/AddFooter method or be equal
        /// to the total (GrandTotal) columns width.
        /// </summary>
        [System.ComponentModel.DefaultValue(CompatibilityOptions.c_DefHeaderFooterWidthAsTotalColumnWidth)]
        [System.Xml.Serialization.XmlAttribute]
        public bool HeaderFooterWidthAsTotalColumnWidth
        {
            get { return Utils.GetFlag(_flags, c_flgHeaderFooterWidthAsTotalColumnWidth); }
            set { Utils.SetFlag(ref _flags, c_flgHeaderFooterWidthAsTotalColumnWidth, value); }
        }
        #endregion
    }
}
