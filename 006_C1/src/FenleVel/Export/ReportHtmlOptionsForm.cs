/*
 * Export options dialog for HTML that lets the user pick one of three HTML layouts with radio
 * buttons and exposes the choice as a FileFormatEnum value through FileFormat.
 */
namespace C1.FenleVel.Export
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public partial class ReportHtmlOptionsForm : C1.FenleVel.Export.ExportOptionsFormBase
	{
		public ReportHtmlOptionsForm()
		{
			this.InitializeComponent();

			// localize it!
			C1.FenleVel.Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(ReportHtmlOptionsForm));
		}

		protected override void Init()
		{
			base.Init();

			this.Text = string.Format(Strings.Export.SaveAsFmt, this.ExportProvider.FormatName);

			// Flat HTML becomes the selection each time Init runs, until FileFormat is set.
			m_rbtnHtmlFlat.Checked = true;
		}

		/// <summary>
		/// The getter tests DrillDown before Paged and falls back to HTML when neither is checked.
		/// The setter accepts only the three HTML values and throws InvalidOperationException for
		/// any other, such as RTF.
		/// </summary>
		public C1.TalleRen.FileFormatEnum FileFormat
		{
			get
			{
				if (m_rbtnHtmlDrillDown.Checked)
				{
					return C1.TalleRen.FileFormatEnum.HTMLDrillDown;
				}
				if (m_rbtnHtmlPaged.Checked)
				{
					return C1.TalleRen.FileFormatEnum.HTMLPaged;
				}

				return C1.TalleRen.FileFormatEnum.HTML;
			}
			set
			{
				switch (value)
				{
					case C1.TalleRen.FileFormatEnum.HTML:
						m_rbtnHtmlFlat.Checked = true;
						break;
					case C1.TalleRen.FileFormatEnum.HTMLPaged:
						m_rbtnHtmlPaged.Checked = true;
						break;
					case C1.TalleRen.FileFormatEnum.HTMLDrillDown:
						m_rbtnHtmlDrillDown.Checked = true;
						break;
					default:
						throw new System.InvalidOperationException();
				}
			}
		}
	}
}
