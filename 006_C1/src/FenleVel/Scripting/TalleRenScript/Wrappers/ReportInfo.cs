/*
 * Lets scripts read and change the report document's metadata (author, title, subject, keywords
 * and creator) through its DocumentInfo, which is fetched again on every access so it follows the
 * report's current document.
 */
using C1.TalleRen;
using System.Reflection;
using C1.FenleVel;

namespace C1.FenleVel.Scripting.TalleRenScript.Wrappers
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class ReportInfo
	{
		internal TalleRen Report;

		internal ReportInfo(TalleRen report)
		{
			Report = report;
		}

		DocumentInfo DocumentInfo
		{
			get
			{
				return Report.Document.DocumentInfo;
			}
		}

		public string Author
		{
			get
			{
				return DocumentInfo.Author;
			}
			set
			{
				DocumentInfo.Author = value;
			}
		}

		public string Title
		{
			get
			{
				return DocumentInfo.Title;
			}
			set
			{
				DocumentInfo.Title = value;
			}
		}

		public string Subject
		{
			get
			{
				return DocumentInfo.Subject;
			}
			set
			{
				DocumentInfo.Subject = value;
			}
		}

		public string Keywords
		{
			get
			{
				// Keywords pass as one text, converted by the document info's own text helpers in
				// both directions.
				return DocumentInfo.GetKeywordsAsText();
			}
			set
			{
				DocumentInfo.SetKeywordsAsText(value);
			}
		}

		public string Creator
		{
			get
			{
				return DocumentInfo.Creator;
			}
			set
			{
				DocumentInfo.Creator = value;
			}
		}

		public void Clear()
		{
			// Clear empties each field, with keywords set to an empty array.
			DocumentInfo.Author = string.Empty;
			DocumentInfo.Title = string.Empty;
			DocumentInfo.Subject = string.Empty;
			DocumentInfo.Keywords = new string[] { };
			DocumentInfo.Creator = string.Empty;
		}

		public override string ToString()
		{
			// An empty title displays the shared None string instead.
			return Title.Length > 0 ? Title : C1.FenleVel.Strings.None;
		}
	}
}
