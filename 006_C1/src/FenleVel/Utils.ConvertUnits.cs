namespace C1.FenleVel
{
  internal static partial class Utils
  {
    /// <summary>
    /// Converts with one DPI for both sides, e.g. pixels of one device to document units.
    /// </summary>
    public static double ConvertUnits(double value, UnitTypeEnum sourceUnit, UnitTypeEnum destUnit, float dpi)
    {
      return ConvertUnits(value, sourceUnit, destUnit, dpi, dpi);
    }

    /// <summary>
    /// Converts a point; X uses the horizontal and Y the vertical DPI of each side.
    /// </summary>
    public static PointD ConvertUnits(PointD value, UnitTypeEnum sourceUnit, UnitTypeEnum destUnit,
      float sourceDpiX, float sourceDpiY, float destDpiX, float destDpiY)
    {
      return new PointD(
        ConvertUnits(value.X, sourceUnit, destUnit, sourceDpiX, destDpiX),
        ConvertUnits(value.Y, sourceUnit, destUnit, sourceDpiY, destDpiY));
    }

    /// <summary>
    /// Converts a rectangle; X and Width use the horizontal, Y and Height the vertical DPI of each side.
    /// </summary>
    public static RectangleD ConvertUnits(RectangleD value, UnitTypeEnum sourceUnit, UnitTypeEnum destUnit,
      float sourceDpiX, float sourceDpiY, float destDpiX, float destDpiY)
    {
      return new RectangleD(
        ConvertUnits(value.X, sourceUnit, destUnit, sourceDpiX, destDpiX),
        ConvertUnits(value.Y, sourceUnit, destUnit, sourceDpiY, destDpiY),
        ConvertUnits(value.Width, sourceUnit, destUnit, sourceDpiX, destDpiX),
        ConvertUnits(value.Height, sourceUnit, destUnit, sourceDpiY, destDpiY));
    }
  }
}
