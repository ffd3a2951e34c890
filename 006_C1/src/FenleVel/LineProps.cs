using System;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
  /// <summary>
  /// Represents properties used by <see cref="RenderLine"/> object.
  /// </summary>
  public class LineProps : LinePropsBase
  {
    public LineProps()
    {
      // By default the line runs from the block's top-left corner to its bottom-right corner,
      // following the block's size.
      Points = new UnitPoint[] { new UnitPoint(Unit.Empty, Unit.Empty), new UnitPoint(
        new Unit(LengthRef.Predefined.SelfWidth), new Unit(LengthRef.Predefined.SelfHeight)) };
    }
    /// <summary>
    /// Gets or sets the X coordinate of a starting point of the line relatively to block left.
    /// </summary>
    /// <remarks> If the property is an absolute value, it cannot be negative.</remarks>
    public Unit X1
    {
      get { return Points[0].X; }
      set
      {
        // Only absolute, reference and expression lengths are accepted. The check runs before the
        // point changes, so a rejected value leaves it as it was.
        CheckCoord(value.AsUnit, s_PossibleLengthTypes);
        Points[0].X = value;
      }
    }
    /// <summary>
    /// Gets or sets the Y coordinate of a starting point of the line relatively to block top.
    /// </summary>
    /// <remarks> If the property is an absolute value, it cannot be negative.</remarks>
    public Unit Y1
    {
      get { return Points[0].Y; }
      set
      {
        CheckCoord(value.AsUnit, s_PossibleLengthTypes);
        Points[0].Y = value;
      }
    }
    /// <summary>
    /// Gets or sets the X coordinate of an ending point of the line relatively to block left.
    /// </summary>
    /// <remarks> If the property is an absolute value, it cannot be negative.</remarks>
    public Unit X2
    {
      get { return Points[1].X; }
      set
      {
        CheckCoord(value.AsUnit, s_PossibleLengthTypes);
        Points[1].X = value;
      }
    }
    /// <summary>
    /// Gets or sets the Y coordinate of an ending point of the line relatively to block top.
    /// </summary>
    /// <remarks> If the property is an absolute value, it cannot be negative.</remarks>
    public Unit Y2
    {
      get { return Points[1].Y; }
      set
      {
        CheckCoord(value.AsUnit, s_PossibleLengthTypes);
        Points[1].Y = value;
      }
    }
    ///<summary>
    ///Cached types for the CheckCoord method.
    ///</summary>
    static private System.Type[] s_PossibleLengthTypes = new System.Type[] { typeof(LengthAbs), typeof(LengthRef), typeof(LengthExp) };
  }
}
