using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;
using PdfAction = C1.C1Pdf.PdfPushButton.Action;
using C1.C1Pdf;

namespace C1.FenleVel
{
	/// <summary>
	/// The base class of the handlers of <see cref="InputAction"/>: what happens when the user acts
	/// on an input control. A handler can be encoded into a short parameter string (stored in
	/// the page metafile) and turned into the matching PDF button action on export.
	/// </summary>
	[C1ClassSerialization(true)]
	public abstract class ActionHandlerBase
	{
		/// <summary>
		/// Initializes a new instance of the handler.
		/// </summary>
		protected ActionHandlerBase()
		{
		}

		/// <summary>
		/// Writes the parameters of the handler as a string; empty when it has none.
		/// </summary>
		internal virtual string EncodeParams()
		{
			return string.Empty;
		}

		/// <summary>
		/// Reads the parameters written by <see cref="EncodeParams"/>; a handler without
		/// parameters accepts only an empty string.
		/// </summary>
		internal virtual void DecodeParams(string parameters)
		{
			if (!string.IsNullOrEmpty(parameters))
				throw new FormatException();
		}

		/// <summary>
		/// Returns the PDF button action doing the same, or null when PDF has none.
		/// </summary>
		/// <param name="currentPageNo">1-based number of the page with the control.</param>
		/// <param name="pageCount">Number of pages of the document, or int.MaxValue when unknown.</param>
		internal abstract PdfAction ToPdfAction(int currentPageNo, int pageCount);

		/// <summary>
		/// Creates a handler by the name of its type, as written by the action encoder; null for
		/// an unknown name.
		/// </summary>
		internal static ActionHandlerBase Create(string typeName)
		{
			switch (typeName)
			{
				case "ActionHandlerLink": return new ActionHandlerLink();
				case "ActionHandlerFileOpen": return new ActionHandlerFileOpen();
				case "ActionHandlerFileSave": return new ActionHandlerFileSave();
				case "ActionHandlerHistoryNext": return new ActionHandlerHistoryNext();
				case "ActionHandlerHistoryPrev": return new ActionHandlerHistoryPrev();
				case "ActionHandlerPageSetup": return new ActionHandlerPageSetup();
				case "ActionHandlerPageView": return new ActionHandlerPageView();
				case "ActionHandlerPrint": return new ActionHandlerPrint();
				case "ActionHandlerReflow": return new ActionHandlerReflow();
				default: return null;
			}
		}
	}

	/// <summary>
	/// Follows a hyperlink.
	/// </summary>
	[C1ClassSerialization(true)]
	public class ActionHandlerLink : ActionHandlerBase
	{
		[XmlElement("Hyperlink")]
		private C1Hyperlink _hyperlink;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionHandlerLink"/> class.
		/// </summary>
		public ActionHandlerLink()
		{
		}

		/// <summary>
		/// Initializes a new handler that follows the hyperlink.
		/// </summary>
		public ActionHandlerLink(C1Hyperlink hyperlink)
		{
			_hyperlink = hyperlink;
		}

		/// <summary>
		/// Gets or sets the hyperlink to follow.
		/// </summary>
		public C1Hyperlink Hyperlink
		{
			get { return _hyperlink; }
			set { _hyperlink = value; }
		}

		internal override string EncodeParams()
		{
			return _hyperlink == null ? string.Empty : _hyperlink.ToMetafileTag();
		}

		internal override void DecodeParams(string parameters)
		{
			_hyperlink = string.IsNullOrEmpty(parameters) ? null : C1Hyperlink.FromMetafileTag(parameters);
		}

		/// <summary>
		/// A page target becomes a go-to-page action (the page worked out from the current page
		/// and the page count, kept within the document), a file target opens the file, and any
		/// other target with a PDF URL opens that URL.
		/// </summary>
		internal override PdfAction ToPdfAction(int currentPageNo, int pageCount)
		{
			if (_hyperlink == null || _hyperlink.LinkTarget == null)
				return null;
			C1LinkTargetPage page = _hyperlink.LinkTarget as C1LinkTargetPage;
			if (page != null)
			{
				int pageNo;
				switch (page.PageJumpType)
				{
					case PageJumpTypeEnum.First: pageNo = 1; break;
					case PageJumpTypeEnum.Last: pageNo = pageCount; break;
					case PageJumpTypeEnum.Next: pageNo = currentPageNo + 1; break;
					case PageJumpTypeEnum.Previous: pageNo = currentPageNo - 1; break;
					case PageJumpTypeEnum.Relative: pageNo = currentPageNo + page.PageNo; break;
					default: pageNo = page.PageNo; break;
				}
				pageNo = Math.Max(1, Math.Min(pageNo, pageCount));
				PdfAction action = new PdfAction(ButtonAction.GotoPage);
				action.PageNo = pageNo;
				return action;
			}
			C1LinkTargetFile file = _hyperlink.LinkTarget as C1LinkTargetFile;
			if (file != null)
				return string.IsNullOrEmpty(file.FileName) ? null : new PdfAction(ButtonAction.OpenFile, file.FileName);
			string url = _hyperlink.PdfURL;
			if (string.IsNullOrEmpty(url))
				return null;
			return new PdfAction(ButtonAction.OpenUrl, url);
		}
	}

