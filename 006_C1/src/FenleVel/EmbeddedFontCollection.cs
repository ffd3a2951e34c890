using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a collection of <see cref="EmbeddedFont">EmbeddedFonts</see> objects in a document.
	/// </summary>
	public class EmbeddedFontCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Creates an instance of the <see cref="EmbeddedFontCollection"/> class.
		/// </summary>
		public EmbeddedFontCollection() : base()
		{
		}
		/// <summary>
		/// Enforces the uniqueness rule of the collection: name, char set, bold and italic together
		/// form the key, so two fonts differing only in size or underline count as duplicates.
		/// </summary>
		private void CheckFont(string fontName, byte charSet, bool bold, bool italic)
		{
			foreach (EmbeddedFont ef in this)
			{
				if ((ef.FontName == fontName) && (ef.CharSet == charSet)
					&& (ef.Bold == bold) && (ef.Italic == italic))
				{
					throw new Exception(string.Format(FenleVel.Strings.EmbeddedFontCollection.Errors.FontAlreadyExists, fontName, charSet, bold, italic));
				}
			}
		}
		/// <summary>
		/// With no collection the font is built from the system by name; otherwise the best
		/// embedded match supplies the family and char set, and an unmatched name also falls back
		/// to the system font.
		/// </summary>
		internal static Font BuildFont(EmbeddedFontCollection embeddedFonts, string fontName,
			float fontSize, FontStyle fontStyle, GraphicsUnit fontUnit)
		{
			if(embeddedFonts == null)
				return new Font(fontName, fontSize, fontStyle, fontUnit);

			// Int32.MinValue makes the search ignore the char set, so any char set of the named
			// font can match.
			var ef = embeddedFonts.FindBestMatch(fontName, Int32.MinValue, fontStyle);
			if (ef == null)
			{
				return new Font(fontName, fontSize, fontStyle, fontUnit);
			}
			else
			{
				// A null family leads back to building by name, keeping the embedded font's char
				// set.
				FontFamily ff = ef.GetFontFamily();
				if (ff == null)
				{
					// could be a collection of fonts.
					return new Font(fontName, fontSize, fontStyle, fontUnit, ef.CharSet);
				}
				else
				{
					return new Font(ff, fontSize, fontStyle, fontUnit, ef.CharSet);
				}
			}
		}
		/// <summary>
		/// Parses text like "Arial, 10pt, style=Bold, Italic", split on the first character of the
		/// culture's list separator. Null, empty or all-blank text gives null rather than a font.
		/// </summary>
		internal static Font BuildFont(EmbeddedFontCollection embeddedFonts, string s, ITypeDescriptorContext context, CultureInfo culture)
		{
			if (s == null) return null;

			s = s.Trim();
			if (s.Length == 0) return null;

			if (culture == null) culture = CultureInfo.InvariantCulture;

			string facename = string.Empty;
			float emSize = 8.25f;
			FontStyle style = FontStyle.Regular;
			GraphicsUnit gu = GraphicsUnit.Point;

            // The text must hold at least a name and a size part; with only a name, indexing the
            // second part throws.
            string[] arrs = s.Split(new char[] { culture.TextInfo.ListSeparator[0] });

            facename = arrs[0].Trim();
            arrs[1] = arrs[1].Trim();
			int pos = 0;
			while (pos < arrs[1].Length && !char.IsLetter(arrs[1][pos])) pos++;
			string us = arrs[1].Substring(0, pos);
			string unit = arrs[1].Substring(pos);

			// The size is parsed with the given culture, so a comma decimal mark works where the
			// culture uses one.
			emSize = (float)TypeDescriptor.GetConverter(typeof(float)).ConvertFromString(context, culture, us);
			gu = GetGraphicsUnitByName(unit);
			// Everything after "style=" is taken as style names, each ORed onto Regular; the
			// search is case sensitive, and a name Enum.Parse does not know throws.
			pos = s.IndexOf("style=");
			if (pos >= 0)
			{
                string[] styles = s.Substring(pos + 6).Trim().Split(new char[] { culture.TextInfo.ListSeparator[0] });
				foreach (string st in styles)
				{
					style |= (FontStyle)Enum.Parse(typeof(FontStyle), st, true);
				}
			}

			return BuildFont(embeddedFonts, facename, emSize, style, gu);

		}

		/// <summary>
		/// Unit names must match exactly and are case sensitive; an empty or unknown unit throws,
		/// so a size given without a unit fails.
		/// </summary>
		private static GraphicsUnit GetGraphicsUnitByName(string name)
		{
			foreach (UnitName un in UnitName.Names)
			{
				if (un.Name == name)
				{
					return un.Unit;
				}
			}

			throw new Exception(string.Format("Unknown units of font: [{0}].", name));
		}

		private class UnitName
		{
			public string Name;
			public GraphicsUnit Unit;
			public UnitName(string name, GraphicsUnit unit)
			{
				Name = name;
				Unit = unit;
			}

			public static UnitName[] Names = new UnitName[] {
                new UnitName("world", GraphicsUnit.World), 
                new UnitName("display", GraphicsUnit.Display), 
                new UnitName("px", GraphicsUnit.Pixel), 
                new UnitName("pt", GraphicsUnit.Point), 
                new UnitName("in", GraphicsUnit.Inch), 
                new UnitName("doc", GraphicsUnit.Document), 
                new UnitName("mm", GraphicsUnit.Millimeter)
            };
		}

		/// <summary>
		/// Add an <see cref="EmbeddedFont"/> object to the collection.
		/// </summary>
		/// <param name="embeddedFont">The <see cref="EmbeddedFont"/> object to add to the collection.</param>
		/// <returns>The index of the newly inserted <see cref="EmbeddedFont"/> object.
		/// An exception is thrown if the collection already contains a font with the same name, char set, bold and italic.</returns>
		public int Add(EmbeddedFont embeddedFont)
		{
			CheckFont(embeddedFont.FontName, embeddedFont.CharSet, embeddedFont.Bold, embeddedFont.Italic);
			return InnerList.Add(embeddedFont);
		}

		/// <summary>
		/// Creates new instance of <see cref="EmbeddedFont"/> object for the
		/// specified System.Drawing.Font object and adds it to the collection.
		/// </summary>
		/// <param name="font">A <see cref="System.Drawing.Font"/> from which to create new <see cref="EmbeddedFont"/>.</param>
		/// <returns>The index of the newly inserted <see cref="EmbeddedFont"/> object.
		/// An exception is thrown if the collection already contains a font with the same name, char set, bold and italic.</returns>
		public int Add(Font font)
		{
			var fss = new C1FontSubSet(font);
			// The bold and italic flags come from the font data read through GDI, not from
			// font.Style, so the duplicate check uses what the font file reports.
			CheckFont(font.Name, font.GdiCharSet, fss.IsBold, fss.IsItalic);
			return InnerList.Add(new EmbeddedFont(font));
		}

		/// <summary>
		/// Removes the specific <see cref="EmbeddedFont"/> object from the collection.
		/// </summary>
		/// <param name="embeddedFont">The <see cref="EmbeddedFont"/>object to remove from the collection.</param>
		public void Remove(EmbeddedFont embeddedFont)
		{
			InnerList.Remove(embeddedFont);
		}

		/// <summary>
		/// Gets the specific <see cref="EmbeddedFont"/> object's index in the collection.
		/// </summary>
		/// <param name="embeddedFont">The <see cref="EmbeddedFont"/> object that index to be determined.</param>
		/// <returns>The index of the <see cref="EmbeddedFont"/>. If the font not in the collection, -1 is returned.</returns>
		public int IndexOf(EmbeddedFont embeddedFont)
		{
			return InnerList.IndexOf(embeddedFont);
		}

		/// <summary>
		/// Finds the font with the specified name, char set, bold and italic.
		/// </summary>
		/// <param name="name">The name of the font.</param>
		/// <param name="charSet">The char set of the font, or <see cref="int.MinValue"/> to ignore the char set.</param>
		/// <param name="bold">The bold of the font.</param>
		/// <param name="italic">The italic of the font.</param>
		/// <returns> The <see cref="EmbeddedFont"/> found in the collection or null.</returns>
		public EmbeddedFont FindFont(string name, int charSet, bool bold, bool italic)
		{
			return FindFont(this, name, charSet, bold, italic);
		}

		/// <summary>
		///  Searches for the best matched for a specified model font in the collection.
		///  The style is the preference of searching, not the exactly content.
		/// </summary>
		/// <param name="name">The name of the font.</param>
		/// <param name="charSet">The char set of the font.</param>
		/// <param name="fontStyle">The <see cref="FontStyle"/> that applied to a font.</param>
		/// <returns>The <see cref="EmbeddedFont"/> which is found in the collection or null.</returns>
		public EmbeddedFont FindBestMatch(string name, int charSet, FontStyle fontStyle)
		{
			bool bold = (fontStyle & FontStyle.Bold) != 0;
			bool italic = (fontStyle & FontStyle.Italic) != 0;
			return FindBestMatch(this, name, charSet, bold, italic);
		}

		internal static EmbeddedFont FindFont(ICollection coll, string name, int charSet, bool bold, bool italic)
		{
			foreach (EmbeddedFont ef in coll)
			{
				if (ef.FontName == name)
				{
					if ((charSet == int.MinValue) || (ef.CharSet == charSet))
					{
						if (ef.Bold == bold && ef.Italic == italic)
						{
							return ef;
						}
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Fallback order: exact style, then bold without italic only when bold italic was asked,
		/// then regular. A bold request never falls back to italic, and italic alone goes straight
		/// to regular.
		/// </summary>
		internal static EmbeddedFont FindBestMatch(ICollection coll, string name, int charSet, bool bold, bool italic)
		{
			EmbeddedFont ef = FindFont(coll, name, charSet, bold, italic);
			if (ef != null)
			{
				return ef;
			}
			if (bold)
			{
				if (italic)
				{
					ef = FindFont(coll, name, charSet, true, false);
					if (ef != null)
					{
						return ef;
					}
				}
			}

			return FindFont(coll, name, charSet, false, false);
		}

		/// <summary>
		/// Represent the <see cref="EmbeddedFont"/> object at the specific index in the collection.
		/// </summary>
		public EmbeddedFont this[int index]
		{
			get
			{
				return (EmbeddedFont)InnerList[index];
			}
		}

		/// <summary>
		/// Removes in place without advancing the index after RemoveAt, because the next item
		/// shifts into slot i.
		/// </summary>
		internal void ClearExceptInitialized()
		{
			int i = 0;
			while (i < Count)
			{
				var ef = this[i];
				if (ef.Initialized)
				{
					i++;
					continue;
				}
				RemoveAt(i);
			}
		}

		public Font BuildFont(string s, ITypeDescriptorContext context, CultureInfo culture)
        {
            return BuildFont(this, s, context, culture);
		}

	}
}
