#region Using directives

using C1.FenleVel.Scripting;

#endregion


namespace C1.FenleVel.Export.Xps
{
  /// <summary>
  /// Represents a cookie object to control the style.
  /// </summary>
  internal class XpsStyleCookie
  {
    /// <summary>
    /// Pairs a style with the script context used to resolve it.
    /// </summary>
    public XpsStyleCookie(Style style, IScriptContext context)
    {
      Style = style;
      Context = context;
    }
    public Style Style;
    public IScriptContext Context;
  }
}
