using System;
using System.Collections.Generic;
using System.Drawing;

namespace C1.Win.C1BarCode
{
	#region Code39

	/// <summary>
	/// Code 39: each character is five bars and four spaces, three of them wide, framed by the
	/// start/stop character '*' and parted by a narrow space.
	/// </summary>
	internal class Encoder39 : EncoderBase
	{
		const string _chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%*";
		// bar, space, bar, ... : '1' is a wide element
		static string[] _patterns = new string[] {
			"000110100", "100100001", "001100001", "101100000", "000110001", "100110000", "001110000", "000100101", "100100100", "001100100",
			"100001001", "001001001", "101001000", "000011001", "100011000", "001011000", "000001101", "100001100", "001001100", "000011100",
			"100000011", "001000011", "101000010", "000010011", "100010010", "001010010", "000000111", "100000110", "001000110", "000010110",
			"110000001", "011000001", "111000000", "010010001", "110010000", "011010000", "010000101", "110000100", "011000100",
			"010101000", "010100010", "010001010", "000101010", "010010100" };

		internal Encoder39(C1BarCode ctl) : base(ctl) { }

		protected override int Draw(Graphics g, Brush br, string text)
		{
			_cursor = new Point(0, 0);
			_totalWidth = 0;
			foreach (char c in text)
				if (c == '*' || _chars.IndexOf(c) < 0)
					ThrowInvalidCharacterException("Code39", c);
			DrawChar(g, br, '*');
			foreach (char c in text)
			{
				DrawBar(g, br, _barWidthNarrow, false);
				DrawChar(g, br, c);
			}
			DrawBar(g, br, _barWidthNarrow, false);
			DrawChar(g, br, '*');
			return _totalWidth;
		}

		void DrawChar(Graphics g, Brush br, char c)
		{
			string p = _patterns[_chars.IndexOf(c)];
			for (int i = 0; i < p.Length; i++)
				DrawBar(g, br, p[i] == '1' ? _barWidthWide : _barWidthNarrow, i % 2 == 0);
		}
	}

	#endregion

	#region Code93

	/// <summary>
	/// Code 93: each character is nine modules (three bars, three spaces); two check characters
	/// (C and K, modulo 47) precede the stop character and its closing bar.
	/// </summary>
	internal class Encoder93 : EncoderBase
	{
		const string _chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
		// '1' is a dark module; the last entry is the start/stop character
		static string[] _patterns = new string[] {
			"100010100", "101001000", "101000100", "101000010", "100101000", "100100100", "100100010", "101010000", "100010010", "100001010",
			"110101000", "110100100", "110100010", "110010100", "110010010", "110001010", "101101000", "101100100", "101100010", "100110100",
			"100011010", "101011000", "101001100", "101000110", "100101100", "100010110", "110110100", "110110010", "110101100", "110100110",
			"110010110", "110011010", "101101100", "101100110", "100110110", "100111010", "100101110", "111010100", "111010010", "111001010",
			"101101110", "101110110", "110101110", "101011110" };
		const int START = 43;

		internal Encoder93(C1BarCode ctl) : base(ctl) { }

		protected override int Draw(Graphics g, Brush br, string text)
		{
			_cursor = new Point(0, 0);
			_totalWidth = 0;
			List<int> values = new List<int>();
			foreach (char c in text)
			{
				int v = _chars.IndexOf(c);
				if (v < 0)
					ThrowInvalidCharacterException("Code93", c);
				values.Add(v);
			}
			values.Add(GetCheckValue(values, 20));
			values.Add(GetCheckValue(values, 15));

			DrawModules(g, br, _patterns[START]);
			foreach (int v in values)
				DrawModules(g, br, _patterns[v]);
			DrawModules(g, br, _patterns[START]);
			DrawModules(g, br, "1");
			return _totalWidth;
		}

		/// <summary>
		/// Weighted sum modulo 47; the weights run 1, 2, ... from the rightmost value and start over
		/// after maxWeight.
		/// </summary>
		static int GetCheckValue(List<int> values, int maxWeight)
		{
			int sum = 0;
			for (int i = 0; i < values.Count; i++)
				sum += values[values.Count - 1 - i] * (i % maxWeight + 1);
			return sum % 47;
		}

