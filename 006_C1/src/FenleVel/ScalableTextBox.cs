/*
 * Text control that repaints itself and its child controls whenever focus or the mouse enters or
 * leaves it, and that measures a preferred size with a temporary TextBox.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace C1.FenleVel
{
    [ToolboxItem(false)]
    class ScalableTextBox : ScalableTextControl
    {
        public ScalableTextBox()
        {
        }
        protected override void OnEnter(EventArgs e)
        {
            Invalidate(true);
            base.OnEnter(e);
        }
        protected override void OnLeave(EventArgs e)
        {
            Invalidate(true);
            base.OnLeave(e);
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            Invalidate(true);
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            Invalidate(true);
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Measures with a Fixed3D border; with null or empty text, only the preferred height is
        /// kept and the width is fixed at 24, whatever the font.
        /// </summary>
        public static Size GetAutoSize(string text, Font font)
        {
            Size res = new Size();
            using (TextBox textBox = new TextBox())
            {
                textBox.Font = font;
                textBox.Text = text;
                textBox.BorderStyle = BorderStyle.Fixed3D;
                res = textBox.PreferredSize;
                if (text == null || text.Length <= 0)
                    res.Width = 24;
            }
            return res;
        }
    }
}
