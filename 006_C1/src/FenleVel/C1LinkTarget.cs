using System;
using System.Text;

using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Defines the hyperlink behavior.
	/// </summary>
	[C1ClassSerialization(true)]
	public abstract class C1LinkTarget
	{
		/// <summary>
		/// Must differ from C1Hyperlink.c_Delimiter, because this tag is nested as one field of the
		/// hyperlink tag.
		/// </summary>
		internal const Char c_Delimiter = '\x2';

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTarget"/> class.
		/// </summary>
		public C1LinkTarget()
		{
		}

		// Appends to the string builder the text field.
		internal void AppendField(StringBuilder sb, string text)
		{
			if (text != null)
				sb.Append(text);
			sb.Append(c_Delimiter);
		}

		// Writes the properties of this object into metafile tag.
		internal virtual void ToMetafileTag(StringBuilder sb)
		{
		}

		// Reads the properties of this object from the metafile tag.
		internal virtual void FromMetafileTag(string[] items)
		{
		}

		// Converts the link target information to the metafile tag.
		internal string ToMetafileTag()
		{
			// Layout: type full name first, then the fields each subclass appends in its
			// ToMetafileTag override, each ended by the delimiter.
			StringBuilder sb = new StringBuilder();
			// Format: ObjectFullName, ... (Depends on the type of the instance)
			AppendField(sb, GetType().FullName);
			// Overrides call the base first, so a subclass's fields follow its base class's
			// fields; the FromMetafileTag overrides read the same indexes.
			ToMetafileTag(sb);
			return sb.ToString();
		}

		// Converts the metafile tag to the link target information.
		internal static C1LinkTarget FromMetafileTag(string tag)
		{
			// Format: ObjectFullName, ... (Depends on the type of the instance)
			string[] items = tag.Split(c_Delimiter);

			// FullName carries no assembly name, so Type.GetType resolves it only in the calling
			// assembly or mscorlib; passing false makes an unknown name yield null instead of
			// throwing.
			Type type = Type.GetType(items[0], false);
			if (type == null || !typeof(C1LinkTarget).IsAssignableFrom(type))
				return null;

			C1LinkTarget linkTarget = Activator.CreateInstance(type) as C1LinkTarget;
			if (linkTarget == null)
				return null;

			linkTarget.FromMetafileTag(items);
			return linkTarget;
		}

		/// <summary>
		/// Gets an url for this hyperlink.
		/// </summary>
		public virtual string URL
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Gets an url for this hyperlink as it will be in PDF.
		/// </summary>
		public virtual string PdfURL
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Gets a target page.
		/// </summary>
		public virtual C1Page GetPage(C1Page currentPage, C1PrintDocument document)
		{
			return null;
		}

		/// <summary>
		/// Gets a page number caption.
		/// </summary>
		public string GetPageNoCaption(C1Page currentPage, C1PrintDocument document)
		{
			// The caption is the page's PageNo as text, or null when GetPage finds no page.
			C1Page page = GetPage(currentPage, document);
			if (page != null)
				return page.PageNo.ToString();
			return null;
		}
	}

	/// <summary>
	/// Defines a user-defined hyperlink behavior.
	/// </summary>
	public class C1LinkTargetUser : C1LinkTarget
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetUser"/> class.
		/// </summary>
		public C1LinkTargetUser()
		{
		}
	}

	/// <summary>
	/// Defines an anchor hyperlink behavior.
	/// </summary>
	public class C1LinkTargetAnchor : C1LinkTarget
	{
		/// <summary>
		/// Specifies name of a document location.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("AnchorName")]
		private string _anchorName;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetAnchor"/> class.
		/// </summary>
		public C1LinkTargetAnchor()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetAnchor"/> class.
		/// </summary>
		public C1LinkTargetAnchor(string anchorName)
		{
			_anchorName = anchorName;
		}

		/// <summary>
		/// Gets the name of the anchor.
		/// </summary>
		internal string AnchorNameInt
		{
			get
			{
				return _anchorName;
			}
			set
			{
				_anchorName = value;
			}
		}

		/// <summary>
		/// Gets the name of the anchor.
		/// </summary>
		public string AnchorName
		{
			get
			{
				if (_anchorName != null)
					return _anchorName;
				return String.Empty;
			}
		}

		// Reads the properties of this object from the metafile tag.
		internal override void FromMetafileTag(string[] items)
		{
			// items[0] is the type name, so the anchor name is items[1]; a missing item reads as
			// null.
			base.FromMetafileTag(items);

			// AnchorName
			_anchorName = items.Length >= 2 ? items[1] : null;
		}

		// Writes the properties of this object into metafile tag.
		internal override void ToMetafileTag(StringBuilder sb)
		{
			base.ToMetafileTag(sb);
			// AnchorName writes a null name as an empty string, so it reads back as empty.
			AppendField(sb, AnchorName);
		}

		/// <summary>
		/// Gets an url for this hyperlink.
		/// </summary>
		public override string URL
		{
			get
			{
				// Format: #anchorName
				if (_anchorName == null || _anchorName.Length == 0)
					return String.Empty;
				else
					return "#" + _anchorName;
			}
		}

		/// <summary>
		/// Gets an url for this hyperlink as it will in PDF.
		/// </summary>
		public override string PdfURL
		{
			get
			{
				// Format: #anchorName
				if (_anchorName == null || _anchorName.Length == 0)
					return String.Empty;
				else
					return "#" + _anchorName;
			}
		}

		/// <summary>
		/// Gets a target page.
		/// </summary>
		public override C1Page GetPage(C1Page currentPage, C1PrintDocument document)
		{
			// PageIndex is used as a zero-based index into Pages; an unknown anchor name yields
			// null.
			C1AnchorInfo anchorInfo = document.FindAnchor(_anchorName);
			if (anchorInfo != null)
				return document.Pages[anchorInfo.PageIndex];
			return null;
		}

    }

	/// <summary>
	/// Defines an external anchor hyperlink behavior.
	/// </summary>
	public class C1LinkTargetExternalAnchor : C1LinkTargetAnchor
	{
		/// <summary>
		/// Specifies name of an external document.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("DocumentFileName")]
		private string _documentFileName;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetExternalAnchor"/> class.
		/// </summary>
		public C1LinkTargetExternalAnchor()
		{
		}

		/// <summary>
		/// Initializes a new class of the <see cref="C1LinkTargetExternalAnchor"/> class.
		/// </summary>
		public C1LinkTargetExternalAnchor(string documentFileName, string anchorName) : base(anchorName)
		{
			_documentFileName = documentFileName;
		}

		/// <summary>
		/// Gets the name of the file of the document.
		/// </summary>
		public string DocumentFileName
		{
			get
			{
				if (_documentFileName != null)
					return _documentFileName;
				return String.Empty;
			}
		}

		// Reads the properties of this object from the metafile tag.
		internal override void FromMetafileTag(string[] items)
		{
			// The base reads items[1] as the anchor name, so the file name follows at items[2],
			// matching the write order in ToMetafileTag.
			base.FromMetafileTag(items);

			// DocumentFileName
			_documentFileName = items.Length >= 3 ? items[2] : null;
		}

		// Writes the properties of this object into metafile tag.
		internal override void ToMetafileTag(StringBuilder sb)
		{
			base.ToMetafileTag(sb);
			AppendField(sb, DocumentFileName);
		}

		/// <summary>
		/// Gets an url for this hyperlink.
		/// </summary>
		public override string URL
		{
			get
			{
				// Format: "file://documentFile#anchorName" or "file://documentFile" or "#anchorName"
				if (_documentFileName == null || _documentFileName.Length == 0)
				{
					if (AnchorName == null || AnchorName.Length == 0)
						return String.Empty;
					else
						return "#" + AnchorName;
				}
				else
				{
					if (AnchorName == null || AnchorName.Length == 0)
						return "file://" + _documentFileName;
					else
						return String.Format("file://{0}#{1}", _documentFileName, AnchorName);
				}
			}
		}

		/// <summary>
		/// Gets an url for this hyperlink as it will in PDF.
		/// </summary>
		public override string PdfURL
		{
			get
			{
				// Backslashes become slashes and spaces become %20, e.g. "C:\My Docs\a.pdf"
				// becomes "C:/My%20Docs/a.pdf".
				if (_documentFileName == null)
				{
					return string.Empty;
				}
				return _documentFileName.Replace('\\', '/').Replace(" ", "%20");
			}
		}
    }

	/// <summary>
	/// Defines a hyperlink behavior when link runs a file.
	/// </summary>
	public class C1LinkTargetFile : C1LinkTarget
	{
		/// <summary>
		/// Specifies name of a file.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("FileName")]
		private string _fileName;

		/// <summary>
		/// Specifies command for a hyperlink.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("Command")]
		private string _command;

		/// <summary>
		/// Specifies parameters for a hyperlink.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("Parameters")]
		private string _parameters;

		/// <summary>
		/// Specifies directory for a hyperlink.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("Directory")]
		private string _directory;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetFile"/> class.
		/// </summary>
		public C1LinkTargetFile()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetFile"/> class.
		/// </summary>
		public C1LinkTargetFile(string fileName)
		{
			_fileName = fileName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetFile"/> class.
		/// </summary>
		public C1LinkTargetFile(string fileName, string command)
		{
			_fileName = fileName;
			_command = command;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetFile"/> class.
		/// </summary>
		public C1LinkTargetFile(string fileName, string command, string parameters, string directory)
		{
			_fileName = fileName;
			_command = command;
			_parameters = parameters;
			_directory = directory;
		}

		/// <summary>
		/// Gets the name of the file.
		/// </summary>
		public string FileName
		{
			get
			{
				if (_fileName != null)
					return _fileName;
				return String.Empty;
			}
		}

		/// <summary>
		/// Gets the command for the hyperlink.
		/// </summary>
		public string Command
		{
			get
			{
				if (_command != null)
					return _command;
				// A missing command reads as "open", and ToMetafileTag writes it, so a tag read
				// back always carries a command.
				return "open";
			}
		}

		/// <summary>
		/// Gets the parameters for the hyperlink.
		/// </summary>
		public string Parameters
		{
			get
			{
				if (_parameters != null)
					return _parameters;
				return String.Empty;
			}
		}

		/// <summary>
		/// Gets the directory for the hyperlink.
		/// </summary>
		public string Directory
		{
			get
			{
				if (_directory != null)
					return _directory;
				return String.Empty;
			}
		}

		/// <summary>
		/// Precondition: _fileName is non-empty, since _fileName[0] is read; URL and PdfURL check
		/// this before calling.
		/// </summary>
		private string GetFullFileName()
		{
			// A path starting with the separator also counts as rooted, so it is excluded here and
			// combined with Directory below.
			if (_fileName[0] != System.IO.Path.DirectorySeparatorChar &&
				System.IO.Path.IsPathRooted(_fileName))
				return _fileName;
			// The leading separator is dropped so Path.Combine keeps Directory; e.g. "\a.txt" with
			// Directory "C:\d" gives "C:\d\a.txt". With an empty Directory the name comes back
			// unchanged.
			if (_fileName[0] == System.IO.Path.DirectorySeparatorChar)
				return System.IO.Path.Combine(Directory, _fileName.Substring(1));
			else
				return System.IO.Path.Combine(Directory, _fileName);

		}
		// Reads the properties of this object from the metafile tag.
		internal override void FromMetafileTag(string[] items)
		{
			// Fields after items[0] are read by position in the order ToMetafileTag writes them;
			// missing trailing items become null.
			base.FromMetafileTag(items);

			// FileName
			_fileName = items.Length >= 2 ? items[1] : null;
			// Command
			_command = items.Length >= 3 ? items[2] : null;
			// Parameters
			_parameters = items.Length >= 4 ? items[3] : null;
			// Directory
			_directory = items.Length >= 5 ? items[4] : null;
		}

		// Writes the properties of this object into metafile tag.
		internal override void ToMetafileTag(StringBuilder sb)
		{
			// Format: Object_full_name, FileName, Command, Parameters, Directory
			base.ToMetafileTag(sb);
			AppendField(sb, FileName);
			AppendField(sb, Command);
			AppendField(sb, Parameters);
			AppendField(sb, Directory);
		}

		/// <summary>
		/// Gets an url for this hyperlink.
		/// </summary>
		public override string URL
		{
			get
			{
				// Format: "file://fullFileName" or "fullFileName" or String.Empty
				if (_fileName == null || _fileName.Length == 0)
					return String.Empty;

				if (Utils.IsUrlString(_fileName))
					return GetFullFileName();

				if (_fileName.ToLower().EndsWith(".exe"))
					return GetFullFileName();

				return String.Format("file://{0}", GetFullFileName());
			}
		}

		/// <summary>
		/// Gets an url for this hyperlink as it will be in PDF.
		/// </summary>
		public override string PdfURL
		{
			get
			{
				if (_fileName == null || _fileName.Length == 0)
					return String.Empty;

				// URL-like names keep their backslashes; only spaces become %20.
				if (Utils.IsUrlString(_fileName))
					return GetFullFileName().Replace(" ", "%20");

				return GetFullFileName().Replace('\\', '/').Replace(" ", "%20");
			}
		}
	}

	/// <summary>
	/// Defines a page hyperlink behavior.
	/// </summary>
	public class C1LinkTargetPage : C1LinkTarget
	{
		[System.Xml.Serialization.XmlAttribute("PageJumpType")]
		[System.ComponentModel.DefaultValue(PageJumpTypeEnum.First)]
		private PageJumpTypeEnum _pageJumpType;
		/// <summary>
		/// _pageNo starts at 1 to match its DefaultValue attribute.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("PageNo")]
		[System.ComponentModel.DefaultValue(c_DefaultPageNoValue)]
		private Int32 _pageNo = c_DefaultPageNoValue;
		private const PageJumpTypeEnum c_DefaultPageJumpTypeValue = PageJumpTypeEnum.First;
		private const Int32 c_DefaultPageNoValue = 1;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetPage"/> class.
		/// </summary>
		public C1LinkTargetPage()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetPage"/> class.
		/// </summary>
		/// <param name="pageNo">Absolubte page number.</param>
		public C1LinkTargetPage(Int32 pageNo)
			: this(PageJumpTypeEnum.Absolute, pageNo)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetPage"/> class.
		/// </summary>
		/// <param name="pageJumpType">Type of jump to a target page.</param>
		public C1LinkTargetPage(PageJumpTypeEnum pageJumpType)
		{
			_pageJumpType = pageJumpType;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LinkTargetPage"/> class.
		/// </summary>
		/// <param name="pageJumpType">Type of jump to a target page.</param>
		/// <param name="pageNo">Absolubte or relative page number.</param>
		public C1LinkTargetPage(PageJumpTypeEnum pageJumpType, Int32 pageNo)
		{
			_pageJumpType = pageJumpType;
			_pageNo = pageNo;
		}

		/// <summary>
		/// Gets the type of jump to a page.
		/// </summary>
		public PageJumpTypeEnum PageJumpType
		{
			get
			{
				return _pageJumpType;
			}
		}

		/// <summary>
		/// Gets absolute or relative page number.
		/// Only meaningful if "PageJumpType" is either "Absolute" or "Relative".
		/// </summary>
		public int PageNo
		{
			get
			{
				return _pageNo;
			}
		}

		// Reads the properties of this object from the metafile tag.
		internal override void FromMetafileTag(string[] items)
		{
			// A missing jump type reads as Relative, and a missing or non-numeric page number as
			// 0, which for Relative targets the current page; Enum.Parse throws on an unknown
			// name.
			base.FromMetafileTag(items);

			// PageJumpType
			_pageJumpType = items.Length >= 2 ? (PageJumpTypeEnum)Enum.Parse(typeof(PageJumpTypeEnum), items[1]) : PageJumpTypeEnum.Relative;

			// PageNo
			if (items.Length < 3 || !Int32.TryParse(items[2], out _pageNo))
				_pageNo = 0;
		}

		// Writes the properties of this object into metafile tag.
		internal override void ToMetafileTag(StringBuilder sb)
		{
			base.ToMetafileTag(sb);
			AppendField(sb, _pageJumpType.ToString());
			AppendField(sb, _pageNo.ToString());
		}

		/// <summary>
		/// Gets a target page.
		/// </summary>
		public override C1Page GetPage(C1Page currentPage, C1PrintDocument document)
		{
			switch (PageJumpType)
			{
				case PageJumpTypeEnum.Absolute:
					// PageNo is 1-based: PageNo 3 gives Pages[2]; a number past the last page
					// gives null.
					return document.Pages.Count <= PageNo - 1 ? null : document.Pages[PageNo - 1];
				case PageJumpTypeEnum.First:
					return document.Pages.Count <= 0 ? null : document.Pages[0];
				case PageJumpTypeEnum.Last:
					// Last yields null while IsGenerating is true.
					return document.Pages.Count <= 0 || document.IsGenerating ? null : document.Pages[document.Pages.Count - 1];
				case PageJumpTypeEnum.Next:
					if (currentPage == null)
						return null;
					// On the last page, Next returns the current page rather than null.
					return currentPage.Index == document.Pages.Count - 1 ? currentPage : document.Pages[currentPage.Index + 1];
				case PageJumpTypeEnum.Previous:
					if (currentPage == null)
						return null;
					// On the first page, Previous returns the current page.
					return currentPage.Index == 0 ? currentPage : document.Pages[currentPage.Index - 1];
				case PageJumpTypeEnum.Relative:
					if (currentPage == null)
						return null;
					// The result is clamped to the page range: index 5 with PageNo -8 gives 0;
					// with 10 pages, index 5 with PageNo 7 gives 9.
					int pageIndex = currentPage.Index + PageNo;
					if (pageIndex < 0)
						pageIndex = 0;
					else if (pageIndex >= document.Pages.Count)
						pageIndex = document.Pages.Count - 1;
					return document.Pages[pageIndex];
			}
			// Jump types not handled above fall back to the base, which returns null.
			return base.GetPage(currentPage, document);
		}
	}
}
