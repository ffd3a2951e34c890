/*
 * Event handler delegates, and the contracts between the report engine and its data and output: a
 * data view with a filter and a sort, an external recordset provider, a cursor-style recordset,
 * and an export filter with report, section, field, page and outline methods.
 */
using System;
using System.Drawing;

namespace C1.TalleRen
{
	public delegate void AddOutlineEntryHandler(object sender, ReportEventArgs e);

	public delegate void DialogEventHandler(object sender, DialogEventArgs e);

	public delegate void ReportEventHandler(object sender, ReportEventArgs e);

	internal interface IC1DataView
	{
		string RowFilter { set; }
		string Sort { set; }
		void Refresh();
	}

	public interface ITalleRenExternalRecordset
	{
		void EditParams();
		ITalleRenRecordset GetRecordset();
		string Caption { get; }
		string Params { get; set; }
	}

	public interface ITalleRenRecordset
	{
		string[] GetFieldNames();
		Type[] GetFieldTypes();
		object GetFieldValue(int fieldIndex);
		bool BOF();
		bool EOF();
		void MoveFirst();
		void MoveLast();
		void MovePrevious();
		void MoveNext();
		/// <summary>
		/// GetBookmark returns an int that SetBookmark takes back, so a position can be saved and
		/// restored around other moves.
		/// </summary>
		int GetBookmark();
		void SetBookmark(int bkmk);
		void ApplyFilter(string filter);
		void ApplySort(string sort);
	}

	internal interface IExportFilter : IDisposable
	{
		bool StartReport(TalleRen report);
		bool StartSection(Section section, double x, double y);
		bool RenderField(Field field, Rectangle rcTwips, string text);
		bool EndSection(Section section);
		bool EndReport();
		bool IsPaged();
		bool NewPage();
		bool UsesImages();
		void StartOverlays();
		void AddOutlineEntry(string text, int level, double x, double y);
	}
}
