using System.Collections;

namespace C1.C1Excel
{
	/// <summary>
	/// Represents a row (i.e. horizontal bar of cells) in an Excel sheet.
	/// </summary>
	internal class XLRow
	{
		internal XLSheet _sheet;
		/// <summary>
		/// -1 means automatic height; Height never returns a value below -1.
		/// </summary>
		internal int _height = -1;
		internal bool _hidden;
		internal bool _pageBreak;
		internal XLStyle _style;
		internal int _ixfe;
		/// <summary>
		/// Sparse cell list indexed by column, possibly shorter than the column count, or null when
		/// the row has no cells.
		/// </summary>
		internal ArrayList _cells;

		/// <summary>
		/// Initializes a new instance of the <see cref="XLRow"/> class.
		/// </summary>
		public XLRow() { }

		/// <summary>
		/// Gets or sets the <see cref="XLRow"/>'s visible state.
		/// </summary>
		/// <remarks>
		/// <para>Assigning a value of true to this property while the row height is zero resets the height to -1 (autosized).</para>
		/// </remarks>
		public bool Visible
		{
			get { return !_hidden; }
			set
			{
				// A zero-height row made visible would still show nothing, so its height is reset
				// to automatic.
				if (value && _height == 0)
					_height = -1;
				_hidden = !value;
			}
		}
		/// <summary>
		/// Gets or sets the page break state of this <see cref="XLRow"/>.
		/// </summary>
		/// <remarks>
		/// Setting this property to true indicates that a page break should be inserted just after this row during a print run.
		/// </remarks>
		public bool PageBreak
		{
			get { return _pageBreak; }
			set { _pageBreak = value; }
		}
		/// <summary>
		/// Gets or sets this <see cref="XLRow"/>'s height.  
		/// </summary>
		/// <remarks>
		/// <para>If the <see cref="XLRow"/> has been autosized, this property will return a value of -1.</para>
		/// <para>Setting this property to a negative value will indicate the <see cref="XLRow"/> to be autosized.</para>
		/// </remarks>
		public int Height
		{
			get
			{
				if (_height >= 0)
				{
					return _height;
				}
				return -1;
			}
			set { _height = ((value < 0) ? -1 : value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="XLStyle"/> of the <see cref="XLRow"/>.
		/// </summary>
		public XLStyle Style
		{
			get { return _style; }
			set { _style = value; }
		}

		/// <summary>
		/// Gets the <see cref="XLSheet"/> that owns this <see cref="XLRow"/>.
		/// </summary>
		public XLSheet Sheet
		{
			get { return _sheet; }
		}
		/// <summary>
		/// Gets the <see cref="C1XLBook"/> that contains the parent sheet of this <see cref="XLRow"/>.
		/// </summary>
		public C1XLBook Book
		{
			get { return (_sheet == null) ? null : _sheet.Book; }
		}

		/// <summary>
		/// Returns a copy of this <see cref="XLRow"/>.
		/// </summary>
		/// <returns>The copy of this row.</returns>
		internal XLRow Clone()
		{
			// MemberwiseClone shares _cells and _style with the source, so the cell list is
			// rebuilt below; the style stays shared.
			XLRow row = (XLRow)this.MemberwiseClone();
			// The copy is detached until a sheet adopts it.
			row._sheet = null;

			if (_cells != null)
			{
				row._cells = new ArrayList();
				XLCell cell;
				foreach (XLCell c in _cells)
				{
					// Null slots are kept so each cloned cell stays at the same column index.
					if (c == null)
					{
						row._cells.Add(null);
					}
					else
					{
						cell = c.Clone();
						row._cells.Add(cell);
					}
				}				
			}
			return row;
		}
	}
}
