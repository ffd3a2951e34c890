/*
 * Draws three barcode symbologies and returns the accumulated width. PostNet turns the digits of
 * the text plus a check digit into tall and short bars between two framing bars, measuring even
 * when g is null. UPC-A strips an optional check digit, checks for 11 digits and passes '0' plus
 * the text to the EAN-13 base. UPC-E compresses the 11 digits to six and draws them with a parity
 * pattern picked by the number system and check digit.
 */
using System;
using System.Text;
using System.Drawing;

namespace C1.Win.C1BarCode
{
	#region PostNet

	internal class EncoderPostNet : EncoderBase
	{
		internal EncoderPostNet(C1BarCode ctl) : base(ctl) { }

		#region implementation

		protected override int Draw(Graphics g, Brush br, string text)
		{
			// The cursor and width are reset so the return value covers only this call.
			_cursor = new System.Drawing.Point(0, 0);
			_totalWidth = 0;
			text = EncodeText(text);

			if (text.Length > 0)
			{
				DrawPattern(g, br, "W"); 
				for (int i = 0; i < text.Length; i++)
					DrawPattern(g, br, RetrievePattern(text[i]));
				DrawPattern(g, br, "W"); 
			}
			return _totalWidth;
		}

		protected virtual string EncodeText(string text)
		{
			// Only digits count; "12345" sums to 15, so the check digit is (10 - 5) % 10 = 5,
			// giving "123455". Text without digits yields an empty string, so Draw draws nothing
			// and returns 0.
			int S = 0;
			int i;

			for (i = 0; i < text.Length; i++)
			{
				if (text[i] > '0' && text[i] <= '9')
				{
					S += text[i] - '0';
				}
			}

			// compute the check digit
			int checkDigit = (10 - (S % 10)) % 10;

			// final text holder
			StringBuilder sb = new StringBuilder();

			// take only digits
			for (i = 0; i < text.Length; i++)
				if (text[i] >= '0' && text[i] <= '9')
					sb.Append(text[i]);
			if (sb.Length == 0)
				return string.Empty;
			sb.Append(checkDigit);
			return sb.ToString();
		}

		protected virtual string RetrievePattern(char c)
		{
			// Five bars per digit: uppercase is full height and lowercase short, N/n narrow and
			// W/w wide; each digit has exactly two full-height bars.
			switch (c)
			{
				case '0': return "NWwnn";
				case '1': return "nwwNN";
				case '2': return "nwWnN";
				case '3': return "nwWNn";
				case '4': return "nWwnN";
				case '5': return "nWwNn";
				case '6': return "nWWnn";
				case '7': return "NwwnN";
				case '8': return "NwwNn";
				case '9': return "NwWnn";
			}
			ThrowInvalidCharacterException("PostNet", c);
			return null;
		}
		
		private void DrawPattern(System.Drawing.Graphics g, System.Drawing.Brush br, string pattern)
		{
			// Each bar is centred in a slot of one wide plus two narrow widths. Short bars start
			// at 60% of the height: with _barHeight 20, y is 12 and the bar is 8 high. A pattern
			// of another length is not drawn but still advances five slots.
			int totalWidth = _barWidthWide + 2 * _barWidthNarrow;

			if (pattern.Length != 5 && pattern.Length != 1)
			{
				_cursor.X += 5 * totalWidth;
				_totalWidth += 5 * totalWidth;
				return;
			}

			for (int i = 0; i < pattern.Length; i++)
			{
				int y = (pattern[i] == 'N' || pattern[i] == 'W') ? 0 : _barHeight * 6 / 10;
				int width = (pattern[i] == 'N' || pattern[i] == 'n') ? _barWidthNarrow : _barWidthWide;
				if (g != null)
					g.FillRectangle(br, _cursor.X + (totalWidth - width) / 2, _cursor.Y + y, width, _barHeight - y);
				_cursor.X += totalWidth;
				_totalWidth += totalWidth;
			}
		}

		#endregion
	}

