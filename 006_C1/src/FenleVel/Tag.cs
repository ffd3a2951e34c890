using System;
using System.Windows.Forms;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Globalization;

namespace C1.FenleVel
{
	#region Tag

	/// <summary>
	/// Defines a user variable with <see cref="Name">name</see>, <see cref="Value">value</see> and some other attributes.
	/// </summary>
	[TypeConverter(typeof(Tag.TagConverter))]
	public class Tag : TagBase
	{
		/// <summary>
		/// These flags are bits of _flags; only ShowInDialog is set by default.
		/// </summary>
		internal const byte c_flgShowInDialog = 0x01;
		internal const byte c_flgCalculated = 0x02;
		internal const byte c_flgNotSerializeValue = 0x04;

		internal const byte c_DefFlags = c_flgShowInDialog;

		internal Tag()
		{
		}

		/// <summary>
		/// Creates instance of <b>Tag</b> class and sets its <see cref="Name">name</see> and <see cref="Value">value</see>.
		/// </summary>
		/// <param name="name"><see cref="Name">Name</see> of the tag.</param>
		/// <param name="value"><see cref="Value">Value</see> of the tag.</param>
		public Tag(string name, object value)
			: this(name, value, null)
		{
		}

		/// <summary>
		/// Creates instance of <b>Tag</b> class and sets its <see cref="Name">name</see>.
		/// </summary>
		/// <param name="name"><see cref="Name">Name</see> of the tag.</param>
		public Tag(string name)
			: this(name, null, null)
		{
		}

		/// <summary>
		/// Creates instance of <b>Tag</b> class and sets its <see cref="Name">name</see>, <see cref="Value">value</see> and types.
		/// </summary>
		/// <param name="name"><see cref="Name">Name</see> of the tag.</param>
		/// <param name="value"><see cref="Value">Value</see> of the tag.</param>
		/// <param name="type"><see cref="Type">Type</see> of the tag.</param>
		public Tag(string name, object value, Type type)
		{
			Name = name;
			_value = value;
			_type = type;
		}

		// data
		[XmlAttribute("Flags"), DefaultValue(c_DefFlags)]
		private byte _flags = c_DefFlags;
		[Serialization.C1TypeSerialization(Serialization.C1TypeSerializationEnum.Default)]
		[Serialization.C1IgnoreDeserializeError]
		[XmlElement("Value"), Serialization.C1CheckSerializable]
		private object _value;
		[XmlAttribute("Description")]
		private string _description;
		private Type _type;
		[Serialization.C1TypeSerialization(Serialization.C1TypeSerializationEnum.Default)]
		[Serialization.C1IgnoreDeserializeError]
		[XmlElement("InputParams"), Serialization.C1CheckSerializable]
		private TagInputParams _inputParams;

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeValue()
		{
			// Null values are never written; SerializeValue can also suppress writing a non-null
			// value.
			return _value != null && SerializeValue;
		}

		[XmlAttribute("Type")]
		private string SerializeType
		{
			get { return _type != null ? Serialization.Serializer.GetAssemblyQualifiedTypeName(_type) : null; }
			// On load the type is looked up by its assembly-qualified name; whether a name that
			// cannot be resolved gives null depends on Utils.FindType.
			set { _type = Utils.FindType(value); }
		}

		/// <summary>
		/// Gets or sets the information about the input controls used for getting tag values by user.
		/// </summary>
		/// <value>The input params.</value>
		[Browsable(false)]
		public TagInputParams InputParams
		{
			get { return _inputParams; }
			set { _inputParams = value; }
		}

		/// <summary>
		/// Sets the name.
		/// </summary>
		/// <param name="newName">The new name.</param>
		protected override void SetName(string newName)
		{
			// Null and empty names are both rejected before the base setter runs.
			if (newName == null || newName.Length == 0)
				throw new Exception(Strings.Tag.Errors.Name);
			base.SetName(newName);
		}

		public override void AssignFrom(NamedCollectionItem source)
		{
			Tag t = source as Tag;
			if (t != null)
			{
				_value = t._value;
				_description = t._description;
				_flags = t._flags;
				_type = t._type;
				// Input parameters are cloned so that both tags do not share one mutable instance;
				// _value and _type are copied by reference.
				_inputParams = t._inputParams == null ? null : t._inputParams.Clone();
			}
		}

