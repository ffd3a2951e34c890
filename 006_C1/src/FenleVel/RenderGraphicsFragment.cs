using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;

namespace C1.FenleVel
{
    /// <summary>
    /// Corresponds to the image fragment of rendered document.
    /// </summary>
    public class RenderGraphicsFragment : RenderFragment
    {
        internal RenderGraphicsFragment() : base() { }
        internal RenderGraphicsFragment(RenderObject ro) : base(ro) { }

        /// <summary>
        /// Calculate new width of the fragment.
        /// </summary>
        /// <remarks>
        /// If the width parameter differs from 0, it indicates that the image doesn't fit into
        /// previous space and should be enlarged to the right.
        /// </remarks>
        /// <param name="height">The height of the page.</param>
        /// <param name="width">The width of image fragment.</param>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#")]
        protected internal override void GetContentAutoWidth(double height, ref double width)
        {
            // With no metafile the auto width is 0.
            if (RenderObject.Metafile == null)
            {
                width = 0;
                return;
            }
            width = GraphicsUtils.GetImageSize(RenderObject.Metafile, Document.ResolvedUnit, Document.CreationDpi,
                Document.CreationDpi).Width;
            // Adds the horizontal inner offsets of the drawing box to the image width.
            width += DrawInner.Left - DrawInner.Right;
        }

        /// <summary>
        /// Calculate new height of the fragment.
        /// </summary>
        /// <remarks>
        /// If the height parameter differs from 0, it indicates that the image doesn't fit into
        /// previous space and should be enlarged from the bottom side.
        /// </remarks>
        /// <param name="width">The width of the page.</param>
        /// <param name="height">The height of image fragment.</param>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#")]
        protected internal override void GetContentAutoHeight(double width, ref double height)
        {
            if (RenderObject.Metafile == null)
            {
                height = 0;
                return;
            }
            height = GraphicsUtils.GetImageSize(RenderObject.Metafile, Document.ResolvedUnit, Document.CreationDpi,
                Document.CreationDpi).Height;
            // Adds the vertical inner offsets of the drawing box to the image height.
            height += DrawInner.Top - DrawInner.Bottom;
        }

        /// <summary>
        /// Get autosize of the image fragment.
        /// </summary>
        /// <param name="width">Returns the width of the image.</param>
        /// <param name="height">Returns the height of the image.</param>
        protected internal override void GetContentAutoSize(ref double width, ref double height)
        {
            if (RenderObject.Metafile == null)
            {
                height = 0;
                width = 0;
                return;
            }
            // Image size is measured at the document's creation dpi in its resolved unit, so auto
            // size does not depend on the output device.
            SizeF img = GraphicsUtils.GetImageSize(RenderObject.Metafile, Document.ResolvedUnit, Document.CreationDpi,
                Document.CreationDpi);
            width = img.Width;
            height = img.Height;
            width += DrawInner.Left - DrawInner.Right;
            height += DrawInner.Top - DrawInner.Bottom;
        }

        /// <summary>
        /// Calculate drawing flags for this fragment.
        /// If metafile is null, then set ContentIsEmpty flag.
        /// </summary>
        /// <param name="renderInputControls">Describes flags for drawing selected fragment.</param>
        /// <returns>Returns flags of the fragment.</returns>
        protected override DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
        {
            DrawingFlagsEnum flg = DrawingFlagsEnum.BeginHyperlink;
            // An empty metafile is flagged so the content is not drawn, while the hyperlink start
            // is still emitted.
            if (RenderObject.Metafile == null)
                flg |= DrawingFlagsEnum.ContentIsEmpty;
            return flg;
        }

        /// <summary>
        /// Draw an image in given boundrect with given parameters.
        /// </summary>
        /// <param name="graphics">A graphics device to draw on.</param>
        /// <param name="boundsRect">Logical bounds rect in indeces (e.g. 400.1001%) to draw in.</param>
        /// <param name="drawingBoundsRect">Drawing bounding rect in graphics units to draw in.</param>
        /// <param name="renderInputControls">Indicates whether a fragment that support input controls
        /// should be drawn in input mode. For this it is need to draw "dots" over the image.</param>
        /// <param name="renderChildren">Not used, as this fragment doesn't have any child.</param>
        protected override void InternalDraw(
            Graphics graphics, System.Drawing.Rectangle boundsRect, System.Drawing.Rectangle drawingBoundsRect,
            bool renderInputControls, bool renderChildren)
        {
            if (RenderObject.Metafile == null)
                return;

            GraphicsUtils.DrawImage(graphics, RenderObject.Metafile, drawingBoundsRect,
                null, null, RenderObject.Clip);
        }

        /// <summary>
        /// Underlying <see cref="C1.FenleVel.RenderGraphics">RenderGraphics</see> instance.
        /// </summary>
        public new RenderGraphics RenderObject
        {
            get { return (RenderGraphics)base.RenderObject; }
        }
    }
}