	#endregion

	#region UpcA

	internal class EncoderUpcA : EncoderEan13
	{
		internal EncoderUpcA(C1BarCode ctl) : base(ctl) { }

		#region implementation

		protected override int Draw(Graphics g, Brush br, string text)
		{
			// allow and strip check digit if provided
			text = StripOptionalControlDigit(text);

			// check text
			if (BadText(text))
				throw new ArgumentException("UpcA requires exactly 11 digits.");

			// EAN-13 equal to '0Y' where Y is UPC-A
			return base.Draw(g, br, '0' + text);
		}

		protected override void DrawText(Graphics g, string text, Font font, Brush br, Rectangle rc)
		{
			// allow and strip check digit if provided
			text = StripOptionalControlDigit(text);

			if (BadText(text))
			{
				base.DrawText(g, text, font, br, rc);
				return;
			}

			// first digit: outside, normal size
			string t = text.Substring(0, 1);
			// Positions use an 89-unit grid: the number system digit at the left and the check
			// digit at 85/89 are raised half a font height; manufacturer and product digits go at
			// 12/89 and 47/89, each 30/89 wide.
			Rectangle r = rc;
			r.Y -= font.Height / 2;
			r.Width = rc.Width * 9 / 89;
			DrawTextBase(g, t, font, br, r);

			// check digit: outside, normal size
			t = GetCheckDigit('0' + text).ToString();
			r.X = rc.Width * 85 / 89;
			r.Width = rc.Width * 9 / 89;
			DrawTextBase(g, t, font, br, r);

			// manufacturer: 
			t = text.Substring(1, 5);
			r.Y = rc.Y;
			r.X = rc.Width * 12 / 89;
			r.Width = rc.Width * 30 / 89;
			DrawTextBase(g, t, font, br, r);

			// product code
			t = text.Substring(6, 5);
			r.X = rc.Width * 47 / 89;
			DrawTextBase(g, t, font, br, r);
		}
		// allow optional control character (0 in EAN13, any digit here)
		protected string StripOptionalControlDigit(string text)
		{
			// A 12-character text loses its last character only when it matches the check digit
			// computed with a leading '0'; otherwise it is returned unchanged and then fails
			// BadText.
			if (text.Length == 12)
			{
				string txt = text.Substring(0, 11);
				char d = GetCheckDigit('0' + txt);
				if (text[11] == d)
					return txt;
			}
			return text;
		}
		protected bool BadText(string text)
		{
			if (text.Length != 11)
				return true;
			foreach (char c in text)
			if (!char.IsDigit(c))
				return true;
			return false;
		}

		#endregion
	}

	#endregion

	#region UpcE

	internal class EncoderUpcE : EncoderUpcA
	{
		// parity tables
		static string[] _parity0 = new string[] { "eeeooo", "eeoeoo", "eeooeo", "eeoooe", "eoeeoo", "eooeeo", "eoooee", "eoeoeo", "eoeooe", "eooeoe" };
		/// <summary>
		/// Indexed by the check digit, _parity0 for number system 0 and _parity1, its e/o mirror,
		/// for 1; check digit 3 with system 0 gives "eeoooe".
		/// </summary>
		static string[] _parity1 = new string[] { "oooeee", "ooeoee", "ooeeoe", "ooeeeo", "oeooee", "oeeooe", "oeeeoo", "oeoeoe", "oeoeeo", "oeeoeo" };

		internal EncoderUpcE(C1BarCode ctl) : base(ctl) { }

		#region implementation

