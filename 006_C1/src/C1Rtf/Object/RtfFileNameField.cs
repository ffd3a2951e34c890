/*
 * Holds the text of a FILENAME field. RtfSimpleField reads and writes the field group, and
 * ValueText stores the result text unchanged as the path, which Value also returns.
 */
using System;

namespace C1.C1Rtf.Object
{
	internal class RtfFileNameField : RtfSimpleField
	{

		#region fields
		
		private string _path;

		#endregion

		#region ctor
		internal RtfFileNameField()
		{		
		}

		internal RtfFileNameField(RtfObject owner)
			: base(owner)
		{
		}

		#endregion

		#region props

		internal string DefaultPath
		{
			get { return _path; }
			set { _path = value; }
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
			// Reset leaves an empty path rather than null, so ValueText gives empty text until a
			// result is read.
			_path = "";
		}

		internal override string UniqueName
		{
			get { return "FILENAME"; }
		}

		internal override string ValueText
		{
			get
			{
				return DefaultPath;
			}
			set
			{
				_path = value;
			}
		}

		internal override object Value
		{
			get
			{
				return _path;
			}
		}
	}
}
