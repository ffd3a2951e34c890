/*
 * Holds the page number shown by a PAGE field. RtfSimpleField handles the field group, and
 * ValueText turns the number into result text and parses it back.
 */
using System;

namespace C1.C1Rtf.Object
{
	internal class RtfPageField : RtfSimpleField
	{

		#region fields
		
		private int _default;

		#endregion

		#region ctor
		internal RtfPageField()
		{		
		}

		internal RtfPageField(RtfObject owner)
			: base(owner)
		{
		}

		#endregion

		#region props

		internal int DefaultIndex
		{
			get
			{
				// A negative index reads as 1, the same value Reset stores.
				return (_default < 0) ? 1 : _default;
			}
			set { _default = value; }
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
			_default = 1;
		}

		internal override string UniqueName
		{
			get { return "PAGE"; }
		}

		internal override string ValueText
		{
			get
			{
				// Result text is the plain integer, without applying Format.
				return DefaultIndex.ToString();
			}
			set
			{
				// Result text that is no whole number, such as an empty result, keeps the index.
				int index;
				// Invariant rules with NumberStyles.Number accept thousands separators, so "1,024"
				// stores 1024.
				if (int.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.NumberFormatInfo.InvariantInfo, out index))
					_default = index;
			}
		}

		internal override object Value
		{
			get
			{
				return DefaultIndex;
			}
		}
	}
}
