/*
 * Provides stateless geometry helpers for System.Drawing values: centering a size in a rectangle,
 * picking corners, scaling by zoom factors, building rectangles from two corners, rounding points
 * and swapping size axes. Each method returns a new value.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace C1.FenleVel
{
 // helper geometry functions for System.Drawing rectangles, points and sizes:
 [EditorBrowsable(EditorBrowsableState.Never)]
 public static class DrawingUtil
 {
  public static Rectangle CenterRect(Size inner, Rectangle outer)
  {
   // Integer division truncates: an inner 10x10 in (0,0,25,25) gives (7,7,10,10); an inner size
   // larger than the outer one gives negative offsets.
   return new Rectangle(outer.X + (outer.Width - inner.Width) / 2,
    outer.Y + (outer.Height - inner.Height) / 2, inner.Width, inner.Height);
  }

  public static RectangleF CenterRect(SizeF inner, RectangleF outer)
  {
   return new RectangleF(outer.X + (outer.Width - inner.Width) / 2f,
    outer.Y + (outer.Height - inner.Height) / 2,
    inner.Width, inner.Height);
  }

  public static Point RectCorner(Rectangle r, int corner)
  {
   // Corners run clockwise from the top-left with y growing downward: 0 top-left, 1 top-right, 2
   // bottom-right, 3 bottom-left; any other value throws ArgumentException.
   switch (corner)
   {
    case 0:
     return r.Location;
    case 1:
     return new Point(r.X + r.Width, r.Y);
    case 2:
     return new Point(r.X + r.Width, r.Y + r.Height);
    case 3:
     return new Point(r.X, r.Y + r.Height);
    default:
     throw new ArgumentException();
   }
  }

  public static RectangleF RectangleToRectangleF(Rectangle r)
  {
   return new RectangleF(r.X, r.Y, r.Width, r.Height);
  }

  public static RectangleF ZoomRect(Rectangle r, double zoomFactor)
  {
   // The origin is scaled too, so the rectangle moves as well as grows: (10,20,30,40) at 1.5 gives
   // (15,30,45,60).
   return new RectangleF((float)(r.X * zoomFactor),
    (float)(r.Y * zoomFactor),
    (float)(r.Width * zoomFactor),
    (float)(r.Height * zoomFactor));
  }

  public static RectangleF ZoomRect(RectangleF r, double zoomFactor)
  {
   return new RectangleF((float)(r.X * zoomFactor),
    (float)(r.Y * zoomFactor),
    (float)(r.Width * zoomFactor),
    (float)(r.Height * zoomFactor));
  }

  public static RectangleF ZoomRect(RectangleF r, double zoomX, double zoomY)
  {
   return new RectangleF((float)(r.X * zoomX),
    (float)(r.Y * zoomY),
    (float)(r.Width * zoomX),
    (float)(r.Height * zoomY));
  }

  public static SizeF ZoomSize(SizeF s, double zoomFactor)
  {
   return new SizeF((float)(s.Width * zoomFactor),
    (float)(s.Height * zoomFactor));
  }

  public static SizeF ZoomSize(SizeF s, double zoomX, double zoomY)
  {
   return new SizeF((float)(s.Width * zoomX),
    (float)(s.Height * zoomY));
  }

  public static Point PointFToPoint(PointF p)
  {
   // Math.Round uses banker's rounding by default: 2.5 becomes 2 and 3.5 becomes 4.
   return new Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
  }

  public static Rectangle RectFromCorners(Point p1, Point p2)
  {
   // Accepts any two opposite corners: (5,1) and (2,4) give (2,1,3,3).
   return new Rectangle(
    new Point(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y)),
    new Size(Math.Abs(p2.X - p1.X), Math.Abs(p2.Y - p1.Y)));
  }

  public static RectangleF RectFromCorners(PointF p1, PointF p2)
  {
   return new RectangleF(
    new PointF(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y)),
    new SizeF(Math.Abs(p2.X - p1.X), Math.Abs(p2.Y - p1.Y)));
  }

  public static SizeF RotateSize(SizeF s)
  {
   // SizeF is a struct, so the caller's value is untouched and a swapped copy is returned.
   float t = s.Width;
   s.Width = s.Height;
   s.Height = t;
   return s;
  }
 }
}
