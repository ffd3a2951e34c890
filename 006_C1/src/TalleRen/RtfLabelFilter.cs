using System;
using System.Drawing;
using System.IO;

namespace C1.TalleRen
{
	/// <summary>
	/// Filter that generates RTF output for label reports.
	/// </summary>
	/// <remarks>
	/// Labels stand side by side in several columns, which the line-based <see cref="RtfFilter"/>
	/// would merge into shared lines. This filter writes each field as a frame fixed at the
	/// field's position on the page, so every label keeps its place and size.
	/// </remarks>
	public class RtfLabelFilter : RtfFilter
	{
		/// <summary>
		/// Create a RtfLabelFilter given a file name.
		/// </summary>
		/// <param name="fileName">File to save the RTF to.</param>
		public RtfLabelFilter(string fileName)
			: base(fileName)
		{
		}

		/// <summary>
		/// Create a RtfLabelFilter given a stream.
		/// </summary>
		/// <param name="stream">Stream to save the RTF to.</param>
		public RtfLabelFilter(Stream stream)
			: base(stream)
		{
		}

		/// <summary>
		/// Writes the field as a frame positioned on the page (coordinates in twips).
		/// </summary>
		public override void RenderField(Field field, Rectangle rc, string text, Image img)
		{
			StreamWriter sw = StreamWriter;
			if (sw == null)
				return;

			string content;
			if (img != null && EmbedPictures)
				content = RtfUtil.ImageToRTF(field, img, rc.Width, rc.Height, RtfTarget);
			else if (text != null && text.Length > 0)
			{
				if (field.RTF)
					text = RtfUtil.RtfToPlainText(text);
				content = string.Format("{{{0} {1}}}", GetRTFFont(field),
					RtfUtil.EscapeRtf(text.Replace("\r\n", "\n")).Replace("\n", @"\line "));
			}
			else
				return;

			// frame relative to the page, exact height
			sw.WriteLine(@"\pard\pvpg\phpg\posx{0}\posy{1}\absw{2}\absh-{3}{4}",
				Math.Max(0, rc.X), Math.Max(0, rc.Y), Math.Max(1, rc.Width), Math.Max(1, rc.Height), GetAlignment(field.Align));
			sw.WriteLine(content);
			sw.WriteLine(@"\par\pard");
		}

		static string GetAlignment(FieldAlignEnum align)
		{
			switch (align)
			{
				case FieldAlignEnum.CenterTop:
				case FieldAlignEnum.CenterMiddle:
				case FieldAlignEnum.CenterBottom:
					return @"\qc";
				case FieldAlignEnum.RightTop:
				case FieldAlignEnum.RightMiddle:
				case FieldAlignEnum.RightBottom:
					return @"\qr";
				case FieldAlignEnum.JustTop:
				case FieldAlignEnum.JustMiddle:
				case FieldAlignEnum.JustBottom:
					return @"\qj";
				default:
					return @"\ql";
			}
		}
	}
}
