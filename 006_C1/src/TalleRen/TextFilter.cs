using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using C1.FenleVel;

namespace C1.TalleRen
{
	/// <summary>
	/// Filter that generates plain text output.
	/// </summary>
	/// <remarks>
	/// The text of each field is placed on a character grid of 12 columns and 6 lines to the
	/// inch, at the field's position on the page. Paged output separates pages with a form feed;
	/// with <see cref="Paged"/> set to false the report is written as one continuous page.
	/// </remarks>
	public class TextFilter : ExportFilter
	{
		/// <summary>Width of a character cell, in twips (12 characters per inch).</summary>
		internal const int CellWidth = 120;
		/// <summary>Height of a line, in twips (6 lines per inch).</summary>
		internal const int CellHeight = 240;

		TalleRen _ownerReport;
		ExportStream _exportStream;
		StreamWriter _sw;
		bool _paged;
		double _marginLeft;
		double _marginTop;
		// lines of the current page, each growing to the right as needed
		ArrayList _lines;
		// the pages, written when the report ends, once the page counts are known
		ArrayList _pages;
		// fields whose text holds a page count (page, field, rectangle, text), placed when the
		// report ends on the text they end with
		ArrayList _pending;

		/// <summary>
		/// Create a TextFilter given a file name.
		/// </summary>
		/// <param name="fileName">File to save the text to.</param>
		public TextFilter(string fileName)
		{
			_exportStream = new ExportStream(fileName);
			_paged = true;
		}

		/// <summary>
		/// Create a TextFilter given a stream.
		/// </summary>
		/// <param name="stream">Stream to save the text to.</param>
		public TextFilter(Stream stream)
		{
			_exportStream = new ExportStream(stream);
			_paged = true;
		}

		/// <summary>
		/// Gets or sets whether the text is broken into pages (separated by form feeds). Set it
		/// before the report is rendered.
		/// </summary>
		public bool Paged
		{
			get { return _paged; }
			set { if (!_disposed) _paged = value; }
		}

		#region Overrides

		public override void StartReport(TalleRen report)
		{
			// options can no longer change
			_disposed = true;
			_ownerReport = report;
			Layout layout = report.Layout;
			_marginLeft = layout.MarginLeft;
			_marginTop = layout.MarginTop;
			_sw = _exportStream.GetStreamWriter();
			_lines = new ArrayList();
			_pages = new ArrayList();
			_pages.Add(_lines);
			_pending = new ArrayList();
		}

		public override bool IsPaged()
		{
			return _paged;
		}

		public override bool UsesImages()
		{
			return false;
		}

		public override void RenderField(Field field, Rectangle rc, string text, Image img)
		{
			if (_sw == null || text == null || text.Length == 0)
				return;
			if (field.RTF)
				text = RtfUtil.RtfToPlainText(text);
			if (text.IndexOf(ReportScript.STR_PAGESTAG) >= 0)
				_pending.Add(new object[] { _lines, field, rc, text });
			else
				PutText(field, rc, text);
		}

		public override void NewPage()
		{
			if (_sw == null || !_paged)
				return;
			_lines = new ArrayList();
			_pages.Add(_lines);
		}

		public override void StartOverlays()
		{
			// the page counts are known now: the report ends and its fields that show them are placed
			EndReport();
		}

		public override void EndReport()
		{
			if (_sw == null)
				return;
			Layout layout = _ownerReport.GetLayout();
			foreach (object[] p in _pending)
			{
				string text = (string)p[3];
				foreach (string key in layout.OverlayReplacements.Keys)
					text = text.Replace(key, (string)layout.OverlayReplacements[key]);
				_lines = (ArrayList)p[0];
				PutText((Field)p[1], (Rectangle)p[2], text);
			}
			for (int i = 0; i < _pages.Count; i++)
			{
				if (i > 0)
					_sw.Write('\f');
				foreach (StringBuilder line in (ArrayList)_pages[i])
					_sw.WriteLine(line.ToString().TrimEnd());
			}
			_sw.Flush();
			_exportStream.Close(layout.OverlayReplacements);
			_sw = null;
		}

		public override void Dispose()
		{
			EndReport();
		}

		#endregion

		#region Implementation

		// write the field's text into the grid, wrapped and aligned within the field's cells
		void PutText(Field field, Rectangle rc, string text)
		{
			int col = Math.Max(0, (int)Math.Round((rc.X - _marginLeft) / CellWidth));
			int row = Math.Max(0, (int)Math.Round((rc.Y - _marginTop) / CellHeight));
			int cols = Math.Max(1, (int)Math.Round((double)rc.Width / CellWidth));
			int rows = Math.Max(1, (int)Math.Round((double)rc.Height / CellHeight));

			// break into lines that fit the width
			ArrayList lines = new ArrayList();
			foreach (string para in text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
			{
				string p = para.Replace('\t', ' ');
				if (!field.WordWrap)
				{
					lines.Add(p.Length > cols ? p.Substring(0, cols) : p);
					continue;
				}
				while (p.Length > cols)
				{
					int brk = p.LastIndexOf(' ', cols);
					if (brk <= 0)
						brk = cols;
					lines.Add(p.Substring(0, brk).TrimEnd());
					p = p.Substring(brk).TrimStart();
				}
				lines.Add(p);
			}
			if (lines.Count > rows)
				lines.RemoveRange(rows, lines.Count - rows);

			// alignment within the field; General puts numbers on the right
			AlignHorzEnum horz;
			AlignVertEnum vert;
			TalleRenUtils.GetTextAlignment(field.Align, text, out horz, out vert);
			if (vert == AlignVertEnum.Bottom)
				row += rows - lines.Count;
			else if (vert == AlignVertEnum.Center)
				row += (rows - lines.Count) / 2;

			for (int i = 0; i < lines.Count; i++)
			{
				string line = (string)lines[i];
				int x = col;
				if (horz == AlignHorzEnum.Center)
					x += (cols - line.Length) / 2;
				else if (horz == AlignHorzEnum.Right)
					x += cols - line.Length;
				PutLine(row + i, x, line);
			}
		}

		void PutLine(int row, int col, string s)
		{
			while (_lines.Count <= row)
				_lines.Add(new StringBuilder());
			StringBuilder line = (StringBuilder)_lines[row];
			if (line.Length < col + s.Length)
				line.Append(' ', col + s.Length - line.Length);
			for (int i = 0; i < s.Length; i++)
				line[col + i] = s[i];
		}

		#endregion
	}
}
