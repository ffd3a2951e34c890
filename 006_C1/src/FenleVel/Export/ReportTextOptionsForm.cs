using System;
using System.Windows.Forms;
using C1.FenleVel.Localization;
using C1.TalleRen;

namespace C1.FenleVel.Export
{
	#region ** class ReportTextOptionsForm

	/// <summary>
	/// The ReportTextOptionsForm allows users to set the output options
	/// for saving the document in Text format.
	/// </summary>
	/// <seealso
	/// 	cref="T:C1.FenleVel.Export.ExportOptionsFormBase"/>
	/// <seealso
	/// 	cref="T:C1.FenleVel.Export.ComplexExporterOptionsForm"/>
	public partial class ReportTextOptionsForm : ExportOptionsFormBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportTextOptionsForm" /> class.
		/// </summary>
		public ReportTextOptionsForm()
		{
			// InitializeComponent must run first so the single-page checkbox exists before
			// localization walks the form's controls.
			InitializeComponent();
			StringsManager.LocalizeControl(typeof(Strings), this, typeof(ReportTextOptionsForm));
		}

		/// <summary>
		/// Initializes the form.
		/// </summary>
		protected override void Init()
		{
			base.Init();

			// The caption is built from the provider's format name, so it is set here rather than
			// in the constructor, after base initialization.
			Text = string.Format(Strings.Export.SaveAsFmt,ExportProvider.FormatName);
		}


		#region Public Properties
		/// <summary>
		/// Gets/Sets FileFormat.
		/// </summary>
		public FileFormatEnum FileFormat
		{
			get
			{
				return m_chkSinglePage.Checked ? FileFormatEnum.TextSinglePage : FileFormatEnum.Text;
			}
			set
			{
				switch (value)
				{
					case FileFormatEnum.Text:
						m_chkSinglePage.Checked = false;
						break;
					case FileFormatEnum.TextSinglePage:
						m_chkSinglePage.Checked = true;
						break;
					default:
						// Only the two text formats map onto the checkbox; any other format is
						// rejected instead of being silently treated as plain text.
						throw new InvalidOperationException();
				}
			}
		}

		#endregion Public Properties
	}
	#endregion

}
