using System;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Changes the page numbering at the page where the render object it is attached to starts:
	/// either sets the page number to a value or moves it on by a value.
	/// </summary>
	[C1ClassSerialization(true)]
	[System.ComponentModel.TypeConverter(typeof(PageNumberingChange.TypeConverter))]
	public class PageNumberingChange : ICloneable
	{
		[XmlAttribute("Mode")]
		private PageNumberingChangeModeEnum _mode = PageNumberingChangeModeEnum.Set;
		[XmlAttribute("Value")]
		private int _value = 1;

		/// <summary>
		/// Initializes a new instance of the <see cref="PageNumberingChange"/> class
		/// that restarts the numbering at 1.
		/// </summary>
		public PageNumberingChange()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PageNumberingChange"/> class.
		/// </summary>
		/// <param name="mode">Whether the value is the new page number or is added to it.</param>
		/// <param name="value">The new page number, or the increment.</param>
		public PageNumberingChange(PageNumberingChangeModeEnum mode, int value)
		{
			_mode = mode;
			_value = value;
		}

		/// <summary>
		/// Returns the number of a page whose number would be pageNo without the change.
		/// </summary>
		internal int GetPageNo(int pageNo)
		{
			switch (_mode)
			{
				case PageNumberingChangeModeEnum.Increment:
					return pageNo + _value;
				default:
					return _value;
			}
		}

		/// <summary>
		/// Gets or sets the new page number, or the increment.
		/// </summary>
		public int Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		public PageNumberingChange Clone()
		{
			return new PageNumberingChange(_mode, _value);
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Converts a PageNumberingChange to and from the text "mode,value" (as "Set,1"), the form it
		/// is saved in as an attribute.
		/// </summary>
		public class TypeConverter : TypeConverterBase
		{
			protected override object ObjFromString(string str)
			{
				string[] v = str.Split(',');
				return new PageNumberingChange((PageNumberingChangeModeEnum)Enum.Parse(typeof(PageNumberingChangeModeEnum), v[0]),
					int.Parse(v[1], System.Globalization.CultureInfo.InvariantCulture));
			}

			protected override string StringFromObj(object o)
			{
				PageNumberingChange c = (PageNumberingChange)o;
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", c._mode, c._value);
			}
		}
	}
}
