using System.Drawing;
using System.Reflection;
using C1.Win.C1BarCode;
using Xunit;

namespace C1.Tests
{
	public class BarCodeTests
	{
		// The control's image is a metafile, which libgdiplus records empty: the bars its encoder
		// draws are read from a bitmap instead. Narrow bar 1 pixel, wide bar 2 pixels.
		[Theory]
		[InlineData(CodeTypeEnum.Code39, "AB-12", 90, 35)]		// 7 characters of 12 modules, 6 gaps
		[InlineData(CodeTypeEnum.Code128, "Ab1", 68, 19)]		// start B, 3 characters, check, stop
		[InlineData(CodeTypeEnum.CodeI2of5, "1234", 36, 14)]
		[InlineData(CodeTypeEnum.Codabar, "A1234B", 61, 24)]
		[InlineData(CodeTypeEnum.PostNet, "12345", 128, 32)]	// check digit 5
		[InlineData(CodeTypeEnum.Ean13, "4006381333931", 113, 30)]	// right check digit given
		[InlineData(CodeTypeEnum.Ean8, "9638507", 81, 22)]
		[InlineData(CodeTypeEnum.UpcA, "036000291452", 113, 30)]
		[InlineData(CodeTypeEnum.UpcE, "01234000005", 69, 17)]
		internal void EachSymbologyDrawsItsBars(CodeTypeEnum type, string text, int width, int bars)
		{
			string modules = DrawModules(type, text, width);
			int runs = 0;
			for (int x = 0; x < modules.Length; x++)
				if (modules[x] == '1' && (x == 0 || modules[x - 1] == '0'))
					runs++;
			Assert.Equal(bars, runs);
		}

		// the check characters are drawn as the symbologies compute them: Code 93 "TEST93" ends
		// with C = '+' (41) and K = '6'; Code 128 "1234" with (105 + 12 + 2 * 34) % 103 = 82
		[Theory]
		[InlineData(CodeTypeEnum.Code93, "TEST93", 91, "101011110 110100110 110010010 110101100 110100110 100001010 101000010 101110110 100100010 101011110 1")]
		[InlineData(CodeTypeEnum.Code128, "1234", 57, "11010011100 10110011100 10001011000 10010011110 1100011101011")]
		internal void CheckCharactersFollowTheSymbology(CodeTypeEnum type, string text, int width, string modules)
		{
			Assert.Equal(modules.Replace(" ", ""), DrawModules(type, text, width));
		}

		// the modules the encoder draws into a bitmap, '1' dark
		static string DrawModules(CodeTypeEnum type, string text, int width)
		{
			using (C1BarCode bc = new C1BarCode())
			{
				bc.CodeType = type;
				bc.Text = text;
				Assert.Equal(width, bc.Image.Width);

				object encoder = typeof(C1BarCode).GetField("_encoder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bc);
				MethodInfo draw = typeof(EncoderBase).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance);
				using (Bitmap bmp = new Bitmap(width, bc.BarHeight))
				{
					using (Graphics g = Graphics.FromImage(bmp))
					{
						g.Clear(Color.White);
						Assert.Equal(width, draw.Invoke(encoder, new object[] { g, Brushes.Black, text }));
					}
					char[] m = new char[width];
					for (int x = 0; x < width; x++)
						m[x] = bmp.GetPixel(x, bc.BarHeight - 2).GetBrightness() < 0.5f ? '1' : '0';
					return new string(m);
				}
			}
		}

		[Theory]
		[InlineData(CodeTypeEnum.Ean13, "4006381333932")]	// wrong check digit
		[InlineData(CodeTypeEnum.UpcA, "036000291453")]
		[InlineData(CodeTypeEnum.Code39, "ab")]
		[InlineData(CodeTypeEnum.CodeI2of5, "12A4")]
		[InlineData(CodeTypeEnum.Codabar, "1A2")]
		[InlineData(CodeTypeEnum.UpcE, "01234500004")]	// no UPC-E form
		internal void TextTheSymbologyCannotHoldGivesNoImage(CodeTypeEnum type, string text)
		{
			using (C1BarCode bc = new C1BarCode())
			{
				bc.CodeType = type;
				bc.Text = text;
				// the control has no window, so nothing painted the image before this read
				Assert.IsType<System.ArgumentException>(bc.EncodingException);
				Assert.Null(bc.Image);
				Assert.IsType<System.ArgumentException>(bc.EncodingException);
			}
		}
	}
}
