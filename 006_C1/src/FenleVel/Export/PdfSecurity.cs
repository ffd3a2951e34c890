/*
 * Holds PDF password and permission settings that callers edit here and that export code pushes
 * into the C1Pdf library's own PdfSecurity object through CopyTo. All four permission flags start
 * as true and both passwords start unset. AssignFrom copies the settings from another instance of
 * this class.
 */
namespace C1.FenleVel.Export
{
	/// <summary>
	/// Encapsulates properties defining Pdf Security settings.
	/// </summary>
	public class PdfSecurity
	{
		#region Fields

		string _userPassword;
		string _ownerPassword;
		bool _allowPrint = true;
		bool _allowCopyContent = true;
		bool _allowEditContent = true;
		bool _allowEditAnnotations = true;
		#endregion

		#region Constructor
		
		public PdfSecurity()
		{
		}
		#endregion

		#region Internal

		internal void CopyTo(C1.C1Pdf.PdfSecurity dest)
		{
			// Raw fields are copied, so an unset password reaches the C1Pdf object as null, unlike
			// the getters below, which return an empty string.
			dest.UserPassword = _userPassword;
			dest.OwnerPassword = _ownerPassword;
			dest.AllowCopyContent = _allowCopyContent;
			dest.AllowEditAnnotations = _allowEditAnnotations;
			dest.AllowEditContent = _allowEditContent;
			dest.AllowPrint = _allowPrint;
		}
		#endregion

		#region Public

		public void AssignFrom(PdfSecurity source)
		{
			// Reads through the source's getters, so a null password in the source is stored here
			// as an empty string.
			_userPassword = source.UserPassword;
			_ownerPassword = source.OwnerPassword;
			_allowCopyContent = source.AllowCopyContent;
			_allowEditAnnotations = source.AllowEditAnnotations;
			_allowEditContent = source.AllowEditContent;
			_allowPrint = source.AllowPrint;
		}
		#endregion

		#region Properties

		public string UserPassword
		{
			get
			{
				if (_userPassword != null)
					return _userPassword;
				return string.Empty;
			}
			set { _userPassword = value; }
		}

		public string OwnerPassword
		{
			get
			{
				if (_ownerPassword != null)
					return _ownerPassword;
				return string.Empty;
			}
			set { _ownerPassword = value; }
		}

		public bool AllowPrint
		{
			get { return _allowPrint; }
			set { _allowPrint = value; }
		}

		public bool AllowCopyContent
		{
			get { return _allowCopyContent; }
			set { _allowCopyContent = value; }
		}

		public bool AllowEditContent
		{
			get { return _allowEditContent; }
			set { _allowEditContent = value; }
		}

		public bool AllowEditAnnotations
		{
			get { return _allowEditAnnotations; }
			set { _allowEditAnnotations = value; }
		}
		#endregion
	}
}
