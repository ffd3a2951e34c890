using System;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;

using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a hyperlink.
	/// </summary>
	[C1ClassSerialization(true)]
	public class C1Hyperlink : ICloneable
	{
		internal const C1HyperlinkStateEnum	c_DefState = C1HyperlinkStateEnum.Normal;
		/// <summary>
		/// Differs from the link target delimiter '\x2', so a nested link target tag stays one
		/// field when the hyperlink tag is split.
		/// </summary>
		internal const char c_Delimiter = '\x1';

		/// <summary>
		/// Specifies hyperlinks status text.
		/// </summary>
		[XmlAttribute("StatusText")]
		private string _statusText;

		/// <summary>
		/// Specifies object, containing information which is defines hyperlinks behavior.
		/// </summary>
		[XmlElement("LinkTarget")]
		private C1LinkTarget _linkTarget;

		/// <summary>
		/// Specifies object, associated with hyperlink.
		/// </summary>
		[XmlElement("UserData")]
		[C1CheckSerializable]
		[C1TypeSerializationAttribute(C1TypeSerializationEnum.Default)]
		[C1IgnoreDeserializeError]
		private object _userData;

		/// <summary>
		/// State of the hyperlink.
		/// </summary>
		[DefaultValue(C1HyperlinkStateEnum.Normal)]
		[XmlAttribute("State")]
		private C1HyperlinkStateEnum _state;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Hyperlink"/> class.
		/// </summary>
		public C1Hyperlink()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Hyperlink"/> class.
		/// </summary>
		public C1Hyperlink(RenderObject renderObject)
		{
			_linkTarget = new C1LinkTargetDocumentLocation(renderObject);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Hyperlink"/> class.
		/// </summary>
		public C1Hyperlink(ParagraphObject paragraphObject)
		{
			_linkTarget = new C1LinkTargetDocumentLocation(paragraphObject);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Hyperlink"/> class.
		/// </summary>
		public C1Hyperlink(C1LinkTarget linkTarget)
		{
			_linkTarget = linkTarget;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Hyperlink"/> class.
		/// </summary>
		public C1Hyperlink(C1LinkTarget linkTarget, string statusText)
		{
			_linkTarget = linkTarget;
			_statusText = statusText;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Hyperlink"/> class.
		/// </summary>
		public C1Hyperlink(C1LinkTarget linkTarget, string statusText, object userData)
		{
			_linkTarget = linkTarget;
			_statusText = statusText;
			_userData = userData;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Hyperlink"/> class.
		/// </summary>
		public C1Hyperlink(string anchorName)
		{
			_linkTarget = new C1LinkTargetAnchor(anchorName);
		}

		/// <summary>
		/// Assigns different hyperlink to the current object.
		/// </summary>
		public void AssignFrom(C1Hyperlink source)
		{
			// References are copied, so the source and this hyperlink share one LinkTarget and one
			// UserData instance.
			_statusText = source._statusText;
			_linkTarget = source._linkTarget;
			_userData = source._userData;
			_state = source._state;
		}

		/// <summary>
		/// Clones hyperlink.
		/// </summary>
		public C1Hyperlink Clone()
		{
			// Shallow: the clone shares LinkTarget and UserData with this hyperlink.
			C1Hyperlink hyperlink = new C1Hyperlink();
			hyperlink.AssignFrom(this);
			return hyperlink;
		}

		/// <summary>
		/// Gets or sets a string for hyperlink to display in the status bar.
		/// </summary>
		public string StatusText
		{
			get
			{
				if (_statusText != null)
					return _statusText;
				return String.Empty;
			}
			set
			{
				_statusText = value;
			}
		}

		/// <summary>
		/// Gets or sets a link target information.
		/// </summary>
		public C1LinkTarget LinkTarget
		{
			get
			{
				return _linkTarget;
			}
			set
			{
				_linkTarget = value;
			}
		}

		/// <summary>
		/// Gets or sets an object associated with the hyperlink.
		/// </summary>
		public object UserData
		{
			get
			{
				return _userData;
			}
			set
			{
				_userData = value;
			}
		}

		/// <summary>
		/// Gets or sets state of the hyperlink.
		/// </summary>
		public C1HyperlinkStateEnum State
		{
			get
			{
				return _state;
			}
			set
			{
				_state = value;
			}
		}

		// ICloneable
		object ICloneable.Clone()
		{
			return Clone();
		}

        #region Implementation

		// Appends to the string builder the text field.
		private void AppendField(StringBuilder sb, string text)
		{
			if (text != null)
				sb.Append(text);
			// Every field, including the last, ends with the delimiter, so four fields split into
			// five items.
			sb.Append(c_Delimiter);
		}

		// Converts the hyperlink information to the metafile tag.
		internal string ToMetafileTag()
		{
			// Format: StatusText, UserData, State, LinkTarget
			StringBuilder sb = new StringBuilder();
			AppendField(sb, StatusText);
			// Only the text of UserData is kept; FromMetafileTag brings it back as a string, and
			// an empty text comes back as null.
			AppendField(sb, _userData == null ? String.Empty : _userData.ToString());
			// State is stored as its integer value; FromMetafileTag reads it with Int32.Parse,
			// which throws on non-numeric text.
			AppendField(sb, ((int)_state).ToString());
			AppendField(sb, _linkTarget == null ? String.Empty : _linkTarget.ToMetafileTag());
			return sb.ToString();
		}

		// Converts the metafile tag to the hyperlink information.
		internal static C1Hyperlink FromMetafileTag(string tag)
		{
			//Format: StatusText, UserData, State, LinkTarget
			string[] items = tag.Split(c_Delimiter);
			// A tag with fewer than four items yields null; a tag written by ToMetafileTag splits
			// into five, the last one empty.
			if (items.Length < 4)
				return null;
			C1Hyperlink link = new C1Hyperlink();
			// A null status text was written as empty, so it reads back as an empty string.
			link._statusText = items[0];
			link._userData = items[1].Length == 0 ? null : items[1];
			link._state = (C1HyperlinkStateEnum)(Int32.Parse(items[2]));
			link._linkTarget = items[3].Length == 0 ? null : C1LinkTarget.FromMetafileTag(items[3]);
			return link;
		}

		// Gets the url string for hyperlink as it will be in PDF.
		public string PdfURL
		{
			get
			{
				// Null when there is no target, whereas a target's PdfURL returns an empty string
				// by default.
				if (_linkTarget != null)
					return _linkTarget.PdfURL;
				return null;
			}
		}
        #endregion
    }

}
