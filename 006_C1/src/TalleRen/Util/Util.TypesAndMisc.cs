using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;

using C1.TalleRen.Design;
using C1.Util.Win;

namespace C1.TalleRen.Util
{
	/// <summary>
	/// Represents Font holder object
	/// </summary>
	[Editor(typeof(FontHolderEditor), typeof(UITypeEditor)), TypeConverter(typeof(ExpandableObjectConverter))]
	public class FontHolder
	{
		internal Font _font;
		internal IFontOwner _owner;

		internal FontHolder(IFontOwner owner, Font font)
		{
			_owner = owner;
			_font = font;
		}

		internal FontHolder(IFontOwner owner)
		{
			_owner = owner;
			// Owner-only construction starts with Arial 9 pt.
			_font = new Font("Arial", 9);
		}

		/// <summary>
		/// Creates FontHolder object instance.
		/// </summary>
		public FontHolder(Font font)
		{
			_font = font;
		}

		/// <summary>
		/// Converts FontHolder value to standard Font value.
		/// </summary>
		public static implicit operator Font(FontHolder fontHolder)
		{
			return fontHolder.Font;
		}

		/// <summary>
		/// Converts standard Font value to FontHolder value.
		/// </summary>
		public static implicit operator FontHolder(Font f)
		{
			return new FontHolder(null, f);
		}

		FontStyle GetStyle(FontStyle s, bool on)
		{
			// Returns the current style with flag s added when on, removed when off, leaving other
			// flags intact.
			if (!on) return _font.Style & ~s;
			return _font.Style | s;
		}
		void SetFont(Font f)
		{
			_font = f;
			// Font objects are replaced, never mutated, and the owner is notified after each
			// change.
			if (_owner != null) _owner.OnFontChanged();
		}
		/// <summary>
		/// Gets the string representation of the FontHolder value.
		/// </summary>
		public override string ToString()
		{
			if (_font == null) return "null";
			return string.Format(CultureInfo.CurrentCulture, "{0}, {1}pt, {2}", _font.Name, _font.Size, _font.Style);
		}

		/// <summary>
		/// Gets or sets the Font object.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public Font Font
		{
			get { return _font; }
			set { SetFont(value); }
		}
		/// <summary>
		/// Gets or sets the font name.
		/// </summary>
		public string Name
		{
			get { return _font.Name; }
			set
			{
				// Each setter builds a new Font from the current values with one value changed;
				// the FPU state is reset before constructing it.
				Win32.FixFPU();
				SetFont(new Font(value, Size, _font.Style));
			}
		}

