/*
 * Holds a TIME field result as a DateTime. ValueText converts it to and from result text using
 * Format, while RtfSimpleField reads and writes the field group.
 */
using System;
using System.Text;
using System.Globalization;

namespace C1.C1Rtf.Object
{
	internal class RtfTimeField : RtfSimpleField
	{

		#region fields
		
		private DateTime _dt;

		#endregion

		#region ctor
		internal RtfTimeField()
		{		
		}

		internal RtfTimeField(RtfObject owner)
			: base(owner)
		{
		}

		#endregion

		#region props

		internal DateTime DefaultTime
		{
			get { return _dt; }
			set { _dt = value; }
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
			_dt = DateTime.Now;
		}

		internal override string Format 
		{
			// An empty stored format falls back to "HH:mm", so 2:05 in the afternoon prints as
			// 14:05. AppendName writes no switch for this fallback.
			get { return base.Format == "" ? "HH:mm" : base.Format; }
			set { base.Format = value; }
		}

		internal override string UniqueName
		{
			get { return "TIME"; }
		}

		internal override string AppendName
		{
			get
			{
				if (base.Format == "") return "";
				StringBuilder sb = new StringBuilder();
				sb.Append(" \\@ ").Append('"').Append(base.Format).Append('"');
				return sb.ToString();
			}
		}
	
		internal override string ValueText
		{
			get
			{
				return DefaultTime.ToString(Format, DateTimeFormatInfo.InvariantInfo);
			}
			set
			{
				// Parsing first tries Format with invariant rules, then the current culture's
				// short time pattern, and takes the current moment if both fail. A string parsed
				// with a time-only pattern gets today's date.
				try
				{
					_dt = DateTime.ParseExact(value, Format, DateTimeFormatInfo.InvariantInfo);
				}
				catch
				{
					try
					{
						_dt = DateTime.ParseExact(value, CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern, DateTimeFormatInfo.CurrentInfo);
					}
					catch
					{
						_dt = DateTime.Now;
					}
				}
			}
		}

		internal override object Value
		{
			get
			{
				// Returns the full value, including the time of day.
				return _dt;
			}
		}
	}
}
