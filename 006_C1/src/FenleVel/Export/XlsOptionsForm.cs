using System.ComponentModel;

using C1.FenleVel.Localization;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// XlsOptionsForm provides an interface to the
	/// <see cref="XlsOptions"/> class.
	/// </summary>
    /// <seealso cref="ComplexExporterOptionsForm"/>
	[EndUserLocalizeOptions]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public partial class XlsOptionsForm : ComplexExporterOptionsForm
	{
		/// <summary>
		/// Creates new form with base settings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public XlsOptionsForm()
		{
			InitializeComponent();
			StringsManager.LocalizeControl(typeof(Strings), this, typeof(XlsOptionsForm));
		}

		/// <summary>
		/// Enables or disables the sheet and content options according to
		/// the paginated setting.
		/// </summary>
		protected override void ProcessPaginated()
		{
			base.ProcessPaginated();
			if (Paginated)
			{
                m_chkPagePerSheet.Enabled = true;
			}
			else
			{
                m_chkPagePerSheet.Enabled = false;
                // Unchecking here keeps a hidden page-per-sheet choice from surviving once
                // pagination is turned off.
                m_chkPagePerSheet.Checked = false;
			}
            // Content type and tolerance apply only to paginated output, so they follow the
            // paginated flag just like page-per-sheet.
            m_grpDocContentType.Enabled = Paginated;
            m_rbtnContentAuto.Enabled = Paginated;
            m_rbtnContentText.Enabled = Paginated;
            m_rbtnContentTable.Enabled = Paginated;
            m_lblTolerance.Enabled = Paginated;
            m_numTolerance.Enabled = Paginated;
        }

        /// <summary>
        /// Gets/sets the type of document content.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual C1.FenleVel.Export.Xls.XlsBookContentEnum BookContent
        {
            get
            {
                if (m_rbtnContentAuto.Checked)
                    return C1.FenleVel.Export.Xls.XlsBookContentEnum.Auto;
                else if (m_rbtnContentText.Checked)
                    return C1.FenleVel.Export.Xls.XlsBookContentEnum.Text;
                else if (m_rbtnContentTable.Checked)
                    return C1.FenleVel.Export.Xls.XlsBookContentEnum.Table;

                // If no radio button is checked, Auto is reported, matching the setter's default
                // for unknown values.
                return C1.FenleVel.Export.Xls.XlsBookContentEnum.Auto;
            }
            set
            {
                this.m_rbtnContentText.Checked = ( value == C1.FenleVel.Export.Xls.XlsBookContentEnum.Text );
                this.m_rbtnContentTable.Checked = ( value == C1.FenleVel.Export.Xls.XlsBookContentEnum.Table );
                // Any value other than Text or Table selects Auto, so exactly one button ends up
                // checked.
                this.m_rbtnContentAuto.Checked = ( value != C1.FenleVel.Export.Xls.XlsBookContentEnum.Text) && ( value != C1.FenleVel.Export.Xls.XlsBookContentEnum.Table );
            }
        }

        /// <summary>
        /// Gets information about changing fonts size.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual float FontScaling
        {
            get { return (float)m_numFontScaling.Value; }
            // NumericUpDown throws if the value falls outside its designer range, which is -3.5 to
            // 2.5 points in steps of 0.1.
            set{ m_numFontScaling.Value = (decimal)value; }
        }

		/// <summary>
		/// Gets tolerance for detecting bounds of text.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int Tolerance
		{
			get { return (int)m_numTolerance.Value; }
			// The tolerance control accepts 0 through 10; values outside that range throw.
			set { m_numTolerance.Value = (decimal)value; }
		}

        /// <summary>
        /// Gets information about one page per excel sheet.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool PagePerSheet
        {
            get 
            {
                // Without pagination, page-per-sheet is always reported as false, whatever the
                // checkbox shows.
                if ( !Paginated ) return false;
                return m_chkPagePerSheet.Checked; 
            }
            set 
            { 
                // The value is forced to false when not paginated, keeping the checkbox consistent
                // with ProcessPaginated.
                if ( !Paginated ) value = false;
                m_chkPagePerSheet.Checked = value; 
            }
        }
    }
}
