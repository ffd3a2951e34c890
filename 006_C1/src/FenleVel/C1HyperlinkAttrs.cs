using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;

namespace C1.FenleVel
{
	/// <summary>
	/// Base class of the display attributes of a hyperlink in one of its states (normal, visited,
	/// hover, active).
	/// </summary>
	[Serializable]
	public abstract class C1HyperlinkAttrs
	{
	}

	/// <summary>
	/// Display attributes of a hyperlink text: text and background colours and underline.
	/// </summary>
	[Serializable]
	public class C1HyperlinkTextAttrs : C1HyperlinkAttrs
	{
		[XmlAttribute("BackColor")]
		private Color _backColor;
		[XmlAttribute("ForeColor")]
		private Color _foreColor;
		[XmlAttribute("Underline")]
		private bool _underline;

		internal C1HyperlinkTextAttrs()
		{
		}

		/// <summary>
		/// Initializes a new instance of the C1HyperlinkTextAttrs class.
		/// </summary>
		public C1HyperlinkTextAttrs(Color backColor, Color foreColor, bool underline)
		{
			_backColor = backColor;
			_foreColor = foreColor;
			_underline = underline;
		}

		/// <summary>
		/// Gets the background colour of the hyperlink text.
		/// </summary>
		public Color BackColor
		{
			get { return _backColor; }
		}

		/// <summary>
		/// Gets the colour of the hyperlink text.
		/// </summary>
		public Color ForeColor
		{
			get { return _foreColor; }
		}

		/// <summary>
		/// Gets whether the hyperlink text is underlined.
		/// </summary>
		public bool Underline
		{
			get { return _underline; }
		}

		/// <summary>
		/// Gets the default attributes of a hyperlink: blue underlined text.
		/// </summary>
		public static C1HyperlinkTextAttrs NormalDefault
		{
			get { return new C1HyperlinkTextAttrs(Colors.Transparent, Colors.Blue, true); }
		}

		/// <summary>
		/// Gets the default attributes of a visited hyperlink: purple underlined text.
		/// </summary>
		public static C1HyperlinkTextAttrs VisitedDefault
		{
			get { return new C1HyperlinkTextAttrs(Colors.Transparent, Colors.Purple, true); }
		}

		/// <summary>
		/// Gets the default attributes of a hyperlink under the mouse: red underlined text.
		/// </summary>
		public static C1HyperlinkTextAttrs HoverDefault
		{
			get { return new C1HyperlinkTextAttrs(Colors.Transparent, Colors.Red, true); }
		}

		public override bool Equals(object obj)
		{
			C1HyperlinkTextAttrs other = obj as C1HyperlinkTextAttrs;
			return other != null && other._backColor == _backColor && other._foreColor == _foreColor && other._underline == _underline;
		}

		public override int GetHashCode()
		{
			return _backColor.GetHashCode() ^ _foreColor.GetHashCode() ^ (_underline ? 1 : 0);
		}
	}
}
