/*
 * Holds and serialises the document's color table. The collection reads the colortbl group entry
 * by entry, each entry being an RtfColor built from its red, green and blue words, and stops at
 * the group's closing brace; any other element makes RtfTest fail. Writing puts back a group with
 * an empty first entry followed by each color and a semicolon.
 */
using System;
using System.Drawing;
using System.Xml;

namespace C1.C1Rtf.Object
{
	internal class RtfColorCollection : RtfCollection
	{
		internal RtfColorCollection(RtfInnerDocument owner)
			: base(owner)
		{
		}

		#region reader
		internal override void Read(RtfReader reader)
		{
			while(reader.Read())
			{
				switch (reader.ElementType)
				{
					case RtfElementType.NumberAttribute:
					{
						// An entry must start with red; it is pushed back so RtfColor.Read, which
						// reads first, gets it again.
						C1RtfDocument.RtfTest(reader.Name == "red");

						reader.Repeat();

						RtfColor color = new RtfColor();
						color.Read(reader);
						Add(color);
					}
					break;

					case RtfElementType.OrdinaryGroup:
					{
						RtfGroupElement g = (RtfGroupElement)reader.Element;						
						// The closing brace ends the table; an opening group inside it fails the
						// test.
						if (g.Closed) return;
						C1RtfDocument.RtfTest(false);
					}
					break;

					case RtfElementType.NewLine:
						break;

					case RtfElementType.Semicolon:
						break;

					case RtfElementType.TextAttribute:
						break;

					default:
						C1RtfDocument.RtfTest(false);
						break;
				}
			}
		}
		#endregion

		#region writer
		internal override void Write(RtfWriter writer)
		{
			writer.WriteStartGroup();
			writer.WriteName("colortbl");
			// Writes an empty first entry; reading skips semicolons, so that entry adds no
			// RtfColor.
			writer.WriteSemicolon();

			foreach(RtfColor color in this)
			{
				color.Write(writer);
				writer.WriteSemicolon();
			}

			writer.WriteEndGroup();
		}
		#endregion

		#region xml
		internal override void Read(XmlReader reader)
		{
		}
		
		internal override void Write(XmlWriter writer)
		{
		}
		#endregion

		public RtfColor this[int index]
		{
			get { return (RtfColor)base[index]; }
			set { base[index] = value; }
		}

		/// <summary>
		/// Fills the target document's existing Colors collection, emptying it first, and returns
		/// it instead of a new collection.
		/// </summary>
		internal override RtfCollection Clone(RtfObject owner)
		{
			RtfInnerDocument doc = (RtfInnerDocument)owner;
			RtfColorCollection coll = doc.Colors;

			coll.Clear();

			for (int k = 0; k < Count; k++)
			{
				RtfColor color = (RtfColor)this[k].Clone();
				coll.Add(color);
			}

			return coll;
		}

		internal override bool OnValidate(RtfObject value)
		{
			if (!(value is RtfColor))
			{
				throw new ArgumentException("Collection for only RtfColor objects.");
			}

			return base.OnValidate(value);
		}
	}

	internal class RtfColor : RtfObject
	{
		private Color _clr;

		public RtfColor(Color clr)
		{
			_clr = clr;
		}

		internal RtfColor()
		{
		}

		public Color Color
		{
			get { return _clr; }
		}

		internal override void Read(RtfReader reader)
		{		
			// The three words must come in this order; Color.FromArgb throws when a value lies
			// outside 0 to 255.
			C1RtfDocument.RtfTest(reader.Read() && reader.Name == "red");
			int red = ((RtfNumberElement)reader.Element).Number;

			C1RtfDocument.RtfTest(reader.Read() && reader.Name == "green");
			int green = ((RtfNumberElement)reader.Element).Number;
			
			C1RtfDocument.RtfTest(reader.Read() && reader.Name == "blue");
			int blue = ((RtfNumberElement)reader.Element).Number;

			_clr = Color.FromArgb(red, green, blue);
		}

		internal override void Write(RtfWriter writer)
		{					
			writer.WriteNumber("red", _clr.R);
			writer.WriteNumber("green", _clr.G);
			writer.WriteNumber("blue", _clr.B);
		}

		internal override void Read(XmlReader reader)
		{
		}

		internal override void Write(XmlWriter writer)
		{
		}

		public static implicit operator Color(RtfColor color)
		{
			return color.Color;
		}
	}
}
