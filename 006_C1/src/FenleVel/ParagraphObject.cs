using System;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.DataBinding;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// The base class of the items of the content of a <see cref="RenderParagraph"/>: runs of text
	/// (<see cref="ParagraphText"/>) and inline images (<see cref="ParagraphImage"/>). Each item
	/// has its own style, inheriting the ambient properties (font, text color...) of the
	/// paragraph, and can be a hyperlink or the target of one.
	/// </summary>
	[C1ClassSerialization(true)]
	public abstract class ParagraphObject : IStyleOwner, IOwnedCollectionItem, IDocumentLocation, ICloneable
	{
		/// <summary>
		/// Gives the script expressions of a paragraph item the context they are evaluated in:
		/// the fragment (or object) that shows the paragraph, and the item's own hyperlink.
		/// </summary>
		internal class ScriptContext : IScriptContext
		{
			private ParagraphObject _paragraphObject;
			private IScriptContext _context;

			public ScriptContext(ParagraphObject paragraphObject, IScriptContext context)
			{
				_paragraphObject = paragraphObject;
				_context = context;
			}

			/// <summary>
			/// Gets the context of the paragraph (a fragment or a render object).
			/// </summary>
			public IScriptContext Context
			{
				get { return _context; }
			}

			public C1PrintDocument Document
			{
				get { return _context.Document; }
			}

			public bool SubstituteDependedValues
			{
				get { return _context.SubstituteDependedValues; }
			}

			public C1Page Page
			{
				get { return _context.Page; }
			}

			public C1DataBinding GetActiveDataBinding()
			{
				return _context.GetActiveDataBinding();
			}

			public C1Hyperlink Hyperlink
			{
				get { return _paragraphObject.Hyperlink != null ? _paragraphObject.Hyperlink : _context.Hyperlink; }
			}
		}

		[XmlElement("Style")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1ReferenceDest]
		private Style _style;

		[XmlElement("Hyperlink")]
		private C1Hyperlink _hyperlink;

		private ParagraphObjectCollection _owner;
		private CalculatedValuesHashtable _calculatedValues;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the paragraph item.
		/// </summary>
		protected ParagraphObject()
		{
		}

		/// <summary>
		/// Initializes a new paragraph item with a style whose own (not inherited) properties are
		/// copied.
		/// </summary>
		protected ParagraphObject(Style style)
		{
			if (style != null)
				Style.AssignNonInheritedFrom(style);
		}
		#endregion

		#region Serialization
		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeStyle()
		{
			return _style != null && !_style.IsEmpty();
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets the style of the item.
		/// </summary>
		public Style Style
		{
			get
			{
				if (_style == null)
					_style = C1.FenleVel.Style.CreateInlineStyle(this);
				return _style;
			}
		}

		/// <summary>
		/// Gets or sets the hyperlink of the item.
		/// </summary>
		public C1Hyperlink Hyperlink
		{
			get { return _hyperlink; }
			set { _hyperlink = value; }
		}

		/// <summary>
		/// Gets the paragraph that contains the item, or null.
		/// </summary>
		public RenderParagraph Paragraph
		{
			get { return _owner == null ? null : _owner.Owner as RenderParagraph; }
		}

		/// <summary>
		/// Gets the document of the paragraph that contains the item, or null.
		/// </summary>
		public C1PrintDocument Document
		{
			get
			{
				RenderParagraph paragraph = Paragraph;
				return paragraph == null ? null : paragraph.Document;
			}
		}

		/// <summary>
		/// Gets the number of characters the item takes in the text of the paragraph.
		/// </summary>
		public abstract int TextLength { get; }
		#endregion

		#region Internal
		/// <summary>
		/// Gets the calculated values (results of script expressions) of the item.
		/// </summary>
		protected CalculatedValuesHashtable CalculatedValues
		{
			get
			{
				if (_calculatedValues == null)
					_calculatedValues = new CalculatedValuesHashtable();
				return _calculatedValues;
			}
		}

		/// <summary>
		/// Returns true if a calculated value is stored for the key.
		/// </summary>
		protected bool HasCalculatedValue(int propKey)
		{
			return _calculatedValues != null && _calculatedValues.Count > 0 && _calculatedValues.GetPropIndex(propKey) != -1;
		}

		/// <summary>
		/// Gets the stored calculated value of the key; false when there is none.
		/// </summary>
		protected bool GetCalculatedValue(int propKey, out object value)
		{
			int index;
			if (_calculatedValues == null || (index = _calculatedValues.GetPropIndex(propKey)) == -1)
			{
				value = null;
				return false;
			}
			value = _calculatedValues.Values[index];
			return true;
		}

		/// <summary>
		/// Gets the object script expressions of the item are evaluated against: the original
		/// paragraph of a data bound copy, else the paragraph.
		/// </summary>
		internal IScriptContext GetParagraphContext()
		{
			RenderParagraph paragraph = Paragraph;
			if (paragraph == null)
				return null;
			return paragraph.Original == null ? (IScriptContext)paragraph : paragraph.Original;
		}

		/// <summary>
		/// Runs the script expressions of the item; overridden by items with such expressions.
		/// </summary>
		protected virtual void InternalResolveCalculatedValues()
		{
		}

		internal void ResolveCalculatedValues()
		{
			InternalResolveCalculatedValues();
		}

		/// <summary>
		/// Drops the calculated values: all of them, or only those that do not depend on data.
		/// </summary>
		internal void ClearCalculatedValues(bool clearDataBindingDependent)
		{
			if (_style != null)
				_style.ClearCalculatedValues(clearDataBindingDependent);
			if (clearDataBindingDependent)
				_calculatedValues = null;
			else if (_calculatedValues != null)
				_calculatedValues.ClearDataIndependentValues();
		}

		/// <summary>
		/// Evaluates the style expressions of this item into the style of the matching item of a
		/// data bound copy of the paragraph.
		/// </summary>
		internal void ResolveStyles(ParagraphObject dest)
		{
			IScriptContext context = GetParagraphContext();
			if (context == null || _style == null)
				return;
			C1.FenleVel.Style.ResolveStyleProperties(new ScriptContext(this, context), _style, dest.Style);
		}

		/// <summary>
		/// Adds the fonts of the item to the fonts of the document.
		/// </summary>
		internal virtual void GetFonts(C1PrintDocument.UniqueFonts fonts)
		{
			if (_style != null)
				fonts.AddStyle(_style);
		}

		/// <summary>
		/// Gets the index of the first character of the item in the text of the paragraph, or -1.
		/// </summary>
		internal int GetFirstCharIndex()
		{
			if (_owner == null)
				return -1;
			int pos = 0;
			foreach (ParagraphObject po in _owner)
			{
				if (ReferenceEquals(po, this))
					return pos;
				pos += po.TextLength;
			}
			return -1;
		}

		/// <summary>
		/// Finds the fragment of the paragraph that shows the first character of the item.
		/// </summary>
		private RenderParagraphFragment FindFragment(out int charIndex)
		{
			charIndex = GetFirstCharIndex();
			RenderParagraph paragraph = Paragraph;
			if (charIndex < 0 || paragraph == null || !paragraph.HasFragments)
				return null;
			foreach (RenderFragment rf in paragraph.Fragments)
			{
				RenderParagraphFragment pf = rf as RenderParagraphFragment;
				if (pf != null && charIndex >= pf.FirstCharIndex && charIndex < pf.LastCharIndex)
					return pf;
			}
			return null;
		}

		/// <summary>
		/// Copies the style and hyperlink of another item.
		/// </summary>
		protected virtual void AssignFrom(ParagraphObject source)
		{
			if (source._style != null)
				Style.AssignNonInheritedFrom(source._style);
			else
				_style = null;
			_hyperlink = source._hyperlink == null ? null : (C1Hyperlink)source._hyperlink.Clone();
		}

		/// <summary>
		/// Creates a copy of the item.
		/// </summary>
		public ParagraphObject Clone()
		{
			ParagraphObject result = (ParagraphObject)Activator.CreateInstance(GetType(), true);
			result.AssignFrom(this);
			return result;
		}

		/// <summary>
		/// Gets the item this item is a copy of: in a data bound copy of a paragraph, the item at
		/// the same position in the content of the original paragraph; else null.
		/// </summary>
		private ParagraphObject GetOriginal()
		{
			RenderParagraph paragraph = Paragraph;
			if (paragraph == null)
				return null;
			RenderParagraph originalParagraph = paragraph.Original as RenderParagraph;
			if (originalParagraph == null || !originalParagraph.HasContent)
				return null;
			int index = _owner.IndexOf(this);
			if (index < 0 || index >= originalParagraph.Content.Count)
				return null;
			return originalParagraph.Content[index];
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion

		#region IStyleOwner
		Style IStyleOwner.Style
		{
			get { return Style; }
		}

		IStyleOwner IStyleOwner.AmbientParent
		{
			get { return Paragraph; }
		}

		Dictionary IStyleOwner.Dictionary
		{
			get
			{
				C1PrintDocument document = Document;
				return document == null ? null : document.Dictionary;
			}
		}

		EmbeddedFontCollection IStyleOwner.EmbeddedFonts
		{
			get
			{
				C1PrintDocument document = Document;
				return document == null ? null : document.EmbeddedFonts;
			}
		}

		/// <summary>
		/// An item of a data bound copy takes the values (and expressions) of its original's
		/// style, as render objects do.
		/// </summary>
		object IStyleOwner.GetProp(int propKey, IScriptContext context)
		{
			ParagraphObject original = GetOriginal();
			if (original == null || original._style == null)
				return null;
			return original._style.InternalGetPropValue(propKey, context);
		}

		/// <summary>
		/// Ambient properties come from the paragraph.
		/// </summary>
		object IStyleOwner.GetAmbientPropValue(int propKey, IScriptContext context)
		{
			RenderParagraph paragraph = Paragraph;
			if (paragraph == null)
				return null;
			return paragraph.Style.GetPropValueNoDef(propKey, context);
		}

		/// <summary>
		/// Non-ambient properties (borders, back color...) belong to the paragraph itself, so an
		/// item has only those of its own style.
		/// </summary>
		object IStyleOwner.GetNonAmbientPropValue(int propKey, IScriptContext context)
		{
			return null;
		}
		#endregion

		#region IOwnedCollectionItem
		object IOwnedCollectionItem.Owner
		{
			get { return _owner; }
			set { _owner = (ParagraphObjectCollection)value; }
		}
		#endregion

		#region IDocumentLocation
		/// <summary>
		/// The page with the fragment of the paragraph that shows the item.
		/// </summary>
		C1Page IDocumentLocation.Page
		{
			get
			{
				int charIndex;
				RenderParagraphFragment fragment = FindFragment(out charIndex);
				return fragment == null ? null : fragment.PageArea.Page;
			}
		}

		/// <summary>
		/// The rectangle of the first character of the item on its page.
		/// </summary>
		RectangleD IDocumentLocation.Location
		{
			get
			{
				int charIndex;
				RenderParagraphFragment fragment = FindFragment(out charIndex);
				if (fragment == null)
					return RectangleD.Empty;
				RectangleD bounds = fragment.BoundsOnPage;
				RectangleD r = fragment.GetCharRect(charIndex - fragment.FirstCharIndex);
				r.Offset(bounds.Left, bounds.Top);
				return r;
			}
		}

		string IDocumentLocation.Description
		{
			get
			{
				C1Page page = ((IDocumentLocation)this).Page;
				return page == null ? string.Empty : string.Format(Strings.DocumentLocation.ParagraphObject, page.Index);
			}
		}

		UnitTypeEnum IDocumentLocation.LocationUnit
		{
			get { return Document.ResolvedUnit; }
		}

		float IDocumentLocation.LocationDpi
		{
			get { return Document.CreationDpi; }
		}
		#endregion
	}
}
