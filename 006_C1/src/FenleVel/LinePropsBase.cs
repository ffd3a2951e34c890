using System;
using System.Xml.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// The points of a line or polyline shape, relative to the block of its render object, and the
	/// points they were resolved to when the fragment was laid out.
	/// </summary>
	public abstract class LinePropsBase : ShapeProps
	{
		[XmlElement("Points")]
		private UnitPoint[] _points;
		[XmlElement("ResolvedPoints")]
		private PointD[] _resolvedPoints;

		public override void AssignFrom(ShapeProps source)
		{
			base.AssignFrom(source);
			LinePropsBase prps = source as LinePropsBase;
			if (prps != null)
			{
				_points = prps._points == null ? null : (UnitPoint[])prps._points.Clone();
				_resolvedPoints = prps._resolvedPoints == null ? null : (PointD[])prps._resolvedPoints.Clone();
			}
		}

		/// <summary>
		/// Gets or sets the points of the line.
		/// </summary>
		public UnitPoint[] Points
		{
			get { return _points; }
			set { _points = value; }
		}

		/// <summary>
		/// The points resolved from Points, in the order of Points.
		/// </summary>
		internal PointD[] ResolvedPoints
		{
			get { return _resolvedPoints; }
			set { _resolvedPoints = value; }
		}
	}

	/// <summary>
	/// The points of a polygon or polyline, and whether the last point is joined to the first.
	/// </summary>
	public class PolygonProps : LinePropsBase
	{
		[XmlAttribute("Closed")]
		private bool _closed;

		public PolygonProps()
		{
		}

		public override void AssignFrom(ShapeProps source)
		{
			base.AssignFrom(source);
			PolygonProps prps = source as PolygonProps;
			if (prps != null)
				_closed = prps._closed;
		}

		/// <summary>
		/// Gets or sets whether the polygon is closed (and can be filled) or an open polyline.
		/// </summary>
		public bool Closed
		{
			get { return _closed; }
			set { _closed = value; }
		}
	}
}
