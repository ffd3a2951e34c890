/*
 * Writes small PDFs with C1PdfDocument to temporary files and checks their bytes for text, form
 * fields, encryption, a go-to-page action, bookmarks, links and image dictionaries. Each test
 * saves to a fresh path and deletes the file in a finally block. Where qpdf or pdftotext is
 * installed, Run calls it for a deeper check; where it is not, Run returns null and that part of
 * the test is skipped.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using C1.C1Pdf;
using Xunit;

namespace C1.Tests
{
	public class PdfTests
	{
		// runs a command line tool; null when it is not installed
		static string Run(string tool, string args, out int exitCode)
		{
			// The exit code stays -1 when the tool cannot be started, so callers check the output
			// for null before trusting it.
			exitCode = -1;
			try
			{
				ProcessStartInfo psi = new ProcessStartInfo(tool, args);
				psi.UseShellExecute = false;
				psi.RedirectStandardOutput = true;
				psi.RedirectStandardError = true;
				using (Process p = Process.Start(psi))
				{
					// Both streams are joined so that an assertion finds a message wherever the
					// tool wrote it; WaitForExit follows so that ExitCode is set.
					string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
					p.WaitForExit();
					exitCode = p.ExitCode;
					return output;
				}
			}
			catch (System.ComponentModel.Win32Exception)
			{
				// Process.Start throws Win32Exception when the program cannot be found, which is
				// read here as not installed.
				return null;
			}
		}

		static string TempPdf()
		{
			// A GUID in the name keeps each saved file distinct from any other.
			return Path.Combine(Path.GetTempPath(), "c1pdf-" + Guid.NewGuid().ToString("N") + ".pdf");
		}

		static string Latin1(string path)
		{
			// ISO-8859-1 maps every byte to one char, so compressed streams survive the read and
			// markers such as "%%EOF" can be searched as text.
			return Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(path));
		}

		[Fact]
		public void PageWithTextAndTextBoxIsAWellFormedPdf()
		{
			C1PdfDocument doc = new C1PdfDocument();
			doc.DrawString("Hello from the PDF writer", new Font("Arial", 14), Brushes.Black, new PointF(72, 72));
			PdfTextBox box = new PdfTextBox();
			box.Name = "Customer";
			box.Text = "Jane Doe";
			box.BorderWidth = FieldBorderWidth.Thin;
			doc.AddField(box, new RectangleF(72, 120, 200, 24));
			string path = TempPdf();
			try
			{
				doc.Save(path);
				string pdf = Latin1(path);
				Assert.StartsWith("%PDF-1.", pdf);
				Assert.EndsWith("%%EOF\r\n", pdf);
				// the content stream is compressed, the field dictionary is not
				Assert.Contains("/FlateDecode", pdf);
				Assert.Contains("/FT /Tx", pdf);
				Assert.Contains("/T (Customer)", pdf);
				Assert.Contains("/V (Jane Doe)", pdf);

				int rc;
				string check = Run("qpdf", "--check \"" + path + "\"", out rc);
				if (check != null)
				{
					// The qpdf output is the failure message, so a failed check shows qpdf's
					// complaint.
					Assert.True(rc == 0, check);
					Assert.Contains("No syntax or stream encoding errors", check);
					// The acroform key lists each form field with its full name, here the box's
					// Name.
					string fields = Run("qpdf", "--json --json-key=acroform \"" + path + "\"", out rc);
					Assert.Contains("\"fullname\": \"Customer\"", fields);
				}
				// The trailing "-" makes pdftotext write the page text to standard output.
				string text = Run("pdftotext", "\"" + path + "\" -", out rc);
				if (text != null)
					Assert.Contains("Hello from the PDF writer", text);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void PasswordsEncryptWithTheStandardHandler()
		{
			C1PdfDocument doc = new C1PdfDocument();
			doc.DocumentInfo.Title = "Secret report";
			doc.DrawString("Classified", new Font("Arial", 12), Brushes.Black, new PointF(72, 72));
			doc.Security.UserPassword = "open";
			doc.Security.OwnerPassword = "owner";
			doc.Security.AllowPrint = false;
			string path = TempPdf();
			try
			{
				doc.Save(path);
				string pdf = Latin1(path);
				Assert.Contains("/Filter /Standard", pdf);
				// strings are encrypted: the title is not readable in the file
				Assert.DoesNotContain("Secret report", pdf);

				int rc;
				// Everything below needs qpdf, so its absence ends the test after the byte checks.
				if (Run("qpdf", "--version", out rc) == null)
					return;
				Run("qpdf", "--check \"" + path + "\"", out rc);
				// Without a password qpdf cannot open the file, so the check must exit nonzero.
				Assert.NotEqual(0, rc);
				string check = Run("qpdf", "--password=open --check \"" + path + "\"", out rc);
				Assert.True(rc == 0, check);
				// With the owner password qpdf reports the encryption settings: revision 3, and
				// AllowPrint = false shown as low-resolution printing not allowed while extraction
				// stays allowed.
				string enc = Run("qpdf", "--password=owner --show-encryption \"" + path + "\"", out rc);
				Assert.Contains("R = 3", enc);
				Assert.Contains("print low resolution: not allowed", enc);
				Assert.Contains("extract for any purpose: allowed", enc);
				string text = Run("pdftotext", "-upw open \"" + path + "\" -", out rc);
				if (text != null)
					Assert.Contains("Classified", text);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void GotoPageActionPointsAtThePageObject()
		{
			// the action counts the objects written after it to find the page's number
			C1PdfDocument doc = new C1PdfDocument();
			PdfPushButton button = new PdfPushButton();
			button.Value = "Next";
			button.Actions.Released.Add(new PdfPushButton.Action(ButtonAction.GotoPage, "2"));
			doc.AddField(button, new RectangleF(72, 72, 80, 24));
			doc.AddField(new PdfCheckBox(), new RectangleF(72, 120, 12, 12));
			doc.NewPage();
			doc.AddField(new PdfTextBox(), new RectangleF(72, 72, 100, 20));
			string path = TempPdf();
			try
			{
				doc.Save(path);
				string pdf = Latin1(path);
				// The page tree's /Kids names both page objects; group 2 is the second page, whose
				// object number the action's /D must repeat.
				Match kids = Regex.Match(pdf, @"/Kids \[(\d+) 0 R (\d+) 0 R\]");
				Assert.True(kids.Success);
				Match dest = Regex.Match(pdf, @"/D \[(\d+) 0 R/Fit\]");
				Assert.True(dest.Success);
				Assert.Equal(kids.Groups[2].Value, dest.Groups[1].Value);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void BookmarksAreSortedIntoATreeAndLinksFindTheirTargets()
		{
			C1PdfDocument doc = new C1PdfDocument();
			doc.NewPage();
			// The target sits on page index 1, and the link added on page 0 points at it by the
			// name "end".
			doc.AddTarget("end", 1, new RectangleF(72, 300, 1, 1));
			// added out of order: the tree follows page and position, levels give the nesting
			doc.AddBookmark("Chapter 2", 1, 1, 100);
			doc.AddBookmark("Section 1.1", 2, 0, 400);
			doc.AddBookmark("Chapter 1", 1, 0, 50);
			// This returns to the first page so that the link is placed there and not on the
			// second page.
			doc.CurrentPage = 0;
			doc.AddLink("#end", new RectangleF(72, 72, 100, 20));
			string path = TempPdf();
			try
			{
				doc.Save(path);
				string pdf = Latin1(path);
				Match kids = Regex.Match(pdf, @"/Kids \[(\d+) 0 R (\d+) 0 R\]");
				// The link's destination must name the second page object, with x 72 from the
				// target.
				Assert.Contains("/Dest [" + kids.Groups[2].Value + " 0 R /XYZ 72 492 null]", pdf);

				int rc;
				string outlines = Run("qpdf", "--json --json-key=outlines \"" + path + "\"", out rc);
				if (outlines == null)
					return;
				// Titles are taken in the order they appear in qpdf's JSON.
				string[] titles = Regex.Matches(outlines, "\"title\": \"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
				// qpdf lists each item after its kids
				Assert.Equal(new[] { "Section 1.1", "Chapter 1", "Chapter 2" }, titles);
				// The text before Chapter 2's title ends with that item's own fields, so the last
				// destpageposfrom1 found right to left is its page. Page index 1 shows as 2,
				// counted from one.
				string chapter2 = outlines.Substring(0, outlines.IndexOf("\"title\": \"Chapter 2\""));
				Assert.Equal("2", Regex.Match(chapter2, "\"destpageposfrom1\": (\\d+)", RegexOptions.RightToLeft).Groups[1].Value);
			}
			finally
			{
				File.Delete(path);
			}
		}

		// the dictionary of the document's only image
		static string ImageDict(Image image, ImageQualityEnum quality)
		{
			C1PdfDocument doc = new C1PdfDocument();
			doc.ImageQuality = quality;
			doc.DrawImage(image, new RectangleF(72, 72, 200, 200));
			string path = TempPdf();
			try
			{
				doc.Save(path);
				// The match runs from the image subtype up to the first '>', which covers the keys
				// checked by the callers.
				return Regex.Match(Latin1(path), @"/Subtype /Image[^>]*").Value;
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void TransparentImagesKeepTheirMaskAndPixelBudget()
		{
			// a palette entry with alpha 0 is keyed out, not written as JPEG
			using (Bitmap gif = new Bitmap(10, 10, PixelFormat.Format8bppIndexed))
			{
				ColorPalette palette = gif.Palette;
				// Palette entry 0 gets alpha 0, so the writer must key it out with a colour /Mask
				// and Flate compression instead of JPEG.
				palette.Entries[0] = Color.FromArgb(0, 255, 255, 255);
				gif.Palette = palette;
				string dict = ImageDict(gif, ImageQualityEnum.Default);
				Assert.Contains("/FlateDecode", dict);
				Assert.Contains("/Mask [254 254 254 254 254 254]", dict);
			}
			// 1,000,000 pixels over Low's 490,000: each side is scaled by sqrt(0.49)
			using (Bitmap big = new Bitmap(1000, 1000, PixelFormat.Format32bppArgb))
			{
				// Here 490,000 / 1,000,000 = 0.49 and sqrt(0.49) = 0.7, so each side goes from
				// 1000 to 700, and 700 × 700 is exactly 490,000 pixels.
				Assert.Matches(@"/Width 700\s+/Height 700", ImageDict(big, ImageQualityEnum.Low));
			}
		}
	}
}