		void DrawModules(Graphics g, Brush br, string modules)
		{
			foreach (char m in modules)
				DrawBar(g, br, _barWidthNarrow, m == '1');
		}
	}

	#endregion

	#region Code128

	/// <summary>
	/// Code 128: symbols of three bars and three spaces in eleven modules. Runs of four or more
	/// digits go in code set C (two digits a symbol), control characters in set A, the rest in
	/// set B; a modulo 103 check symbol precedes the stop.
	/// </summary>
	internal class Encoder128 : EncoderBase
	{
		// element widths: bar, space, bar, space, bar, space (the stop has a seventh bar)
		static string[] _patterns = new string[] {
			"212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
			"221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
			"221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
			"212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
			"231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
			"231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
			"314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
			"112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
			"111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
			"214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
			"114131", "311141", "411131", "211412", "211214", "211232", "2331112" };
		const int CODE_C = 99, CODE_B = 100, CODE_A = 101, START_A = 103, START_B = 104, START_C = 105, STOP = 106;

		internal Encoder128(C1BarCode ctl) : base(ctl) { }

		protected override int Draw(Graphics g, Brush br, string text)
		{
			_cursor = new Point(0, 0);
			_totalWidth = 0;
			List<int> values = GetValues(text);
			if (values.Count == 0)
				return 0;
			int check = values[0];
			for (int i = 1; i < values.Count; i++)
				check += i * values[i];
			values.Add(check % 103);
			values.Add(STOP);
			foreach (int v in values)
			{
				string p = _patterns[v];
				for (int i = 0; i < p.Length; i++)
					DrawBar(g, br, (p[i] - '0') * _barWidthNarrow, i % 2 == 0);
			}
			return _totalWidth;
		}

		/// <summary>
		/// The symbol values for a text, from the start symbol to the last data symbol.
		/// </summary>
		List<int> GetValues(string text)
		{
			List<int> values = new List<int>();
			int set = 0;
			for (int i = 0; i < text.Length; )
			{
				char c = text[i];
				if (c > 127)
					ThrowInvalidCharacterException("Code128", c);
				int digits = DigitRun(text, i);
				// set C pays off from four digits on (or two digits making up the whole text)
				if (set == START_C ? digits >= 2 : (digits >= 4 || (i == 0 && digits == text.Length && digits % 2 == 0)))
				{
					// an odd run puts its first digit in the current set
					if (digits % 2 == 1 && set != START_C)
					{
						set = Switch(values, set, set == 0 ? START_B : set);
						values.Add(c - 32);
						i++;
						continue;
					}
					set = Switch(values, set, START_C);
					values.Add((text[i] - '0') * 10 + (text[i + 1] - '0'));
					i += 2;
					continue;
				}
				if (c < 32)
				{
					set = Switch(values, set, START_A);
					values.Add(c + 64);
				}
				else if (c >= 96)
				{
					set = Switch(values, set, START_B);
					values.Add(c - 32);
				}
				else
				{
					set = Switch(values, set, set == START_A ? START_A : START_B);
					values.Add(c - 32);
				}
				i++;
			}
			return values;
		}

		static int DigitRun(string text, int start)
		{
			int n = 0;
			while (start + n < text.Length && char.IsDigit(text[start + n]) && text[start + n] < 128)
				n++;
			return n;
		}

		/// <summary>
		/// Adds the start symbol of a set, or the code switch to it, when the set changes.
		/// </summary>
		static int Switch(List<int> values, int set, int newSet)
		{
			if (set != newSet)
			{
				if (set == 0)
					values.Add(newSet);
				else
					values.Add(newSet == START_A ? CODE_A : newSet == START_B ? CODE_B : CODE_C);
			}
			return newSet;
		}
	}

	#endregion

	#region Interleaved 2 of 5

