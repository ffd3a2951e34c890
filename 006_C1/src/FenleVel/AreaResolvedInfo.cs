using System.Drawing.Text;
using System.Windows.Forms;

namespace C1.FenleVel
{
    /// <summary>
    /// Contains information about size and position of
    /// the area <see cref="RenderArea"/> evaluated at time of document creation.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class AreaResolvedInfo : FragmentResolvedInfo, IAreaResolvedInfo
    {
        /// <summary>
        /// Flags occupy bits 30 to 33 of a 64-bit flag word, so the 1L suffix is needed for bits 32
        /// and up.
        /// </summary>
        internal const long c_flgChildrenProcessing = 1L << 30;
        internal const long c_flgAutoSizeRequested =  1L << 31;
        internal const long c_flgAutoHeightResolved = 1L << 32;
        internal const long c_flgAutoWidthResolved =  1L << 33;
        /// <summary>
        /// Marks the end of the bits used here.
        /// </summary>
        internal const long c_flgAreaMax =            1L << 34;

        /// <summary>
        /// Gets/sets flag indicates that children finished processing.
        /// </summary>
        public bool IsChildrenProcessing
        {
            get { return GetFlag(c_flgChildrenProcessing); }
            set { SetFlag(c_flgChildrenProcessing, value); }
        }

        /// <summary>
        /// Gets/sets flag indicates that AutoHeight or AutoSize was requested.
        /// </summary>
        public bool AutoSizeRequested
        {
            get { return GetFlag(c_flgAutoSizeRequested); }
            set { SetFlag(c_flgAutoSizeRequested, value); }
        }

        /// <summary>
        /// Gets/sets flag indicates that Height was really changed because of AutoSize/AutoHeight.
        /// </summary>
        public bool AutoHeightResolved
        {
            get { return GetFlag(c_flgAutoHeightResolved); }
            set { SetFlag(c_flgAutoHeightResolved, value); }
        }

        /// <summary>
        /// Gets/sets flag indicates that Width was really changed because of AutoSize.
        /// </summary>
        public bool AutoWidthResolved
        {
            get { return GetFlag(c_flgAutoWidthResolved); }
            set { SetFlag(c_flgAutoWidthResolved, value); }
        }
    }
}
