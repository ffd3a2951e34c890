using System.ComponentModel;
using C1.FenleVel.Localization;

namespace C1.FenleVel.Export
{

	/// <summary>
	/// XlsxOptionsForm provides an interface to the
	/// <see cref="XlsxOptions"/> class.
	/// </summary>
    /// <seealso cref="XlsOptionsForm"/>
	[EndUserLocalizeOptions]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public partial class XlsxOptionsForm : XlsOptionsForm
	{
		/// <summary>
		/// Creates new form with base settings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public XlsxOptionsForm()
		{
			// All XLS controls come from the base form; this layout only changes the caption and
			// name, and localization uses this type's own key.
			InitializeComponent();
			StringsManager.LocalizeControl(typeof(Strings), this, typeof(XlsxOptionsForm));
		}
	}
}
