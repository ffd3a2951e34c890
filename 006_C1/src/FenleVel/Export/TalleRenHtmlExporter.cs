using System;
using System.ComponentModel;
using C1.TalleRen;

namespace C1.FenleVel.Export
{
    /// <summary>
    /// Specialized exporter performing export to HTML format (HTML, HTMLPaged, HTMLDrillDown).
    /// </summary>
    public class TalleRenHtmlExporter : TalleRenExporter
    {
        /// <summary>
        /// Both flags start false, so FileFormat reports HTML until one of them is set.
        /// </summary>
        private bool _paged, _drillDown;

        /// <summary>
        /// Initializes a new instance of the <see cref="TalleRenHtmlExporter"/> class.
        /// </summary>
        public TalleRenHtmlExporter()
            : base(FileFormatEnum.HTML)
        {
        }

        /// <summary>
        /// Used determine whether to produce 'paged' html or simple one.
        /// </summary>
        public override FileFormatEnum FileFormat
        {
            get
            {
                // Paged is checked first, so if both flags are true the result is HTMLPaged and
                // DrillDown is ignored.
                if (Paged)
                    return FileFormatEnum.HTMLPaged;
                else if (DrillDown)
                    return FileFormatEnum.HTMLDrillDown;
                else
                    return FileFormatEnum.HTML;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is "paged" format.
        /// </summary>
        public bool Paged
        {
            get { return _paged; }
            set { _paged = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is "drill down" format.
        /// </summary>
        public bool DrillDown
        {
            get { return _drillDown; }
            set { _drillDown = value; }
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
            ReportHtmlOptionsForm formSpec = (ReportHtmlOptionsForm)f;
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
            ReportHtmlOptionsForm formSpec = (ReportHtmlOptionsForm)f;
            // The form's choice is mapped back onto the two flags. Each case sets both flags, so a
            // previous choice never lingers.
            FileFormatEnum ff = formSpec.FileFormat;
            switch (ff)
            {
                case FileFormatEnum.HTMLPaged:
                    this.Paged = true;
                    this.DrillDown = false;
                    break;
                case FileFormatEnum.HTMLDrillDown:
                    this.Paged = false;
                    this.DrillDown = true;
                    break;
                case FileFormatEnum.HTML:
                    // Both flags are cleared in a single chained assignment.
                    this.Paged = this.DrillDown = false;
                    break;
                default:
                    // Any format outside the three HTML variants is rejected rather than ignored.
                    throw new InvalidOperationException();
            }
        }
    }
}
