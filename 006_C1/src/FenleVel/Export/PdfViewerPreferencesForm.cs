/*
 * Edits PDF viewer preferences in a dialog by mapping a PdfViewerPreferences object onto two
 * radio-button groups (page layout, page mode) and four check boxes. SetViewerPreferences pushes
 * values into the controls, and BuildViewerPreferences reads the controls back into a fresh
 * object, so any new enum value or flag must be handled in both. OK and Cancel set the dialog
 * result, which a caller can check before reading the result. CreateForm picks which concrete form
 * type to instantiate.
 */
namespace C1.FenleVel.Export
{
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	[C1.FenleVel.Localization.EndUserLocalizeOptions]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public partial class PdfViewerPreferencesForm : C1.FenleVel.Forms.BaseForm
	{
		private PdfViewerPreferences _viewerPreferences = new PdfViewerPreferences();

		public PdfViewerPreferencesForm()
		{
			// The controls must exist before LocalizeControl runs, because that call is handed
			// this form to localize.
			this.InitializeComponent();

			// localize it!
			C1.FenleVel.Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(PdfViewerPreferencesForm));
		}

		/// <summary>
		/// Each radio button is set by comparing against its own enum value, so exactly one per
		/// group ends up checked when the value is one of the five listed. Any other value leaves
		/// the whole group unchecked, and BuildViewerPreferences then reads it as the last option.
		/// A null argument throws NullReferenceException.
		/// </summary>
		public void SetViewerPreferences(PdfViewerPreferences viewerPreferences)
		{
			m_rbPageLayoutDefault.Checked = (viewerPreferences.PageLayout == PageLayoutEnum.ViewerDefault);
			m_rbPageLayoutOneColumn.Checked = (viewerPreferences.PageLayout == PageLayoutEnum.OneColumn);
			m_rbPageLayoutSinglePage.Checked = (viewerPreferences.PageLayout == PageLayoutEnum.SinglePage);
			m_rbPageLayoutTwoColumnLeft.Checked = (viewerPreferences.PageLayout == PageLayoutEnum.TwoColumnLeft);
			m_rbPageLayoutTwoColumnRight.Checked = (viewerPreferences.PageLayout == PageLayoutEnum.TwoColumnRight);

			m_rbPageModeAutomatic.Checked = (viewerPreferences.PageMode == PageModeEnum.Automatic);
			m_rbPageModeFullScreen.Checked = (viewerPreferences.PageMode == PageModeEnum.FullScreen);
			m_rbPageModeUseNone.Checked = (viewerPreferences.PageMode == PageModeEnum.UseNone);
			m_rbPageModeUseOutlines.Checked = (viewerPreferences.PageMode == PageModeEnum.UseOutlines);
			m_rbPageModeUseThumbs.Checked = (viewerPreferences.PageMode == PageModeEnum.UseThumbs);

			m_chkCenterWindow.Checked = viewerPreferences.CenterWindow;
			m_chkFitWindow.Checked = viewerPreferences.FitWindow;
			m_chkHideMenubar.Checked = viewerPreferences.HideMenuBar;
			m_chkHideToolbar.Checked = viewerPreferences.HideToolBar;
		}

		/// <summary>
		/// Returns a new object on each call. The else-if chains test the buttons in a fixed order,
		/// and the final else is the fallback: with no page-layout radio checked the result is
		/// TwoColumnRight, and with no page-mode radio checked it is UseThumbs.
		/// </summary>
		public PdfViewerPreferences BuildViewerPreferences()
		{
			PdfViewerPreferences viewerPreferences = new PdfViewerPreferences();

			if (m_rbPageLayoutDefault.Checked)
			{
				viewerPreferences.PageLayout = PageLayoutEnum.ViewerDefault;
			}
			else if (m_rbPageLayoutOneColumn.Checked)
			{
				viewerPreferences.PageLayout = PageLayoutEnum.OneColumn;
			}
			else if (m_rbPageLayoutSinglePage.Checked)
			{
				viewerPreferences.PageLayout = PageLayoutEnum.SinglePage;
			}
			else if (m_rbPageLayoutTwoColumnLeft.Checked)
			{
				viewerPreferences.PageLayout = PageLayoutEnum.TwoColumnLeft;
			}
			else
			{
				viewerPreferences.PageLayout = PageLayoutEnum.TwoColumnRight;
			}

			if (m_rbPageModeAutomatic.Checked)
			{
				viewerPreferences.PageMode = PageModeEnum.Automatic;
			}
			else if (m_rbPageModeFullScreen.Checked)
			{
				viewerPreferences.PageMode = PageModeEnum.FullScreen;
			}
			else if (m_rbPageModeUseNone.Checked)
			{
				viewerPreferences.PageMode = PageModeEnum.UseNone;
			}
			else if (m_rbPageModeUseOutlines.Checked)
			{
				viewerPreferences.PageMode = PageModeEnum.UseOutlines;
			}
			else
			{
				viewerPreferences.PageMode = PageModeEnum.UseThumbs;
			}

			viewerPreferences.CenterWindow = m_chkCenterWindow.Checked;
			viewerPreferences.FitWindow = m_chkFitWindow.Checked;
			viewerPreferences.HideMenuBar = m_chkHideMenubar.Checked;
			viewerPreferences.HideToolBar = m_chkHideToolbar.Checked;

			return viewerPreferences;
		}

		/// <summary>
		/// A non-null customType takes precedence. Either type needs a public parameterless
		/// constructor for Activator.CreateInstance and must derive from PdfViewerPreferencesForm,
		/// or the cast throws InvalidCastException.
		/// </summary>
		public static PdfViewerPreferencesForm CreateForm(System.Type customType, System.Type defaultType)
		{
			if (customType != null)
			{
				return (PdfViewerPreferencesForm)(System.Activator.CreateInstance(customType));
			}

			return (PdfViewerPreferencesForm)(System.Activator.CreateInstance(defaultType));
		}
	}
}
