/*
 * Holds the page count shown by a NUMPAGES field. RtfSimpleField reads and writes the group, and
 * ValueText converts between the count and its result text.
 */
using System;

namespace C1.C1Rtf.Object
{
	internal class RtfNumPagesField : RtfSimpleField
	{

		#region fields
		
		private int _count;

		#endregion

		#region ctor
		internal RtfNumPagesField()
		{		
		}

		internal RtfNumPagesField(RtfObject owner)
			: base(owner)
		{
		}

		#endregion

		#region props

		internal int DefaultCount
		{
			get
			{
				// A negative count reads as 1, which is also the value Reset sets.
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

		internal override string UniqueName
		{
			get { return "NUMPAGES"; }
		}

		internal override string ValueText
		{
			get
			{
				return DefaultCount.ToString();
			}
			set
			{
				// Result text that is no whole number, such as an empty result, keeps the count.
				int count;
				// NumberStyles.Number with invariant rules accepts a sign, spaces and thousands
				// separators, so "1,234" gives 1234. A stored -3 still reads back as 1.
				if (int.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.NumberFormatInfo.InvariantInfo, out count))
					_count = count;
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
