/*
 * Each input-params class describes the WinForms editor for one Tag value. The abstract members
 * split the work into building a control, copying the tag value into it, validating the entry and
 * writing the entry back to the tag. Cloning builds a new instance through the runtime type's
 * parameterless constructor and then calls AssignFrom. Because of that, every subclass needs a
 * public parameterless constructor and must copy its own fields in AssignFrom. Tag.AssignFrom
 * relies on Clone so that copied tags do not share one params object.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;

namespace C1.FenleVel
{
	#region TagInputParams

	/// <summary>
	/// The base class for any tag input parameters class.
	/// </summary>
	[Serialization.C1ClassSerialization(true)]
	public abstract class TagInputParams : ICloneable
	{
		public TagInputParams()
		{
		}

		public abstract Control CreateControl(Tag tag, int maxWidth);
		public abstract bool CheckValue(Control control, Tag tag, ref string errorMessage);
		public abstract void ControlValueToTag(Control control, Tag tag);
		public abstract void TagValueToControl(Control control, Tag tag);

		public virtual void AssignFrom(TagInputParams source)
		{
		}

		public TagInputParams Clone()
		{
			// If the runtime type has no public parameterless constructor, ci is null and the
			// Invoke call below fails.
			ConstructorInfo ci = GetType().GetConstructor(Type.EmptyTypes);
			TagInputParams clone = (TagInputParams)ci.Invoke(null);
			// Only the fields copied by the subclass overrides of AssignFrom reach the clone. The
			// base override copies nothing.
			clone.AssignFrom(this);
			return clone;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		public virtual bool IsShowLabel()
		{
			return true;
		}
	}

	#endregion

	#region TagStringInputParams

	public class TagStringInputParams : TagInputParams
	{
		/// <summary>
		/// This default is used when no length is given. Tag's shared defaults pass int.MaxValue
		/// for strings and 1 for char.
		/// </summary>
		internal const int c_DefMaxLength = 32767;
		[XmlAttribute("MaxLength"), DefaultValue(c_DefMaxLength)]
		private int _maxLength = c_DefMaxLength;

		public TagStringInputParams()
		{
		}

		public TagStringInputParams(int maxLength)
			: this()
		{
			_maxLength = maxLength;
		}

		public override void AssignFrom(TagInputParams source)
		{
			base.AssignFrom(source);
			TagStringInputParams tagStringInputParams = source as TagStringInputParams;
			if (tagStringInputParams != null)
			{
				_maxLength = tagStringInputParams._maxLength;
			}
		}

		public int MaxLength
		{
			get { return _maxLength; }
			set { _maxLength = value; }
		}

		public override Control CreateControl(Tag tag, int maxWidth)
		{
			// The control is sized to the width offered by the caller and limits typing to
			// _maxLength characters.
			return new TextBox() { MaxLength = _maxLength, Width = maxWidth };
		}

		public override bool CheckValue(Control control, Tag tag, ref string errorMessage)
		{
			return true;
		}

		public override void ControlValueToTag(Control control, Tag tag)
		{
			string value = ((TextBox)control).Text;
			// The text is stored according to the tag's declared Type. Tags with any Type other
			// than null, char or string keep their old value.
			if (tag.Type == null)
			{
				tag.Value = value;
			}
			else if (tag.Type == typeof(char))
			{
				// An empty box stores '\0' and a longer text keeps only its first character. For
				// example, "abc" becomes 'a'.
				tag.Value = value.Length > 0 ? value[0] : '\0';
			}
			else if (tag.Type == typeof(string))
			{
				tag.Value = value;
			}
		}

		public override void TagValueToControl(Control control, Tag tag)
		{
			((TextBox)control).Text = (tag.Value == null ? string.Empty : tag.Value.ToString());
		}
	}

	#endregion

	#region TagDateTimeInputParams

	public class TagDateTimeInputParams : TagInputParams
	{
		internal static readonly DateTime c_DefMinDate = DateTime.MinValue;
		internal static readonly DateTime c_DefMaxDate = DateTime.MaxValue;
		internal const DateTimePickerFormat c_DefFormat = DateTimePickerFormat.Long;

		[XmlAttribute("MinDate")]
		private DateTime _minDate = c_DefMinDate;
		[XmlAttribute("MaxDate")]
		private DateTime _maxDate = c_DefMaxDate;
		[XmlAttribute("Format"), DefaultValue(c_DefFormat)]
		private DateTimePickerFormat _format = c_DefFormat;
		[XmlAttribute("CustomFormat")]
		private string _customFormat;

		public TagDateTimeInputParams()
		{
		}

		public TagDateTimeInputParams(DateTime minDate, DateTime maxDate, DateTimePickerFormat format, string customFormat)
			: this(format, customFormat)
		{
			_minDate = minDate;
			_maxDate = maxDate;
		}

		public TagDateTimeInputParams(DateTimePickerFormat format, string customFormat)
		{
			_format = format;
			_customFormat = customFormat;
		}

		/// <summary>
		/// DateTime cannot be an attribute argument, so these methods stand in for DefaultValue.
		/// They omit MinDate and MaxDate when they still hold DateTime.MinValue and
		/// DateTime.MaxValue.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeMinDate()
		{
			return _minDate != c_DefMinDate;
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeMaxDate()
		{
			return _maxDate != c_DefMaxDate;
		}

		public override void AssignFrom(TagInputParams source)
		{
			base.AssignFrom(source);
			TagDateTimeInputParams tagDateTimeInputParams = source as TagDateTimeInputParams;
			if (tagDateTimeInputParams != null)
			{
				_minDate = tagDateTimeInputParams._minDate;
				_maxDate = tagDateTimeInputParams._maxDate;
				_format = tagDateTimeInputParams._format;
				_customFormat = tagDateTimeInputParams._customFormat;
			}
		}

		public string CustomFormat
		{
			get { return _customFormat != null ? _customFormat : string.Empty; }
			set { _customFormat = value; }
		}

		public DateTime MinDate
		{
			get { return _minDate; }
			set { _minDate = value; }
		}

		public DateTime MaxDate
		{
			get { return _maxDate; }
			set { _maxDate = value; }
		}

		public DateTimePickerFormat Format
		{
			get { return _format; }
			set { _format = value; }
		}

		public override Control CreateControl(Tag tag, int maxWidth)
		{
			// DateTimePicker rejects dates outside its own minimum and maximum. The stored range
			// is narrowed here, so the defaults DateTime.MinValue and DateTime.MaxValue still give
			// a usable picker.
			DateTime minDate = _minDate < DateTimePicker.MinimumDateTime ? DateTimePicker.MinimumDateTime : _minDate;
			DateTime maxDate = _maxDate > DateTimePicker.MaximumDateTime ? DateTimePicker.MaximumDateTime : _maxDate;
			return new DateTimePicker { MinDate = minDate, MaxDate = maxDate, Format = _format, CustomFormat = _customFormat };
		}

		public override bool CheckValue(Control control, Tag tag, ref string errorMessage)
		{
			DateTime dateTime = ((DateTimePicker)control).Value;
			// The check uses the stored, unclamped bounds, and the message quotes those bounds. A
			// picker whose range was narrowed when it was created can therefore never fail this
			// check because of the picker limits.
			if ((dateTime < _minDate) || (dateTime > _maxDate))
			{
				errorMessage = string.Format(Strings.TagInputParams.InvalidValueRange, tag.LabelText, _minDate, _maxDate);
				return false;
			}
			return true;
		}

		public override void ControlValueToTag(Control control, Tag tag)
		{
			tag.Value = ((DateTimePicker)control).Value;
		}

		public override void TagValueToControl(Control control, Tag tag)
		{
			// A tag without a DateTime value starts at the current time.
			// The value is clamped to the picker's range.
			DateTimePicker picker = (DateTimePicker)control;
			DateTime value;
			if (tag.Value is DateTime)
			{
				value = (DateTime)tag.Value;
			}
			else
			{
				value = DateTime.Now;
			}
			// For example, a tag holding DateTime.MinValue shows the picker's MinDate rather than
			// raising an error.
			picker.Value = value < picker.MinDate ? picker.MinDate : (value > picker.MaxDate ? picker.MaxDate : value);
		}
	}

	#endregion
}
