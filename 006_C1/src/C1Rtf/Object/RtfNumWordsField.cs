/*
 * Holds the word count shown by a NUMWORDS field. ValueText converts the count to and from result
 * text, while RtfSimpleField reads and writes the field group.
 */
using System;
using System.Text;

namespace C1.C1Rtf.Object
{
	internal class RtfNumWordsField : RtfSimpleField
	{

		#region fields
		
		private int _count;

		#endregion

		#region ctor
		internal RtfNumWordsField()
		{		
		}

		internal RtfNumWordsField(RtfObject owner)
			: base(owner)
		{
		}

		#endregion

		#region props

		internal int DefaultCount
		{
			get
			{
				return (_count < 0) ? 1 : _count;
			}
			set { _count = value; }
		}

		#endregion

		#region IRtfSerializable
	
		internal override void Read(RtfReader reader)
		{
			base.Read(reader);	
		}

		internal override void Write(RtfWriter writer)
		{
			base.Write(writer);
		}
	
		internal override void Read(System.Xml.XmlReader reader)
		{
		}

		internal override void Write(System.Xml.XmlWriter writer)
		{
		}
		#endregion

		internal override void Reset()
		{
			base.Reset();
			_count = 1;
		}

		internal override string Format 
		{
			// An empty stored format makes Format return "0". AppendName reads base.Format, so it
			// writes no switch in that case.
			get { return base.Format == "" ? "0" : base.Format; }
			set { base.Format = value; }
		}

		internal override string UniqueName
		{
			get { return "NUMWORDS"; }
		}

		internal override string ValueText
		{
			get
			{
				return DefaultCount.ToString();
			}
			set
			{
				// Result text that is not a whole number keeps the current count. Parsing accepts
				// a sign and thousands separators under invariant rules.
				int count;
				if (int.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.NumberFormatInfo.InvariantInfo, out count))
					_count = count;
			}
		}

		internal override string AppendName
		{
			get
			{
				if (base.Format == "") return "";
				StringBuilder sb = new StringBuilder();
				// A stored format of #,##0 produces the switch text \# "#,##0" after the field
				// name.
				sb.Append(" \\# ").Append('"').Append(base.Format).Append('"');
				return sb.ToString();
			}
		}

		internal override object Value
		{
			get
			{
				return DefaultCount;
			}
		}
	}
}
