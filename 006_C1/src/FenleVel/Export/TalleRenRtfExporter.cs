using System;
using System.ComponentModel;
using C1.TalleRen;

namespace C1.FenleVel.Export
{
    /// <summary>
    /// Specialized exporter performing export to RTF format (RTF, RTFLabels).
    /// </summary>
    public class TalleRenRtfExporter : TalleRenExporter
    {
        /// <summary>
        /// False by default, so FileFormat reports RTF until this flag is set.
        /// </summary>
        bool _absolute;

        /// <summary>
        /// Initializes a new instance of the <see cref="TalleRenRtfExporter"/> class.
        /// </summary>
        public TalleRenRtfExporter()
            : base(FileFormatEnum.RTF)
        {
        }

        /// <summary>
        /// Used determine whether to produce 'labels' variant (single page per output page) or a simple one.
        /// </summary>
        public override FileFormatEnum FileFormat
        {
            get
            {
                // The RTFLabels variant is tied to the absolute-positioning flag. Plain RTF is
                // reported whenever the flag is false.
                if (AbsolutePositioning)
                    return FileFormatEnum.RTFLabels;
                else
                    return FileFormatEnum.RTF;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is "positioning" format.
        /// </summary>
        public bool AbsolutePositioning
        {
            get { return _absolute; }
            set { _absolute = value; }
        }


        /// <summary>
        /// INTERNAL: sets properties from options form by its subclass.
        /// </summary>
        /// <param name="f">Options form.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void CopyPropertiesToOptionsForm(
            C1.FenleVel.Export.ExportOptionsFormBase f)
        {
            base.CopyPropertiesToOptionsForm(f);
            ReportRtfOptionsForm formSpec = (ReportRtfOptionsForm)f;
            // Pushes the current variant into the form so the dialog opens showing it.
            formSpec.FileFormat = FileFormat;
        }


        /// <summary>
        /// INTERNAL: sets properties from options form by its subclass.
        /// </summary>
        /// <param name="f">Options form, containing user options.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void CopyPropertiesFromOptionsForm(
            C1.FenleVel.Export.ExportOptionsFormBase f)
        {
            base.CopyPropertiesFromOptionsForm(f);
            ReportRtfOptionsForm formSpec = (ReportRtfOptionsForm)f;
            // The form's choice is mapped onto the one flag. Only RTF and RTFLabels are accepted.
            switch (formSpec.FileFormat)
            {
                case FileFormatEnum.RTF:
                    this.AbsolutePositioning = false;
                    break;
                case FileFormatEnum.RTFLabels:
                    this.AbsolutePositioning = true;
                    break;
                default:
                    // Any format other than the two RTF variants is rejected rather than ignored.
                    throw new InvalidOperationException();
            }
        }
    }
}
