/*
 * Renders an input control onto a page by creating a live Windows Forms control, capturing it as
 * an image and drawing that image scaled into the fragment's drawing bounds. Before the image is
 * drawn, InternalDraw writes a binary field record built by BuildAcrofieldInfo into the device
 * context through Win32.GdiComment. That record carries the control's type, style, value and
 * actions along with the drawn output. Auto sizing asks the render object for a pixel size and
 * converts it to document units. Controls that need a parent window to paint are hosted in an
 * off-screen helper form while the image is taken.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using C1.Util.Win;
namespace C1.FenleVel
{
  public class RenderInputFragment : RenderFragment
  {
    #region *******************************************************   Ctor   *********************************************************
    internal RenderInputFragment() : base() { }
    internal RenderInputFragment(RenderObject ro) : base(ro) { }
    #endregion
    
    #region *******************************************   AcrofieldInfo   ************************************************
    /// <summary>
    /// Writes a character count as an int followed by the UTF-16 bytes, so "Ab" becomes 2 and then
    /// four bytes; null and empty both become a lone 0, so a reader cannot tell them apart.
    /// </summary>
    private void WriteString(BinaryWriter bw, string s)
    {
      if (s == null || s.Length <= 0) 
      { 
        bw.Write(0); 
        return; 
      }
      bw.Write(s.Length);
      bw.Write(System.Text.Encoding.Unicode.GetBytes(s));
    } 
    /// <summary>
    /// Fields go out in a fixed order that any reader must match: signature, four edges, field
    /// type, flags, form style, two ARGB colors, font name, size and style, alignment, a zero,
    /// group index, then five length-prefixed strings.
    /// </summary>
    private byte[] BuildAcrofieldInfo(Rectangle bounds)
    {
      byte[] bytes;
      using (MemoryStream ms = new MemoryStream())
      {
        using (BinaryWriter bw = new BinaryWriter(ms))
        {
          bw.Write(2290614277u);  // signature
          // Bounds are stored as the four edges, not as a position plus a size.
          bw.Write(bounds.Left);
          bw.Write(bounds.Top);
          bw.Write(bounds.Right);
          bw.Write(bounds.Bottom);
          bw.Write((int)RenderObject.AcrofieldInfoGetFieldType(this));  // dwFieldType
          bw.Write((int)RenderObject.AcrofieldInfoGetFlags(this));  // dwFlags
          bw.Write((int)Document.FormsStyle); // dwFormStyle

          // Each color passes through ColorUtil.ColorToWinColor and is then stored as a 32-bit
          // ARGB value.
          bw.Write(ColorUtil.ColorToWinColor(RenderObject.Style.GetBackColor(this)).ToArgb());
          bw.Write(ColorUtil.ColorToWinColor(RenderObject.Style.GetTextColor(this)).ToArgb());
      
          WriteString(bw, RenderObject.Style.GetFontName(this));
          bw.Write(RenderObject.Style.GetFontSize(this));
          // Four booleans fold into one FontStyle mask; for example, bold plus italic gives Bold |
          // Italic.
          FontStyle style = FontStyle.Regular;
          if (RenderObject.Style.GetFontBold(this))
            style |= FontStyle.Bold;
          if (RenderObject.Style.GetFontItalic(this))
            style |= FontStyle.Italic;
          if (RenderObject.Style.GetFontUnderline(this))
            style |= FontStyle.Underline;
          if (RenderObject.Style.GetFontStrikeout(this))
            style |= FontStyle.Strikeout;
          bw.Write((int)style);

          bw.Write((int)RenderObject.AcrofieldInfoGetValueAlignment(this));
          bw.Write(0);  // rgKeyName2
          bw.Write(RenderObject.AcrofieldInfoGetGroupIndex(this));  // iRadioButtonGroup
      
          WriteString(bw, RenderObject.AcrofieldInfoGetValue(this));
          WriteString(bw, RenderObject.ToolTip);
          WriteString(bw, RenderObject.AcrofieldInfoGetOtherInfo(this));
          WriteString(bw, RenderObject.Name);
          // Without input actions null is passed, which WriteString stores as a zero length.
          WriteString(bw, RenderObject.HasInputActions ? RenderObject.InputActions.EncodeToString() : null);
        }

        // ToArray is taken after the writer has been disposed, which flushes the writer and closes
        // the stream; ToArray still works on a closed MemoryStream.
        bytes = ms.ToArray();
      }

      return bytes;
    }
    #endregion

    #region ------------------------------------------- public/proetcted -----------------------------------------------

    /// <summary>
    /// Both one-axis queries defer to GetContentAutoSize, so the control's own auto size decides
    /// both axes; the fixed dimension, passed by value, is overwritten only locally.
    /// </summary>
    protected internal override void GetContentAutoWidth(double height, ref double width)
    {
      GetContentAutoSize(ref width, ref height);
    }
    protected internal override void GetContentAutoHeight(double width, ref double height)
    {
      GetContentAutoSize(ref width, ref height);
    }
    protected internal override void GetContentAutoSize(ref double width, ref double height)
    {
      int lWidthPx = 0, lHeightPx = 0;
      // The render object reports the control's preferred size in pixels; the two conversions
      // below turn it into the document's resolved unit using screen DPI and the document's
      // creation DPI.
      RenderObject.GetAutoSize(this, ref lWidthPx, ref lHeightPx);

      width = Utils.ConvertUnits(lWidthPx, UnitTypeEnum.Pixel, Document.ResolvedUnit, GraphicsUtils.ScreenDpiX, Document.CreationDpi);
      height = Utils.ConvertUnits(lHeightPx, UnitTypeEnum.Pixel, Document.ResolvedUnit, GraphicsUtils.ScreenDpiY, Document.CreationDpi);
    }
    /// <summary>
    /// BeginHyperlink is always set; when input controls are not rendered the content is flagged
    /// empty, which matches InternalDraw drawing nothing in that case.
    /// </summary>
    protected override DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
    {
      DrawingFlagsEnum result = DrawingFlagsEnum.BeginHyperlink;
      if (!renderInputControls)
        result |= DrawingFlagsEnum.ContentIsEmpty;
      return result;
    }
    protected override void InternalDraw(Graphics graphics, Rectangle boundsRect, Rectangle drawingBoundsRect, bool renderInputControls, bool renderChildren)
    {
      if (!renderInputControls)
        return;

      // The control is sized in screen pixels, so the drawing bounds are scaled by screen DPI over
      // device DPI; for example, 600 units wide at 600 DPI on a 96 DPI screen gives 96 pixels.
      Size contentSize = new Size(
       Utils.Round(drawingBoundsRect.Width * GraphicsUtils.ScreenDpiX / graphics.DpiX),
       Utils.Round(drawingBoundsRect.Height * GraphicsUtils.ScreenDpiY / graphics.DpiY));

      byte[] acrofieldInfo = BuildAcrofieldInfo(drawingBoundsRect);
      // The HDC is released in finally because the Graphics cannot be used again, including for
      // the image drawing below, while the handle is held.
      IntPtr hdc = graphics.GetHdc();
      try
      {
        Win32.GdiComment(hdc, (uint)acrofieldInfo.Length, acrofieldInfo);
      }
      finally
      {
        graphics.ReleaseHdc();
      }

      // The control exists only for this capture and is disposed once its image has been drawn.
      using (Control control = RenderObject.CreateControl(this))
      {
        IScalableControl sc_control = control as IScalableControl;
        if (sc_control != null)
          sc_control.SetBounds(0, 0, contentSize.Width, contentSize.Height, 1);
        else
          control.SetBounds(0, 0, contentSize.Width, contentSize.Height);
        // Size and font are set before the capture so that the image reflects the fragment's
        // style.
        control.Font = (Font)RenderObject.Style.GetFont(this);


        // Some controls paint only with a parent window, so they are attached to an off-screen
        // form for the capture. They are detached before the form is disposed, because disposing a
        // form also disposes its child controls.
        if (RenderObject.IsControlNeededParentForWmPrint())
        {
          using (FormForWmPrint parent = new FormForWmPrint(contentSize))
          {
            parent.Show();
            control.Parent = parent;
            using (Image img = GraphicsUtils.GetWindowImage(control, System.IntPtr.Zero, false, true, true))
              GraphicsUtils.DrawImage(graphics, img, drawingBoundsRect, s_Align, null, RenderObject.Clip);
            control.Parent = null;
          }
        }
        else
        {
          using (Image image = GraphicsUtils.GetWindowImage(control, System.IntPtr.Zero, false, true, true))
            GraphicsUtils.DrawImage(graphics, image, drawingBoundsRect, s_Align, null, RenderObject.Clip);
        }
      }
    }

    /// <summary>
    /// Narrows the base render object to RenderInputBase with a cast, which throws if the fragment
    /// belongs to another kind of object.
    /// </summary>
    public new RenderInputBase RenderObject
    {
      get { return (RenderInputBase)base.RenderObject; }
    }
    #endregion

    #region ************************************************************** ImageAlign ******************************************
    /// <summary>
    /// Shared alignment for the captured control image, centered both horizontally and vertically.
    /// </summary>
    private static ImageAlign s_Align = new ImageAlign(ImageAlignHorzEnum.Center, ImageAlignVertEnum.Center, true, true, true, false, false);
    #endregion
    /// <summary>
    /// Gives a control a real parent window while its image is taken, placed where it does not show
    /// on the primary screen.
    /// </summary>
    private class FormForWmPrint : Form
    {
      public FormForWmPrint(Size clientSize)
      {
        // A manual start position lets the coordinates passed to SetWindowPos in Show take effect.
        Visible = false;
        ClientSize = clientSize;
        ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.Manual;
        this.BackColor = Color.White;
      }
      /// <summary>
      /// Hides Form.Show. SetWindowPos shows the window at twice the primary screen's width and
      /// height, outside its bounds, without activating it. The non-public Control.SetState is then
      /// invoked with the stored arguments.
      /// </summary>
      public new void Show()
      {
        Win32.SetWindowPos(Handle, IntPtr.Zero,
          System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width * 2, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height * 2,
          Width, Height,
          (uint)(Win32.SWPFLAGS.SWP_NOACTIVATE | Win32.SWPFLAGS.SWP_SHOWWINDOW));

        s_SetStateMethodInfo.Invoke(this, s_SetStateParameters);
      }
      #region static
      static object[] s_SetStateParameters = new object[] { 2, true };
      static MethodInfo s_SetStateMethodInfo;
      /// <summary>
      /// Looks up the non-public Control.SetState(int, bool) once per type by reflection; Show
      /// depends on this lookup having succeeded.
      /// </summary>
      static FormForWmPrint()
      {
        s_SetStateMethodInfo = typeof(Control).GetMethod("SetState", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(int), typeof(bool) }, null);
      }
      #endregion static
    }
  }
}