	/// <summary>
	/// The base of the handlers that run a command of the viewer.
	/// </summary>
	[C1ClassSerialization(true)]
	public abstract class ActionHandlerViewerCommand : ActionHandlerBase
	{
		/// <summary>
		/// Gets the name of the PDF viewer menu command doing the same.
		/// </summary>
		internal abstract string PdfMenuCommand { get; }

		internal override PdfAction ToPdfAction(int currentPageNo, int pageCount)
		{
			return new PdfAction(ButtonAction.CallMenu, PdfMenuCommand);
		}
	}

	/// <summary>
	/// Opens a document in the viewer.
	/// </summary>
	[C1ClassSerialization(true)]
	public class ActionHandlerFileOpen : ActionHandlerViewerCommand
	{
		internal override string PdfMenuCommand
		{
			get { return "Open"; }
		}
	}

	/// <summary>
	/// Saves the document shown in the viewer.
	/// </summary>
	[C1ClassSerialization(true)]
	public class ActionHandlerFileSave : ActionHandlerViewerCommand
	{
		internal override string PdfMenuCommand
		{
			get { return "SaveAs"; }
		}
	}

	/// <summary>
	/// Goes forward in the viewer's navigation history.
	/// </summary>
	[C1ClassSerialization(true)]
	public class ActionHandlerHistoryNext : ActionHandlerViewerCommand
	{
		internal override string PdfMenuCommand
		{
			get { return "GoForward"; }
		}
	}

	/// <summary>
	/// Goes back in the viewer's navigation history.
	/// </summary>
	[C1ClassSerialization(true)]
	public class ActionHandlerHistoryPrev : ActionHandlerViewerCommand
	{
		internal override string PdfMenuCommand
		{
			get { return "GoBack"; }
		}
	}

	/// <summary>
	/// Shows the page setup dialog of the viewer.
	/// </summary>
	[C1ClassSerialization(true)]
	public class ActionHandlerPageSetup : ActionHandlerViewerCommand
	{
		internal override string PdfMenuCommand
		{
			get { return "PageSetup"; }
		}
	}

	/// <summary>
	/// Prints the document shown in the viewer.
	/// </summary>
	[C1ClassSerialization(true)]
	public class ActionHandlerPrint : ActionHandlerViewerCommand
	{
		internal override string PdfMenuCommand
		{
			get { return "Print"; }
		}
	}

	/// <summary>
	/// Changes the page view of the viewer: moves to another page or changes the zoom.
	/// </summary>
	[C1ClassSerialization(true)]
	public class ActionHandlerPageView : ActionHandlerViewerCommand
	{
		/// <summary>
		/// The page views a viewer can switch to.
		/// </summary>
		public enum PageViewEnum
		{
			FirstPage,
			PrevPage,
			NextPage,
			LastPage,
			ActualSize,
			FitPage,
			FitWidth,
		}

		[XmlAttribute("PageView")]
		[DefaultValue(PageViewEnum.NextPage)]
		private PageViewEnum _pageView = PageViewEnum.NextPage;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionHandlerPageView"/> class.
		/// </summary>
		public ActionHandlerPageView()
		{
		}

		/// <summary>
		/// Initializes a new handler that switches to the page view.
		/// </summary>
		public ActionHandlerPageView(PageViewEnum pageView)
		{
			_pageView = pageView;
		}

		internal override string PdfMenuCommand
		{
			get { return _pageView.ToString(); }
		}

		internal override string EncodeParams()
		{
			return ((int)_pageView).ToString(CultureInfo.InvariantCulture);
		}

		internal override void DecodeParams(string parameters)
		{
			_pageView = (PageViewEnum)int.Parse(parameters, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Regenerates (reflows) the document in the viewer. PDF has no such action, so the handler
	/// is dropped on PDF export.
	/// </summary>
	[C1ClassSerialization(true)]
	public class ActionHandlerReflow : ActionHandlerBase
	{
		internal override PdfAction ToPdfAction(int currentPageNo, int pageCount)
		{
			return null;
		}
	}
}
