/*
 * Holds the state shared by all form fields: a name, appearance settings, value and default, and
 * an _options bitmask that the boolean properties here and in subclasses toggle one flag at a
 * time. Value falls back to DefaultValue when unset, and Text and DefaultText expose both as
 * strings that subclasses override. Each subclass supplies FieldType.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using C1.Util.Localization;

namespace C1.C1Pdf
{
    internal abstract class PdfFieldBase
	{
		internal PdfAcrofieldFlags _options;
		internal string _fieldName;
		internal FieldBorderWidth _borderWidth;
		internal FieldBorderStyle _borderStyle;
		internal Color _borderColor;
		internal Color _backColor;
		internal Color _foreColor;
		internal Font _font;
		internal float _rotation;
		internal FieldVisibility _visibility;
		internal string _toolTip;

		internal object _defaultValue;
		internal object _value;

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected PdfFieldBase()
		{
			// The colors start as Transparent rather than the default empty Color.
			_borderColor = Color.Transparent;
			_backColor = Color.Transparent;
			_foreColor = Color.Transparent;
		}

		#region Public Properties

		public string Name
		{
			get
			{
				if (_fieldName == null)
					return string.Empty;
				return _fieldName;
			}
			set
			{
				_fieldName = value;
			}
		}

		public object Value
		{
			get
			{
				// An unset value reads as DefaultValue, which subclasses may override; a choice
				// field, for example, yields 1 there.
				if (_value == null)
					return DefaultValue;
				return _value;
			}
			set { _value = value; }
		}


		public virtual object DefaultValue
		{
			get { return _defaultValue; }
			set { _defaultValue = value; }
		}

		
		

		public bool IsReadOnly
		{
			get { return (_options & PdfAcrofieldFlags.ReadOnly) != 0; }
			set
			{
				if(value)
					_options |= PdfAcrofieldFlags.ReadOnly;
				else
					_options &= ~(PdfAcrofieldFlags.ReadOnly);
			}
		}
		public bool IsRequired
		{
			get { return (_options & PdfAcrofieldFlags.Required) != 0; }
			set
			{
				if (value)
					_options |= PdfAcrofieldFlags.Required;
				else
					_options &= ~(PdfAcrofieldFlags.Required);
			}
		}

		public FieldBorderWidth BorderWidth
		{
			get
			{
				return _borderWidth;
			}
			set
			{
				_borderWidth = value;
			}
		}

		public FieldBorderStyle BorderStyle
		{
			get
			{
				return _borderStyle;
			}
			set
			{
				_borderStyle = value;
			}
		}

		public Color BorderColor
		{
			get
			{
				// With no border width, the border color reads as the back color.
				if (_borderWidth == FieldBorderWidth.None)
					return _backColor;
				return _borderColor;
			}
			set
			{
				_borderColor = value;
			}
		}

		public Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				_backColor = value;
			}
		}

		public Color ForeColor
		{
			get
			{
				return _foreColor;
			}
			set
			{
				_foreColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the font used to render field text.
		/// </summary>
		public Font Font
		{
			get
			{
				return _font;
			}
			set
			{
				_font = value;
			}
		}

		public virtual float Rotation
		{
			get
			{
				return _rotation;
			}
			set
			{
                // The angle is rounded to a whole number and folded onto 0, 90, 180 or 270, so
                // -90.3 rounds to -90 and is stored as 270. Any other angle, such as 45, throws
                // ArgumentOutOfRangeException with a localized text.
                int iValue = (int)Math.Round(value);
                switch (iValue)
                {
                    case -360:
                    case 0:
                    case 360:
						_rotation = 0; return;
                    
                    case -270:
                    case 90:
						_rotation = 90f; return;
                    
                    case -180:
                    case 180:
						_rotation = 180f; return;
                    
                    case -90:
                    case 270:
						_rotation = 270f; return;
                }

				string text = C1Localizer.GetString("This field to support only 0. 90, 180 and 270 degree of rotation.");
				throw new ArgumentOutOfRangeException(text);
			}
		}

		public FieldVisibility Visibility
		{
			get
			{
				return _visibility;
			}
			set
			{
				_visibility = value;
			}
		}

		public string ToolTip
		{
			get
			{
				if (_toolTip == null)
					return string.Empty;

				return _toolTip;
			}
			set
			{
				_toolTip = value;
			}
		}

		public virtual string Text
		{
			get
			{
				// Radio and check fields take DefaultText here. Other fields show the stored
				// value's string, and the setter stores the string itself.
				if (_value == null || this is PdfRadioCheckBase)
					return DefaultText;
				else
					return _value.ToString();
			}
			set
			{
				_value = value;
			}
		}

		public virtual string DefaultText
		{
			get
			{
				if (_defaultValue == null || this is PdfRadioCheckBase)
					return string.Empty;
				else
					return _defaultValue.ToString();
			}
			set
			{
				_defaultValue = value;
			}
		}

		#endregion

		#region Internal Properties
		internal abstract PdfFieldType FieldType
		{
			get;
		}

		internal bool IsRadio
		{
			// True only for a radio button whose checkmark resolves to Circle, which is the
			// default for radio buttons.
			get { return this is PdfRadioButton && ((PdfRadioButton)this).CheckmarkType == CheckmarkType.Circle; }
		}
		#endregion
	}
}
