/*
 * Collects the straight lines drawn for a spreadsheet export: each XlsLine holds two end points, a
 * width and a color, and XlsLineCollection owns them for one XlsMetaBook. The coordinate-based Add
 * drops lines with negative coordinates, no width or end points closer than 0.17, and shifts both
 * Y values by the book's DownPosition. It merges a line whose ends both match an existing one
 * within 0.17. HasSegment tests whether another segment lies along a line within a tolerance.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Collections;

using C1.C1Excel;
using C1.FenleVel;
using static C1.FenleVel.RenderObject;

namespace C1.FenleVel.Export.Xls
{
	internal class XlsLine
	{
		private PointF	_begin;
		private PointF	_end;
		private float	_width;
		private Color	_color;

		internal XlsMetaBook	_ownerBook;

		/// <summary>
		/// A new line defaults to width 1 and black, the same values the collection's merge treats
		/// as carrying no pen data.
		/// </summary>
		internal XlsLine()
		{
			_width = 1;
			_color = Color.Black;
		}

		#region Public interface

		public PointF BeginPoint
		{
			set
			{
				_begin = value;
			}
			get
			{
				return _begin;
			}
		}
		public PointF EndPoint
		{
			set
			{
				_end = value;
			}
			get
			{
				return _end;
			}
		}
		public float Width
		{
			set
			{
				_width = value;
			}
			get
			{
				return _width;
			}
		}

		public Color Color
		{
			set
			{
				_color = value;
			}
			get
			{
				return _color;
			}
		}

		public bool IsHorizontal
		{
			get
			{
				// Uses exact float equality, so end Y values that differ by any amount make the
				// line not horizontal.
				return (_begin.Y == _end.Y);
			}
		}
		public bool IsVertical
		{
			get
			{
				return (_begin.X == _end.X);
			}
		}
		public bool HasSegment(PointF pt1, PointF pt2, float tolerance)
		{
			return HasSegment(pt1.X, pt1.Y, pt2.X, pt2.Y, tolerance);
		}
		/// <summary>
		/// Matches when the slopes, taken as dx/dy, differ by at most tolerance/10 (or both lines
		/// are horizontal) and both given points lie in this line's bounding box grown by tolerance.
		/// For a horizontal line dy is zero, giving an infinite or NaN slope.
		/// </summary>
		public bool HasSegment(float x1, float y1, float x2, float y2, float tolerance)
		{
			// For a line from (0,0) to (2,4), a is -2 / -4 = 0.5.
			float	a = (_begin.X - _end.X) / (_begin.Y - _end.Y);
			if ((IsHorizontal && y1 == y2) || Math.Abs(a - (x2 - x1) / (y2 - y1)) <= tolerance / 10)
			{
				float	xMax = Math.Max(_begin.X, _end.X)                   + tolerance;
				float	xMin = Math.Min(_begin.X, _end.X)                   - tolerance;
				float	yMax = Math.Max(_begin.Y, _end.Y)                   + tolerance;
				float	yMin = Math.Min(_begin.Y, _end.Y)                   - tolerance;

				// see if endpoints are within the area
				if (xMax >= x1 && xMax >= x2 && x1 >= xMin && x2 >= xMin && yMax >= y1 && yMax >= y2 && y1 >= yMin && y2 >= yMin)
					return true;
			}
			return false;
		}

		public bool IsInside(RectangleF rc, float tolerance)
		{
			return IsInside(rc.X, rc.Y, rc.Width, rc.Height, tolerance);
		}
		public bool IsInside(float x, float y, float width, float height, float tolerance)
		{
			return false;
		}
		#endregion //Public interface

		public override string ToString()
		{
			return base.ToString() + String.Format("XL line [{0},{1}] to [{2},{3}]", _begin.X, _begin.Y, _end.X, _end.Y);
		}
	}

	internal class XlsLineCollection : ICollection
	{
		internal ArrayList	_lines;
		internal XlsMetaBook	_ownerBook;

		/// <summary>
		/// Tolerance for treating two points as the same.
		/// </summary>
		const float	XLDelta = 0.17f;

		internal XlsLineCollection(XlsMetaBook book)
		{
			_lines = new ArrayList();
			_ownerBook = book;
		}

		#region ICollection

		bool ICollection.IsSynchronized
		{
			get
			{
				return _lines.IsSynchronized;
			}
		}
		object ICollection.SyncRoot
		{
			get
			{
				return _lines.SyncRoot;
			}
		}
		void ICollection.CopyTo(Array array, int index)
		{
			_lines.CopyTo(array, index);
		}
		public void CopyTo(XlsLine[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}
		#endregion //ICollection

		#region IEnumerable
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _lines.GetEnumerator();
		}
		#endregion //IEnumerable

		public XlsLine this[int index]
		{
			get 
			{
				return (XlsLine)_lines[index];
			}
		}
		public int Count
		{
			get
			{
				return _lines.Count;
			}
		}

		public XlsLine Add(PointF begin, PointF end, float width, Color clr)
		{
			// Rejects, with null, lines with any negative coordinate, a width of zero or below, or
			// identical end points.
			if (begin.X < 0 || begin.Y < 0 || end.X < 0 || end.Y < 0 || width <= 0 || begin == end)
				return null;

			// Also rejects a line shorter than XLDelta on both axes, such as (1,1) to (1.1,1.1).
			if (Math.Abs(begin.X - end.X) < XLDelta && Math.Abs(begin.Y - end.Y) < XLDelta)
				return null;

			// Only Y shifts by DownPosition, matching how fields are placed.
			begin = new PointF(begin.X * 1f, begin.Y * 1f + _ownerBook.DownPosition);
			end = new PointF(end.X * 1f, end.Y * 1f + _ownerBook.DownPosition);

			XlsLine	f;
			float		x, y;
			// Matching compares begin with begin and end with end, so the same segment given in
			// reverse direction is added as a separate line.
			for (int i = 0; i < _lines.Count; i++)
			{
				f = (XlsLine)_lines[i];
				x = Math.Abs(f.BeginPoint.X - begin.X);
				y = Math.Abs(f.BeginPoint.Y - begin.Y);
				if (x < XLDelta && y < XLDelta)
				{
					x = Math.Abs(f.EndPoint.X - end.X);
					y = Math.Abs(f.EndPoint.Y - end.Y);
					if (x < XLDelta && y < XLDelta)
					{
						// two identical lines,
						// the second one may be used just to carry pen data
						if (width > 1)
							f.Width = width;
						if (clr != Color.Black)
							f.Color = clr;
						return f;
					}
				}
			}

			f = new XlsLine();
			f.BeginPoint = begin;
			f.EndPoint = end;
			f.Width = width;
			f.Color = clr;
			f._ownerBook = _ownerBook;
			_lines.Add(f);
			return f;
		}
		public XlsLine Add(XlsLine sourceLine)
		{
			XlsLine	line = new XlsLine();
			_lines.Add(line);
			return line;
		}
		public void Remove(int index)
		{
			_lines.RemoveAt(index);
		}
		public	void Remove(XlsLine line)
		{
			_lines.Remove(line);
		}
		public void Clear()
		{
			_lines.Clear();
		}
		public bool Contains(XlsLine line)
		{
			if (!_lines.Contains(line))
				return false;
			return true;
		}
	}
}
