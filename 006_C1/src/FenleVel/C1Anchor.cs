using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents anchor.
	/// </summary>
	[C1ClassSerialization(true)]
	public class C1Anchor
	{
		/// <summary>
		/// Specifies anchor name.
		/// </summary>
		[XmlAttribute("Name")]
		private string _name;

		/// <summary>
		/// Specifies anchor description.
		/// </summary>
		[XmlAttribute("Description")]
		private string _description;

		/// <summary>
		/// Specifies object, associated with anchor.
		/// </summary>
		[C1CheckSerializable]
		[C1TypeSerializationAttribute(C1TypeSerializationEnum.Default)]
		[XmlElement("UserData")]
		[C1IgnoreDeserializeError]
		private object _userData;

		/// <summary>
		/// Initializes a new class of the <see cref="C1Anchor"/> class.
		/// </summary>
		public C1Anchor()
		{
		}

		/// <summary>
		/// Initializes a new class of the <see cref="C1Anchor"/> class.
		/// </summary>
		public C1Anchor(string name)
		{
			_name = name;
		}

		/// <summary>
		/// Initializes a new class of the <see cref="C1Anchor"/> class.
		/// </summary>
		public C1Anchor(string name, string description)
		{
			_name = name;
			_description = description;
		}

		/// <summary>
		/// Initializes a new class of the <see cref="C1Anchor"/> class.
		/// </summary>
		public C1Anchor(string name, string description, object userData)
		{
			_name = name;
			_description = description;
			// The user data object is stored by reference.
			_userData = userData;
		}

		/// <summary>
		/// Gets the name of the anchor.
		/// </summary>
		public string Name
		{
			get
			{
				// Name never returns null; an unnamed anchor reads as an empty string, which
				// FindByName relies on when comparing.
				if (_name != null)
					return _name;
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the description of the anchor.
		/// </summary>
		public string Description
		{
			get
			{
				if (_description != null)
					return _description;
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the object associated with anchor.
		/// </summary>
		public object UserData
		{
			get
			{
				// Unlike Name and Description, this may be null.
				return _userData;
			}
		}
	}
}
