/*
 * Holds one date and time for the RTF document. In RTF it is read from the yr/mo/dy/hr/min/sec
 * number controls of a group and written back as number controls; in XML it is carried as a
 * universal sortable string. An implicit conversion exposes the DateTime directly.
 */
namespace C1.C1Rtf.Object
{
	using System;
    using System.Xml;
    using System.Globalization;

	internal class RtfDateTime : RtfObject
	{
		private DateTime _dt;

        #region ctor

        public RtfDateTime(DateTime value)
		{				
			_dt = value;
		}

        internal RtfDateTime()
        {
        }

        #endregion

        #region interface

        public DateTime DateTime
		{
			get { return _dt; }
		}

        #endregion

        #region IRtfSerializable

        internal override void Read(RtfReader reader)
		{
			// Year, month and day start at -1, so a group that ends without any of them fails the
			// RtfTest check. Hour, minute and second default to 0.
			int year = -1, month = -1, day = -1;
			int hour = 0, minute = 0, second = 0;
			while (reader.Read())
			{
				switch (reader.ElementType)
				{
					case RtfElementType.NumberAttribute:
						RtfNumberElement number = (RtfNumberElement)reader.Element;
						switch (reader.Name)
						{
							case "yr":
								year = number.Number;
								break;
							case "mo":
								month = number.Number;
								break;
							case "dy":
								day = number.Number;
								break;
							
							case "hr":
								hour = number.Number;
								break;
							case "min":
								minute = number.Number;
								break;
							case "sec":
								second = number.Number;
								break;
						}
						break;
					case RtfElementType.OrdinaryGroup:
						RtfGroupElement gr = (RtfGroupElement)reader.Element;
						// The first ordinary group element ends the read. It must be a closing
						// group, and all three date parts must be positive, before the DateTime is
						// built.
						C1RtfDocument.RtfTest(gr.Closed && year > 0 && month > 0 && day > 0);
						_dt = new DateTime(year, month, day, hour, minute, second);
						return;
					default:
						C1RtfDocument.RtfTest(false);
						break;
				}
			}
		}

		internal override void Write(RtfWriter writer)
		{
			DateTime dt = this.DateTime;
			writer.WriteNumber("yr", dt.Year);
			writer.WriteNumber("mo", dt.Month);
			writer.WriteNumber("dy", dt.Day);
			writer.WriteNumber("hr", dt.Hour);
			writer.WriteNumber("min", dt.Minute);
		}

        internal override void Read(XmlReader reader)
        {
            if (reader.Read())
            {
                C1RtfDocument.XmlTest(reader.NodeType == XmlNodeType.Text);
                string str = reader.ReadString();
                DateTimeFormatInfo dtfi = new DateTimeFormatInfo();
                string format = dtfi.UniversalSortableDateTimePattern;
                _dt = DateTime.Parse(str, dtfi);
                _dt = Convert.ToDateTime(str, dtfi);
            }
        }

        internal override void Write(XmlWriter writer)
        {
            // The value is converted to UTC and the space in the "u" pattern is replaced by 'T',
            // which gives the form yyyy-MM-ddTHH:mm:ssZ.
            DateTime date = this.DateTime.ToUniversalTime(); 
            writer.WriteString(date.ToString("u").Replace(' ', 'T'));      
        }
        
        #endregion

        #region implicit

        public static implicit operator DateTime(RtfDateTime dt)
        {
            return dt.DateTime;
        }
        
        #endregion
	}
}
