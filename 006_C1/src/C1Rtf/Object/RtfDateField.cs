/*
 * Holds a DATE field result as a DateTime. RtfSimpleField reads and writes the field group, and
 * this class converts between the stored value and its result text through ValueText, using
 * Format.
 */
using System;
using System.Text;
using System.Globalization;

namespace C1.C1Rtf.Object
{
	internal class RtfDateField : RtfSimpleField
	{

		#region fields
		
		private DateTime _dt;

		#endregion

		#region ctor
		internal RtfDateField()
		{		
		}

		internal RtfDateField(RtfObject owner)
			: base(owner)
		{
		}

		#endregion

		#region props

		internal DateTime DefaultDate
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

		/// <summary>
		/// An empty stored format falls back to "d/M/yyyy", so day 5 of month 3 prints as "5/3/"
		/// plus the four-digit year. AppendName reads base.Format, so it writes no switch for this
		/// fallback.
		/// </summary>
		internal override string Format 
		{
			get { return base.Format == "" ? "d/M/yyyy" : base.Format; }
			set { base.Format = value; }
		}

		internal override string UniqueName
		{
			get { return "DATE"; }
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
				return DefaultDate.ToString(Format, DateTimeFormatInfo.InvariantInfo);
			}
			set
			{
				// Parsing first tries Format with invariant rules, then the current culture's
				// short date pattern. If the second attempt also fails, it takes the current
				// moment.
				try
				{
					_dt = DateTime.ParseExact(value, Format, DateTimeFormatInfo.InvariantInfo);
				}
				catch
				{
					try
					{
						_dt = DateTime.ParseExact(value, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, DateTimeFormatInfo.CurrentInfo);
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
				// Only the date part is returned, with the time of day set to midnight.
				return _dt.Date;
			}
		}
	}
}