		protected override int Draw(Graphics g, Brush br, string text)
		{
			// allow and strip check digit if provided
			text = StripOptionalControlDigit(text);

			// check text
			if (BadText(text))
				throw new ArgumentException("UpcE requires exactly 11 digits.");

			// first digit must be '0' or '1'
			if (text[0] != '0' && text[0] != '1')
				throw new ArgumentException("First digit in UpcE must be '0' or '1'.");

			// get parts of UPC-A
			char parity = text[0];
			string manufacturer = text.Substring(1, 5);
			string productCode = text.Substring(6, 5);
			char checkDigit = GetCheckDigit('0' + text);

			// UPC-E takes care of all digits, including the control digit
			text = GetUpcE(manufacturer, productCode, checkDigit);
			if (text == null)
				throw new ArgumentException("Cannot encode this text as UpcE (invalid manufacturer/product combination).");

			// draw leading edge
			_cursor = new Point(0, 0);
			_totalWidth = 0;
			// Leading zeros and the 101 guard, six digits each paired with the parity letter at
			// its position, then 01010, 1 and trailing zeros.
			DrawPattern(g, br, "000000000");
			DrawPattern(g, br, "101");

			// draw digits with parity-dependent pattern
			int i = checkDigit - '0';
			string p = (parity == '0') ? _parity0[i] : _parity1[i];
			for (i = 0; i < 6; i++)
				DrawDigit(g, br, text[i], p[i]);

			// draw back edge
			DrawPattern(g, br, "01010");
			DrawPattern(g, br, "1");
			DrawPattern(g, br, "000000000");

			// done
			return _totalWidth;
		}

		protected override void DrawText(Graphics g, string text, Font font, Brush br, Rectangle rc)
		{
			text = StripOptionalControlDigit(text);
			if (BadText(text))
			{
				base.DrawText(g, text, font, br, rc);
				return;
			}

			// get parts of UPC-A
			char parity = text[0];
			string manufacturer = text.Substring(1, 5);
			string productCode = text.Substring(6, 5);
			char checkDigit = GetCheckDigit('0' + text);

			// UPC-E takes care of all digits, including the control digit
			string upcE = GetUpcE(manufacturer, productCode, checkDigit);
			if (upcE == null)
			{
				base.DrawText(g, text, font, br, rc);
				return;
			}
			text = upcE;

			// draw parity digit and check digit
			Rectangle r = rc;
			r.Y -= font.Height / 2;
			r.Width = rc.Width * 9 / 89;
			DrawTextBase(g, parity.ToString(), font, br, r);
			// The check digit and the six inner digits switch to a 69-unit grid.
			r.X = rc.Width * 62 / 69;
			r.Width = rc.Width * 9 / 69;
			DrawTextBase(g, checkDigit.ToString(), font, br, r);

			// draw the characters within the bars only
			r.Y = rc.Y;
			r.X = rc.Width * 11 / 69;
			r.Width = rc.Width * 50 / 69;
			DrawTextBase(g, text, font, br, r);
		}
		private string GetUpcE(string manufacturer, string productCode, char checkDigit)
		{
			// The manufacturer's trailing zeros pick the rule, and the last output digit records
			// it: 12000/00345 gives 123450, 12300/00045 gives 123453, 12340/00005 gives 123454,
			// 12345/00007 gives 123457. The 000/100/200 test must come first, since those also end
			// in 00. A product code too large for its rule returns null, which Draw turns into an
			// exception.
			int productValue = int.MaxValue;
			int.TryParse(productCode, out productValue);

			if (manufacturer.EndsWith("000") || manufacturer.EndsWith("100") || manufacturer.EndsWith("200"))
			{
				if (productValue > 999)
					return null;
				return manufacturer.Substring(0, 2) + productCode.Substring(2, 3) + manufacturer[2];
			}
			else if (manufacturer.EndsWith("00"))
			{
				if (productValue > 99)
					return null;
				return manufacturer.Substring(0, 3) + productCode.Substring(3, 2) + '3';
			}
			else if (manufacturer.EndsWith("0"))
			{
				if (productValue > 9)
					return null;
				return manufacturer.Substring(0, 4) + productCode.Substring(4, 1) + '4';
			}
			else
			{
				if (productValue < 5 || productValue > 9)
					return null;
				return manufacturer + productCode.Substring(4, 1);
			}
		}

		#endregion
	}

	#endregion
}
