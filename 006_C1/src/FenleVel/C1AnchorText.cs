using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents text anchor, that designed to hightlight position on page.
	/// </summary>
	public class C1AnchorText : C1Anchor
	{
		/// <summary>
		/// Specifies position of a character in text, which is highlighted.
		/// </summary>
		[XmlAttribute("Position")]
		private int _position;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1AnchorText"/> class.
		/// </summary>
		public C1AnchorText()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1AnchorText"/> class.
		/// </summary>
		public C1AnchorText(string name) : base(name)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1AnchorText"/> class.
		/// </summary>
		public C1AnchorText(string name, string description) : base(name, description)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1AnchorText"/> class.
		/// </summary>
		public C1AnchorText(string name, string description, object userData) : base(name, description, userData)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1AnchorText"/> class.
		/// </summary>
		public C1AnchorText(string name, int position) : base(name)
		{
			// Position stays 0 in the constructors that do not take it.
			_position = position;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1AnchorText"/> class.
		/// </summary>
		public C1AnchorText(string name, string description, int position) : base(name, description)
		{
			_position = position;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1AnchorText"/> class.
		/// </summary>
		public C1AnchorText(string name, string description, object userData, int position) : base(name, description, userData)
		{
			_position = position;
		}

		/// <summary>
		/// Gets the position in text, which is anchored.
		/// </summary>
		public int Position
		{
			// Read-only: only the constructors assign _position.
			get
			{
				return _position;
			}
		}
	}
}
