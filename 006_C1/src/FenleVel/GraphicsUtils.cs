/*
 * Collects static GDI and GDI+ helpers for rendering: metafile conversion to and from bytes, image
 * saving, sizing, alignment and tiled drawing, rounded outlines as paths or regions, WM_PRINT
 * snapshots of controls and windows, a small wrapper over a raw device context, and pixel-level
 * image comparison. The static constructor caches screen DPI and reflection handles for non-public
 * framework members. Those DPI values feed font, image and metafile size conversions, and
 * RecalcScreenDpi refreshes them. Metafile saving runs from WriteMetafileToFile through
 * WriteMetafileToStream into WriteMetafileToMemory, and image drawing runs GetImageSize,
 * AlignImage (which calls AlignDir per axis), then DrawImage.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using C1.FenleVel.Debug;
using C1.FenleVel.Scripting;
using C1.Util.Win;
using Point=System.Drawing.Point;
using Size=System.Drawing.Size;
using FontStyle=System.Drawing.FontStyle;

#pragma warning disable 1591

namespace C1.FenleVel
{
	#region ** GraphicsUtils
  /// <summary>
  /// All state is in static fields filled once by the static constructor, so display changes are
  /// seen only after RecalcScreenDpi is called.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static class GraphicsUtils
  {
    #region ** fields

    /// <summary>
    /// Physical DPI per axis, from device capabilities in GetScreenDpi. GetMetafileInfo compares a
    /// metafile's resolution with these values to decide whether it was recorded for the screen.
    /// </summary>
    static float _realDpiX;
    static float _realDpiY;
    /// <summary>
    /// Logical DPI of the screen Graphics. ToLogFont uses it for font height, GetFontMetric as the
    /// source DPI, and GetWindowImage as the bitmap resolution. GetMetafileInfo uses it as the
    /// reference DPI for screen metafiles.
    /// </summary>
    static float _screenDpiX;
    static float _screenDpiY;
    /// <summary>
    /// Reflection handles for Control.GetStyle and Control.SetStyle, used by PrepareControlWmPrint
    /// and UnPrepareControlWmPrint to read and change control styles.
    /// </summary>
    static MethodInfo s_GetStyleMethodInfo;
    static MethodInfo s_SetStyleMethodInfo;
    /// <summary>
    /// Handle for the non-public ImageFormat.FindEncoder. SaveImageToStream uses it to check
    /// whether an encoder exists before saving.
    /// </summary>
    static MethodInfo s_FindEncoderMethodInfo;
    /// <summary>
    /// Private flag of LinearGradientBrush that records whether InterpolationColors was set.
    /// RecreateLinearGradientBrush copies InterpolationColors only when this flag is true.
    /// </summary>
    static FieldInfo s_InterpolationColorsWasSetInfo;
    #endregion ** fields

    #region ** constructor

    /// <summary>
    /// Runs once, before the first use of any member. The screen DPI is read first. The reflection
    /// lookups then match members by name and by exact parameter lists, so the intended overload is
    /// found.
    /// </summary>
    static GraphicsUtils()
    {
      GetScreenDpi(out _screenDpiX, out _screenDpiY, out _realDpiX, out _realDpiY);

      // Both Public and NonPublic instance flags are passed, and the Type arrays pin the
      // GetStyle(ControlStyles) and SetStyle(ControlStyles, bool) signatures.
      s_GetStyleMethodInfo = typeof(Control).GetMethod("GetStyle", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(ControlStyles) }, null);
      s_SetStyleMethodInfo = typeof(Control).GetMethod("SetStyle", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(ControlStyles), typeof(bool) }, null);
      // An empty Type array selects the parameterless FindEncoder overload.
      s_FindEncoderMethodInfo = typeof(ImageFormat).GetMethod("FindEncoder", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { }, null);
      s_InterpolationColorsWasSetInfo = typeof(LinearGradientBrush).GetField("interpolationColorsWasSet", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
    }

    #endregion ** constructor

    #region ** internal methods

    /// <summary>
    /// Copies the four channels of the WPF color one to one, so alpha is kept. For example, ARGB
    /// (128, 255, 0, 0) stays a half-transparent red.
    /// </summary>
    internal static Color ConvertColor(System.Windows.Media.Color source)
    {
      return Color.FromArgb(source.A, source.R, source.G, source.B);
    }
    /// <summary>
    /// Reads the cached private field by reflection and unboxes the result to bool.
    /// </summary>
    internal static bool IsLinearGradientBrushHasInterpolationColors(LinearGradientBrush brush)
    {
      return (bool)s_InterpolationColorsWasSetInfo.GetValue(brush);
    }
    #endregion ** internal methods

    #region ** public methods ( metafile support )

    /// <summary>
    /// Restores a metafile from a byte array.
    /// </summary>
    /// <param name="imageData">Byte array containing metafile image data.</param>
    /// <returns>The <see cref="System.Drawing.Imaging.Metafile"/> restored.</returns>
    public static Metafile ReadMetafileFromMemory(byte[] imageData)
    {
      // try to create almost as is
      IntPtr hMF = Win32.SetEnhMetaFileBits((uint)imageData.Length, imageData);
      // A non-zero handle means the bytes were accepted as enhanced metafile data. The second
      // constructor argument true gives the handle to the Metafile, which deletes it when
      // disposed.
      if (hMF != IntPtr.Zero)
      {
        return new Metafile(hMF, true);
      }
      
      // failed, restore from memory stream
      MemoryStream ms = new MemoryStream();
      // The stream is filled and then rewound to position 0, so the Metafile constructor reads
      // from the first byte. This path handles data that SetEnhMetaFileBits did not accept.
      ms.Write(imageData, 0, imageData.Length);
      ms.Seek(0, SeekOrigin.Begin);
      try
      {
        return new Metafile(ms);
      }
      catch
      {
        // Any parse failure returns null instead of throwing, so callers must check the result.
        return null;
      }
    }

    /// <summary>
    /// Saves a metafile to a byte array.
    /// </summary>
    /// <param name="metafile">The <see cref="System.Drawing.Imaging.Metafile"/> to save.</param>
    /// <returns>The byte array.</returns>
    /// <remarks>
    /// Due to the nasty bug in Win32 API, the following <c>metafile.Save(...)</c> would damage text strings (truncate them) 
    /// in GDI+ text commands if the copy of metafile in memory is not disposed.
    /// </remarks>
    public static byte[] WriteMetafileToMemory(Metafile metafile)
    {
      // workaround the bug in Metafile.Save ( truncate GDI+ text strings if this metafile copy in memory is not disposed)
      using (Metafile mf = (Metafile)metafile.Clone())
      {
        // The header decides the branch. WMF data gets a header written in front of its bits. EMF
        // or EMF+ data is returned as raw bits. Any other kind returns null.
        MetafileHeader header = mf.GetMetafileHeader();
        
        if (header.IsWmf())
        {
          // Width, height and vertical resolution are read before GetHenhmetafile. After that call
          // the clone can no longer serve as an image.
          int width = mf.Width;
          int height = mf.Height;
          float dpi = mf.VerticalResolution;
          IntPtr enhMetafile = mf.GetHenhmetafile();
          // The first call passes size 0 and a null buffer, which only asks for the byte count. A
          // count of zero skips to the null return below.
          uint size = Win32.GetMetaFileBitsEx(enhMetafile, 0, IntPtr.Zero);
          if (size > 0)
          {
            // The header stores the clone's pixel size as Right and Bottom and its vertical DPI as
            // Inch. The short casts keep only the low 16 bits, so a width of 40000 would be stored
            // as -25536.
            Win32.WMF_SPECIAL_HEADER wmfHeader = new Win32.WMF_SPECIAL_HEADER();
            wmfHeader.Key = 0x9AC6CDD7;
            wmfHeader.Handle = 0;
            wmfHeader.Left = 0;
            wmfHeader.Top = 0;
            wmfHeader.Right = (short)width;
            wmfHeader.Bottom = (short)height;
            wmfHeader.Inch = (ushort)dpi;
            wmfHeader.Reserved = 0;
            // Calculate Checksum.
            wmfHeader.Checksum = 0;
            // The checksum is the XOR of every 16-bit word written before it. Key and Reserved are
            // each split into a low half and a high half. Here Handle, Left, Top and Reserved are
            // 0, so it reduces to the two key halves XOR Right XOR Bottom XOR Inch. For Right 100,
            // Bottom 50 and Inch 96, that part is 100^50^96 = 54, which is then XORed with the key
            // halves.
            wmfHeader.Checksum ^= (ushort)((wmfHeader.Key & 0x0000FFFF));
            wmfHeader.Checksum ^= (ushort)((wmfHeader.Key & 0xFFFF0000) >> 16);
            wmfHeader.Checksum ^= (ushort)(wmfHeader.Handle);
            wmfHeader.Checksum ^= (ushort)(wmfHeader.Left);
            wmfHeader.Checksum ^= (ushort)(wmfHeader.Top);
            wmfHeader.Checksum ^= (ushort)(wmfHeader.Right);
            wmfHeader.Checksum ^= (ushort)(wmfHeader.Bottom);
            wmfHeader.Checksum ^= (ushort)(wmfHeader.Inch);
            wmfHeader.Checksum ^= (ushort)((wmfHeader.Reserved & 0x0000FFFF));
            wmfHeader.Checksum ^= (ushort)((wmfHeader.Reserved & 0xFFFF0000) >> 16);

            // The second call copies the bits into a buffer of the size reported earlier. The
            // handle is released once the copy is made.
            byte[] buffer = new byte[size];
            Win32.GetMetaFileBitsEx(enhMetafile, size, buffer);
            Win32.DeleteMetaFile(enhMetafile);
            // BinaryWriter writes each header field little-endian, in the order shown, and then
            // appends the metafile bits. ms.ToArray returns the whole content whatever the stream
            // position.
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter re = new BinaryWriter(ms))
            {
              re.Write(wmfHeader.Key);
              re.Write(wmfHeader.Handle);
              re.Write(wmfHeader.Left);
              re.Write(wmfHeader.Top);
              re.Write(wmfHeader.Right);
              re.Write(wmfHeader.Bottom);
              re.Write(wmfHeader.Inch);
              re.Write(wmfHeader.Reserved);
              re.Write(wmfHeader.Checksum);
              re.Write(buffer, 0, buffer.Length);
              return ms.ToArray();
            }
          }

          // Reached only when the size query returned zero.
          return null;
        }

        // EMF and EMF+ data use the same two-call pattern: a size query, then a copy into the
        // buffer. No extra header is added.
        if (header.IsEmfOrEmfPlus())
        {
          IntPtr enhMetafile = mf.GetHenhmetafile();
          uint size = Win32.GetEnhMetaFileBits(enhMetafile, 0, IntPtr.Zero);
          if (size > 0)
          {
            byte[] buffer = new byte[size];
            Win32.GetEnhMetaFileBits(enhMetafile, size, buffer);
            // Only the handle is freed here. The clone is still disposed by the using block around
            // both branches.
            Win32.DeleteEnhMetaFile(enhMetafile);
            return buffer;
          }

          return null;
        }

        // Any other metafile kind returns null, which WriteMetafileToStream turns into false.
        return null;

      }
    }

    /// <summary>
    /// Saves a metafile to a stream.
    /// </summary>
    /// <param name="metafile">The <see cref="System.Drawing.Imaging.Metafile"/> to save.</param>
    /// <param name="stream">The <see cref="System.IO.Stream"/> to save to.</param>
    /// <returns>Whether the save operation is successful.</returns>
    /// <remarks>
    /// <para>This is a workaround for problem with <c>Metafile.Save(stream)</c> method:
    /// if the rendering hints are set (for example, <see cref="TextRenderingHint">TextRenderingHint</see>),
    /// the saved image would not be readable in other applications(Word, Acrobat Reader, another instance of Windows Forms).</para>
    /// </remarks>
    public static bool WriteMetafileToStream(Metafile metafile, Stream stream)
    {
      // The whole metafile is serialized to bytes first, so nothing is written to the stream when
      // serialization fails.
      byte[] mfBytes = GraphicsUtils.WriteMetafileToMemory(metafile);
      if (mfBytes == null)
      {
        return false;
      }

      // Writes at the stream's current position. The stream is neither rewound, flushed nor closed
      // here.
      stream.Write(mfBytes, 0, mfBytes.Length);
      return true;
    }

    /// <summary>
    /// Saves a metafile to a file.
    /// </summary>
    /// <param name="metafile">The <see cref="System.Drawing.Imaging.Metafile"/> to save.</param>
    /// <param name="fileName">The file name.</param>
    /// <returns>Whether the save operation is successful.</returns>
    /// <remarks>
    /// See <see cref="WriteMetafileToStream">WriteMetafileToStream</see> for details.
    /// </remarks>
    public static bool WriteMetafileToFile(Metafile metafile, string fileName)
    {
      // FileMode.Create truncates an existing file. If serialization fails, the file is still
      // created and left empty, and false is returned.
      using (FileStream fs = new FileStream(fileName, FileMode.Create))
      {
        return WriteMetafileToStream(metafile, fs);
      }
    }

    #endregion ** public methods

    #region ** public methods

    /// <summary>
    /// Saves an image to a stream in the specified format.
    /// </summary>
    /// <param name="image">The <see cref="System.Drawing.Image"/> to save.</param>
    /// <param name="imageFormat">Format in which the image will be saved.</param>
    /// <returns>The <see cref="System.IO.MemoryStream"/> with the content of the saved file or <c>null</c> in case of failure.</returns>
    /// <remarks>
    /// <para>This method will use special case and save <see cref="System.Drawing.Imaging.Metafile"/> as metafile.</para>
    /// </remarks>
    public static MemoryStream SaveImageToStream(Image image, ImageFormat imageFormat)
    {
      // Keeps metafiles in vector form by passing keepAsMetafile as true.
      return SaveImageToStream(image, imageFormat, true);
    }

    /// <summary>
    /// Saves an image to a stream in the specified format.
    /// </summary>
    /// <param name="image">The <see cref="System.Drawing.Image"/> to save.</param>
    /// <param name="imageFormat">Format in which the image will be saved.</param>
    /// <param name="keepAsMetafile">Whether to save <see cref="System.Drawing.Imaging.Metafile"/> as metafile or rasterize it during save operation.</param>
    /// <returns>The <see cref="System.IO.MemoryStream"/> with the content of the saved file or <c>null</c> in case of failure.</returns>
    /// <remarks>
    /// <para>This method saves <see cref="System.Drawing.Imaging.Metafile"/> as metafile only when parameter <c>keepAsMetafile</c> is set to <c>true</c>.
    /// Anyway, it always rasterize images of other types.</para>
    /// </remarks>
    public static MemoryStream SaveImageToStream(Image image, ImageFormat imageFormat, bool keepAsMetafile)
    {
      // On success the caller owns the returned stream. Its position is at the end of the data
      // after writing, so a reader must seek to 0 first.
      MemoryStream ms = new MemoryStream();
      try
      {
        // result starts true only for a metafile that should stay vector. Bitmaps, or
        // keepAsMetafile false, leave it false, and they go to the encoder branch.
        bool result = keepAsMetafile && image is Metafile;
        if (result)
        {
          result = WriteMetafileToStream((Metafile)image, ms);
        }
        // This branch is also reached when metafile serialization returned false. A metafile with
        // an unsupported header then falls back to the encoder for imageFormat.
        if (!result)
        {
          // A null codec means GDI+ has no encoder for this format, and the method returns null
          // without calling Save.
          ImageCodecInfo codec = (ImageCodecInfo)s_FindEncoderMethodInfo.Invoke(imageFormat, null);
          if (codec == null)
          {
            return null;
          }
          image.Save(ms, imageFormat);
        }
        // Empty output counts as failure. The stream is closed before null is returned.
        if (ms.Length == 0)
        {
          ms.Close();
          return null;
        }

        return ms;
      }
      catch
      {
        // Any exception, whether from Invoke, the encoder or metafile serialization, turns into a
        // null result.
        return null;
      }
    }

    /// <summary>
    /// Indicates whether the specificed <see cref="System.Drawing.Color"/> is empty or transparent.
    /// </summary>
    /// <param name="color">The <see cref="System.Drawing.Color"/> to check.</param>
    /// <returns>Whether the specificed <see cref="System.Drawing.Color"/> is empty or transparent.</returns>
    public static bool IsColorEmpty(Color color)
    {
      // System.Drawing color equality also compares the known-color and name state, not only ARGB.
      // So only Color.Empty and the named Transparent match. Color.FromArgb(0, 255, 255, 255) is
      // not treated as empty.
      return color == Color.Empty || color == Color.Transparent;
    }

    /// <summary>
    /// Indicates whether the specificed <see cref="System.Windows.Media.Color"/> is empty or transparent.
    /// </summary>
    /// <param name="color">The <see cref="System.Windows.Media.Color"/> to check.</param>
    /// <returns>Whether the specificed <see cref="System.Windows.Media.Color"/> is empty or transparent.</returns>
    public static bool IsColorEmpty(System.Windows.Media.Color color)
    {
      // WPF colors compare by channel values. A color with the same ARGB as Transparent matches,
      // while zero-alpha colors with other RGB values do not.
      return color == System.Windows.Media.Colors.Transparent;
    }


    /// <summary>
    /// Retrieves information about current DirectDraw display device and calculates screen logical and physical DPI values.
    /// </summary>
    /// <param name="logicalDpiX">Is set to the horizontal screen's DPI.</param>
    /// <param name="logicalDpiY">Is set to the vertical screen's DPI.</param>
    /// <param name="physicalDpiX">Is set to the horizontal screen's real DPI.</param>
    /// <param name="physicalDpiY">Is set to the vertical screen's DVPI.</param>
    public static void GetScreenDpi(out float logicalDpiX, out float logicalDpiY, out float physicalDpiX, out float physicalDpiY)
    {
      // A Graphics for the zero window handle reports the logical DPI of the desktop screen.
      using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
      {
        logicalDpiX = g.DpiX;
        logicalDpiY = g.DpiY;

        // The HDC is taken only to query device capabilities, and it is released before the
        // Graphics is disposed.
        IntPtr hDC = g.GetHdc();

        // For each axis, one device-capability value times 25.4 is divided by another. The result
        // is kept as a float and is not rounded.
        physicalDpiX = (float)(Win32.GetDeviceCaps(hDC, 8) * 25.4 / Win32.GetDeviceCaps(hDC, 4));
        physicalDpiY = (float)(Win32.GetDeviceCaps(hDC, 10) * 25.4 / Win32.GetDeviceCaps(hDC, 6));
        g.ReleaseHdc(hDC);
      }
    }

    /// <summary>
    /// Recalculates screen DPI values. The used methid is <see cref="GetScreenDpi">GetScreenDpi</see>.
    /// </summary>
    /// <remarks>
    /// In client applications this method should be called every time while DisplaySettingsChanged message is received.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void RecalcScreenDpi()
    {
      // Overwrites all four cached fields together, so the four DPI properties return the new
      // values from then on.
      GetScreenDpi(out _screenDpiX, out _screenDpiY, out _realDpiX, out _realDpiY);
    }

    #endregion ** public methods

    #region ** public properties

    /// <summary>
    /// The horisontal pixel per inch resolution of the video card.
    /// </summary>
    public static float RealDpiX
    {
      get
      {
        return _realDpiX;
      }
    }

    /// <summary>
    /// The vertical pixel per inch resolution of the video card.
    /// </summary>
    public static float RealDpiY
    {
      get
      {
        return _realDpiY;
      }
    }
    /// <summary>
    /// The horisontal pixel per inch resolution of the screen.
    /// </summary>
    public static float ScreenDpiX
    {
      get
      {
        return _screenDpiX;
      }
    }
    /// <summary>
    /// The vertical pixel per inch resolution of the screen.
    /// </summary>
    public static float ScreenDpiY
    {
      get
      {
        return _screenDpiY;
      }
    }
    #endregion ** public properties

    #region ** private methods

    /// <summary>
    /// AlignImage converts IImageAlign.AlignHorz and AlignVert to this enum by numeric value. So
    /// Min, Center and Max must keep the values 0, 1 and 2.
    /// </summary>
    enum ImageAlignBaseEnum
    {
      Min = 0,
      Center = 1,
      Max = 2,
    }

    /// <summary>
    /// Places an image along one axis. Tiling starts at offset 0 and counts the copies needed to
    /// cover the space, adding one for a partial copy: length 30 in space 100 gives 3 + 1 = 4.
    /// Without tiling there is one copy at an aligned offset: in space 100, Center gives 35, Max
    /// gives 70 and Min gives 0. Center with length 120 in space 100 gives -10, so the copy
    /// overhangs both sides.
    /// </summary>
    private static void AlignDir(float length, float space, ImageAlignBaseEnum align, bool tile, out float offset, out int repeat)
    {
      if (tile)
      {
        offset = 0.0F;
        repeat = (int)(space / length);
        // IEEERemainder is zero only when space is an exact multiple of length, for example 90
        // over 30. Any other value adds one partial copy.
        repeat += Math.IEEERemainder(space, length) == 0 ? 0 : 1;
      }
      else
      {
        repeat = 1;
        switch (align)
        {
          case ImageAlignBaseEnum.Center:
            offset = (space - length) / 2F;
            break;
          case ImageAlignBaseEnum.Max:
            offset = space - length;
            break;
          case ImageAlignBaseEnum.Min:
          default:
            offset = 0.0F;
            break;
        }
      }
    }

    /// <summary>
    /// Eight outline points plus the bounding boxes of the four corner arcs. Going clockwise from
    /// the left edge, P1 and P2 bound the top-left corner, P3 and P4 the top-right, P5 and P6 the
    /// bottom-right, and P7 and P8 the bottom-left.
    /// </summary>
    internal struct RoundRectangle
    {
      public Point P1;
      public Point P2;
      public Point P3;
      public Point P4;
      public Point P5;
      public Point P6;
      public Point P7;
      public Point P8;
      public Rectangle TLE;
      public Rectangle TRE;
      public Rectangle BRE;
      public Rectangle BLE;
    }

    /// <summary>
    /// Each edge line sits half its border width inside r. On the right and bottom edges the odd
    /// pixel goes inward: rbw 3 gives Right - 2, while lbw 3 gives Left + 1. A corner that is not
    /// rounded collapses its two points onto the corner, so its arc box has zero size and the
    /// callers skip it.
    /// </summary>
    internal static void GetRoundRectanglePoints(Rectangle r, int lbw, int tbw, int rbw, int bbw, int radiusX, int radiusY, bool rtl, bool rtr, bool rbr, bool rbl, out RoundRectangle rr)
    {
      rr = new RoundRectangle();

      rr.P1.X = rr.P8.X = r.Left + lbw / 2;
      rr.P2.Y = rr.P3.Y = r.Top + tbw / 2;
      rr.P4.X = rr.P5.X = r.Right - (rbw / 2 + rbw % 2);
      rr.P6.Y = rr.P7.Y = r.Bottom - (bbw / 2 + bbw % 2);
      
      if (rtl)
      {
        // Radii are measured from r, not from the inset edge lines. With r.Top 0, tbw 4 and
        // radiusY 10, P2.Y is 2 and P1.Y is 10, so the arc spans 8 pixels and its box is 16 tall.
        rr.P1.Y = r.Top + radiusY;
        rr.P2.X = r.Left + radiusX;
      }
      else
      {
        rr.P1.Y = rr.P2.Y;													// No sides in the top left 90 degree region
        rr.P2.X = rr.P1.X;
      }
      
      if (rtr)
      {
        rr.P3.X = r.Right - radiusX;
        rr.P4.Y = r.Top + radiusY;
      }
      else
      {
        rr.P3.X = rr.P4.X;													// No sides in the top right 90 degree region
        rr.P4.Y = rr.P3.Y;
      }
      
      if (rbr)
      {
        rr.P5.Y = r.Bottom - radiusY;
        rr.P6.X = r.Right - radiusX;
      }
      else
      {
        rr.P5.Y = rr.P6.Y;													// No sides in the bottom right 90 degree region
        rr.P6.X = rr.P5.X;
      }
      
      if (rbl)
      {
        rr.P7.X = r.Left + radiusX;
        rr.P8.Y = r.Bottom - radiusY;
      }
      else
      {
        rr.P7.X = rr.P8.X;													// No sides in the bottom left 90 degree region
        rr.P8.Y = rr.P7.Y;
      }
    
      /* Calculate the bounding rectangles for the arcs in the corners */
      rr.TLE = new Rectangle(rr.P1.X, rr.P2.Y, (rr.P2.X - rr.P1.X) * 2, (rr.P1.Y - rr.P2.Y) * 2);
      // Each arc box is twice the corner's extent in each direction, placed so the two corner
      // points lie on its edges. With P3.X 90, P4.X 98, P3.Y 2 and P4.Y 10, TRE is at (82, 2) and
      // is 16 by 16.
      rr.TRE = new Rectangle(rr.P3.X - (rr.P4.X - rr.P3.X), rr.P3.Y, (rr.P4.X - rr.P3.X) * 2, (rr.P4.Y - rr.P3.Y) * 2);
      rr.BRE = new Rectangle(rr.P6.X - (rr.P5.X - rr.P6.X), rr.P5.Y - (rr.P6.Y - rr.P5.Y), (rr.P5.X - rr.P6.X) * 2, (rr.P6.Y - rr.P5.Y) * 2);
      rr.BLE = new Rectangle(rr.P8.X, rr.P8.Y - (rr.P7.Y - rr.P8.Y), (rr.P7.X - rr.P8.X) * 2, (rr.P7.Y - rr.P8.Y) * 2);
    }

    /// <summary>
    /// Builds a closed GDI+ path clockwise from the top-left corner. An arc is added only where its
    /// two points differ, and straight lines join the points between corners, so a square corner
    /// becomes a plain line join. The arcs start at 180, 270, 0 and 90 degrees, and each sweeps 90.
    /// </summary>
    internal static GraphicsPath CreateRoundClipPath(Rectangle r, Size e, int lbw, int tbw, int rbw, int bbw, bool roundTopLeft, bool roundTopRight, bool roundBottomRight, bool roundBottomLeft)
    {
      RoundRectangle rr;
      GetRoundRectanglePoints(r, lbw, tbw, rbw, bbw, e.Width, e.Height, roundTopLeft, roundTopRight, roundBottomRight, roundBottomLeft, out rr);

      GraphicsPath path = new GraphicsPath();

      if (rr.P1 != rr.P2)
      {
        path.AddArc(rr.TLE, 180, 90);
      }
      path.AddLine(rr.P2, rr.P3);

      if (rr.P3 != rr.P4)
      {
        path.AddArc(rr.TRE, 270, 90);
      }
      path.AddLine(rr.P4, rr.P5);

      if (rr.P5 != rr.P6)
      {
        path.AddArc(rr.BRE, 0, 90);
      }
      path.AddLine(rr.P6, rr.P7);

      if (rr.P7 != rr.P8)
      {
        path.AddArc(rr.BLE, 90, 90);
      }
      path.AddLine(rr.P8, rr.P1);

      path.CloseFigure();

      return path;
    }

    /// <summary>
    /// Traces the same outline into the DC's GDI path in the opposite direction: it starts at P8
    /// and goes through the bottom-left, bottom-right, top-right and top-left corners. PathToRegion
    /// then turns the path into a region, and the caller owns the returned region handle.
    /// </summary>
    internal static IntPtr CreateRoundClipRegion(IntPtr dc, Rectangle r, Size e, int lbw, int tbw, int rbw, int bbw, bool roundTopLeft, bool roundTopRight, bool roundBottomRight, bool roundBottomLeft)
    {
      RoundRectangle rr;
      GetRoundRectanglePoints(r, lbw, tbw, rbw, bbw, e.Width, e.Height, roundTopLeft, roundTopRight, roundBottomRight, roundBottomLeft, out rr);

      Win32.POINT startPoint = new Win32.POINT();

      Win32.BeginPath(dc);
      Win32.MoveToEx(dc, rr.P8.X, rr.P8.Y, ref startPoint);
      // The ArcTo box here is built from P7 and P8 and has the same bounds as BLE. The last two
      // point pairs give the arc's start and end.
      if (rr.P7 != rr.P8)
      {
        Win32.ArcTo(dc,
          rr.P8.X, rr.P8.Y - (rr.P7.Y - rr.P8.Y),
          rr.P7.X + (rr.P7.X - rr.P8.X), rr.P7.Y,
          rr.P8.X, rr.P8.Y,
          rr.P7.X, rr.P7.Y);
      }
      // Straight bottom edge to P6. The next corner repeats the pattern with the BRE bounds.
      Win32.LineTo(dc, rr.P6.X, rr.P6.Y);
      if (rr.P5 != rr.P6)
      {
        Win32.ArcTo(dc,
          rr.P6.X - (rr.P5.X - rr.P6.X), rr.P5.Y - (rr.P6.Y - rr.P5.Y),
          rr.P5.X, rr.P6.Y,
          rr.P6.X, rr.P6.Y,
          rr.P5.X, rr.P5.Y);
      }
      // Right edge up to P4, then the top-right arc ending at P3.
      Win32.LineTo(dc, rr.P4.X, rr.P4.Y);
      if (rr.P3 != rr.P4)
      {
        Win32.ArcTo(dc,
          rr.P3.X - (rr.P4.X - rr.P3.X), rr.P3.Y,
          rr.P4.X, rr.P4.Y + (rr.P4.Y - rr.P3.Y),
          rr.P4.X, rr.P4.Y,
          rr.P3.X, rr.P3.Y);
      }
      // Top edge to P2, then the top-left arc ending at P1.
      Win32.LineTo(dc, rr.P2.X, rr.P2.Y);
      if (rr.P1 != rr.P2)
      {
        Win32.ArcTo(dc,
          rr.P1.X, rr.P2.Y,
          rr.P2.X + (rr.P2.X - rr.P1.X), rr.P1.Y + (rr.P1.Y - rr.P2.Y),
          rr.P2.X, rr.P2.Y,
          rr.P1.X, rr.P1.Y);
      }
      // Closing line back to P8, where the figure started. CloseFigure then seals it before
      // EndPath.
      Win32.LineTo(dc, rr.P8.X, rr.P8.Y);

      Win32.CloseFigure(dc);
      Win32.EndPath(dc);
      return Win32.PathToRegion(dc);
    }

    #endregion ** private method

    #region ** internal dependent methods

    /// <summary>
    /// Fills the rectangle in <see cref="System.Drawing.Graphics"/> objects with solid color brush.
    /// </summary>
    /// <remarks>
    /// The algorithm is:
    /// 1. Get color from style.
    /// 2. If the color is not empty, fill rectangle with solid brush with the specified color.
    /// 3. If the color is empty, get the brush from style.
    /// 4. If the brush is empty, do nothing.
    /// 5. If the brush is solid brush that has empty color, do nothing.
    /// 6. Fill the rectangle with the specified brush.
    /// </remarks>
    internal static void FillRect(Graphics graphics, Style style, C1.FenleVel.Scripting.IScriptContext context, int propBackColor, int propBrush, float left, float top, float width, float height)
    {
      // The style value is cast directly to a WPF Color, so the property must hold one. It is
      // converted to a GDI+ color before the emptiness check.
      Color c = Utils.FromWpfColor((System.Windows.Media.Color)style.GetPropValue(propBackColor, context));
      if (!IsColorEmpty(c))
      {
        using (SolidBrush brush = new SolidBrush(c))
        {
          graphics.FillRectangle(brush, left, top, width, height);
        }
      }
      else
      {
        // Brush fallback, used only when the color is empty or transparent. A null value draws
        // nothing.
        object o = style.GetPropValue(propBrush, context);
        if (o != null)
        {
          // The converted brush is owned here and disposed by the using block, whichever branch
          // uses it.
          using (Brush brush = Utils.FromWpfBrush((System.Windows.Media.Brush)o))
          {
            if (brush is SolidBrush)
            {
              // A solid brush with an empty or transparent color paints nothing, by the same test
              // as IsColorEmpty.
              if (!IsColorEmpty(((SolidBrush)brush).Color))
              {
                graphics.FillRectangle(brush, left, top, width, height);
              }
            }
            else
            {
              if (brush is LinearGradientBrush)
              {
                // A linear gradient is rebuilt to span this rectangle, so it runs across the
                // filled area and not the brush's original bounds. The rebuilt brush is disposed
                // after this single fill.
                using (LinearGradientBrush lgBrush = RecreateLinearGradientBrush((LinearGradientBrush)brush, new RectangleF(left, top, width, height)))
                {
                  graphics.FillRectangle(lgBrush, left, top, width, height);
                }
              }
              else
              {
                // Any other brush type is used unchanged.
                graphics.FillRectangle(brush, left, top, width, height);
              }
            }
          }
        }
      }
    }


    /// <summary>
    /// Fills the rectangle in the specified <see cref="System.Drawing.Graphics"/> object with color and/or background image stored in the report <see cref="Style"/>.
    /// </summary>
    /// <param name="graphics">The <see cref="System.Drawing.Graphics"/> to fill.</param>
    /// <param name="style">The <see cref="Style"/> where fill color and background image is stored.</param>
    /// <param name="context">A context for calculation of "smart" properties.</param>
    /// <param name="left">The x-coordinate of the rectangle to fill.</param>
    /// <param name="top">The y-coordinate of the rectangle to fill.</param>
    /// <param name="width">The width of the rectangle to fill.</param>
    /// <param name="height">The height of the rectangle to fill.</param>
    /// <remarks>
    /// If both "BackColor" and "BackgroundImage" properties are present, then color fill is drawn first.
    /// </remarks>
    internal static void FillRect(Graphics graphics, Style style, C1.FenleVel.Scripting.IScriptContext context, float left, float top, float width, float height)
    {
      // The two numeric ids are the color and brush property ids for the overload above. The
      // background image read next is painted over that fill.
      FillRect(graphics, style, context, 47, 28, left, top, width, height);

      // Direct cast: the property must hold a DictionaryImageLink or null. Null, or a link without
      // an image, leaves only the fill.
      DictionaryImageLink imageLink = (DictionaryImageLink)style.GetPropValue(26, context);
      if (imageLink != null)
      {
        if (imageLink.Image != null)
        {
          ImageAlign align = style.GetBackgroundImageAlign(context);
          // Drawn with clipping on and no metafile painter, so metafiles go through
          // Graphics.DrawImage as well.
          DrawImage(graphics, imageLink.Image, new RectangleF(left, top, width, height), align, null, true);
        }
      }
    }

    /// <summary>
    /// First converts the font size from its own unit into destUnits, using ScreenDpiY as the
    /// source DPI. Em returns that size. LineSpacing scales it by line spacing over em height in
    /// design units: 10 points with 2355 over 2048 gives about 11.5. Ex uses cell ascent over em
    /// height, times two thirds. Any other metric throws ArgumentException.
    /// </summary>
    internal static double GetFontMetric(UnitTypeEnum destUnits, float destDpi, Font font, UnitTypeEnum metric)
    {
      double emSize = Utils.ConvertUnits(font.Size, Utils.GraphicsUnitToUnitTypeEnum(font.Unit), destUnits, ScreenDpiY, destDpi);

      switch (metric)
      {
        case UnitTypeEnum.Em:
          return emSize;
        case UnitTypeEnum.LineSpacing:
          {
            FontFamily family = font.FontFamily;
            return family.GetLineSpacing(font.Style) * emSize / family.GetEmHeight(font.Style);
          }
        case UnitTypeEnum.Ex:
          {
            FontFamily family = font.FontFamily;
            return family.GetCellAscent(font.Style) * emSize / family.GetEmHeight(font.Style) * 2.0 / 3.0;
          }
      }
      throw new ArgumentException();
    }

    /// <summary>
    /// Recovers a rotation angle in radians. acos of m22 over the length of (m21, m22) gives a
    /// value from 0 to pi, and a negative m12 maps it to 2pi minus that value. A 90-degree rotation
    /// has m12 1, m21 -1 and m22 0, which gives acos(0) = pi/2.
    /// </summary>
    internal static double GetAngleFromTransformMatrix(double m12, double m21, double m22, double dx, double dy)
    {
      double angle = Math.Acos(m22 / Math.Sqrt(m21 * m21 + m22 * m22));
      if (m12 < 0)
      {
        angle = Math.PI * 2.0 - angle;
      }
      return angle;
    }

    internal static double GetAngleFromLinearGradientBrush(LinearGradientBrush source)
    {
      // Matrix.Elements is ordered m11, m12, m21, m22, dx, dy, so indexes 1 to 5 are passed. The
      // result is in radians.
      return GetAngleFromTransformMatrix(source.Transform.Elements[1], source.Transform.Elements[2], source.Transform.Elements[3], source.Transform.Elements[4], source.Transform.Elements[5]);
    }

    /// <summary>
    /// Returns degrees from the StartPoint-to-EndPoint vector. A vertical vector gets base 0 and a
    /// horizontal one base 90. Otherwise the base is atan(Y / X) in degrees. An offset of 0, 90,
    /// 180 or 270 is then added by quadrant: end (1, 1) from start (0, 0) gives 45 + 0 = 45.
    /// </summary>
    internal static double GetAngleFromLinearGradientBrush(System.Windows.Media.LinearGradientBrush source)
    {
      double tg;
      System.Windows.Point slope = source.EndPoint;
      slope = new System.Windows.Point(slope.X - source.StartPoint.X, source.EndPoint.Y - source.StartPoint.Y);
      if (slope.X == 0)
      {
        tg = 0;  // in GDI+ maximum color is in the same direction as the end point
      }
      else if (slope.Y == 0)
      {
        tg = 90;	// in GDI+ minimum color is in the same direction as the end point
      }
      else
      {
        tg = Math.Atan(slope.Y / slope.X) * 180 / Math.PI;
      }
      if (slope.X >= 0 && slope.Y >= 0)
      {
        tg += 0.0;
      }
      else if (slope.X < 0 && slope.Y >= 0)
      {
        tg += 90.0;
      }
      else if (slope.X < 0 && slope.Y < 0)
      {
        tg += 180.0;
      }
      else if (slope.X >= 0 && slope.Y < 0)
      {
        tg += 270.0;
      }

      return tg;
    }

    internal static LinearGradientBrush RecreateLinearGradientBrush(LinearGradientBrush source, RectangleF newRectangle)
    {
      // The angle from the matrix is in radians and is converted to degrees, as the
      // LinearGradientBrush constructor expects.
      double angle = (GetAngleFromLinearGradientBrush(source) * 180 / Math.PI);
      // The colors start as Empty and are replaced when LinearColors is copied below. The new
      // brush spans newRectangle, and the caller owns and disposes it.
      LinearGradientBrush brush = new LinearGradientBrush(newRectangle, Color.Empty, Color.Empty, (float)angle);
      if (source.Blend != null)
      {
        // Blend is copied only when the source has one.
        brush.Blend = source.Blend;
      }
      brush.GammaCorrection = source.GammaCorrection;
      // InterpolationColors is copied only when the private flag shows the source had them set.
      if (GraphicsUtils.IsLinearGradientBrushHasInterpolationColors(source))
      {
      brush.InterpolationColors = source.InterpolationColors;
      }
      brush.LinearColors = source.LinearColors;
      brush.WrapMode = source.WrapMode;
      return brush;
    }

    #endregion ** internal dependent methods

    #region ** internal methods

    /// <summary>
    /// Retrieves all child windows.
    /// </summary>
    /// <param name="parentHwnd">The window handle of the parent window.</param>
    /// <returns>An <see cref="System.Collections.ArrayList"/> where each item is the window handle of corresponding child window.</returns>
    internal static ArrayList GetChildHwnds(IntPtr parentHwnd)
    {
      // Walks the sibling chain from the first child, so only direct children are listed. They
      // come in the order GetWindow returns them, front-most first.
      ArrayList list = new ArrayList();
      for (IntPtr hWnd = Win32.GetWindow(parentHwnd, Win32.GW_CHILD); hWnd != IntPtr.Zero; hWnd = Win32.GetWindow(hWnd, Win32.GW_HWNDNEXT))
      {
        list.Add(hWnd);
      }
      return list;
    }

    /// <summary>
    /// Returns the client area in window coordinates. GetClientRect gives the size at origin 0,0.
    /// The screen position of the client origin, minus the window's top-left, gives the border
    /// offset. A window at (100, 100) with its client origin at (108, 131) gives an offset of (8,
    /// 31).
    /// </summary>
    internal static Rectangle GetClientRectOfWindow(IntPtr hWnd)
    {
      if (hWnd == IntPtr.Zero)
      {
        return Rectangle.Empty;
      }

      Win32.RECT rcWnd = new Win32.RECT();
      Win32.GetWindowRect(hWnd, ref rcWnd);

      Win32.RECT rcClient = new Win32.RECT();
      Win32.GetClientRect(hWnd, ref rcClient);
      Rectangle clientRect = new Rectangle(rcClient.left, rcClient.top, rcClient.right - rcClient.left, rcClient.bottom - rcClient.top);

      Win32.POINT pointDelta = new Win32.POINT();
      pointDelta.x = pointDelta.y = 0;
      Win32.ClientToScreen(hWnd, ref pointDelta);

      int left = pointDelta.x - rcWnd.left;
      int top = pointDelta.y - rcWnd.top;

      clientRect.Offset(left, top);

      return clientRect;
    }

    internal static Rectangle GetClientRectOfControl(Control control)
    {
      // Same result as GetClientRectOfWindow but computed with Control members. A null control
      // gives Rectangle.Empty.
      if (control == null)
      {
        return Rectangle.Empty;
      }

      Rectangle r = control.ClientRectangle;

      if (control.Parent != null)
      {
        Point pos1, pos2;
        Point pos;
        // With a parent, Location is in the parent's client coordinates. Converting it through the
        // parent gives the control's outer top-left on screen, and the client origin minus that is
        // the border offset.
        pos1 = control.Parent.PointToScreen(control.Location);
        pos2 = control.PointToScreen(Point.Empty);
        pos = new Point(pos2.X - pos1.X, pos2.Y - pos1.Y);
        r.Offset(pos);
      }
      else
      {
        Point pos2;
        if (control is Form)
        {
          // A parentless Form's Location is already in screen coordinates.
          pos2 = control.Location;
        }
        else
        {
          // For other parentless controls, a temporary borderless Panel's screen origin is used as
          // the outer reference point. The panel is disposed right afterwards.
          using (Panel panel = new Panel())
          {
            panel.BorderStyle = BorderStyle.None;
            pos2 = panel.PointToScreen(Point.Empty);
          }
        }
        Point pos = control.PointToScreen(Point.Empty);
        r.Offset(pos.X - pos2.X, pos.Y - pos2.Y);
      }
      return r;
    }

    /// <summary>
    /// Reads the two styles by reflection and switches off each one that was on. The out values
    /// tell UnPrepareControlWmPrint which ones to restore, so every call must be paired with it, as
    /// GetWindowImage does in a finally block.
    /// </summary>
    internal static void PrepareControlWmPrint(Control control, out bool isDoubleBuffer, out bool isAllPaintingInWmPaint)
    {
      isDoubleBuffer = (bool)s_GetStyleMethodInfo.Invoke(control, new object[] { ControlStyles.OptimizedDoubleBuffer });
      isAllPaintingInWmPaint = (bool)s_GetStyleMethodInfo.Invoke(control, new object[] { ControlStyles.AllPaintingInWmPaint });
      if (isDoubleBuffer)
      {
        s_SetStyleMethodInfo.Invoke(control, new object[] { ControlStyles.OptimizedDoubleBuffer, false });
      }
      if (isAllPaintingInWmPaint)
      {
        s_SetStyleMethodInfo.Invoke(control, new object[] { ControlStyles.AllPaintingInWmPaint, false });
      }
    }

    /// <summary>
    /// Switches back on only the styles recorded as on, so a style that was already off stays off.
    /// </summary>
    internal static void UnPrepareControlWmPrint(Control control, bool isDoubleBuffer, bool isAllPaintingInWmPaint)
    {
      if (isDoubleBuffer)
      {
        s_SetStyleMethodInfo.Invoke(control, new object[] { ControlStyles.OptimizedDoubleBuffer, true });
      }
      if (isAllPaintingInWmPaint)
      {
        s_SetStyleMethodInfo.Invoke(control, new object[] { ControlStyles.AllPaintingInWmPaint, true });
      }
    }

    /// <summary>
    /// Tries the framework conversion first. If it throws, the structure is filled by hand. The
    /// height is negative, which GDI reads as character height, computed from points at screen DPI:
    /// 9 points at 96 DPI gives -12. Weight is 700 for bold and 400 otherwise.
    /// </summary>
    internal static void ToLogFont(Font font, Win32.LOGFONT logFont)
    {
      try
      {
        font.ToLogFont(logFont);
      }
      catch
      {
        logFont.lfCharSet = font.GdiCharSet;
        logFont.lfEscapement = 0;
        logFont.lfOrientation = 0;
        logFont.lfHeight = -Utils.Round(font.Size * ScreenDpiY / 72f);
        logFont.lfWidth = 0;
        logFont.lfWeight = font.Bold ? 700 : 400;
        logFont.lfItalic = font.Italic ? (byte)1 : (byte)0;
        logFont.lfUnderline = font.Underline ? (byte)1 : (byte)0;
        logFont.lfStrikeOut = font.Strikeout ? (byte)1 : (byte)0;
        logFont.lfOutPrecision = 0;
        logFont.lfClipPrecision = 0;
        logFont.lfPitchAndFamily = 0;
        logFont.lfFaceName = font.Name;
      }
    }
    /// <summary>
    /// Captures a control or raw window as a bitmap at screen DPI. WM_PRINT renders the window
    /// itself, then visible children are captured recursively and drawn on top. With clientAreaOnly
    /// the client rectangle is cropped out. It returns null for a null control with a zero handle,
    /// or for a zero-sized window. A raw handle with clientAreaOnly throws NotSupportedException.
    /// The caller disposes the result.
    /// </summary>
    internal static Bitmap GetWindowImage(Control control, IntPtr hWnd, bool clientAreaOnly, bool includeControls, bool includeWindows)
    {
      bool processControl = control != null;
      if (!processControl && hWnd == IntPtr.Zero)
      {
        return null;
      }
      if (!processControl)
      {
        if (clientAreaOnly)
        {
          throw new NotSupportedException();
        }
      }

      if (processControl)
      {
        // A control's own handle replaces any passed hWnd, and reading it creates the handle if
        // the control has none yet.
        hWnd = control.Handle;
      }

      int width;
      int height;
      if (processControl)
      {
        // Controls use their outer Width and Height, and raw windows use the window rectangle, so
        // both include the non-client area.
        width = control.Width;
        height = control.Height;
      }
      else
      {
        Win32.RECT r = new Win32.RECT();
        Win32.GetWindowRect(hWnd, ref r);
        width = r.Width;
        height = r.Height;
      }

      if (width <= 0 || height <= 0)
      {
        return null;
      }

      // The client rectangle in window coordinates. It offsets child images, since child positions
      // are relative to the client area, and it is the crop area for clientAreaOnly.
      Rectangle clientRect = processControl ? GetClientRectOfControl(control) : GetClientRectOfWindow(hWnd);

      // create bitmap and ensure the DPI is equal to screen DPI
      Bitmap bmp = new Bitmap(width, height);
      bmp.SetResolution(ScreenDpiX, ScreenDpiY);

      using (Graphics graphics = Graphics.FromImage(bmp))
      {
        IntPtr hgDc = graphics.GetHdc();
        try
        {
          bool isDoubleBuffer = false;
          bool isAllPaintingInWmPaint = false;
          if (processControl)
          {
            // The styles are restored in the inner finally even if SendMessage throws. The HDC is
            // released in the outer finally before any child is drawn, because the Graphics cannot
            // draw while its HDC is held.
            PrepareControlWmPrint(control, out isDoubleBuffer, out isAllPaintingInWmPaint);
          }
          try
          {
            // Asks the window to paint its non-client area, client area, background and owned
            // windows into the bitmap's DC.
            Win32.SendMessage(hWnd, Win32.WM_PRINT, hgDc, (IntPtr)(Win32.PRF_NONCLIENT | Win32.PRF_CLIENT | Win32.PRF_ERASEBKGND | Win32.PRF_OWNED));
          }
          finally
          {
            if (processControl)
            {
              UnPrepareControlWmPrint(control, isDoubleBuffer, isAllPaintingInWmPaint);
            }
          }
        }
        finally
        {
          graphics.ReleaseHdc(hgDc);
        }

        if (processControl)
        {
          // Reading Handle makes each child control create its window if it has none yet, so the
          // child window list below includes it.
          for (int i = 0; i < control.Controls.Count; i++)
          {
            IntPtr hh = control.Controls[i].Handle;
          }
        }

        ArrayList childHwnds = GetChildHwnds(hWnd);
        // Children are walked through Controls unless there is no control, or there are more child
        // windows than controls. In those cases every child window is visited and matched to a
        // Control where one exists. The loop runs backwards, so the child at the front of the Z
        // order is drawn last.
        bool processControls = !processControl || control.Controls.Count < childHwnds.Count;
        for (int i = (processControls ? childHwnds.Count : control.Controls.Count) - 1; i >= 0; i--)
        {
          Control childControl;
          if (processControls)
          {
            childControl = Control.FromHandle((IntPtr)childHwnds[i]);
          }
          else
          {
            childControl = control.Controls[i];
          }
          if (childControl != null)
          {
            if (includeControls)
            {
              if (childControl.Visible)
              {
                Bitmap bmpChild = GetWindowImage(childControl, IntPtr.Zero, false, includeControls, includeWindows);
                if (bmpChild != null)
                {
                  // Left and Top are client coordinates, so the client offset turns them into
                  // bitmap coordinates. Each child bitmap is disposed right after it is drawn.
                  graphics.DrawImageUnscaled(bmpChild, childControl.Left + clientRect.X, childControl.Top + clientRect.Y);
                  bmpChild.Dispose();
                }
              }
            }
          }
          else
          {
            // Windows with no matching Control are drawn only when includeWindows is set. Their
            // screen position is first converted into the parent's client coordinates.
            if (includeWindows)
            {
              IntPtr hWndChild = (IntPtr)childHwnds[i];
              if (Win32.IsWindowVisible(hWndChild))
              {
                Bitmap bmpChild = GetWindowImage(null, hWndChild, false, includeControls, includeWindows);
                if (bmpChild != null)
                {
                  Win32.RECT wrChild = new Win32.RECT();
                  Win32.GetWindowRect(hWndChild, ref wrChild);
                  Win32.POINT ptChild = new Win32.POINT();
                  ptChild.x = wrChild.left;
                  ptChild.y = wrChild.top;
                  Win32.ScreenToClient(hWnd, ref ptChild);
                  graphics.DrawImageUnscaled(bmpChild, ptChild.x + clientRect.X, ptChild.y + clientRect.Y);
                  bmpChild.Dispose();
                }
              }
            }
          }
        }
      }

      // The crop copies the client rectangle into a new bitmap with the same DPI. The full bitmap
      // is then disposed, and only the cropped one is returned.
      if (clientAreaOnly)
      {
        Bitmap bmp2 = new Bitmap(clientRect.Width, clientRect.Height);
        bmp2.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
        using (Graphics graphics = Graphics.FromImage(bmp2))
        {
          graphics.DrawImage(bmp, new Rectangle(0, 0, clientRect.Width, clientRect.Height), clientRect, GraphicsUnit.Pixel);
          bmp.Dispose();
          return bmp2;
        }
      }

      return bmp;
    }

    #endregion ** internal methods

    #region ** GdiDc
    #region ** GdiDc types
    /// <summary>
    /// Provides simple wrapper for DC.
    /// </summary>
    public class GdiDc : IDisposable
    {

      public enum TextAlign
      {
        Near,
        Center,
        Far,
      }
      #endregion ** GdiDc types

      #region ** GdiDc constants

      /// <summary>
      /// Size of the check-mark box that DrawCheck centres in its bounds.
      /// </summary>
      internal const int c_CheckWidth = 7;
      internal const int c_CheckHeight = 7;

      /// <summary>
      /// DrawText format flags: centre vertically, on a single line.
      /// </summary>
      internal const int DT_VCENTER = 0x00000004;
      /// <summary>
      /// Vertical alignment flags that AdjustTextRect checks; see the note there on DrawText and
      /// single-line text.
      /// </summary>
      internal const int DT_SINGLELINE = 0x00000020;

      #endregion ** GdiDc constants

      #region ** GdiDc fields

      /// <summary>
      /// Bits kept in _flags: one records that the starting clip region was saved, the other
      /// records disposal.
      /// </summary>
      internal const int c_flgSaveClipRegion = 1;
      internal const int c_flgDisposed = 2;

      /// <summary>
      /// _graphics is set only by the Graphics constructor, and in that case Dispose returns the
      /// HDC with ReleaseHdc. A DC passed in as a raw handle is not released here, so its owner
      /// keeps that duty.
      /// </summary>
      Graphics _graphics;
      IntPtr _dc;
      /// <summary>
      /// Copy of the clip region at construction, or IntPtr.Zero when the DC had none. Dispose
      /// restores it and then deletes it.
      /// </summary>
      IntPtr _initialClipRegion;
      float _dpiX;
      float _dpiY;
      int _flags;

      #endregion ** GdiDc fields

      #region ** GdiDc constructor and destructor

      /// <overloads>Creates a new instance of the <see cref="GdiDc">GdiDc</see> class.</overloads>
      /// <summary>
      /// Initializes a new instance of the <see cref="GdiDc">GdiDc</see> class
      /// from the specified DC handle.
      /// </summary>
      /// <param name="dc">The handle to a DC.</param>
      public GdiDc(IntPtr dc, bool saveClipRegion)
      {
        _graphics = null;
        _dc = dc;
        // DPI comes from the DC's logical pixels per inch. With saveClipRegion, the current clip
        // is copied so Dispose can put it back.
        _dpiX = GraphicsUtils.GetDcDpiX(_dc);
        _dpiY = GraphicsUtils.GetDcDpiY(_dc);
        if (saveClipRegion)
        {
          _flags |= c_flgSaveClipRegion;
          _initialClipRegion = this.GetClipRegion();
        }
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="GdiDc">GdiDc</see> class
      /// from the specified <see cref="Graphics"/> object.
      /// </summary>
      /// <param name="graphics">The <see cref="Graphics"/> object for which to create the GDI DC.</param>
      public GdiDc(Graphics graphics, bool saveClipRegion)
      {
        _graphics = graphics;
        _dpiX = graphics.DpiX;
        _dpiY = graphics.DpiY;
        // Taking the HDC locks the Graphics against GDI+ drawing until Dispose releases it.
        _dc = graphics.GetHdc();
        if (saveClipRegion)
        {
          _flags |= c_flgSaveClipRegion;
          _initialClipRegion = this.GetClipRegion();
        }
      }

      ~GdiDc()
      {
        // Finalizer path: Dispose returns at once when the disposed flag is already set.
        Dispose();
      }

      #endregion ** GdiDc constructor and destructor

      #region ** GdiDc properties

      /// <summary>
      /// Reads the disposed bit of _flags. Dispose sets it, and every later Dispose call then
      /// returns straight away.
      /// </summary>
      internal bool Disposed
      {
        get
        {
          return (_flags & c_flgDisposed) != 0;
        }
        set
        {
          _flags |= c_flgDisposed;
        }
      }

      internal bool SaveClipRegion
      {
        get
        {
          return (_flags & c_flgSaveClipRegion) != 0;
        }
      }

      /// <summary>
      /// Raw DC handle. It is IntPtr.Zero after Dispose.
      /// </summary>
      public IntPtr Dc
      {
        get
        {
          return _dc;
        }
      }

      /// <summary>
      /// Gets the horizontal resolution of the created DC.
      /// </summary>
      public float DpiX { get { return _dpiX; } }

      /// <summary>
      /// Gets the vertical resolution of the created DC.
      /// </summary>
      public float DpiY { get { return _dpiY; } }

      #endregion ** GdiDc properties

      #region ** GdiDc internal methods

      internal void Ellipse(Win32.RECT rc, Color borderColor, Color fillColor)
      {
        // Creates a solid brush and a one-pixel pen and selects both. After drawing it reselects
        // the previous objects and only then deletes the new ones, since a GDI object still
        // selected into a DC must not be deleted.
        IntPtr brush = Win32.CreateSolidBrush(ColorTranslator.ToWin32(fillColor));
        IntPtr pen = Win32.CreatePen(Win32.PS_SOLID, 1, ColorTranslator.ToWin32(borderColor));
        IntPtr oldBrush = Win32.SelectObject(_dc, brush);
        IntPtr oldPen = Win32.SelectObject(_dc, pen);
        Win32.Ellipse(_dc, rc.left, rc.top, rc.right, rc.bottom);
        Win32.SelectObject(_dc, oldPen);
        Win32.SelectObject(_dc, oldBrush);
        Win32.DeleteObject(pen);
        Win32.DeleteObject(brush);
      }
      internal void FrameRect(Win32.RECT rc, Color color)
      {
        // Draws a one-unit border with a temporary solid brush, which is deleted afterwards.
        IntPtr brush = Win32.CreateSolidBrush(ColorTranslator.ToWin32(color));
        Win32.FrameRect(_dc, ref rc, brush);
        Win32.DeleteObject(brush);
      }

      internal void Rectangle(Win32.RECT rc, Color borderColor, Color fillColor)
      {
        // Same select, draw, restore and delete sequence as Ellipse. The interior is filled with
        // fillColor and the outline uses borderColor.
        IntPtr brush = Win32.CreateSolidBrush(ColorTranslator.ToWin32(fillColor));
        IntPtr pen = Win32.CreatePen(Win32.PS_SOLID, 1, ColorTranslator.ToWin32(borderColor));
        IntPtr oldBrush = Win32.SelectObject(_dc, brush);
        IntPtr oldPen = Win32.SelectObject(_dc, pen);
        Win32.Rectangle(_dc, rc.left, rc.top, rc.right, rc.bottom);
        Win32.SelectObject(_dc, oldPen);
        Win32.SelectObject(_dc, oldBrush);
        Win32.DeleteObject(pen);
        Win32.DeleteObject(brush);
      }

      internal void FillRect(Win32.RECT rc, IntPtr brush)
      {
        // The caller keeps ownership of brush; it is not deleted here.
        Win32.FillRect(_dc, ref rc, brush);
      }

      internal void FillRect(Win32.RECT rc, Color color)
      {
        // Creates a brush for this call only and deletes it after filling.
        IntPtr brush = Win32.CreateSolidBrush(ColorTranslator.ToWin32(color));
        Win32.FillRect(_dc, ref rc, brush);
        Win32.DeleteObject(brush);
      }

      internal void DrawFrameRectangle(Win32.RECT rc, Color color)
      {
        // Paints four strips one pixel thick along the left, top, right and bottom edges, all with
        // one shared brush that is deleted at the end.
        IntPtr brush = Win32.CreateSolidBrush(ColorTranslator.ToWin32(color));
        FillRect(new Win32.RECT(rc.left, rc.top, 1, rc.Height), brush);
        FillRect(new Win32.RECT(rc.left, rc.top, rc.Width, 1), brush);
        FillRect(new Win32.RECT(rc.right - 1, rc.top, 1, rc.Height), brush);
        FillRect(new Win32.RECT(rc.left, rc.bottom - 1, rc.Width, 1), brush);
        Win32.DeleteObject(brush);
      }

      internal void DrawComplexFrame(Win32.RECT rc, Color leftTopColor, Color rightBottomColor)
      {
        IntPtr brush;
        // The left and top strips use one color, and the right and bottom strips use the other.
        // Each brush is deleted before the next one is created.
        brush = Win32.CreateSolidBrush(ColorTranslator.ToWin32(leftTopColor));
        FillRect(new Win32.RECT(rc.left, rc.top, 1, rc.Height), brush);
        FillRect(new Win32.RECT(rc.left, rc.top, rc.Width, 1), brush);
        Win32.DeleteObject(brush);
        brush = Win32.CreateSolidBrush(ColorTranslator.ToWin32(rightBottomColor));
        FillRect(new Win32.RECT(rc.right - 1, rc.top, 1, rc.Height), brush);
        FillRect(new Win32.RECT(rc.left, rc.bottom - 1, rc.Width, 1), brush);
        Win32.DeleteObject(brush);
      }

      /// <summary>
      /// Measures the text on a copy of the rectangle with DT_CALCRECT, then moves rc.top so the
      /// text block sits at the bottom or in the middle. DrawText applies DT_BOTTOM and DT_VCENTER
      /// only together with DT_SINGLELINE, so this step also covers multi-line text. A height of 40
      /// with text 16 tall and DT_VCENTER moves the top down by 12. Taller text leaves rc
      /// unchanged.
      /// </summary>
      internal static void AdjustTextRect(IntPtr dc, string s, ref Win32.RECT rc, uint formatFlags)
      {
        Win32.RECT rcTmp = rc;
        Win32.DrawText(dc, s, s.Length, ref rcTmp, formatFlags | Win32.DT_CALCRECT);
        if ((formatFlags & Win32.DT_BOTTOM) != 0)
        {
          if (rcTmp.Height < rc.Height)
            rc.top = rc.bottom - rcTmp.Height;
        }
        else if ((formatFlags & Win32.DT_VCENTER) != 0)
        {
          if (rcTmp.Height < rc.Height)
            rc.top += (rc.Height - rcTmp.Height) / 2;
        }
      }

      internal void DrawText(string s, Win32.RECT rc, Font font, Color color, uint formatFlags)
      {
        // Null or empty text returns before any GDI object is created.
        if (s == null || s.Length <= 0)
          return;
        Win32.LOGFONT lf = new Win32.LOGFONT();
        GraphicsUtils.ToLogFont(font, lf);
        // A GDI font is built from the GDI+ font through ToLogFont. Font, background mode and text
        // color are restored in reverse order, and then the font is deleted.
        IntPtr hFont = Win32.CreateFontIndirect(lf);
        IntPtr hSaveFont = Win32.SelectObject(this.Dc, hFont);
        int mode = Win32.SetBkMode(this.Dc, Win32.TRANSPARENT);
        int textColor = Win32.SetTextColor(this.Dc, ColorTranslator.ToWin32(color));
        AdjustTextRect(this.Dc, s, ref rc, formatFlags);
        Win32.DrawText(Dc, s, s.Length, ref rc, formatFlags);
        Win32.SetTextColor(this.Dc, textColor);
        Win32.SetBkMode(this.Dc, mode);
        Win32.SelectObject(this.Dc, hSaveFont);
        Win32.DeleteObject(hFont);
      }

      /// <summary>
      /// Engraved look: the text is drawn in the highlight color one pixel right and down, then in
      /// the shadow color at the original place on top.
      /// </summary>
      internal void DrawDisabledText(string s, Win32.RECT rc, Font font, uint formatFlags)
      {
        if (s == null || s.Length <= 0)
          return;
        Win32.LOGFONT lf = new Win32.LOGFONT();
        GraphicsUtils.ToLogFont(font, lf);
        IntPtr hFont = Win32.CreateFontIndirect(lf);
        IntPtr hSaveFont = Win32.SelectObject(this.Dc, hFont);
        int mode = Win32.SetBkMode(this.Dc, Win32.TRANSPARENT);
        // The rectangle is aligned before the offsets, so both passes share the same adjusted
        // position.
        AdjustTextRect(this.Dc, s, ref rc, formatFlags);
        int textColor = Win32.SetTextColor(this.Dc, ColorTranslator.ToWin32(SystemColors.ButtonHighlight));
        rc.Offset(1, 1);
        Win32.DrawText(Dc, s, s.Length, ref rc, formatFlags);
        Win32.SetTextColor(this.Dc, ColorTranslator.ToWin32(SystemColors.ButtonShadow));
        rc.Offset(-1, -1);
        Win32.DrawText(Dc, s, s.Length, ref rc, formatFlags);
        Win32.SetTextColor(this.Dc, textColor);
        Win32.SetBkMode(this.Dc, mode);
        Win32.SelectObject(this.Dc, hSaveFont);
        Win32.DeleteObject(hFont);
      }

      internal void DrawFocusRect(Win32.RECT rc)
      {
        // DrawFocusRect draws with XOR, so a second call on the same rectangle removes the mark.
        Win32.DrawFocusRect(_dc, ref rc);
      }

      #endregion ** GdiDc internal methods

      #region ** GdiDc public methods

      /// <summary>
      /// Releases the resources used by this <see cref="GdiDc">GdiDc</see> class.
      /// </summary>
      public void Dispose()
      {
        // Restores the saved clip first; RGN_COPY with a zero region removes clipping. It then
        // deletes the copy, releases the HDC back to the Graphics, and marks the object disposed
        // so later calls do nothing.
        if (Disposed)
          return;
        if (SaveClipRegion)
        {
          SetClipRegion(_initialClipRegion, Win32.RGN_COPY);
          if (_initialClipRegion != IntPtr.Zero)
          {
            Win32.DeleteObject(_initialClipRegion);
            _initialClipRegion = IntPtr.Zero;
          }
        }
        if (_graphics != null)
        {
          _graphics.ReleaseHdc(_dc);
          _graphics = null;
        }
        _dc = IntPtr.Zero;
        Disposed = true;
      }


      public IntPtr GetClipRegion()
      {
        // GetClipRgn writes the current clip into this 1x1 region. A result of 0 means the DC has
        // no clip region, so the placeholder is deleted and IntPtr.Zero returned. Otherwise the
        // caller owns the returned region and must delete it.
        IntPtr clipRegion = Win32.CreateRectRgn(0, 0, 1, 1);
        if (Win32.GetClipRgn(_dc, clipRegion) == 0)
        {
          Win32.DeleteObject(clipRegion);
          return IntPtr.Zero;
        }
        return clipRegion;
      }

      public void SetClipRegion(IntPtr region, int mode)
      {
        // ExtSelectClipRgn keeps its own copy of the region, so callers may delete theirs straight
        // afterwards, as the next overload does.
        Win32.ExtSelectClipRgn(_dc, region, mode);
      }

      public void SetClipRegion(int left, int top, int width, int height)
      {
        SetClipRegion(left, top, width, height, Win32.RGN_COPY);
      }

      public void SetClipRegion(int left, int top, int width, int height, int mode)
      {
        // Width and height become the right and bottom edges: (10, 20, 30, 40) gives the region
        // from 10,20 to 40,60.
        IntPtr clipRegion = Win32.CreateRectRgn(left, top, left + width, top + height);
        SetClipRegion(clipRegion, mode);
        Win32.DeleteObject(clipRegion);
      }

      public void SetClipRegion(float left, float top, float width, float height)
      {
        // Each value is rounded on its own, so the right edge can differ by one from rounding left
        // + width.
        SetClipRegion(Utils.Round(left), Utils.Round(top), Utils.Round(width), Utils.Round(height));
      }

      public void SetClipRegion(RectangleF rect)
      {
        SetClipRegion(rect.Left, rect.Top, rect.Width, rect.Height);
      }

      public void SetClipRegion(Rectangle rect)
      {
        SetClipRegion(rect.Left, rect.Top, rect.Width, rect.Height);
      }

      public void SetClipRegion(Rectangle rect, int mode)
      {
        SetClipRegion(rect.Left, rect.Top, rect.Width, rect.Height, mode);
      }

      public void DrawFrameRectangle(Rectangle rect, Color color)
      {
        DrawFrameRectangle(new Win32.RECT(rect), color);
      }

      public void FillRect(Rectangle rect, Color color)
      {
        Win32.RECT rc = new Win32.RECT();
        rc.CopyFrom(rect);
        FillRect(rc, color);
      }

      public void DrawFocusRect(Rectangle rect)
      {
        DrawFocusRect(new Win32.RECT(rect));
      }

      public void DrawText(string s, Rectangle bounds, Font font, Color color, int formatFlags)
      {
        DrawText(s, new Win32.RECT(bounds), font, color, (uint)formatFlags);
      }

      public void DrawDisabledText(string s, Rectangle bounds, Font font, int formatFlags)
      {
        DrawDisabledText(s, new Win32.RECT(bounds), font, (uint)formatFlags);
      }

      public void Line(int x1, int y1, int x2, int y2, Color color)
      {
        // Draws from (x1, y1) to (x2, y2) with a one-pixel pen. LineTo does not paint the end
        // pixel.
        IntPtr pen = Win32.CreatePen(Win32.PS_SOLID, 1, ColorTranslator.ToWin32(color));
        IntPtr oldPen = Win32.SelectObject(this.Dc, pen);
        Win32.POINT ptStart = new Win32.POINT();
        Win32.MoveToEx(this.Dc, x1, y1, ref ptStart);
        Win32.LineTo(this.Dc, x2, y2);
        Win32.SelectObject(this.Dc, oldPen);
        Win32.DeleteObject(pen);
      }

      public void Rectangle(Rectangle bounds, Color borderColor, Color fillColor)
      {
        Rectangle(new Win32.RECT(bounds), borderColor, fillColor);
      }

      public void FrameRect(Rectangle bounds, Color color)
      {
        FrameRect(new Win32.RECT(bounds), color);
      }

      public void FillRect(int x, int y, int width, int height, IntPtr brush)
      {
        FillRect(new Win32.RECT(x, y, width, height), brush);
      }

      public void DrawCheck(Rectangle bounds, Color color)
      {
        // Centres the 7 by 7 box in bounds: a width of 16 gives x = X + 4. Three 1x3 strips step
        // up and left from (x+2, y+4) for the short stroke. Four step up and right from (x+3, y+3)
        // for the long stroke.
        int x = bounds.X + (bounds.Width - c_CheckWidth) / 2;
        int y = bounds.Y + (bounds.Height - c_CheckHeight) / 2;
        IntPtr hBrush = Win32.CreateSolidBrush(ColorTranslator.ToWin32(color));
        for (int i = 0; i < 3; i++)
          FillRect(x + 2 - i, y + 4 - i, 1, 3, hBrush);
        for (int i = 0; i < 4; i++)
          FillRect(x + 3 + i, y + 3 - i, 1, 3, hBrush);
        Win32.DeleteObject(hBrush);
      }

      public void Ellipse(Rectangle bounds, Color borderColor, Color fillColor)
      {
        Ellipse(new Win32.RECT(bounds), borderColor, fillColor);
      }
      #endregion ** GdiDc public methods
    }
    #endregion ** GdiDc
    #region ** GraphicsUtils public methods

    /// <summary>
    /// Gets the horizontal resolution of the specified DC.
    /// </summary>
    /// <param name="dc">The handle to DC.</param>
    /// <returns>The horizontal resolution of the specified DC, in dots per inch.</returns>
    public static int GetDcDpiX(IntPtr dc)
    {
      // Logical pixels per inch of the DC, as a whole number.
      return Win32.GetDeviceCaps(dc, Win32.LOGPIXELSX);
    }

    /// <summary>
    /// Gets the vertical resolution of the specified DC.
    /// </summary>
    /// <param name="dc">The handle to DC.</param>
    /// <returns>The vertical resolution of the specified DC, in dots per inch.</returns>
    public static int GetDcDpiY(IntPtr dc)
    {
      return Win32.GetDeviceCaps(dc, Win32.LOGPIXELSY);
    }

    /// <summary>
    /// Gets the information about the specified metafile.
    /// </summary>
    /// <param name="metafile">The metafile.</param>
    /// <param name="metafileInfo">The extracted metafile info.</param>
    /// <remarks>Note that GDI+ metafiles do not have reference graphics required to calculate metafile text sizes exactly equal to the size used during metafile rendering. The best possible approximation is used. To save exactly the same metafile with the same text sizes as used during rendering you should convert GDI+ metafile to Windows Enhanced metafile by calling <see cref="ConvertToEmf">ConvertToEmf</see> method before metafile rendering.</remarks>
    public static void GetMetafileInfo(Metafile metafile, out MetafileInfo metafileInfo)
    {
      // MetafileSizePoints converts PhysicalDimension, which is in hundredths of a millimetre,
      // into points. A width of 21000 is 210 mm, about 8.27 inches, or about 595 points.
      metafileInfo = new MetafileInfo();

      metafileInfo.MetafileDpi = new PointF(metafile.HorizontalResolution, metafile.VerticalResolution);

      metafileInfo.MetafileSizePoints = new SizeF((float)(metafile.PhysicalDimension.Width / 100f / 25.4 * 72.0), (float)(metafile.PhysicalDimension.Height / 100f / 25.4 * 72.0));

      C1MetafileInfo c1MetafileInfo = null;
      // The reader is tried first. A non-null result carries the reference DPI and size recorded
      // in the metafile, and these are copied unchanged.
      using (C1MetafileInfoReader c1MetafileReader = new C1MetafileInfoReader())
      {
        c1MetafileInfo = c1MetafileReader.ReadMetafileInfo(metafile);
      }

      if (c1MetafileInfo != null) 
      {
        metafileInfo.IsPrinter = c1MetafileInfo.IsPrinter;
        metafileInfo.Creator = C1MetafileCreator.C1PrintDocument;
        metafileInfo.ReferenceGraphicsDpi = new PointF(c1MetafileInfo.DpiX, c1MetafileInfo.DpiY);
        metafileInfo.ReferenceGraphicsSizePoints = new SizeF(c1MetafileInfo.WidthPoints, c1MetafileInfo.HeightPoints);
      }
      else
      {
        metafileInfo.Creator = C1MetafileCreator.Unknown;

        // Otherwise the DPI is inferred. If the metafile resolution, truncated to whole numbers,
        // equals the cached physical screen DPI, it counts as a screen metafile with the logical
        // screen DPI as reference. Any other resolution is treated as printer output with its own
        // DPI. The reference size is pixels over DPI in points: 960 pixels at 96 DPI gives 720
        // points.
        if ((int)metafileInfo.MetafileDpi.X == (int)RealDpiX && (int)metafileInfo.MetafileDpi.Y == (int)RealDpiY)
        {
          metafileInfo.IsPrinter = false;
          metafileInfo.ReferenceGraphicsDpi = new PointF(ScreenDpiX, ScreenDpiY);
        }
        else
        {
          metafileInfo.IsPrinter = true;
          metafileInfo.ReferenceGraphicsDpi = metafileInfo.MetafileDpi;
        }

        metafileInfo.ReferenceGraphicsSizePoints = new SizeF((float)((double)metafile.Width * 72.0 / metafileInfo.ReferenceGraphicsDpi.X), (float)((double)metafile.Height * 72.0 / metafileInfo.ReferenceGraphicsDpi.Y));
      }
    }

    /// <summary>
    /// Gets the size of the specified metafile.
    /// </summary>
    /// <param name="metafile">The specified metafile.</param>
    /// <param name="destType">What units to use for returned value.</param>
    /// <param name="destDpiX">The horizontal resolution used for conversion.</param>
    /// <param name="destDpiY">The vertical resolution used for conversion.</param>
    /// <returns>The size of the metafile.</returns>
    public static SizeF GetMetafileSize(Metafile metafile, UnitTypeEnum destType, float destDpiX, float destDpiY)
    {
      MetafileInfo metafileInfo;
      // Converts the reference size from points to destType. The same DPI is passed as both source
      // and target for each axis.
      GetMetafileInfo(metafile, out metafileInfo);
      return new SizeF(
        (float)Utils.ConvertUnits(metafileInfo.ReferenceGraphicsSizePoints.Width, UnitTypeEnum.Point, destType, destDpiX, destDpiX),
        (float)Utils.ConvertUnits(metafileInfo.ReferenceGraphicsSizePoints.Height, UnitTypeEnum.Point, destType, destDpiY, destDpiY)
        );
    }

    /// <summary>
    /// Gets the size of the specified image (either <see cref="Bitmap">Bitmap</see> or <see cref="Metafile">Metafile</see>).
    /// </summary>
    /// <param name="image">The image.</param>
    /// <param name="destType">What units to use for returned value.</param>
    /// <param name="destDpiX">The horizontal resolution of the image.</param>
    /// <param name="destDpiY">The vertical resolution of the image.</param>
    /// <returns>The size of the image.</returns>
    public static SizeF GetImageSize(Image image, UnitTypeEnum destType, float destDpiX, float destDpiY)
    {
      if (image is Metafile)
      {
        // Metafiles take their size from the reference graphics, not from pixel dimensions.
        return GetMetafileSize((Metafile)image, destType, destDpiX, destDpiY);
      }
      // Bitmaps convert pixel counts using their own resolution as the source DPI and destDpi as
      // the target.
      return new SizeF((float)Utils.ConvertUnits(image.Width, UnitTypeEnum.Pixel, destType, image.HorizontalResolution, destDpiX), (float)Utils.ConvertUnits(image.Height, UnitTypeEnum.Pixel, destType, image.VerticalResolution, destDpiY));
    }

    /// <summary>
    /// Gets the storage size of the specified image (either <see cref="Bitmap">Bitmap</see> or <see cref="Metafile">Metafile</see>).
    /// </summary>
    /// <param name="image">The image.</param>
    /// <returns>The storage size of the image.</returns>
    public static PointF GetImageDpi(Image image)
    {
      // Metafiles report their reference-graphics DPI, and other images their stored resolution.
      if (image is Metafile)
      {
        MetafileInfo metafileInfo;
        GetMetafileInfo((Metafile)image, out metafileInfo);
        return metafileInfo.ReferenceGraphicsDpi;
      }
      return new PointF(image.HorizontalResolution, image.VerticalResolution);
    }

    /// <summary>
    /// Result of AlignImage: the image size after any stretching, plus the offset of the first copy
    /// and the number of copies on each axis.
    /// </summary>
    internal class ImageAlignInfo
    {
      public SizeF ImageSize;
      public float OffsetX;
      public int RepeatX;
      public float OffsetY;
      public int RepeatY;

      public ImageAlignInfo(SizeF imageSize, float offsetX, int repeatX, float offsetY, int repeatY)
      {
        ImageSize = imageSize;
        OffsetX = offsetX;
        RepeatX = repeatX;
        OffsetY = offsetY;
        RepeatY = repeatY;
      }
    }

    /// <summary>
    /// Stretches first, then places each axis with AlignDir. With both stretches and
    /// KeepAspectRatio, the smaller ratio wins: a 200x100 image in a 100x100 rectangle uses 0.5 and
    /// becomes 100x50, and vertical Center then gives offset 25. A null align uses
    /// ImageAlign.Default.
    /// </summary>
    internal static ImageAlignInfo AlignImage(SizeF imageSize, IImageAlign align, RectangleF alignRect)
    {
      if (align == null)
      {
        align = ImageAlign.Default;
      }
      float sx;
      if (align.StretchHorz && align.StretchVert)
      {
        if (align.KeepAspectRatio)
        {
          sx = Math.Min(alignRect.Width / imageSize.Width, alignRect.Height / imageSize.Height);
          imageSize.Width *= sx;
          imageSize.Height *= sx;
        }
        else
        {
          imageSize.Width = alignRect.Width;
          imageSize.Height = alignRect.Height;
        }
      }
      else if (align.StretchVert)
      {
        imageSize.Height = alignRect.Height;
      }
      else if (align.StretchHorz)
      {
        imageSize.Width = alignRect.Width;
      }
      float offsetX;
      int repeatX;
      AlignDir(imageSize.Width, alignRect.Width, (ImageAlignBaseEnum)align.AlignHorz, align.TileHorz, out offsetX, out repeatX);
      float offsetY;
      int repeatY;
      AlignDir(imageSize.Height, alignRect.Height, (ImageAlignBaseEnum)align.AlignVert, align.TileVert, out offsetY, out repeatY);
      return new ImageAlignInfo(imageSize, offsetX, repeatX, offsetY, repeatY);
    }

    /// <summary>
    /// Draws the specified image onto graphics device.
    /// </summary>
    /// <param name="graphics">The graphics device.</param>
    /// <param name="image">The image to draw.</param>
    /// <param name="alignRect">The rectangle on which this image should be drawn (this rectangle is not scaled).</param>
    /// <param name="align">The image alignment to use.</param>
    /// <param name="metafilePainter">Used to draw metafile when it is in EmfPlus format.</param>
    /// <param name="clip">Whether to clip the image to the <paramref name="alignRect" />.</param>
    public static void DrawImage(Graphics graphics, Image image, RectangleF alignRect, IImageAlign align, IMetafilePainter metafilePainter, bool clip)
    {
      if (image == null)
      {
        return;
      }
      // The image size is measured in the page unit of graphics so that it matches alignRect.
      SizeF imageSize = GetImageSize(image, Utils.GraphicsUnitToUnitTypeEnum(graphics.PageUnit), graphics.DpiX, graphics.DpiY);
      ImageAlignInfo alignInfo = AlignImage(imageSize, align, alignRect);
      imageSize = alignInfo.ImageSize;
      SizeF increase = SizeF.Empty;
      // When tiling, each copy is drawn 1.5 device pixels larger, in page units, than its step.
      // Neighbouring copies then overlap by that amount.
      if (alignInfo.RepeatX > 1)
      {
        increase.Width = (float)Utils.ConvertUnits(1.0, UnitTypeEnum.Pixel, Utils.GraphicsUnitToUnitTypeEnum(graphics.PageUnit), graphics.DpiX, graphics.DpiX);
        increase.Width *= 1.5f;
      }
      if (alignInfo.RepeatY > 1)
      {
        increase.Height = (float)Utils.ConvertUnits(1.0, UnitTypeEnum.Pixel, Utils.GraphicsUnitToUnitTypeEnum(graphics.PageUnit), graphics.DpiY, graphics.DpiY);
        increase.Height *= 1.5f;
      }
      Region saveRegion = null;
      // Clipping is applied only when some copy, including the overlap, reaches outside alignRect.
      // The scan stops at the first such copy. The previous clip is saved here and restored after
      // drawing.
      if (clip)
      {
        clip = false;
        for (int j = 0; j < alignInfo.RepeatX; j++)
        {
          for (int i = 0; i < alignInfo.RepeatY; i++)
          {
            RectangleF r = new RectangleF(alignRect.Left + alignInfo.OffsetX + j * imageSize.Width, alignRect.Top + alignInfo.OffsetY + i * imageSize.Height, imageSize.Width + increase.Width, imageSize.Height + increase.Height);
            if (!alignRect.Contains(r))
            {
              clip = true;
              break;
            }
          }
          if (clip)
          {
            break;
          }
        }
        if (clip)
        {
          saveRegion = graphics.Clip;
          graphics.IntersectClip(alignRect);
        }
      }
      // Metafiles go to the painter when one is given, at the same positions and sizes as the
      // plain branch below.
      if (image is Metafile && metafilePainter != null)
      {
        for (int j = 0; j < alignInfo.RepeatX; j++)
        {
          for (int i = 0; i < alignInfo.RepeatY; i++)
          {
            metafilePainter.DrawMetafile(graphics, (Metafile)image,
              (float)(alignRect.Left + alignInfo.OffsetX + j * imageSize.Width),
              (float)(alignRect.Top + alignInfo.OffsetY + i * imageSize.Height),
              imageSize.Width + increase.Width, imageSize.Height + increase.Height);
          }
        }
      }
      else
      {
        for (int j = 0; j < alignInfo.RepeatX; j++)
        {
          for (int i = 0; i < alignInfo.RepeatY; i++)
          {
            graphics.DrawImage(image, alignRect.Left + alignInfo.OffsetX + j * imageSize.Width,
              alignRect.Top + alignInfo.OffsetY + i * imageSize.Height, imageSize.Width + increase.Width,
              imageSize.Height + increase.Height);
          }
        }
      }
      if (clip)
      {
        // Graphics.Clip returns a copy, so the saved region is disposed once it has been assigned
        // back.
        graphics.Clip = saveRegion;
        if (saveRegion != null)
        {
          saveRegion.Dispose();
          saveRegion = null;
        }
      }
    }

    /// <summary>
    /// Converts Enhanced metafile in GDI+ format to Enhanced metafile format.
    /// </summary>
    /// <param name="metafile">Metafile to convert.</param>
    /// <param name="referenceGraphics">Reference <see cref="Graphics"/> object.</param>
    /// <returns>If the specified metafile is in GDI+ format then returns Enhanced metafile format metafile else returns source metafile.</returns>
    public static Metafile ConvertToEmf(Metafile metafile, Graphics referenceGraphics)
    {
      // Only EMF+ dual and EMF+-only metafiles are converted. Other types return the source object
      // itself, so the caller must compare before disposing either one. The new EMF-only metafile
      // records against the reference DC, or the screen when none is given, and the source is
      // drawn into it unscaled.
      MetafileType type = metafile.GetMetafileHeader().Type;
      if (type == MetafileType.EmfPlusDual || type == MetafileType.EmfPlusOnly)
      {
        Graphics g = referenceGraphics == null ? Graphics.FromHwnd(IntPtr.Zero) : referenceGraphics;

        Metafile newMetafile;

        IntPtr dc = g.GetHdc();
        newMetafile = new Metafile(dc, EmfType.EmfOnly);
        try
        {
          using (Graphics ggg = Graphics.FromImage(newMetafile))
          {
            ggg.DrawImageUnscaled(metafile, 0, 0);
          }
        }
        finally
        {
          // The HDC is released even if drawing fails. A screen Graphics created here is disposed,
          // while a passed-in one is left open.
          g.ReleaseHdc();
          if (referenceGraphics == null) g.Dispose();
        }

        return newMetafile;
      }

      return metafile;
    }
    #endregion ** GraphicsUtils public methods

    #region ** draw rounded rectangle

    /// <summary>
    /// Adds edges and corner arcs clockwise from the top edge. ellipse is the full size of each
    /// corner's ellipse, so straight parts start half its width or height in from each corner. For
    /// ellipse 20x10, the top line runs from X + 10 to Right - 10, and the top-right arc box is at
    /// (Right - 20, Y) with size 20x10.
    /// </summary>
    public static GraphicsPath CreateRoundRectPath(RectangleF rectangle, SizeF ellipse)
    {
      var path = new GraphicsPath();
      path.AddLine(rectangle.X + ellipse.Width / 2, rectangle.Y, rectangle.Right - ellipse.Width / 2, rectangle.Y);
      path.AddArc(rectangle.Right - ellipse.Width, rectangle.Y, ellipse.Width, ellipse.Height, 270, 90);
      path.AddLine(rectangle.Right, rectangle.Y + ellipse.Height / 2, rectangle.Right, rectangle.Bottom - ellipse.Height / 2);
      path.AddArc(rectangle.Right - ellipse.Width, rectangle.Bottom - ellipse.Height, ellipse.Width, ellipse.Height, 0, 90);
      path.AddLine(rectangle.Right - ellipse.Width / 2, rectangle.Bottom, rectangle.X + ellipse.Width + 2, rectangle.Bottom);
      path.AddArc(rectangle.X, rectangle.Bottom - ellipse.Height, ellipse.Width, ellipse.Height, 90, 90);
      path.AddLine(rectangle.X, rectangle.Bottom - ellipse.Height / 2, rectangle.X, rectangle.Y + ellipse.Height / 2);
      path.AddArc(rectangle.X, rectangle.Y, ellipse.Width, ellipse.Height, 180, 90);
      path.CloseFigure();
      return path;
    }

    public static GraphicsPath CreateRoundRectPath(Rectangle rectangle, Size ellipse)
    {
      // Both arguments widen to their float forms, and the float overload builds the path.
      return CreateRoundRectPath((RectangleF)rectangle, ellipse);
    }

    public static void DrawRoundRect(Graphics graphics, Pen pen, RectangleF rectangle, SizeF ellipse)
    {
      // The path is built for each call and disposed once it has been drawn or filled.
      using (GraphicsPath path = CreateRoundRectPath(rectangle, ellipse))
      {
        graphics.DrawPath(pen, path);
      }
    }

    public static void FillRoundRect(Graphics graphics, Brush brush, RectangleF rectangle, SizeF ellipse)
    {
      using (GraphicsPath path = CreateRoundRectPath(rectangle, ellipse))
      {
        graphics.FillPath(brush, path);
      }
    }

    public static void DrawRoundRect(Graphics graphics, Pen pen, Rectangle rectangle, Size ellipse)
    {
      using (GraphicsPath path = CreateRoundRectPath(rectangle, ellipse))
      {
        graphics.DrawPath(pen, path);
      }
    }

    public static void FillRoundRect(Graphics graphics, Brush brush, Rectangle rectangle, Size ellipse)
    {
      using (GraphicsPath path = CreateRoundRectPath(rectangle, ellipse))
      {
        graphics.FillPath(brush, path);
      }
    }

    #endregion ** draw rounded rectangle

    #region ** image comparison

    public static bool IsImagesContentEqual(Image i1, Image i2)
    {
      return IsImagesContentEqual(i1, i2, false);
    }

    /// <summary>
    /// Both images must have the same runtime type and the same size. Each is drawn unscaled onto a
    /// white 32bpp RGB bitmap, so transparent areas read as white, and the two bitmaps are then
    /// compared byte by byte. The sizes are read before the try so the debug line can print them,
    /// and any exception is logged and rethrown.
    /// </summary>
    public static bool IsImagesContentEqual(Image i1, Image i2, bool useFuzzyComparison)
    {
      if (i1.GetType() != i2.GetType())
      {
        return false;
      }
      if (i1.Size != i2.Size)
      {
        return false;
      }
      int i1_width = i1.Width;
      int i1_height = i1.Height;
      int i2_width = i2.Width;
      int i2_height = i2.Height;

      try
      {
        // draw images at surface to avoid issues when comparing images with gradient backgrounds
        using (Bitmap bmp1 = new Bitmap(i1.Width,i1.Height,System.Drawing.Imaging.PixelFormat.Format32bppRgb))
        using (Bitmap bmp2 = new Bitmap(i2.Width, i2.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
        {
          using (Graphics g1 = Graphics.FromImage(bmp1))
          using (Graphics g2 = Graphics.FromImage(bmp2))
          {
            g1.FillRectangle(Brushes.White, 0, 0, i1.Width, i1.Height);
            g2.FillRectangle(Brushes.White, 0, 0, i2.Width, i2.Height);
            g1.DrawImageUnscaled(i1, Point.Empty);
            g2.DrawImageUnscaled(i2, Point.Empty);
          }
          return IsBitmapsContentEqual(bmp1, bmp2, useFuzzyComparison);
        }
      }
      catch (Exception ex)
      {
        DebugUtils.WriteLine("Image1: {0}x{1}   Image2: {2}x{3}    Exception: {4}", i1_width, i1_height, i2_width, i2_height, ex.Message);
        throw;
      }
    }

    public static bool IsImageEqualToolStripItemImage(Image image, ToolStripItem item)
    {
      // When the item's bitmap has a transparent color, a clone of the candidate gets the same
      // transparency and is compared with fuzzy tolerance. Otherwise the exact comparison is used.
      // The clone is disposed afterwards.
      if (image is Bitmap && item.Image is Bitmap &&
        item.ImageTransparentColor != Color.Empty)
      {
        using (Bitmap bmp = (Bitmap)image.Clone())
        {
          bmp.MakeTransparent(item.ImageTransparentColor);
          return IsImagesContentEqual(bmp, item.Image, true);
        }
      }
      else
      {
        return IsImagesContentEqual(image, item.Image);
      }
    }

    /// <summary>
    /// The metafiles must match in size and in both resolutions. At zoom 1 the image comparison is
    /// used. Otherwise both are drawn at the zoomed size, truncated to whole pixels, onto white
    /// bitmaps: zoom 1.5 on 200x100 gives 300x150.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static bool IsMetafilesContentEqual(Metafile m1, Metafile m2, float zoom)
    {
      if (m1.Size != m2.Size)
      {
        return false;
      }
      if (m1.VerticalResolution != m2.VerticalResolution)
      {
        return false;
      }
      if (m1.HorizontalResolution != m2.HorizontalResolution)
      {
        return false;
      }
      if (zoom == 1)
      {
        return IsImagesContentEqual(m1, m2);
      }
      Size size = new Size((int)(m1.Width * zoom), (int)(m1.Height * zoom));
      using (Bitmap bmp1 = new Bitmap(size.Width, size.Height,System.Drawing.Imaging.PixelFormat.Format32bppRgb))
      using (Bitmap bmp2 = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
      {
        using (Graphics g1 = Graphics.FromImage(bmp1))
        using (Graphics g2 = Graphics.FromImage(bmp2))
        {
          g1.FillRectangle(Brushes.White, 0, 0, size.Width, size.Height);
          g2.FillRectangle(Brushes.White, 0, 0, size.Width, size.Height);
          g1.DrawImage(m1, 0, 0, size.Width, size.Height);
          g2.DrawImage(m2, 0, 0, size.Width, size.Height);
        }
        return IsBitmapsContentEqual(bmp1, bmp2);
      }
    }

    /// <summary>
    /// Returns the number of bits per pixel, for example 24 for Format24bppRgb, and -1 for formats
    /// not listed. IsBitmapsContentEqual multiplies this by the width to get the bits per row.
    /// </summary>
    public static int PixelFormatToBytesPerPixel(PixelFormat pixelFormat)
    {
      switch (pixelFormat)
      {
        case PixelFormat.Undefined:
        case PixelFormat.Max:
        default:
          return -1;
        case PixelFormat.Format1bppIndexed:
          return 1;
        case PixelFormat.Format4bppIndexed:
          return 4;
        case PixelFormat.Format8bppIndexed:
          return 8;
        case PixelFormat.Format16bppRgb555:
        case PixelFormat.Format16bppRgb565:
        case PixelFormat.Format16bppArgb1555:
        case PixelFormat.Format16bppGrayScale:
          return 16;
        case PixelFormat.Format24bppRgb:
          return 24;
        case PixelFormat.Format32bppPArgb:
        case PixelFormat.Format32bppRgb:
        case PixelFormat.Format32bppArgb:
        case PixelFormat.Canonical:
          return 32;
        case PixelFormat.Format48bppRgb:
          return 48;
        case PixelFormat.Format64bppPArgb:
        case PixelFormat.Format64bppArgb:
          return 64;
      }
    }

    public static bool IsBitmapsContentEqual(Bitmap bmp1, Bitmap bmp2)
    {
      return IsBitmapsContentEqual(bmp1, bmp2, false);
    }

    /// <summary>
    /// Compares raw pixel bytes row by row under LockBits. In each row, the whole bytes are
    /// compared directly, and the last byte through a mask of its low (widthInBits % 8) bits. Width
    /// 3 at 24 bits is 9 bytes: 8 compared directly and the ninth with mask 255. Width 5 at 1 bit
    /// gives no whole bytes and mask 0x1F. Formats not listed compare the whole stride. Fuzzy mode
    /// lets each byte differ by up to 3.
    /// </summary>
    public static unsafe bool IsBitmapsContentEqual(Bitmap bmp1, Bitmap bmp2, bool useFuzzyComparison)
    {
      if (bmp1.Size != bmp2.Size)
      {
        return false;
      }
      if (bmp1.PixelFormat != bmp2.PixelFormat)
      {
        return false;
      }
      // Size and format are already known to match, so both bitmaps lock with the same rectangle
      // and format.
      BitmapData info1 = bmp1.LockBits(new Rectangle(0, 0, bmp1.Width, bmp1.Height), ImageLockMode.ReadOnly, bmp1.PixelFormat);
      BitmapData info2 = bmp2.LockBits(new Rectangle(0, 0, bmp2.Width, bmp2.Height), ImageLockMode.ReadOnly, bmp2.PixelFormat);
      try
      {
        byte* p1 = (byte*)info1.Scan0.ToPointer();
        byte* p2 = (byte*)info2.Scan0.ToPointer();
        int bpp = PixelFormatToBytesPerPixel(bmp1.PixelFormat);
        int increment = info1.Stride >= 0 ? +1 : -1;
        int heightNoStride;
        byte maskLastByte;
        if (bpp == -1)
        {
          heightNoStride = info1.Stride - 1;
          maskLastByte = 255;
        }
        else
        {
          int widthInBits = info1.Width * bpp;
          if (widthInBits % 8 == 0)
          {
            maskLastByte = 255;
            heightNoStride = widthInBits / 8 - 1;
          }
          else
          {
            maskLastByte = (byte)((1 << (widthInBits % 8)) - 1);
            heightNoStride = widthInBits / 8;
          }

        }
        if (useFuzzyComparison)
        {
          for (int i = 0; i < info1.Height; i++)
          {
            byte* ppp1 = p1;
            byte* ppp2 = p2;
            for (int j = 0; j < heightNoStride; j++)
            {
              if (Math.Abs(*ppp1 - *ppp2) > 3)
              {
                return false;
              }
              ppp1 += increment;
              ppp2 += increment;
            }
            if (Math.Abs((*ppp1 & maskLastByte) - (*ppp2 & maskLastByte)) > 3)
            {
              return false;
            }
            // Each row pointer moves on by one stride, whatever the inner loop consumed.
            p1 += info1.Stride;
            p2 += info2.Stride;
          }
        }
        else
        {
          for (int i = 0; i < info1.Height; i++)
          {
            byte* ppp1 = p1;
            byte* ppp2 = p2;
            for (int j = 0; j < heightNoStride; j++)
            {
              if (*ppp1 != *ppp2)
              {
                return false;
              }
              ppp1 += increment;
              ppp2 += increment;
            }
            if ((*ppp1 & maskLastByte) != (*ppp2 & maskLastByte))
            {
              return false;
            }
            p1 += info1.Stride;
            p2 += info2.Stride;
          }
        }
      }
      finally
      {
        // Both bitmaps are unlocked even when a mismatch returns early from inside the loops.
        bmp1.UnlockBits(info1);
        bmp2.UnlockBits(info2);
      }
      return true;
    }

    #endregion ** image comparison
  }
  #endregion ** GraphicsUtils
}