		/// <summary>
		/// Indicates whether it is necessary to serialize the tag value during saving the <see cref="C1PrintDocument">document</see>.
		/// </summary>
		public bool SerializeValue
		{
			get { return !Utils.GetFlag(_flags, c_flgNotSerializeValue); }
			// The flag is stored inverted, so the default with the bit clear means the value is
			// serialized.
			set { Utils.SetFlag(ref _flags, c_flgNotSerializeValue, !value); }
		}

		/// <summary>
		/// Indicates whether the tag should be shown in the list box with tags when generating the report.
		/// </summary>
		public bool ShowInDialog
		{
			get { return Utils.GetFlag(_flags, c_flgShowInDialog); }
			set { Utils.SetFlag(ref _flags, c_flgShowInDialog, value); }
		}

		/// <summary>
		/// Indicates that the <see cref="Value">tag value</see> is the script expression which should be calculated.
		/// </summary>
		public bool Calculated
		{
			get { return Utils.GetFlag(_flags, c_flgCalculated); }
			set { Utils.SetFlag(ref _flags, c_flgCalculated, value); }
		}

		/// <summary>
		/// Represents the information about the tag. This property is used for the labels next to input controls.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Type of the tag variable. Setting of this property is necessary only for <b>string</b> type (to define max length if this type) or for empty tag variables when value is not set yet.
		/// </summary>
		[Browsable(false)]
		public Type Type
		{
			get { return _type; }
			set { _type = value; }
		}

		/// <summary>
		/// Value of the tag variable.
		/// </summary>
		[TypeConverter(typeof(TagValueConverter))]
		public override object Value
		{
			get { return _value; }
			set { _value = value; }
		}

		// input params for specific types
		internal static readonly TagStringInputParams s_DefCharInputParams = new TagStringInputParams(1);

		/// <summary>
		/// Plain strings get no practical length cap, while a new TagStringInputParams defaults to
		/// 32767.
		/// </summary>
		internal static readonly TagStringInputParams s_DefStringInputParams = new TagStringInputParams(int.MaxValue);

		internal static readonly TagBoolInputParams s_DefBoolInputParams = new TagBoolInputParams();

		internal static readonly TagDateTimeInputParams s_DefDateTimeInputParams = 
			new TagDateTimeInputParams(DateTime.MinValue, DateTime.MaxValue, TagDateTimeInputParams.c_DefFormat, null);

		internal static readonly Dictionary<Type, TagNumericInputParams> s_DefNumericInputParams = 
			new Dictionary<Type, TagNumericInputParams>();
		
		static Tag()
		{
			// Integer types use step 1 with 0 decimals; each range is the type's own range,
			// converted to decimal.
			s_DefNumericInputParams.Add(typeof(byte),    new TagNumericInputParams((decimal)byte.MinValue,   (decimal)byte.MaxValue,   new decimal(1), 0));
			s_DefNumericInputParams.Add(typeof(sbyte),   new TagNumericInputParams((decimal)sbyte.MinValue,  (decimal)sbyte.MaxValue,  new decimal(1), 0));
			s_DefNumericInputParams.Add(typeof(short),   new TagNumericInputParams((decimal)short.MinValue,  (decimal)short.MaxValue,  new decimal(1), 0));
			s_DefNumericInputParams.Add(typeof(ushort),  new TagNumericInputParams((decimal)ushort.MinValue, (decimal)ushort.MaxValue, new decimal(1), 0));
			s_DefNumericInputParams.Add(typeof(int),     new TagNumericInputParams((decimal)int.MinValue,    (decimal)int.MaxValue,    new decimal(1), 0));
			s_DefNumericInputParams.Add(typeof(uint),    new TagNumericInputParams((decimal)uint.MinValue,   (decimal)uint.MaxValue,   new decimal(1), 0));
			s_DefNumericInputParams.Add(typeof(long),    new TagNumericInputParams((decimal)long.MinValue,   (decimal)long.MaxValue,   new decimal(1), 0));
			s_DefNumericInputParams.Add(typeof(ulong),   new TagNumericInputParams((decimal)ulong.MinValue,  (decimal)ulong.MaxValue,  new decimal(1), 0));

			// Floating types take the full decimal range; new decimal(1,0,0,false,3) is 0.001, so
			// the step and the decimal places match (0.001 with 3, 0.0001 with 4, 0.00001 with 5).
			s_DefNumericInputParams.Add(typeof(float),   new TagNumericInputParams(decimal.MinValue, decimal.MaxValue, new decimal(1, 0, 0, false, 3), 3));
			s_DefNumericInputParams.Add(typeof(double),  new TagNumericInputParams(decimal.MinValue, decimal.MaxValue, new decimal(1, 0, 0, false, 4), 4));
			s_DefNumericInputParams.Add(typeof(decimal), new TagNumericInputParams(decimal.MinValue, decimal.MaxValue, new decimal(1, 0, 0, false, 5), 5));
		}

