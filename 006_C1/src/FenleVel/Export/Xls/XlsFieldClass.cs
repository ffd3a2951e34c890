/*
 * Holds the cells gathered for a spreadsheet export: each XlsField records a value, its position
 * and size, formatting, borders, colors and an optional row and column, and XlsFieldCollection
 * owns the list of fields for one XlsMetaBook. The collection's Add methods create fields, shift
 * each top by the book's DownPosition, and lower the book's left and top margins. When a new box
 * matches an existing field's position and size within 0.17, Add reuses that field instead of
 * creating one. Sort orders the list with FieldComparer, and SetZOrder reads the book's Fields to
 * place one field above or below all the others.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Collections;
using System.Globalization;

using C1.C1Excel;
using C1.FenleVel;
using static C1.FenleVel.RenderObject;

namespace C1.FenleVel.Export.Xls
{
	/// <summary>
	/// A single positioned box of content; Row and Column start at -1, meaning no cell is assigned,
	/// and GetFieldWithFormat matches on them.
	/// </summary>
	internal class XlsField
	{
		private string	_format;

		private float	_left;
		private float	_top;
		private float	_width;
		private float	_height;
		private int		_zOrder;

		private XlsFieldAlignEnum	_align;

		private XlsBackStyleEnum	_backStyle;
		private XlsBorderStyleEnum	_borderStyle;

		private float	_lineWidth;

		private Color	_backColor;
		private Color	_foreColor;
		private Color	_borderColor;

		private XlsBorderFlags	_borderFlags;

		private float	_marginLeft;
		private float	_marginTop;
		private float	_marginRight;
		private float	_marginBottom;

		private bool	_visible;
		private bool	_wordWrap;
		private string	_hyperlink;
		private string	_bookmark;

		private float	_angle;

		private Font	_font;

		private	int				_row;
		private	int				_col;

		private	XLAlignHorzEnum	_ha;
		private	XLAlignVertEnum	_va;

		private object	_value;
		/// <summary>
		/// Previous value, saved by every Value assignment so that clearing Format can restore it;
		/// it keeps only one step of history.
		/// </summary>
		private object	_safeValue;

		private XlsMetaBook	_ownerBook;

		private object	_tag;

		/// <summary>
		/// Colors start as Transparent, not the black, white and black that IsEmpty tests, so a new
		/// field does not count as empty until SetEmpty is called.
		/// </summary>
		internal XlsField(XlsMetaBook book)
		{
			_ownerBook = book;

			_foreColor = Color.Transparent;
			_backColor = Color.Transparent;
			_borderColor = Color.Transparent;
			_backStyle = XlsBackStyleEnum.Opaque;
			_borderStyle = XlsBorderStyleEnum.Solid;
			_align = XlsFieldAlignEnum.General;
			_ha = XLAlignHorzEnum.Undefined;
			_va = XLAlignVertEnum.Undefined;
			_visible = true;
			_wordWrap = true;
			_row = _col = -1;
		}

		#region Public interface

		public string Text
		{
			get
			{
				string	s = "";
				if (_value == null)		return s;

				if (_value is string)
				{
					s = _value.ToString();
					// Turns every CRLF pair into a single LF, so Text reports one line break per
					// line.
					for (; s.IndexOf("\r\n") > -1; s = s.Replace("\r\n", "\n"));
				}
				else if (_value is double)
				{
					// A "$" anywhere in the format shows a double as currency in the current
					// culture, otherwise as fixed-point; a date (typed by XlsMetaBook) shows in
					// the current culture, other types give an empty string.
					if (Format.IndexOf("$") > -1)
					{
						double	x = (double)_value;
						s = x.ToString("c");
					}
					else
						s = ((double)_value).ToString("f");
				}
				else if (_value is DateTime)
					s = _value.ToString();
				return s;
			}
		}
		public string Format
		{
			get
			{
				// Never returns null, so callers can test Format.Length directly, as
				// GetFieldWithFormat and StyleEqual do.
				if (_format != null)	return _format;
				return "";
			}
			set
			{
				if (_format != value)
				{
					// Clearing the format undoes the last Value assignment: after Value = 5.0
					// replaced "abc", setting Format to "" puts "abc" back and empties _safeValue,
					// so a second clear changes nothing.
					if (value == null || value.Length == 0)
					{
						if (_safeValue != null)
						{
							_value = _safeValue;
							_safeValue = null;
						}
					}

					_format = value;
				}
			}
		}
		public float Left
		{
			set
			{
				_left = value;
			}
			get
			{
				return _left;
			}
		}
		public float Top
		{
			set
			{
				_top = value;
			}
			get
			{
				return _top;
			}
		}
		public float Right
		{
			get
			{
				return _left + _width;
			}
		}
		public float Bottom
		{
			get
			{
				return _top + _height;
			}
		}
		public float Width
		{
			set
			{
				// Negative sizes clamp to zero, so Right and Bottom are never less than Left and
				// Top.
				_width = Math.Max(0, value);
			}
			get
			{
				return _width;
			}
		}
		public float Height
		{
			set
			{
				_height = Math.Max(0, value);
			}
			get
			{
				return _height;
			}
		}
		public XlsFieldAlignEnum Align
		{
			get
			{
				return _align;
			}
			set
			{
				_align = value;
			}
		}
		public int ZOrder
		{
			get
			{
				return _zOrder;
			}
			set
			{
				_zOrder = value;
			}
		}
		/// <summary>
		/// Moves this field just above (top true) or just below every other field in the book. With
		/// other z-orders 2 and 5 and its own 3, top gives 6 and bottom gives 1. With no other
		/// fields it becomes its own z-order plus or minus one, and it does nothing when the field
		/// has no book.
		/// </summary>
		public void SetZOrder(bool top)
		{
			if (_ownerBook == null)
				return;
			int	minZOrder, maxZOrder;

			minZOrder = maxZOrder = _zOrder;
			foreach (XlsField f in _ownerBook.Fields)
			{
				if (!f.Equals(this))
				{
					if (f._zOrder < minZOrder)
						minZOrder = f._zOrder;
					if (f._zOrder > maxZOrder)
						maxZOrder = f._zOrder;
				}
			}
			_zOrder = top ? maxZOrder + 1 : minZOrder - 1;
		}

		public XlsBackStyleEnum BackStyle
		{
			get
			{
				return _backStyle;
			}
			set
			{
				_backStyle = value;
			}
		}
		public Color BackColor
		{
			get 
			{
				return _backColor;
			}
			set
			{
				_backColor = value;
			}
		}
		[System.ComponentModel.DefaultValue(typeof(Color), "Black")]
		public Color ForeColor
		{
			get
			{
				return _foreColor;
			}
			set
			{
				if (_foreColor == value)	return;
				_foreColor = value;
			}
		}

		public XlsBorderStyleEnum BorderStyle
		{
			get
			{
				return _borderStyle;
			}
			set
			{
				_borderStyle = value;
			}
		}
		public float LineWidth
		{
			get
			{
				return _lineWidth;
			}
			set
			{
				_lineWidth = value;
			}
		}
		public Color BorderColor
		{
			get
			{
				return _borderColor;
			}
			set
			{
				_borderColor = value;
			}
		}
		public XlsBorderFlags BorderFlags
		{
			get
			{
				return _borderFlags;
			}
			set
			{
				_borderFlags = value;
			}
		}

		public float MarginLeft
		{
			get
			{
				return _marginLeft;
			}
			set
			{
				_marginLeft = value;
			}
		}
		public float MarginTop
		{
			get
			{
				return _marginTop;
			}
			set
			{
				_marginTop = value;
			}
		}
		public float MarginRight
		{
			get
			{
				return _marginRight;
			}
			set
			{
				_marginRight = value;
			}
		}
		public float MarginBottom
		{
			get
			{
				return _marginBottom;
			}
			set
			{
				_marginBottom = value;
			}
		}

		public bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_visible = value;
			}
		}
		public bool WordWrap
		{
			get
			{
				return _wordWrap;
			}
			set
			{
				_wordWrap = value;
			}
		}
		public float Angle
		{
			get
			{
				// Angle reads as 0 while there is no value, whatever was stored.
				if (Value == null)		return 0;
				return _angle;
			}
			set
			{
				_angle = value;
			}
		}

		public string Hyperlink
		{
			get
			{
				return _hyperlink;
			}
			set
			{
				_hyperlink = value;
			}
		}
		public string Bookmark
		{
			get
			{
				return _bookmark;
			}
			set
			{
				_bookmark = value;
			}
		}
		public Font Font
		{
			get
			{
				return _font;
			}
			set
			{
				_font = value;
			}
		}
		public object Value
		{
			get 
			{
				return _value;
			}
			set
			{
				// Keeps the replaced value for the Format setter to restore.
				_safeValue = _value;
				_value = value;
			}
		}
		public object Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				_tag = value;
			}
		}

		public int Row
		{
			get
			{
				return _row;
			}
			set
			{
					_row = value;
			}
		}
		public int Column
		{
			get
			{
				return _col;
			}
			set
			{
				_col = value;
			}
		}
		public XLAlignHorzEnum AlignHorz
		{
			get
			{
				return _ha;
			}
			set
			{
				_ha = value;
			}
		}
		public XLAlignVertEnum AlignVert
		{
			get
			{
				return _va;
			}
			set
			{
				_va = value;
			}
		}
		#endregion //Public interface

		/// <summary>
		/// Format, font, alignment and position are not checked, so two fields can both be empty
		/// yet differ in those.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return (
					_value == null			&& 
					_foreColor == Color.Black	&&
					_backColor == Color.White	&&
					_borderColor == Color.Black	&&
					_backStyle == XlsBackStyleEnum.Opaque	&&
					_borderStyle == XlsBorderStyleEnum.Solid	);
			}
		}
		public void SetEmpty()
		{
			_value = null;
			_foreColor = Color.Black;
			_backColor = Color.White;
			_borderColor = Color.Black;
			_backStyle = XlsBackStyleEnum.Opaque;
			_borderStyle = XlsBorderStyleEnum.Solid;
		}
		/// <summary>
		/// Compares formatting, not content. Values must share a type or both be null, but their
		/// contents may differ. Formats compare by text, with a null format matching only an empty
		/// one, and the font counts only when this field has one. Colors, styles, hyperlink and
		/// Align must match exactly; margins, word wrap, angle and the cell alignments are not
		/// compared.
		/// </summary>
		public bool StyleEqual(XlsField other)
		{
			if (_value == null && other.Value != null)		return false;
			if (_value != null)
			{
				if (other.Value == null)	return false;
				if (_value.GetType() != other.Value.GetType())	return false;
			}
			if (_format == null && other.Format.Length > 0)	return false;
			if (_format != null)
			{
				if (other.Format == null)	return false;
				if (!_format.Equals(other.Format))	return false;
			}
			if (_font != null)
			{
				if (other.Font == null)		return false;
				if (!_font.Equals(other.Font))	return false;
			}
			if (_foreColor != other.ForeColor)	return false;
			if (_backColor != other.BackColor)	return false;
			if (_borderColor != other.BorderColor)	return false;
			if (_backStyle != other.BackStyle)	return false;
			if (_borderStyle != other.BorderStyle)	return false;
			if (_hyperlink != other.Hyperlink)	return false;
			if (_align != other.Align)	return false;
			return true;
		}

		public override string ToString()
		{
			// Shows Text with the box as left, top, width and height, formatted in the current
			// culture.
			return base.ToString() + String.Format(CultureInfo.CurrentCulture, " ['{0}' at {1},{2},{3},{4}]", Text, Left, Top, Width, Height);
		}


		#region Internal interface

		internal void Render(float x, float y)
		{
			Render(x, y, false);
		}
		private float Render(float x, float y, bool measure)
		{
			return 0;
		}

		#endregion Internal interface
	}

	/// <summary>
	/// Orders fields for Sort: by z-order when their vertical spans overlap, then by top, then by
	/// back style, then by left.
	/// </summary>
	internal class FieldComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			XlsField	f1 = (XlsField)x;
			XlsField	f2 = (XlsField)y;
			int			r = 0;

			// check for z-order only if fields overlap
			bool	overlap = (f1.Top >= f2.Top && f1.Top <= f2.Bottom || f2.Top >= f1.Top && f2.Top <= f1.Bottom);
			if (overlap)
			{
				r = f1.ZOrder - f2.ZOrder;
				if (r != 0)
					return r;
			}

			// Positions compare in hundredths truncated to int: tops 10.004 and 10.000 differ by
			// 0.4, which truncates to 0, so comparison falls through to the next key.
			r = (int)(f1.Top * 100f - f2.Top * 100f);
			if (r != 0)
				return r;

			// to make Excel happy, draw borders first
			r = (int)f2.BackStyle - (int)f1.BackStyle;
			if (r != 0)
				return r;

			r = (int)(f1.Left * 100f - f2.Left * 100f);
			return r;
		}
	}

	internal class XlsFieldCollection : ICollection
	{
		internal ArrayList	_fields;
		internal XlsMetaBook	_ownerBook;

		/// <summary>
		/// Tolerance for treating two positions or sizes as the same box.
		/// </summary>
		const float	XLDelta = 0.17f;

		internal XlsFieldCollection(XlsMetaBook book)
		{
			_fields = new ArrayList();
			_ownerBook = book;
		}

		#region ICollection

		bool ICollection.IsSynchronized
		{
			get
			{
				return _fields.IsSynchronized;
			}
		}
		object ICollection.SyncRoot
		{
			get
			{
				return _fields.SyncRoot;
			}
		}
		void ICollection.CopyTo(Array array, int index)
		{
			_fields.CopyTo(array, index);
		}
		public void CopyTo(XlsField[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}
		#endregion //ICollection

		#region IEnumerable
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _fields.GetEnumerator();
		}
		#endregion //IEnumerable

		public XlsField this[int index]
		{
			get 
			{
				return (XlsField)_fields[index];
			}
		}
		public int Count
		{
			get
			{
				return _fields.Count;
			}
		}

		/// <summary>
		/// Negative sizes are mirrored so the rectangle keeps its area: left 10 with width -4
		/// becomes left 6 with width 4.
		/// </summary>
		public XlsField Add(object obj, float left, float top, float width, float height)
		{
			if (width < 0)
			{
				left += width;
				width = -width;
			}
			if (height < 0)
			{
				top += height;
				height = -height;
			}

			left = left * 1f;
			// Top moves down by the book's DownPosition, while Left stays as given.
			top = top * 1f + _ownerBook.DownPosition;
			width = width * 1f;
			height = height * 1f;

			XlsField	f;
			float		x, y;
			// A box whose left, top, width and height each differ by less than XLDelta from an
			// existing field reuses that field. It replaces the field's value only when obj is not
			// null, and it skips the margin and font updates below.
			for (int i = 0; i < _fields.Count; i++)
			{
				f = (XlsField)_fields[i];
				x = Math.Abs(f.Left - left);
				y = Math.Abs(f.Top - top);
				if (x < XLDelta && y < XLDelta)
				{
					x = Math.Abs(f.Width - width);
					y = Math.Abs(f.Height - height);
					if (x < XLDelta && y < XLDelta)
					{
						// two identical textboxes;
						// the second one may be used as a shadow
						if (obj != null)
							f.Value = obj;
						return f;
					}
				}
			}

			f = new XlsField(_ownerBook);
			f.Value = obj;
			f.Left = left;
			f.Top = top;
			f.Width = width;
			f.Height = height;
			// keep margins updated
			if (left > 0 && left < _ownerBook._marginLeft)
				_ownerBook._marginLeft = (int)left;
			if (top > 0 && top < _ownerBook._marginTop)
				_ownerBook._marginTop = (int)top;
			// Each new field takes the book's font as it is at the time of adding.
			f.Font = _ownerBook.Font;
			_fields.Add(f);
			return f;
		}
		public XlsField Add(object obj, RectangleF rc)
		{
			return Add(obj, rc.Left, rc.Top, rc.Width, rc.Height);
		}
		public XlsField Add(object obj, RectangleF rc, RectangleF clip)
		{
			XlsField	f = Add(obj, rc);
			// Margins measure how far the clip lies inside the box, clamped at 0: a box at 0,0
			// sized 100 by 20 with a clip at 5,2 sized 90 by 16 gets left 5, top 2, right 5 and
			// bottom 2.
			f.MarginLeft = Math.Max(0, clip.Left - rc.Left);
			f.MarginTop = Math.Max(0, clip.Top - rc.Top);
			f.MarginRight = Math.Max(0, rc.Right - clip.Right);
			f.MarginBottom = Math.Max(0, rc.Bottom - clip.Bottom);
			return f;
		}
		public void Remove(int index)
		{
			_fields.RemoveAt(index);
		}
		public	void Remove(XlsField f)
		{
			_fields.Remove(f);
		}
		public void Clear()
		{
			_fields.Clear();
		}
		public bool Contains(XlsField f)
		{
			if (!_fields.Contains(f))
				return false;
			return true;
		}
		public void Sort()
		{
			_fields.Sort(new FieldComparer());
		}
		/// <summary>
		/// Returns the first field in list order at that row and column whose format is not empty,
		/// or null.
		/// </summary>
		public XlsField GetFieldWithFormat(int row, int col)
		{
			foreach (XlsField	f in _fields)
			{
				if (f.Row == row && f.Column == col && f.Format.Length > 0)
					return f;
			}
			// not found
			return null;
		}
	}
}