		/// <summary>
		/// Gets or sets the font size (in points).
		/// </summary>
		public float Size
		{
			get { return _font.Size; }
			set
			{
				Win32.FixFPU();
				SetFont(new Font(Name, value, _font.Style));
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the font is bold.
		/// </summary>
		[DefaultValue(false)]
		public bool Bold
		{
			get { return _font.Bold; }
			set
			{
				Win32.FixFPU();
				SetFont(new Font(Name, Size, GetStyle(FontStyle.Bold, value)));
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the font is italic.
		/// </summary>
		[DefaultValue(false)]
		public bool Italic
		{
			get { return _font.Italic; }
			set
			{
				Win32.FixFPU();
				SetFont(new Font(Name, Size, GetStyle(FontStyle.Italic, value)));
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the font is underlined.
		/// </summary>
		[DefaultValue(false)]
		public bool Underline
		{
			get { return _font.Underline; }
			set
			{
				Win32.FixFPU();
				SetFont(new Font(Name, Size, GetStyle(FontStyle.Underline, value)));
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the font is striked through.
		/// </summary>
		[DefaultValue(false)]
		public bool Strikethrough
		{
			get { return _font.Strikeout; }
			set
			{
				Win32.FixFPU();
				SetFont(new Font(Name, Size, GetStyle(FontStyle.Strikeout, value)));
			}
		}

		/// <summary>
		///  Gets or sets a byte value that specifies the GDI character set to use for the font.
		/// </summary>
		public byte GdiCharSet
		{
			get { return _font.GdiCharSet; }
			set
			{
				Win32.FixFPU();
				SetFont(new Font(Name, Size, _font.Style, GraphicsUnit.Point, value));
			}
		}
	}

	internal class FontHolderEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context == null || context.Instance == null)
				return base.GetEditStyle(context);

			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || context.Instance == null)
				return value;

			FontHolder fh = value as FontHolder; 
			using (FontDialog dlg = new FontDialog())
			{
				dlg.AllowVerticalFonts = false;
				dlg.Font = fh != null ? fh.Font : Control.DefaultFont;

				// A cancelled dialog returns the original value; an accepted one returns a new
				// holder without an owner.
				if (dlg.ShowDialog() == DialogResult.OK) fh = new FontHolder(null, dlg.Font);
			}

			return fh;
		}
	}

	class Misc
	{
		internal static void WriteGDITag(Graphics g, string tagText, Rectangle rc)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			// Record layout: a 32-bit tag, the rectangle as left, top, right, bottom, the
			// character count, then UTF-16 text.
			writer.Write((uint)0x88776601);
			writer.Write(rc.X);
			writer.Write(rc.Y);
			writer.Write(rc.Right);
			writer.Write(rc.Bottom);
			writer.Write((uint)tagText.Length);
			writer.Write(Encoding.Unicode.GetBytes(tagText));
			writer.Close();
			g.AddMetafileComment(stream.ToArray());
		}
		internal static void WriteGDITag(Graphics g, string tagText)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			// Same record without the rectangle, under a different tag.
			writer.Write((uint)0x88776604);
			writer.Write((uint)tagText.Length);
			writer.Write(Encoding.Unicode.GetBytes(tagText));
			writer.Close();
			g.AddMetafileComment(stream.ToArray());
		}


		/// <summary>
		/// Adds brackets around string values if they contain space or other special characters.
		/// </summary>
		internal static string Bracket(string s)
		{
			// don't add brackets if we don't need them
			if (s.IndexOfAny(_needBrackets) < 0)
				return s;

			// don't add brackets if there is one already
			if (s.IndexOfAny(_noBrackets) > -1)
				return s;

			// add brackets to string with space
			return "[" + s + "]";
		}
		internal static bool BracketEqual(string s1, string s2)
		{
			// see if an expressions is bracketed	
			bool fb1 = s1 != null && s1.Length > 0 && s1[0] == '[';
			bool fb2 = s2 != null && s2.Length > 0 && s2[0] == '[';
			if (fb1 != fb2)
			{
				// if not, bracket them to make them matchable
				if (!fb1 && s1 != null) s1 = Bracket(s1);
				if (!fb2 && s2 != null) s2 = Bracket(s2);
			}

			// return comparison
			return string.Compare(s1, s2, true, CultureInfo.InvariantCulture) == 0;
		}

		/// <summary>
		/// Removes brackets that may have been added around string values to make parsing easier.
		/// </summary>
		internal static string Unbracket(string s)
		{
			// Only a single outer pair is stripped; "[[x]]" becomes "[x]".
			if (s != null && s.StartsWith("[") && s.EndsWith("]"))
				return s.Substring(1, s.Length - 2);
			return s;
		}

		/// <summary>
		/// Removes quotes that bracket string values.
		/// </summary>
		internal static string Unquote(string s)
		{
			// Strips one matching pair of double quotes, single quotes or hash marks; strings
			// shorter than two characters are returned unchanged.
			if (s != null && s.Length >= 2 &&
				(s.StartsWith("\"") && s.EndsWith("\"") ||
				s.StartsWith("'") && s.EndsWith("'") ||
				s.StartsWith("#") && s.EndsWith("#")))
			{
				return s.Substring(1, s.Length - 2);
			}
			return s;
		}
		static char[] _needBrackets = new char[] { ' ', '.' };
		static char[] _noBrackets = new char[] { '[', ']', '(', ')', '+', '-', '*', '/', ',' };
	}
}