	/// <summary>
	/// Interleaved 2 of 5: digits in pairs, the first in five bars and the second in the five
	/// spaces between them, two elements of five wide. An odd count gets a leading zero.
	/// </summary>
	internal class EncoderI2of5 : EncoderBase
	{
		static string[] _patterns = new string[] {
			"00110", "10001", "01001", "11000", "00101", "10100", "01100", "00011", "10010", "01010" };

		internal EncoderI2of5(C1BarCode ctl) : base(ctl) { }

		protected override int Draw(Graphics g, Brush br, string text)
		{
			_cursor = new Point(0, 0);
			_totalWidth = 0;
			foreach (char c in text)
				if (c < '0' || c > '9')
					ThrowInvalidCharacterException("I2of5", c);
			if (text.Length % 2 == 1)
				text = "0" + text;

			// start: narrow bar, narrow space, narrow bar, narrow space
			for (int i = 0; i < 4; i++)
				DrawBar(g, br, _barWidthNarrow, i % 2 == 0);
			for (int i = 0; i < text.Length; i += 2)
			{
				string bars = _patterns[text[i] - '0'];
				string spaces = _patterns[text[i + 1] - '0'];
				for (int j = 0; j < 5; j++)
				{
					DrawBar(g, br, bars[j] == '1' ? _barWidthWide : _barWidthNarrow, true);
					DrawBar(g, br, spaces[j] == '1' ? _barWidthWide : _barWidthNarrow, false);
				}
			}
			// stop: wide bar, narrow space, narrow bar
			DrawBar(g, br, _barWidthWide, true);
			DrawBar(g, br, _barWidthNarrow, false);
			DrawBar(g, br, _barWidthNarrow, true);
			return _totalWidth;
		}
	}

	#endregion

	#region Codabar

	/// <summary>
	/// Codabar: digits and - $ : / . + in four bars and three spaces, between start and stop
	/// characters A-D. A text that does not bring its own gets 'A' at both ends.
	/// </summary>
	internal class EncoderCodabar : EncoderBase
	{
		const string _chars = "0123456789-$:/.+ABCD";
		static string[] _patterns = new string[] {
			"0000011", "0000110", "0001001", "1100000", "0010010", "1000010", "0100001", "0100100", "0110000", "1001000",
			"0001100", "0011000", "1000101", "1010001", "1010100", "0010101", "0011010", "0101001", "0001011", "0001110" };

		internal EncoderCodabar(C1BarCode ctl) : base(ctl) { }

		protected override int Draw(Graphics g, Brush br, string text)
		{
			_cursor = new Point(0, 0);
			_totalWidth = 0;
			text = text.ToUpperInvariant();
			if (text.Length < 2 || !IsStartStop(text[0]) || !IsStartStop(text[text.Length - 1]))
				text = "A" + text + "A";
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				int index = _chars.IndexOf(c);
				// start/stop characters stand only at the ends
				if (index < 0 || (IsStartStop(c) && i > 0 && i < text.Length - 1))
					ThrowInvalidCharacterException("Codabar", c);
				if (i > 0)
					DrawBar(g, br, _barWidthNarrow, false);
				string p = _patterns[index];
				for (int j = 0; j < p.Length; j++)
					DrawBar(g, br, p[j] == '1' ? _barWidthWide : _barWidthNarrow, j % 2 == 0);
			}
			return _totalWidth;
		}

