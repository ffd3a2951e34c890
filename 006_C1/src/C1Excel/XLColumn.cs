using System;

namespace C1.C1Excel
{
	/// <summary>
	/// Represents a column (i.e. vertical bar of cells) in an Excel sheet.
	/// </summary>
	internal class XLColumn
	{
		internal XLSheet _sheet;
		/// <summary>
		/// Raw width in 1/256 character units, -1 for default; the Width property converts to
		/// twips.
		/// </summary>
		internal int _width = -1;
		internal bool _hidden;
		internal bool _pageBreak;
		internal XLStyle _style;
		internal int _ixfe;

		/// <summary>
		/// Initializes a new instance of the <see cref="XLColumn"/> class.
		/// </summary>
		public XLColumn() { }

		/// <summary>
		/// Gets or sets the <see cref="XLColumn"/>'s visible state.
		/// </summary>
		/// <remarks>
		/// <para>If the user sets a value of true to this property when the width is set to 0, the width will be automatically restored (to -1, the default width).</para>
		/// </remarks>
		public bool Visible
		{
			get { return !_hidden; }
			set
			{
				if (value && _width == 0)
					_width = -1;
				_hidden = !value;
			}
		}
		/// <summary>
		/// Gets or sets the page break state of the column.
		/// </summary>
		/// <remarks>
		/// Setting this property to true indicates that a page break should be inserted just after this column during a print run.
		/// </remarks>
		public bool PageBreak
		{
			get { return _pageBreak; }
			set { _pageBreak = value; }
		}
		/// <summary>
		/// Gets or sets the column width.
		/// </summary>
		/// <remarks>
		/// <para>If the column width has been autosized, the property will return a value of -1.  Otherwise, it'll return a width value in <strong>twips</strong> (a twip is a measure equal to 1/1440 of inches).</para>
		/// <para>Setting this property to -1 (the default value) will tell Excel to autosize the columns, and this will be done automatically when the sheet is loaded in Excel.</para>
		/// </remarks>
		public int Width
		{
			get
			{
				if (_width >= 0 && Book != null)
				{
					// Converts raw units to twips: with TwipsPerChar of 120, a raw 2560 gives 2560
					// * 120 / 256 = 1200 twips.
					double val = (_width * Book.TwipsPerChar / 256f);
					return (int)Math.Round(val, 0);
				}
				return -1;
			}
			set
			{
				// A column not yet in a sheet has no book to convert with, so any width set before
				// insertion is stored as -1 and lost.
				_width = ((value < 0) || Book == null) ? 
					-1 : 
					(int)Math.Round(value * 256f / Book.TwipsPerChar, 0);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="XLStyle"/> of the column.
		/// </summary>
		public XLStyle Style
		{
			get { return _style; }
			set { _style = value; }
		}

		/// <summary>
		/// Gets the <see cref="XLSheet"/> that contains this <see cref="XLColumn"/>.
		/// </summary>
		public XLSheet Sheet
		{
			get { return _sheet; }
		}
		/// <summary>
		/// Gets the <see cref="C1XLBook"/> that contains the <see cref="XLSheet"/> with this <see cref="XLColumn"/>.
		/// </summary>
		public C1XLBook Book
		{
			get { return (_sheet == null) ? null : _sheet.Book; }
		}

		/// <summary>
		/// Returns a copy of this instance.
		/// </summary>
		/// <returns>The copy of the instance.</returns>
		internal XLColumn Clone()
		{
			// The copy shares _style with the source and is detached from any sheet.
			XLColumn col = (XLColumn)this.MemberwiseClone();
			col._sheet = null;
			return col;
		}
	}
}
