/*
 * Measures and draws an image for a render fragment. The size helpers convert the image to the
 * document's unit at its creation DPI. When two style flags are set, they rescale one side to keep
 * the aspect ratio. They then adjust the result by the fragment's inner draw offsets. Draw may
 * swap an EMF+ metafile for a converted copy, then draws it with the style's alignment and clip.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System;

namespace C1.FenleVel
{
 internal static class ImageUtils
 {
  public static double GetContentAutoWidth(RenderFragment rf, Image image, double height)
  {
   if (image == null)
   {
    return 0.0;
   }
   SizeF imageSize = GraphicsUtils.GetImageSize(image, rf.Document.ResolvedUnit, rf.Document.CreationDpi, rf.Document.CreationDpi);
   if ((bool)rf.RenderObject.Style.GetPropValue(16, rf) && (bool)rf.RenderObject.Style.GetPropValue(15, rf))
   {
    // The width follows the given height: a 200x100 image at height 50 becomes 100 wide.
    imageSize.Width *= (float)(height / imageSize.Height);
   }
   return imageSize.Width + rf.DrawInner.Left - rf.DrawInner.Right;
  }

  public static double GetContentAutoHeight(RenderFragment rf, Image image, double width)
  {
   if (image == null)
   {
    return 0.0;
   }
   SizeF imageSize = GraphicsUtils.GetImageSize(image, rf.Document.ResolvedUnit, rf.Document.CreationDpi, rf.Document.CreationDpi);
   if ((bool)rf.RenderObject.Style.GetPropValue(16, rf) && (bool)rf.RenderObject.Style.GetPropValue(14, rf))
   {
    imageSize.Height *= (float)(width / imageSize.Width);
   }
   return imageSize.Height + rf.DrawInner.Top - rf.DrawInner.Bottom;
  }

  public static void GetContentAutoSize(RenderFragment rf, Image image, ref double width, ref double height)
  {
   if (image == null)
   {
    // No image means zero size; the incoming width and height are overwritten either way.
    width = 0.0;
    height = 0.0;
    return;
   }
   SizeF imageSize = GraphicsUtils.GetImageSize(image, rf.Document.ResolvedUnit, rf.Document.CreationDpi, rf.Document.CreationDpi);
   width = imageSize.Width;
   height = imageSize.Height;
   width += rf.DrawInner.Left - rf.DrawInner.Right;
   height += rf.DrawInner.Top - rf.DrawInner.Bottom;
  }

  public static void Draw(RenderFragment rf, Image image, Graphics graphics, Rectangle boundsRect, Rectangle drawingBoundsRect, bool convertToEmf)
  {
   if (image == null)
   {
    return;
   }

   Image convertedImage = image;
   if (convertToEmf)
   {
    Metafile mf = image as Metafile;
    if (mf != null)
    {
     MetafileType metafileType = mf.GetMetafileHeader().Type;
     // Only EMF+ dual and EMF+-only metafiles are converted; plain EMF and raster images are drawn
     // as given.
     if (metafileType == MetafileType.EmfPlusDual || metafileType == MetafileType.EmfPlusOnly)
     {
      convertedImage = GraphicsUtils.ConvertToEmf(mf, graphics);
     }
    }
   }
   try
   {
    ImageAlign imageAlign = rf.RenderObject.Style.GetImageAlign(rf);
    GraphicsUtils.DrawImage(graphics, convertedImage, drawingBoundsRect, imageAlign, null, rf.RenderObject.Clip);
   }
   finally
   {
    // Only the converted copy is disposed; the caller's image stays with the caller.
    if (convertedImage != image)
    {
     convertedImage.Dispose();
    }
   }
  }
 }
}
