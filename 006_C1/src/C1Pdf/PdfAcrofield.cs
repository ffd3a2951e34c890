/*
 * Turns a form field placed on a page into PDF objects: appearance form XObjects drawn from the
 * field's colors, border, font and value, the action objects of push buttons, and a widget
 * annotation that also carries the field entries. GetObjectCount tells ahead of time how many
 * objects Write will emit, so the objects that follow can be numbered in advance. Radio buttons
 * that share a name form a group: each button is written as a kid that refers to a parent field,
 * and the parent is written after the group's last button and stores its id in every member's
 * _parentID. Appearance streams use form space, with the origin at the field's lower left corner
 * and y pointing up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace C1.C1Pdf
{
	/// <summary>
	/// Places a form field on a page and writes it as a widget annotation with its field entries.
	/// </summary>
	/// <remarks>
	/// Objects are written in this order: appearance streams, push button actions, the field
	/// dictionary, and after the last button of a radio group the group's parent field.
	/// GetObjectCount must give the same number, push button page actions count on it.
	/// </remarks>
	internal class PdfAcrofield : PdfAnnotation
	{
		/// <summary>
		/// The field being placed; its type decides which appearances and dictionary entries Write
		/// produces.
		/// </summary>
		internal PdfFieldBase _field;
		/// <summary>
		/// Font for the field's text; when null, text fields draw only their box, push buttons drop
		/// their caption and check fields fall back to a ZapfDingbats default appearance.
		/// </summary>
		internal PdfFont _font;
		/// <summary>
		/// Object id of the radio group's parent field, written as the kid's Parent reference; -1
		/// until WriteRadioParent assigns it.
		/// </summary>
		internal int _parentID;

		// ZapfDingbats characters of the checkmark types Check, Circle, Cross, Diamond, Square, Star
		const string _checkmarks = "4l8unH";

		internal PdfAcrofield(PdfFieldBase field, PdfPage page, RectangleF rc)
			: base(page, rc)
		{
			_field = field;
			_parentID = -1;
		}

		/// <summary>
		/// Radio buttons are grouped by this name, compared in IsLastOfGroup and written as T on
		/// the group parent.
		/// </summary>
		public string Name
		{
			get { return _field.Name; }
		}

		/// <summary>
		/// Must count exactly the objects Write emits for the same field. Example: the last of
		/// three radio buttons gives 1 field + 2 appearances + 1 parent = 4; a push button with a
		/// single one-object Released action gives 1 + 1 + 1 = 3.
		/// </summary>
		internal int GetObjectCount(C1PdfDocumentBase doc)
		{
			// the field dictionary
			int count = 1;
			if (_field is PdfRadioCheckBase)
			{
				// on and off appearances
				count += 2;
				// Only the button that writes the group parent counts it.
				if (_field is PdfRadioButton && IsLastOfGroup(doc))
					count++;
			}
			else if (!(_field is PdfPushButton))
			{
				// text and choice fields: normal appearance
				count++;
			}
			PdfPushButton pb = _field as PdfPushButton;
			if (pb != null)
			{
				// normal appearance and the actions
				count++;
				// Each action reports its own object count, since one action may write several
				// objects.
				foreach (List<PdfPushButton.Action> list in pb.Actions)
					foreach (PdfPushButton.Action a in list)
						count += a.GetObjectCount(doc);
			}
			return count;
		}

		// is this the last of two or more radio buttons of the same name? It writes the parent.
		bool IsLastOfGroup(C1PdfDocumentBase doc)
		{
			// Scans every field in document order, so last ends up true only if the final radio
			// button with this name is this one; a radio button whose name is unique gives count 1
			// and false.
			int count = 0;
			bool last = false;
			foreach (PdfAcrofield af in doc._acrofields)
			{
				if (af._field is PdfRadioButton && af.Name == Name)
				{
					count++;
					last = af == this;
				}
			}
			return last && count > 1;
		}

		/// <summary>
		/// Group is null for ungrouped fields; kid is the button's index in its group. The on state
		/// is /Yes for a standalone field and /R plus the index in a group, so the third button of
		/// a group turns on as /R2.
		/// </summary>
		internal void Write(C1PdfDocumentBase doc, PdfRadioButton[] group)
		{
			PdfRadioCheckBase rc = _field as PdfRadioCheckBase;
			PdfPushButton pb = _field as PdfPushButton;
			int kid = group == null ? -1 : Array.IndexOf(group, (PdfRadioButton)_field);
			string onState = kid < 0 ? "/Yes" : string.Format("/R{0}", kid);

			// appearance streams
			int apOn = -1, apOff = -1, apButton = -1;
			// Appearances are written first so that their ids are known when the field dictionary
			// refers to them.
			if (rc != null)
			{
				apOn = WriteCheckAppearance(doc, true);
				apOff = WriteCheckAppearance(doc, false);
			}
			if (pb != null)
				apButton = WriteButtonAppearance(doc, pb);
			int apText = rc == null && pb == null ? WriteTextAppearance(doc) : -1;

			// actions, each list chained through Next
			Dictionary<ButtonStateChange, int> actions = new Dictionary<ButtonStateChange, int>();
			if (pb != null)
			{
				// Covers every ButtonStateChange value from Released through Pressed. NextObjID is
				// the id the first action of a list will get, and each action but the last is told
				// that another action follows it.
				for (ButtonStateChange change = ButtonStateChange.Released; change <= ButtonStateChange.Pressed; change++)
				{
					List<PdfPushButton.Action> list = pb.Actions[change];
					if (list.Count == 0)
						continue;
					actions[change] = doc.NextObjID;
					for (int i = 0; i < list.Count; i++)
						list[i].Write(doc, pb, i < list.Count - 1);
				}
			}

			// the field and its widget
			_objID = doc.BeginObj("Field");
			doc.BeginDict();
			doc.AddDictEntry("Type", "/Annot");
			doc.AddDictEntry("Subtype", "/Widget");
			doc.AddDictEntry("Rect", C1PdfDocumentBase.FmtRect(_page, _rc));
			doc.AddDictEntry("P", doc.FmtReference(_page._objID));
			doc.AddDictEntry("F", GetAnnotationFlags());
			// A group kid carries only a Parent reference; name, type and flags are on the parent.
			if (kid >= 0)
			{
				doc.AddDictEntry("Parent", doc.FmtReference(_parentID));
			}
			else
			{
				doc.AddDictEntry("T", Name, true);
				doc.AddDictEntry("FT", GetFieldType());
				doc.AddDictEntry("Ff", (int)GetFieldFlags());
			}
			if (_field.ToolTip.Length > 0)
				doc.AddDictEntry("TU", _field.ToolTip, true);
			WriteBorderAndColors(doc, rc, pb);
			// Default appearance: font resource by its index in the document's font list, its size
			// and the text color.
			if (_font != null)
			{
				doc.AddDictEntry("DA", doc.FmtText(string.Format("/F{0} {1} Tf {2} rg", doc._fonts.IndexOf(_font),
					C1PdfDocumentBase.FormatNumber(_field.Font.SizeInPoints), C1PdfDocumentBase.FormatColor(GetForeColor()))));
			}
			else if (rc != null)
			{
				// Check fields without a text font use ZapfDingbats at size 0, which PDF readers
				// take as auto size.
				doc.AddDictEntry("DA", doc.FmtText(string.Format("/F{0} 0 Tf {1} rg", C1PdfDocumentBase.ZapfDingbatsIndex, C1PdfDocumentBase.FormatColor(GetForeColor()))));
			}

			if (rc != null)
			{
				// AS picks the appearance to show; V and DV are set here only for standalone check
				// fields, a group's values go on its parent.
				string state = rc.Checked ? onState : "/Off";
				if (kid < 0)
				{
					doc.AddDictEntry("V", state);
					doc.AddDictEntry("DV", rc.DefaultText == "Yes" ? onState : "/Off");
				}
				doc.AddDictEntry("AS", state);
				// The normal appearances are keyed by state name, the on state and /Off.
				doc.AddDictEntry("AP", string.Format("<< /N << {0} {1} /Off {2} >> >>", onState, doc.FmtReference(apOn), doc.FmtReference(apOff)));
			}
			else if (pb != null)
			{
				doc.AddDictEntry("AP", string.Format("<< /N {0} >>", doc.FmtReference(apButton)));
				// The Released list becomes the A entry; the other triggers go into AA under D
				// (pressed), E (enter), X (exit), Fo (focus) and Bl (blur).
				if (actions.ContainsKey(ButtonStateChange.Released))
					doc.AddDictEntry("A", doc.FmtReference(actions[ButtonStateChange.Released]));
				StringBuilder aa = new StringBuilder();
				AppendAction(doc, aa, actions, ButtonStateChange.Pressed, "D");
				AppendAction(doc, aa, actions, ButtonStateChange.MouseEnter, "E");
				AppendAction(doc, aa, actions, ButtonStateChange.MouseLeave, "X");
				AppendAction(doc, aa, actions, ButtonStateChange.GotFocus, "Fo");
				AppendAction(doc, aa, actions, ButtonStateChange.LostFocus, "Bl");
				if (aa.Length > 0)
					doc.AddDictEntry("AA", "<<" + aa.ToString() + " >>");
			}
			else
			{
				doc.AddDictEntry("AP", string.Format("<< /N {0} >>", doc.FmtReference(apText)));
				WriteTextValues(doc);
			}
			doc.EndDict();
			doc.EndObj();

			// the radio group's parent field, after its last button
			if (group != null && kid == group.Length - 1)
				WriteRadioParent(doc, group);
		}

		/// <summary>
		/// Appends a trigger only when it has actions, so AA is left out when all are empty.
		/// </summary>
		static void AppendAction(C1PdfDocumentBase doc, StringBuilder sb, Dictionary<ButtonStateChange, int> actions, ButtonStateChange change, string key)
		{
			if (actions.ContainsKey(change))
				sb.AppendFormat(" /{0} {1}", key, doc.FmtReference(actions[change]));
		}

		/// <summary>
		/// Its value is /R plus the index of the last checked button, /Off if none is checked; the
		/// default uses the last button whose DefaultText is "Yes". Example: buttons 0 to 2 with
		/// button 1 checked give V /R1.
		/// </summary>
		void WriteRadioParent(C1PdfDocumentBase doc, PdfRadioButton[] group)
		{
			int parentID = doc.BeginObj("Radio group");
			doc.BeginDict();
			doc.AddDictEntry("FT", "/Btn");
			doc.AddDictEntry("T", Name, true);
			doc.AddDictEntry("Ff", (int)GetFieldFlags());
			StringBuilder kids = new StringBuilder();
			string value = "/Off", defaultValue = "/Off";
			for (int i = 0; i < group.Length; i++)
			{
				kids.AppendFormat(" {0}", doc.FmtReference(group[i]._af._objID));
				group[i]._af._parentID = parentID;
				if (group[i].Checked)
					value = string.Format("/R{0}", i);
				if (group[i].DefaultText == "Yes")
					defaultValue = string.Format("/R{0}", i);
			}
			doc.AddDictEntry("Kids", "[" + kids.ToString() + " ]");
			doc.AddDictEntry("V", value);
			doc.AddDictEntry("DV", defaultValue);
			doc.EndDict();
			doc.EndObj();
		}

		void WriteTextValues(C1PdfDocumentBase doc)
		{
			PdfTextBox tb = _field as PdfTextBox;
			PdfComboListBase cl = _field as PdfComboListBase;
			if (cl != null)
			{
				StringBuilder opt = new StringBuilder();
				foreach (string item in cl.Items)
					opt.AppendFormat(" {0}", doc.FmtText(item == null ? string.Empty : item));
				doc.AddDictEntry("Opt", "[" + opt.ToString() + " ]");
				PdfListBox lb = _field as PdfListBox;
				if (lb != null)
				{
					int selected;
					float lineSpacing;
					int top = lb.GetFirstIndex(_rc.Height, out selected, out lineSpacing);
					if (top > 0)
						doc.AddDictEntry("TI", top);
					if (selected >= 0)
						doc.AddDictEntry("I", string.Format("[{0}]", selected));
				}
			}
			if (_field.Text.Length > 0)
				doc.AddDictEntry("V", _field.Text, true);
			if (_field.DefaultText.Length > 0)
				doc.AddDictEntry("DV", _field.DefaultText, true);
			if (tb != null)
			{
				// MaxLen only for a positive limit; Q is 1 for centred and 2 for far alignment,
				// near needs no entry.
				if (tb.MaxLength > 0)
					doc.AddDictEntry("MaxLen", tb.MaxLength);
				if (tb.Alignment != StringAlignment.Near)
					doc.AddDictEntry("Q", tb.Alignment == StringAlignment.Center ? 1 : 2);
			}
		}

		/// <summary>
		/// MK collects the appearance characteristics: BC only when a border is drawn in a visible
		/// color, BG for a visible back color, CA as the checkmark character or the button caption,
		/// TP as the button layout number.
		/// </summary>
		void WriteBorderAndColors(C1PdfDocumentBase doc, PdfRadioCheckBase rc, PdfPushButton pb)
		{
			StringBuilder mk = new StringBuilder();
			if (_field.BorderWidth != FieldBorderWidth.None && _field.BorderColor.A > 0)
				mk.AppendFormat(" /BC [{0}]", C1PdfDocumentBase.FormatColor(_field.BorderColor));
			if (_field.BackColor.A > 0)
				mk.AppendFormat(" /BG [{0}]", C1PdfDocumentBase.FormatColor(_field.BackColor));
			if (_field.Rotation != 0)
				mk.AppendFormat(" /R {0}", (int)_field.Rotation);
			if (rc != null)
				mk.AppendFormat(" /CA {0}", doc.FmtText(GetCheckmark(rc).ToString()));
			if (pb != null)
			{
				mk.AppendFormat(" /CA {0}", doc.FmtText(pb.Text));
				mk.AppendFormat(" /TP {0}", (int)pb.Layout);
			}
			if (mk.Length > 0)
				doc.AddDictEntry("MK", "<<" + mk.ToString() + " >>");

			// Any style not listed stays solid (/S); BS width is the numeric value of the border
			// width.
			string style = "/S";
			switch (_field.BorderStyle)
			{
				case FieldBorderStyle.Dashed: style = "/D"; break;
				case FieldBorderStyle.Beveled: style = "/B"; break;
				case FieldBorderStyle.Inset: style = "/I"; break;
				case FieldBorderStyle.Underline: style = "/U"; break;
			}
			doc.AddDictEntry("BS", string.Format("<< /W {0} /S {1} >>", (int)_field.BorderWidth, style));
		}

		// appearance of a check box or radio button, checked or not
		int WriteCheckAppearance(C1PdfDocumentBase doc, bool on)
		{
			float w = _rc.Width, h = _rc.Height;
			StringBuilder sb = new StringBuilder();
			WriteBox(sb, w, h);
			if (on)
			{
				PdfRadioCheckBase rc = (PdfRadioCheckBase)_field;
				float size = Math.Min(w, h) * 0.8f;
				sb.AppendFormat("BT /F{0} {1} Tf {2} rg {3} {4} Td {5} Tj ET\r\n", C1PdfDocumentBase.ZapfDingbatsIndex,
					C1PdfDocumentBase.FormatNumber(size), C1PdfDocumentBase.FormatColor(GetForeColor()),
					C1PdfDocumentBase.FormatNumber((w - size * 0.8f) / 2), C1PdfDocumentBase.FormatNumber((h - size * 0.7f) / 2),
					C1PdfDocumentBase.FmtHex(new byte[] { (byte)GetCheckmark(rc) }));
			}
			return WriteForm(doc, sb, string.Format("/Font << /F{0} {1} >>", C1PdfDocumentBase.ZapfDingbatsIndex,
				doc.FmtReference(((PdfFont)doc._fonts[C1PdfDocumentBase.ZapfDingbatsIndex])._objID)));
		}

		// appearance of a push button: box, image and caption placed by the layout
		int WriteButtonAppearance(C1PdfDocumentBase doc, PdfPushButton pb)
		{
			float w = _rc.Width, h = _rc.Height;
			StringBuilder sb = new StringBuilder();
			WriteBox(sb, w, h);
			float border = (int)_field.BorderWidth;
			// The inner box is inset by the border plus one point on each side, clamped at zero; a
			// 100 by 30 button with border 1 gets (2, 2, 96, 26).
			RectangleF inner = new RectangleF(border + 1, border + 1, Math.Max(0, w - 2 * border - 2), Math.Max(0, h - 2 * border - 2));
			string text = pb.Text;
			bool showImage = pb._img != null && pb.Layout != ButtonLayout.TextOnly;
			bool showText = text.Length > 0 && _font != null && pb.Layout != ButtonLayout.ImageOnly;
			float fontSize = _field.Font != null ? _field.Font.SizeInPoints : 0;
			SizeF textSize = showText ? C1PdfDocumentBase.MeasureString(text, _field.Font) : SizeF.Empty;

			// split the inner box between image and caption
			RectangleF imageRect = inner, textRect = inner;
			if (showImage && showText)
			{
				// Form space has y up, so TextBelowImage puts the caption at the bottom of the
				// inner box with the image above it, and TextAboveImage the reverse.
				switch (pb.Layout)
				{
					case ButtonLayout.TextBelowImage:
						textRect = new RectangleF(inner.X, inner.Y, inner.Width, textSize.Height);
						imageRect = new RectangleF(inner.X, textRect.Bottom, inner.Width, Math.Max(0, inner.Height - textSize.Height));
						break;
					case ButtonLayout.TextAboveImage:
						imageRect = new RectangleF(inner.X, inner.Y, inner.Width, Math.Max(0, inner.Height - textSize.Height));
						textRect = new RectangleF(inner.X, imageRect.Bottom, inner.Width, textSize.Height);
						break;
					case ButtonLayout.TextRightOfImage:
						imageRect = new RectangleF(inner.X, inner.Y, Math.Max(0, inner.Width - textSize.Width), inner.Height);
						textRect = new RectangleF(imageRect.Right, inner.Y, textSize.Width, inner.Height);
						break;
					case ButtonLayout.TextLeftOfImage:
						textRect = new RectangleF(inner.X, inner.Y, textSize.Width, inner.Height);
						imageRect = new RectangleF(textRect.Right, inner.Y, Math.Max(0, inner.Width - textSize.Width), inner.Height);
						break;
				}
			}
			string resources = string.Empty;
			if (showImage)
			{
				// keep the aspect ratio, centred in its part (form space has y up)
				SizeF isz = pb._img._image.Size;
				// Math.Max(1, ...) keeps an empty image size from dividing by zero. Example: a 200
				// by 100 image in 96 by 26 gives scale 0.26, so 52 by 26, placed at x = 2 + 22 =
				// 24.
				float scale = Math.Min(imageRect.Width / Math.Max(1, isz.Width), imageRect.Height / Math.Max(1, isz.Height));
				float iw = isz.Width * scale, ih = isz.Height * scale;
				sb.AppendFormat("q {0} 0 0 {1} {2} {3} cm /I{4} Do Q\r\n", C1PdfDocumentBase.FormatNumber(iw), C1PdfDocumentBase.FormatNumber(ih),
					C1PdfDocumentBase.FormatNumber(imageRect.X + (imageRect.Width - iw) / 2), C1PdfDocumentBase.FormatNumber(imageRect.Y + (imageRect.Height - ih) / 2),
					pb._imageIndex);
				resources += string.Format("/XObject << /I{0} {1} >> ", pb._imageIndex, doc.FmtReference(doc._images[pb._imageIndex]._objID));
			}
			if (showText)
			{
				int fontIndex = doc._fonts.IndexOf(_font);
				float ascent = C1PdfDocumentBase.GetAscent(_field.Font);
				float x = textRect.X + (textRect.Width - textSize.Width) / 2;
				// Centres the measured text box, then raises the baseline by its height less the
				// ascent, from the bottom of that box.
				float y = textRect.Y + (textRect.Height - textSize.Height) / 2 + (textSize.Height - ascent);
				sb.AppendFormat("BT /F{0} {1} Tf {2} rg {3} {4} Td {5} Tj ET\r\n", fontIndex, C1PdfDocumentBase.FormatNumber(fontSize),
					C1PdfDocumentBase.FormatColor(GetForeColor()), C1PdfDocumentBase.FormatNumber(x), C1PdfDocumentBase.FormatNumber(y),
					doc.FmtTextBytes(_font, text));
				resources += string.Format("/Font << /F{0} {1} >>", fontIndex, doc.FmtReference(_font._objID));
			}
			return WriteForm(doc, sb, resources);
		}

		/// <summary>
		/// Appearance of a text, combo or list field: its text inside the border, wrapped for
		/// multiline text boxes; a list shows its items from the first visible one, the selected
		/// item on the selection color.
		/// </summary>
		int WriteTextAppearance(C1PdfDocumentBase doc)
		{
			float w = _rc.Width, h = _rc.Height;
			StringBuilder sb = new StringBuilder();
			WriteBox(sb, w, h);
			if (_font == null)
				return WriteForm(doc, sb, string.Empty);

			Font font = _field.Font;
			int fontIndex = doc._fonts.IndexOf(_font);
			// Padding is the border width, at least 1, plus 1; border 1 gives 2, and text is
			// clipped to the box inset by half of it.
			float pad = Math.Max(1, (int)_field.BorderWidth) + 1;
			float lineSpacing = C1PdfDocumentBase.GetLineSpacing(font);
			float ascent = C1PdfDocumentBase.GetAscent(font);
			sb.AppendFormat("/Tx BMC q {0} {0} {1} {2} re W n\r\n", C1PdfDocumentBase.FormatNumber(pad / 2),
				C1PdfDocumentBase.FormatNumber(Math.Max(0, w - pad)), C1PdfDocumentBase.FormatNumber(Math.Max(0, h - pad)));

			PdfTextBox tb = _field as PdfTextBox;
			PdfListBox lb = _field as PdfListBox;
			System.Collections.ArrayList lines = new System.Collections.ArrayList();
			int selected = -1;
			float top;
			if (lb != null)
			{
				// GetFirstIndex returns the first visible item and gives the selected index and
				// the line spacing to use, which replaces the font's spacing; selected is then
				// made relative to the first line drawn.
				int first = lb.GetFirstIndex(h, out selected, out lineSpacing);
				for (int i = first; i < lb.Items.Count; i++)
					lines.Add(lb.Items[i] == null ? string.Empty : lb.Items[i]);
				selected -= first;
				top = h - pad;
			}
			else
			{
				string text = _field.Text;
				if (tb != null && tb.IsPassword)
					text = new string('*', text.Length);
				if (tb != null && tb.IsMultiline)
				{
					foreach (string para in text.Replace("\r\n", "\n").Split('\n'))
						C1PdfDocumentBase.WrapLine(para, font, w - 2 * pad, lines);
					top = h - pad;
				}
				else
				{
					lines.Add(text);
					// one line, centred vertically
					top = (h + lineSpacing) / 2;
				}
			}

			for (int i = 0; i < lines.Count; i++)
			{
				float lineTop = top - i * lineSpacing;
				// Lines whose top falls below the box are not drawn, and nothing after them is
				// drawn either.
				if (lineTop < 0)
					break;
				if (i == selected && lb != null)
				{
					// The selected row is filled with the selection color and its text drawn in
					// white.
					sb.AppendFormat("{0} rg {1} {2} {3} {4} re f\r\n", C1PdfDocumentBase.FormatColor(lb.SelectedColor), C1PdfDocumentBase.FormatNumber(pad / 2),
						C1PdfDocumentBase.FormatNumber(lineTop - lineSpacing), C1PdfDocumentBase.FormatNumber(w - pad), C1PdfDocumentBase.FormatNumber(lineSpacing));
				}
				string line = (string)lines[i];
				float x = pad;
				if (tb != null && tb.Alignment != StringAlignment.Near)
				{
					float tw = C1PdfDocumentBase.MeasureString(line, font).Width;
					// Centred text ignores the padding; far alignment keeps it off the right edge.
					x = tb.Alignment == StringAlignment.Center ? (w - tw) / 2 : w - pad - tw;
				}
				// The baseline sits one ascent below the line's top.
				sb.AppendFormat("BT /F{0} {1} Tf {2} rg {3} {4} Td {5} Tj ET\r\n", fontIndex, C1PdfDocumentBase.FormatNumber(font.SizeInPoints),
					C1PdfDocumentBase.FormatColor(i == selected && lb != null ? Color.White : GetForeColor()),
					C1PdfDocumentBase.FormatNumber(x), C1PdfDocumentBase.FormatNumber(lineTop - ascent), doc.FmtTextBytes(_font, line));
			}
			sb.Append("Q EMC\r\n");
			return WriteForm(doc, sb, string.Format("/Font << /F{0} {1} >>", fontIndex, doc.FmtReference(_font._objID)));
		}

		// background and border of an appearance
		void WriteBox(StringBuilder sb, float w, float h)
		{
			// The border is stroked half its width inside the edge so that it stays within the
			// box; the underline style draws only the bottom line.
			if (_field.BackColor.A > 0)
				sb.AppendFormat("{0} rg 0 0 {1} {2} re f\r\n", C1PdfDocumentBase.FormatColor(_field.BackColor), C1PdfDocumentBase.FormatNumber(w), C1PdfDocumentBase.FormatNumber(h));
			int bw = (int)_field.BorderWidth;
			if (bw > 0 && _field.BorderColor.A > 0)
			{
				sb.AppendFormat("{0} RG {1} w ", C1PdfDocumentBase.FormatColor(_field.BorderColor), bw);
				if (_field.BorderStyle == FieldBorderStyle.Dashed)
					sb.Append("[3] 0 d ");
				if (_field.BorderStyle == FieldBorderStyle.Underline)
					sb.AppendFormat("0 {0} m {1} {0} l S\r\n", C1PdfDocumentBase.FormatNumber(bw / 2f), C1PdfDocumentBase.FormatNumber(w));
				else
					sb.AppendFormat("{0} {0} {1} {2} re S\r\n", C1PdfDocumentBase.FormatNumber(bw / 2f), C1PdfDocumentBase.FormatNumber(w - bw), C1PdfDocumentBase.FormatNumber(h - bw));
			}
		}

		int WriteForm(C1PdfDocumentBase doc, StringBuilder content, string resources)
		{
			// The bounding box equals the field size, so form coordinates start at the field's
			// lower left corner.
			string entries = string.Format("/Type /XObject\r\n/Subtype /Form\r\n/BBox [0 0 {0} {1}]\r\n/Resources << {2} >>\r\n",
				C1PdfDocumentBase.FormatNumber(_rc.Width), C1PdfDocumentBase.FormatNumber(_rc.Height), resources);
			return doc.WriteStreamObj("Appearance", Encoding.ASCII.GetBytes(content.ToString()), entries);
		}

		char GetCheckmark(PdfRadioCheckBase rc)
		{
			int type = (int)rc.CheckmarkType;
			// Checkmark types 1 to 6 pick a character from _checkmarks in order; any other value
			// uses the first.
			return type >= 1 && type <= _checkmarks.Length ? _checkmarks[type - 1] : _checkmarks[0];
		}

		Color GetForeColor()
		{
			// an unset fore color draws black
			return _field.ForeColor.A > 0 ? _field.ForeColor : Color.Black;
		}

		string GetFieldType()
		{
			// Check boxes, radio buttons and push buttons all fall through to /Btn.
			switch (_field.FieldType)
			{
				case PdfFieldType.Text:
					return "/Tx";
				case PdfFieldType.Combo:
				case PdfFieldType.List:
					return "/Ch";
				default:
					return "/Btn";
			}
		}

		PdfAcrofieldFlags GetFieldFlags()
		{
			PdfAcrofieldFlags flags = _field._options;
			// Radio buttons add Radio and NoToggleToOff, so clicking the selected button does not
			// turn the whole group off.
			if (_field is PdfRadioButton)
				flags |= PdfAcrofieldFlags.Radio | PdfAcrofieldFlags.NoToggleToOff;
			return flags;
		}

		// annotation flags: 2 hidden, 4 print, 32 no view
		int GetAnnotationFlags()
		{
			// VisibleNotPrintable sets no flag, and HiddenPrintable sets no view together with
			// print; any other visibility is shown and printed.
			switch (_field.Visibility)
			{
				case FieldVisibility.Hidden:
					return 2;
				case FieldVisibility.VisibleNotPrintable:
					return 0;
				case FieldVisibility.HiddenPrintable:
					return 32 | 4;
				default:
					return 4;
			}
		}
	}
}
