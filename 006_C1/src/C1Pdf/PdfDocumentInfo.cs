/*
 * Holds the document information entries and writes them as one Info object. The properties only
 * store values. Write opens the object, adds each text entry only when it has a value, always adds
 * CreationDate, and returns the number BeginObj gave the object.
 */
using System;

namespace C1.C1Pdf
{
	/// <summary>
	/// The document information dictionary (title, author and the rest).
	/// </summary>
	internal class PdfDocumentInfo
	{
		string _title;
		string _author;
		string _subject;
		string _keywords;
		string _creator;
		string _producer;
		DateTime _creationDate;

		internal PdfDocumentInfo()
		{
			// The creation date starts as the local time of construction, so it is written even if
			// no one sets it.
			_creationDate = DateTime.Now;
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}
		public string Author
		{
			get { return _author; }
			set { _author = value; }
		}
		public string Subject
		{
			get { return _subject; }
			set { _subject = value; }
		}
		public string Keywords
		{
			get { return _keywords; }
			set { _keywords = value; }
		}
		public string Creator
		{
			get { return _creator; }
			set { _creator = value; }
		}
		public string Producer
		{
			get { return _producer; }
			set { _producer = value; }
		}
		public DateTime CreationDate
		{
			get { return _creationDate; }
			set { _creationDate = value; }
		}

		/// <summary>
		/// Writes the Info object with the entries that are set; returns its number.
		/// </summary>
		internal int Write(C1PdfDocumentBase doc)
		{
			int id = doc.BeginObj("Info");
			doc.BeginDict();
			WriteText(doc, "Title", _title);
			WriteText(doc, "Author", _author);
			WriteText(doc, "Subject", _subject);
			WriteText(doc, "Keywords", _keywords);
			WriteText(doc, "Creator", _creator);
			WriteText(doc, "Producer", _producer);
			// D:YYYYMMDDHHmmSS followed by the offset from UTC, e.g. +02'00'
			TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(_creationDate);
			// The zone sign comes from the whole offset, and the hours and minutes are written
			// without their sign. An offset of -5:30 gives Hours -5 and Minutes -30, which are
			// written as "-05'30'".
			string date = string.Format("D:{0:yyyyMMddHHmmss}{1}{2:00}'{3:00}'", _creationDate,
				offset < TimeSpan.Zero ? "-" : "+", Math.Abs(offset.Hours), Math.Abs(offset.Minutes));
			doc.AddDictEntry("CreationDate", date, true);
			doc.EndDict();
			doc.EndObj();
			return id;
		}

		static void WriteText(C1PdfDocumentBase doc, string name, string value)
		{
			// Null and empty strings both leave the entry out, so an unset field is never written
			// as an empty value.
			if (!string.IsNullOrEmpty(value))
				doc.AddDictEntry(name, value, true);
		}
	}
}
