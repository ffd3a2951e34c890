/*
 * Reads an RTF field group and builds the matching field object from its instruction text; it is
 * also the base class that keeps the flags and format all fields share. ReadField walks the group,
 * collects the fldedit and fldlock flags and the insrsid number, and chooses a subclass by the
 * instruction's leading keyword. It then hands the fldrslt group to that object's own reader.
 * Reset gives each field a number from a shared counter, which RtfSimpleField writes back as
 * insrsid.
 */
using System;

namespace C1.C1Rtf.Object
{
	internal abstract class RtfField : RtfObject
	{

		#region fields
		
		private string _format = null;
		private bool _merged = false;
		private bool _edited = false;
		private bool _locked = false;
		private int	_code;
		/// <summary>
		/// Shared by all fields. Each Reset increments it before use, so the first field reset
		/// takes 16128161.
		/// </summary>
		internal static int FieldCode = 16128160;

		#endregion

		#region ctor
		internal RtfField()
		{		
		}

		internal RtfField(RtfObject owner)
			: base(owner)
		{
		}

		#endregion

		#region props

		internal int Code
		{
			get { return _code; }
		}

		internal virtual string Format
		{
			get { return _format == null ? "" : _format; }
			set { _format = value; }
		}

		internal virtual bool Merged
		{
			get { return _merged; } 
		}

		internal virtual bool Edited
		{
			get { return _edited; } 
		}

		internal virtual bool Locked
		{
			get { return _locked; } 
		}
		#endregion

		#region interface

		internal static RtfField ReadField(RtfReader reader, RtfObject owner)
		{
			int code = -1;
			bool edited = false, locked = false;
			RtfField field = null;
			// The depth at entry marks the field's group. The loop returns once a closed group
			// leaves the reader shallower than that depth.
			int depth = reader.Depth;
			while (reader.Read())
			{
				switch (reader.ElementType)
				{
					case RtfElementType.NameAttribute:
						switch (reader.Name)
						{
							case "fldinst":
							case "hich":
							case "dbch":
								break;
							case "fldrslt":
								// A result group is read only when an instruction has already
								// created a field. A hyperlink reads its content instead of a
								// simple value.
								if (field is RtfHyperlink) ((RtfHyperlink)field).ReadContent(reader);
								else if (field != null) field.Read(reader);
								break;
							case "fldedit":
								edited = true;
								break;
							case "fldlock":
								locked = true;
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
							case "langfe":
							case "af":
							case "f":
							case "cs":
								break;
							case "insrsid":
								code = number.Number;
								break;
							default:
								RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.OrdinaryGroup:
					case RtfElementType.SpecificGroup:
						RtfGroupElement gr = (RtfGroupElement)reader.Element;
						if (depth > reader.Depth && gr.Closed) return field;
						break;
					case RtfElementType.TextAttribute:
						string str = reader.Value.Trim();
						if (str.Length > 0)
						{
							bool info = false;
							// In the C# literal each doubled backslash stands for one backslash,
							// so this searches for the merge switch written with two backslashes.
							// The text before the switch is kept, and the field is marked as
							// merged.
							int index = str.IndexOf("\\\\* MERGEFORMAT");
							if (index != -1)
							{
								str = str.Substring(0, index);
								info = true;
							}
							string input = "";
							// Everything from the first doubled backslash onward, such as a
							// picture switch, becomes the field's format text.
							index = str.IndexOf("\\\\");
							if (index != -1)
							{
								input = str.Substring(index);
							}
							if (str.StartsWith("HYPERLINK"))
							{
								bool bookmark = false;
								field = new RtfHyperlink(owner);
								// Nine characters skip the HYPERLINK keyword. For the text
								// HYPERLINK \l "Top", the target becomes Top and Bookmark is set.
								string target = str.Substring(9).Trim();
								if (target.StartsWith("\\l")) 
								{
									target = target.Substring(2);
									bookmark = true;
								}
								((RtfHyperlink)field).Target = target.Trim(' ', '"');
								((RtfHyperlink)field).Bookmark = bookmark;
							}
							else if (str.StartsWith("SHAPE"))
							{
							} 
							else if (str.StartsWith("PAGE"))
							{
								field = new RtfPageField(owner);
							}
							else if (str.StartsWith("NUMPAGES"))
							{
								field = new RtfNumPagesField(owner);
							}
							else if (str.StartsWith("DATE"))
							{
								field = new RtfDateField(owner);
							}
							else if (str.StartsWith("TIME"))
							{
								field = new RtfTimeField(owner);
							}
							else if (str.StartsWith("FILENAME"))
							{
								field = new RtfFileNameField(owner);
							}
							else
							{
								RtfInnerDocument.RtfFormat(reader);
							}
							// Flags and the insrsid number are copied only at this point. A
							// fldedit, fldlock or insrsid met after the instruction text does not
							// reach the field.
							if (field != null)
							{
								field._format = input;
								field._merged = info;
								field._edited = edited;
								field._locked = locked;
								field._code = code;
							}
						}
						break;
					case RtfElementType.NewLine:
						break;
					default:
						RtfInnerDocument.RtfFormat(reader);
						break;
				}
			}
			return field;
		}

		public override string ToString()
		{
			return base.ToString();
		}

		#endregion

		internal override void Reset()
		{
			base.Reset();
			_code = ++FieldCode;
		}
	}
}
