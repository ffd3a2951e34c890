using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows;

namespace C1.FenleVel
{
    /// <summary>
    /// Represents a component of <see cref="RenderBarCode"/>.
    /// </summary>
    public class RenderBarCodeFragment : RenderFragment
    {
        internal RenderBarCodeFragment()
            : base()
        {
        }

        internal RenderBarCodeFragment(RenderObject ro)
            : base(ro)
        {
        }

        /// <summary>
        /// Builds a fresh barcode image from the render object's current value and style on every
        /// call. The caller owns the returned bitmap and must dispose it; the value is null when
        /// the barcode control produced no image.
        /// </summary>
        private System.Drawing.Image GetBarCodeImage()
        {
            // The control is disposed when this block ends, so its image is copied into a new
            // Bitmap before returning. Without the copy the caller would hold an image tied to a
            // disposed control.
            using (C1.Win.C1BarCode.C1BarCode barCode = new C1.Win.C1BarCode.C1BarCode())
            {
                barCode.ShowText = RenderObject.ShowText;
                barCode.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                // The value is shifted down by one because the report enum reserves its first
                // value for "no barcode". The remaining values line up with the control's code
                // types.
                barCode.CodeType = (C1.Win.C1BarCode.CodeTypeEnum)((int)RenderObject.BarCodeType - 1);
                object value;
                // A calculated value takes precedence over the literal Text. The cast assumes the
                // calculated value in slot 0 is a string.
                if (RenderObject.GetCalculatedValue(0, out value))
                {
                    barCode.Text = (string)value;
                }
                else
                {
                    barCode.Text = RenderObject.Text;
                }
                System.Windows.Media.Color wpfColor = (System.Windows.Media.Color)RenderObject.Style.GetPropValue(Style.c_propTextColor, this);
                // Pure black is replaced with an almost-black colour (1,1,1) before it reaches the
                // control. The same substitution is made in RenderField.IsBarCode, so both places
                // must stay in step.
                if (wpfColor == Utils.BlackColor)
                {
                    barCode.ForeColor = System.Drawing.Color.FromArgb(1, 1, 1);
                }
                else
                {
                    barCode.ForeColor = Utils.FromWpfColor(wpfColor);
                }
                barCode.BarDirection = (C1.Win.C1BarCode.BarDirectionEnum)RenderObject.BarDirection;

                return barCode.Image != null ? new System.Drawing.Bitmap(barCode.Image) : null;
            }
        }

        /// <summary>
        /// Calculates the content auto width for the fragment.
        /// </summary>
        /// <param name="height">A height of the fragment available to be filled with content</param>
        /// <param name="width">A width of the fragment, which is filled with content</param>
        protected internal override void GetContentAutoWidth(double height, ref double width)
        {
            // Each sizing call regenerates the image. The image is disposed right after measuring,
            // so no image is kept between layout passes.
            using (System.Drawing.Image image = GetBarCodeImage())
            {
                width = ImageUtils.GetContentAutoWidth(this, image, height);
            }
        }

        /// <summary>
        /// Calculates the content auto height for the fragment.
        /// </summary>
        /// <param name="width">A width of the fragment available to be filled with content</param>
        /// <param name="height">A height of the fragment, which is filled with content</param>
        protected internal override void GetContentAutoHeight(double width, ref double height)
        {
            using (System.Drawing.Image image = GetBarCodeImage())
            {
                height = ImageUtils.GetContentAutoHeight(this, image, width);
            }
        }

        /// <summary>
        /// Calculates the content auto size for the fragment.
        /// </summary>
        /// <param name="width">Passes a width of the fragment as input and output parameter</param>
        /// <param name="height">Passes a height of the fragment as input and output parameter</param>
        /// <remarks>
        /// An input parameter <paramref name="width"/> contains a width of the fragment [geometry] calculated during pagination stage.
        /// This width can be greater than distance between fragment left and right side [bounds], because content area can be
        /// wider. Therefore if a height of a fragment implicitly depends on fragment properties, which are calculated during rendering
        /// stage (for example, image width) this width should be used for further image size calculation. It allows to get better result
        /// on a final vertical substitution stage.
        /// On the final substitution stage width and height are assigned to fragment gemometry and bound respectively and part of fragment
        /// content can be clipped.
        /// This trick can be used only for images, because they are resolved during pagination stage, but not for paragraphs and fields,
        /// which are the text is wrapped on rendering stage.
        /// </remarks>
        protected internal override void GetContentAutoSize(ref double width, ref double height)
        {
            using (System.Drawing.Image image = GetBarCodeImage())
            {
                ImageUtils.GetContentAutoSize(this, image, ref width, ref height);
            }
        }

        /// <summary>
        /// Returns flags considered during rendering.
        /// </summary>
        protected override DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
        {
            // Only the hyperlink flag is reported, so a barcode can carry a hyperlink but has no
            // input-control drawing.
            return DrawingFlagsEnum.BeginHyperlink;
        }

        /// <summary>
        /// Draws a fragment on <see cref="Graphics"/> surface.
        /// </summary>
        /// <param name="graphics"><see cref="Graphics"/> to draw on.</param>
        /// <param name="boundsRect">Boundaries of the fragment.</param>
        /// <param name="drawingBoundsRect">An area of graphics is really visible.</param>
        /// <param name="renderInputControls">If true, the method renders also input controls, the input objects should ignore visibility property.</param>
        /// <param name="renderChildren">If true, children of the fragment should be rendered as well.</param>
        protected override void InternalDraw(Graphics graphics, Rectangle boundsRect, Rectangle drawingBoundsRect, bool renderInputControls, bool renderChildren)
        {
            using (System.Drawing.Image image = GetBarCodeImage())
            {
                // The last argument is true only when the document renders as EMF-only, so the
                // image helper can use a different drawing path for that case.
                ImageUtils.Draw(this,
                    image, graphics, boundsRect, drawingBoundsRect, Document != null && Document.EmfType == System.Drawing.Imaging.EmfType.EmfOnly);
            }
        }

        /// <summary>
        /// Gets reference to the TalleRen's <see cref="RenderObject">Render Object</see>.
        /// </summary>
        public RenderBarCode RenderObject
        {
            get
            {
                // The cast holds because this fragment is only constructed for a RenderBarCode
                // owner.
                return (RenderBarCode)base.RenderObject;
            }
        }
    }
}
