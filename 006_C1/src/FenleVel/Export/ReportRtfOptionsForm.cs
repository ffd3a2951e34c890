/*
 * Export options dialog for RTF in which one check box chooses between plain RTF and RTF with
 * absolutely positioned fields, exposed through FileFormat.
 */
namespace C1.FenleVel.Export
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public partial class ReportRtfOptionsForm : C1.FenleVel.Export.ExportOptionsFormBase
	{
		public ReportRtfOptionsForm()
		{
			this.InitializeComponent();

			// localize it!
			C1.FenleVel.Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(ReportRtfOptionsForm));
		}

		protected override void Init()
		{
			base.Init();

			this.Text = string.Format(Strings.Export.SaveAsFmt, this.ExportProvider.FormatName);
		}

		/// <summary>
		/// Checked maps to RTFLabels and unchecked to RTF. The setter throws
		/// InvalidOperationException for any other format, such as HTML.
		/// </summary>
		public C1.TalleRen.FileFormatEnum FileFormat
		{
			get
			{
				if (!m_chkAbsolute.Checked)
				{
					return C1.TalleRen.FileFormatEnum.RTF;
				}
				return C1.TalleRen.FileFormatEnum.RTFLabels;
			}
			set
			{
				switch (value)
				{
					case C1.TalleRen.FileFormatEnum.RTF:
						m_chkAbsolute.Checked = false;
						break;
					case C1.TalleRen.FileFormatEnum.RTFLabels:
						m_chkAbsolute.Checked = true;
						break;
					default:
						throw new System.InvalidOperationException();
				}
			}
		}
	}
}
