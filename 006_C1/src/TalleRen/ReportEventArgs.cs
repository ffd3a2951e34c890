using System;

namespace C1.TalleRen
{
	/// <summary>
	/// ReportEventArgs event arguments for exception and text events.
	/// </summary>
	public class ReportEventArgs : EventArgs
	{
		/// <summary>
		/// The 'Page' argument indicates the 1-based index of the page in which the problem occurred.
		/// </summary>
		public readonly int Page;
		/// <summary>
		/// The 'Section' argument indicates the section in which the problem occurred.
		/// </summary>
		public readonly SectionTypeEnum Section;
		/// <summary>
		/// The 'Exception' argument contains the exception that was generated.
		/// </summary>
		public readonly Exception Exception;
		/// <summary>
		/// The event handler may set the 'Handled' argument to <b>true</b> to indicate that the Exception has been handled, and no further processing is to be done.
		/// </summary>
		public bool Handled;
		/// <summary>
		/// The 'Text' argument represent the rendered text of the current section.
		/// </summary>
		public string Text;
		/// <summary>
		/// A fatal error starts unhandled so the handler must opt in; a non-fatal one starts as
		/// handled. Section keeps its default value here.
		/// </summary>
		internal ReportEventArgs(int page, Exception e, bool fatal)
		{
			Page = page;
			Exception = e;
			Handled = !fatal;
		}
		/// <summary>
		/// The section index is cast straight to SectionTypeEnum, so it must match that enum's
		/// numbering.
		/// </summary>
		internal ReportEventArgs(int page, int section)
		{
			Page = page;
			Section = (SectionTypeEnum)section;
			Exception = null;
			Handled = false;
		}
		internal ReportEventArgs(int page, int section, string text)
		{
			Page = page;
			Section = (SectionTypeEnum)section;
			Exception = null;
			Handled = false;
			Text = text;
		}
		/// <summary>
		/// Page-only events report the Undefined section so handlers can tell them apart from
		/// section events.
		/// </summary>
		internal ReportEventArgs(int page)
		{
			Page = page;
			Section = SectionTypeEnum.Undefined;
			Exception = null;
			Handled = false;
		}
	}
}