		/// <summary>
		/// Returns information about controls for data input.
		/// </summary>
		/// <returns></returns>
		internal TagInputParams GetInputParams()
		{
			if (_inputParams != null)
			{
				return _inputParams;
			}
			// An explicit Type takes precedence over the runtime type of the value; with neither
			// set, the result is null.
			Type t = _type;
			if (t == null && _value != null)
			{
				t = _value.GetType();
				// A type inferred from the value is widened to long or decimal, so any integer
				// value gets the long range and any floating value gets decimal with 5 places; an
				// explicitly set Type still selects its own entry.
				if (t == typeof(byte) || t == typeof(sbyte) ||
					t == typeof(short) || t == typeof(ushort) ||
					t == typeof(int) || t == typeof(uint) ||
					t == typeof(long) || t == typeof(ulong))
				{
					t = typeof(long);
				}
				else if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
				{
					t = typeof(decimal);
				}
			}
			if (t == typeof(string))
			{
				return s_DefStringInputParams;
			}
			if (t == typeof(char))
			{
				return s_DefCharInputParams;
			}
			if (t == typeof(bool))
			{
				return s_DefBoolInputParams;
			}
			if (t == typeof(DateTime))
			{
				return s_DefDateTimeInputParams;
			}
			if (t != null && s_DefNumericInputParams.ContainsKey(t))
			{
				return s_DefNumericInputParams[t];
			}
			// Types with no default parameters, for example enums or custom classes, get null
			// here.
			return null;
		}

		internal override bool GetValue(Scripting.IScriptContext context, out object value, 
			out Scripting.DependenciesEnum dependencies)
		{
			string strValue = _value as string;
			// Only a non-empty string value with Calculated set is evaluated as a script;
			// everything else is returned as stored.
			if (string.IsNullOrEmpty(strValue) || !Calculated)
			{
				value = _value;
				dependencies = Scripting.DependenciesEnum.None;
				return true;
			}
			var document = Document;
			if (document == null)
			{
				value = null;
				dependencies = Scripting.DependenciesEnum.None;
				return false;
			}
			// The script is evaluated against the document, and the engine's result and dependency
			// flags are passed through unchanged.
			return Document.ScriptEngine.Calculate(strValue, document, out value, out dependencies);
		}

		internal string LabelText
		{
			get
			{
				// The label falls back to the tag name when no description is set.
				return !string.IsNullOrEmpty(_description) ? _description : Name;
			}
		}

		public class TagConverter : TypeConverter
		{
			/// <summary>
			/// Determines if the conversion is possible
			/// </summary>
			/// <param name="context"></param>
			/// <param name="type"></param>
			/// <returns></returns>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
			{
				// Designer code serialization builds the tag through the (name, value)
				// constructor; conversion to string is refused.
				if (type == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) 
				{
					return true;
				}
				if (type == typeof(string))
				{
					return false;
				}
				return base.CanConvertTo (context, type);
			}
		
			/// <summary>
			/// Performs the conversion
			/// </summary>
			/// <param name="context"></param>
			/// <param name="culture"></param>
			/// <param name="value"></param>
			/// <param name="type"></param>
			/// <returns></returns>
			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type type)
			{
				if (type == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				{
					// Only Name and Value are emitted, so flags, description, type and input
					// params are not carried by this descriptor.
					ConstructorInfo ci = typeof(Tag).GetConstructor(new Type[] {typeof(string), typeof(object)});
					if (ci != null)
					{
						Tag t = (Tag)value;
						return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci, new object[] {t.Name, t.Value});
					}
				}
				return base.ConvertTo(context, culture, value, type);
			}
		}

		public class TagValueConverter : StringConverter
		{
			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				// An empty string entered in the property grid becomes a null value, not an empty
				// string.
				if(value is string && ((string)value).Length == 0)
				{
					return null;
				}
				return base.ConvertFrom (context, culture, value);
			}
		}
	}

	#endregion
}
