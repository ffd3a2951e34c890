/*
 * Base class for fields whose result is a single value. It reads the fldrslt group into that value
 * through the subclass's ValueText, and it writes a complete field group with both instruction and
 * result. Subclasses supply the keyword through UniqueName, optional switch text through
 * AppendName, and the value conversion through ValueText and Value. Reset sets the culture,
 * proofing flag and result identifier that Write needs, and a lang control met while reading
 * replaces the culture.
 */
using System;
using System.Text;
using System.Xml;
using System.Globalization;

namespace C1.C1Rtf.Object
{
	internal abstract class RtfSimpleField : RtfField, IDocumentContent, IParagraphContent, IContent
	{

		#region fields
		
		private CultureInfo _culture;
        private bool _proof;
		private int _id;

		#endregion

		#region ctor
		internal RtfSimpleField()
		{		
		}

		internal RtfSimpleField(RtfObject owner)
			: base(owner)
		{
		}

		#endregion

		#region props

		internal abstract string UniqueName
		{
			get;
		}

		internal CultureInfo Culture
		{
			get { return _culture; }
			set { _culture = value; }
		}

		internal bool Proof
		{
			get { return _proof; }
		}

		internal int Identifier
		{
			get { return _id; }
		}

		internal abstract string ValueText
		{
			get; set;
		}

		internal abstract object Value
		{
			get;
		}
		#endregion

		#region IRtfSerializable
	
		internal override void Read(RtfReader reader)
		{
			// The depth at entry identifies the result group. A closing group that leaves the
			// reader shallower than that depth ends the read.
			int depth = reader.Depth;
			CultureInfo documentCulture = reader.Document.CurrentCulture;
			while (reader.Read())
			{
				switch (reader.ElementType)
				{
					case RtfElementType.TextAttribute:
						// Non-empty result text is parsed by the subclass through ValueText.
						if (reader.Value != "")
						{
							ValueText = reader.Value.Trim();
						}
						break;
					case RtfElementType.NameAttribute:
						switch (reader.Name)
						{
							case "noproof":
								// noproof clears the proofing flag, and Write emits noproof
								// whenever that flag is false, so the control is preserved on a
								// round trip.
								_proof = false;
								break;
							default:
								RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.NumberAttribute:
						RtfNumberElement number = (RtfNumberElement)reader.Element;
						switch (reader.Name)
						{
							case "lang":
								_culture = C1RtfDocument.GetCultureInfo(number.Number);
                                // The document culture is switched to the field language and the
                                // current attributes saved, so the field's own text sees it; both
                                // are restored when the field's group closes.
                                reader.Document.CurrentCulture = _culture;
                                reader.SaveAttributes();
                                break;
							case "insrsid":
								_id = number.Number;
								break;
							case "langfe":
							case "langnp":
							case "langfenp":								
								break;
							default:
								RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.NewLine:
						break;
					case RtfElementType.OrdinaryGroup:
						RtfGroupElement group = (RtfGroupElement)reader.Element;
						if (depth > reader.Depth && group.Closed)
						{
							reader.Document.CurrentCulture = documentCulture;
							reader.SaveAttributes(depth);
							return;
						}
						break;
					case RtfElementType.SpecificGroup:
						break;
					default:
						RtfInnerDocument.RtfFormat(reader);
						break;
				}
			}
		}

		internal override void Write(RtfWriter writer)
		{
			writer.WriteStartGroup();
			writer.WriteName("field");
			writer.WriteStartSpecificGroup();
			writer.WriteName("fldinst");
			writer.WriteSpace();
			writer.WriteStartGroup();
			WriteLanguage(writer);
			writer.WriteNumber("insrsid", this.Code);
			writer.WriteSpace();
			writer.WriteText(UniqueName);
			StringBuilder sb = new StringBuilder();
			sb.Append(AppendName);
			// The merge switch follows the text from AppendName, with two leading spaces, the same
			// as in ToString.
			if (Merged) sb.Append("  \\\\* MERGEFORMAT");
			if (sb.Length > 0) writer.WriteText(sb.ToString());
			writer.WriteSpace();
			writer.WriteEndGroup();
			writer.WriteEndGroup();
			writer.WriteStartGroup();
			writer.WriteName("fldrslt");
			writer.WriteSpace();
			writer.WriteStartGroup();
			WriteLanguage(writer);
			if (!Proof) writer.WriteName("noproof");
			writer.WriteNumber("insrsid", Identifier);
			writer.WriteText(ValueText);
			writer.WriteEndGroup();
			writer.WriteEndGroup();
			writer.WriteEndGroup();
		}

		internal void WriteLanguage(RtfWriter writer)
		{
			// The same culture LCID is written for both lang and langfe. Culture must therefore be
			// set, either by Reset or by a lang control read, before writing.
			writer.WriteNumber("lang", Culture.TextInfo.LCID);
			writer.WriteNumber("langfe", Culture.TextInfo.LCID);
		}
	
		internal override void Read(XmlReader reader)
		{
		}

		internal override void Write(XmlWriter writer)
		{
		}

		/// <summary>
		/// Gives the instruction text, such as TIME \@ "HH:mm" for a time field with that stored
		/// format, followed by the merge switch when Merged is set.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(UniqueName);
			sb.Append(AppendName);
			if (Merged) sb.Append("  \\\\* MERGEFORMAT");
			return sb.ToString();
		}
		#endregion

		internal override void Reset()
		{
			base.Reset();
			// New fields take the current UI culture with proofing on. The identifier stays -1
			// until a result group supplies insrsid.
			_culture = CultureInfo.CurrentUICulture;
			_proof = true;
			_id = -1;
		}

		internal virtual string AppendName
		{
			get { return ""; }
		}
	}
}
