using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace C1.TalleRen
{
	/// <summary>
	/// The ReportInfo class represents COM wrapper for report information.<br/>
	/// ReportInfo is used to setup the PDF file information (Author, Title, Subject,
	/// KeyWords) that is embedded in the peport.
	/// </summary>
	[
	System.Runtime.InteropServices.ClassInterface( System.Runtime.InteropServices.ClassInterfaceType.AutoDual ),
	System.Runtime.InteropServices.GuidAttribute( "7A5E755B-F982-44c9-A53D-B5842E85A63E" )
	]
	public class ReportInfo
	{
		/// <summary>
		/// Clear all properties.
		/// </summary>
		public void Clear()
		{
			// Reset to empty rather than null so the getters match their DefaultValue("")
			// attributes.
			_author = String.Empty;
			_title = String.Empty;
			_subject = String.Empty;
			_keywords = String.Empty;
			_creator = String.Empty;
		}

		/// <summary>Creates a new object that is a copy of the current instance.</summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		/// <filterpriority>2</filterpriority>
		public ReportInfo Clone() 
		{
			// MemberwiseClone is enough because every field is an immutable string.
			return (ReportInfo)MemberwiseClone();
		} 

		/// <summary>
		/// Return the report info title.
		/// </summary>
		/// <returns>The report info title.</returns>
		public override String ToString()
		{
			// Null or empty titles display as the localized "None" text instead of a blank.
			return (_title == null || _title.Length <= 0) ? C1.FenleVel.TalleRenStrings.None : _title;
		}

		// properties

		/// <summary>
		/// PDF file Author.
		/// </summary>
		[DefaultValue("")]
		public String Author
		{
			get{return _author;}
			set{_author = value;}
		}
		/// <summary>
		/// PDF file Title.
		/// </summary>
		[DefaultValue("")]
		public String Title
		{
			get{return _title;}
			set{_title = value;}
		}
		/// <summary>
		/// PDF file subject.
		/// </summary>
		[DefaultValue("")]
		public String Subject
		{
			get{return _subject;}
			set{_subject = value;}
		}
		/// <summary>
		/// PDF file keywords.
		/// </summary>
		[DefaultValue("")]
		public String Keywords
		{
			get{return _keywords;}
			set{_keywords = value;}
		}

		/// <summary>
		/// Gets or sets a value indicating the name of the application (for example, Microsoft Word) that created this document
		/// </summary>
		[DefaultValue("")]
		public String Creator
		{
			get{return _creator;}
			set{_creator = value;}
		}


		/// <summary>
		/// Fields start empty, not null, to agree with the DefaultValue("") attributes used by
		/// designers and serializers.
		/// </summary>
		private String _author = String.Empty;
		private String _title = String.Empty;
		private String _subject = String.Empty;
		private String _keywords = String.Empty;
	
		private String _creator = String.Empty;
	}
}