		static bool IsStartStop(char c)
		{
			return c >= 'A' && c <= 'D';
		}
	}

	#endregion

	#region Ean13

	/// <summary>
	/// EAN-13: twelve digits and a check digit. The first digit is given by the parity pattern of
	/// the next six (odd or even sets), the last six use the right-hand set; guard bars frame the
	/// halves and nine blank modules each end.
	/// </summary>
	internal class EncoderEan13 : EncoderBase
	{
		// odd parity (left-hand set A); the right-hand set is its complement, even parity its mirror
		static string[] _odd = new string[] {
			"0001101", "0011001", "0010011", "0111101", "0100011", "0110001", "0101111", "0111011", "0110111", "0001011" };
		static string[] _firstDigitParity = new string[] {
			"oooooo", "ooeoee", "ooeeoe", "ooeeeo", "oeooee", "oeeooe", "oeeeoo", "oeoeoe", "oeoeeo", "oeeoeo" };

		internal EncoderEan13(C1BarCode ctl) : base(ctl) { }

		protected override int Draw(Graphics g, Brush br, string text)
		{
			text = StripCheckDigit(text, 12);
			if (!AllDigits(text, 12))
				throw new ArgumentException("Ean13 requires exactly 12 digits.");
			text += GetCheckDigit(text);

			_cursor = new Point(0, 0);
			_totalWidth = 0;
			DrawPattern(g, br, "000000000");
			DrawPattern(g, br, "101");
			string parity = _firstDigitParity[text[0] - '0'];
			for (int i = 1; i <= 6; i++)
				DrawDigit(g, br, text[i], parity[i - 1]);
			DrawPattern(g, br, "01010");
			for (int i = 7; i <= 12; i++)
				DrawDigit(g, br, text[i], 'r');
			DrawPattern(g, br, "101");
			DrawPattern(g, br, "000000000");
			return _totalWidth;
		}

		/// <summary>
		/// The check digit of the data digits: weights 1 and 3 alternate leftwards from the last
		/// digit, which weighs 3, and the check digit brings the sum to a multiple of ten.
		/// </summary>
		protected char GetCheckDigit(string text)
		{
			int sum = 0;
			for (int i = 0; i < text.Length; i++)
				sum += (text[text.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
			return (char)('0' + (10 - sum % 10) % 10);
		}

		/// <summary>
		/// Draws modules, '1' dark and '0' light, each a narrow bar wide.
		/// </summary>
		protected void DrawPattern(Graphics g, Brush br, string pattern)
		{
			foreach (char m in pattern)
				DrawBar(g, br, _barWidthNarrow, m == '1');
		}

		/// <summary>
		/// Draws a digit in the odd ('o') or even ('e') left-hand set, or in the right-hand set ('r').
		/// </summary>
		protected void DrawDigit(Graphics g, Brush br, char digit, char parity)
		{
			string odd = _odd[digit - '0'];
			char[] modules = new char[7];
			for (int i = 0; i < 7; i++)
			{
				char m = parity == 'e' ? odd[6 - i] : odd[i];
				modules[i] = parity == 'o' ? m : (m == '1' ? '0' : '1');
			}
			DrawPattern(g, br, new string(modules));
		}

		/// <summary>
		/// Drops a last digit that is the right check digit of the digits before it.
		/// </summary>
		protected string StripCheckDigit(string text, int dataDigits)
		{
			if (text.Length == dataDigits + 1 && AllDigits(text, dataDigits + 1) &&
				GetCheckDigit(text.Substring(0, dataDigits)) == text[dataDigits])
				return text.Substring(0, dataDigits);
			return text;
		}

		protected static bool AllDigits(string text, int length)
		{
			if (text.Length != length)
				return false;
			foreach (char c in text)
				if (c < '0' || c > '9')
					return false;
			return true;
		}
	}

	#endregion

	#region Ean8

	/// <summary>
	/// EAN-8: seven digits and a check digit, four a half, the left half in the odd set and the
	/// right half in the right-hand set.
	/// </summary>
	internal class EncoderEan8 : EncoderEan13
	{
		internal EncoderEan8(C1BarCode ctl) : base(ctl) { }

		protected override int Draw(Graphics g, Brush br, string text)
		{
			text = StripCheckDigit(text, 7);
			if (!AllDigits(text, 7))
				throw new ArgumentException("Ean8 requires exactly 7 digits.");
			text += GetCheckDigit(text);

			_cursor = new Point(0, 0);
			_totalWidth = 0;
			DrawPattern(g, br, "0000000");
			DrawPattern(g, br, "101");
			for (int i = 0; i < 4; i++)
				DrawDigit(g, br, text[i], 'o');
			DrawPattern(g, br, "01010");
			for (int i = 4; i < 8; i++)
				DrawDigit(g, br, text[i], 'r');
			DrawPattern(g, br, "101");
			DrawPattern(g, br, "0000000");
			return _totalWidth;
		}
	}

	#endregion
}
