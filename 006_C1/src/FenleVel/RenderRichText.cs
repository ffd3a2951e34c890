/*
 * Holds RTF content for a printable render object and normalizes each assigned or loaded RTF by
 * passing it through a temporary C1RichText made by CreateC1RichText. The Rtf setter, SerializeRtf
 * and both Load paths store that control's GetRtf output and TextLength together, so _rtf and
 * _textLength change as a pair. AssignFrom copies both, plus _detectUrls. DetectUrls and the
 * document's compatibility options configure each temporary control, so DetectUrls must be set
 * before the RTF is assigned or loaded to affect that conversion.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using C1.FenleVel;
using System.Xml.Serialization;
using scg = System.Collections.Generic;
using C1.FenleVel.Serialization;
using System.IO;

namespace C1.FenleVel
{
    /// <summary>
    /// Renders RTF text.
    /// </summary>
    public class RenderRichText : RenderObject, IRichRenderTextObject
    {

        /// <summary>
        /// Normalized RTF as returned by GetRtf; null until assigned or loaded, which Rtf reports
        /// as an empty string and HasRtf as false.
        /// </summary>
        private string _rtf;
        [DefaultValue(false)]
        [XmlAttribute("DetectUrls")]
        private bool _detectUrls;

        /// <summary>
        /// Plain-text character count reported by the normalizing control, not the length of the
        /// RTF markup; zero until RTF is set.
        /// </summary>
        private int _textLength;


        #region Ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="RenderRichText"/> class.
        /// </summary>
        public RenderRichText()
            : this((C1PrintDocument)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderRichText"/> class.
        /// </summary>
        /// <param name="rtf">RTF-text.</param>
        /// <param name="style"><see cref="Style"/>.</param>
        public RenderRichText(string rtf, Style style)
            : this(null, rtf, style)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderRichText"/> class.
        /// </summary>
        /// <param name="rtf">RTF-text.</param>
        public RenderRichText(string rtf)
            : this(null, rtf)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderRichText(C1PrintDocument document)
            : base(document)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderRichText(C1PrintDocument document, string rtf, Style style)
            : this(document)
        {
            // Goes through the Rtf setter, so the text is wrapped if needed and normalized; a null
            // rtf fails there at value.Length.
            this.Rtf = rtf;
            if (style != null)
            {
                // Only non-inherited values of the given style are copied; a null style keeps the
                // object's own style.
                this.Style.AssignNonInheritedFrom(style);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderRichText(C1PrintDocument document, string rtf)
            : this(document, rtf, null)
        {
        }

        #endregion

        #region Serialization
        [XmlElement("Rtf")]
        [C1TypeSerialization(C1TypeSerializationEnum.None)]
        private string SerializeRtf
        {
            get { return _rtf; }
            // Used by XML deserialization; unlike the Rtf setter it does not wrap the value, but
            // it still normalizes it and refreshes the text length.
            set
            {
                // The temporary control is disposed as soon as the RTF and length have been read
                // back.
                using (C1RichText rtb = this.CreateC1RichText())
                {
                    rtb.SetRtf(value);
                    _rtf = rtb.GetRtf();
                    _textLength = rtb.TextLength;
                }
            }
        }

        #endregion

        #region ** overrides

        /// <summary>
        /// Gets the default flags.
        /// </summary>
        /// <returns>Flags.</returns>
        protected override int GetDefaultFlags()
        {
            // Keeps every base flag and sets the lowest bit as well.
            return base.GetDefaultFlags() | 1;
        }


        protected override SplitBehaviorEnum GetDefaultSplitVertBehavior()
        {
            // Layout may split this object vertically when it does not fit, rather than keeping it
            // whole.
            return SplitBehaviorEnum.SplitIfNeeded;
        }

        protected override Unit GetDefaultWidth()
        {
            // Without an explicit width the object spans its parent's width.
            return new Unit(LengthRef.Predefined.ParentWidth);
        }

        protected override void SetWidth(Unit value)
        {
            // Auto width is refused with an exception; the default ParentWidth passes this check.
            if (value.IsAuto)
                throw new Exception(Strings.RenderRichText.Errors.AutoWidthIsNotSupported);

            base.SetWidth(value);
        }

        public override void AssignFrom(RenderObject source, bool assignDataBinding,
            bool assignChildren, bool assignAnchors, bool assignHyperlink, bool assignName,
            bool assignStyle)
        {
            base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
            // Only a RenderRichText source supplies RTF, length and URL flag, copied directly
            // without normalizing again; any other source leaves these fields unchanged.
            RenderRichText si = source as RenderRichText;
            if (si != null)
            {
                _rtf = si._rtf;
                _detectUrls = si._detectUrls;
                _textLength = si._textLength;
            }
        }
        #endregion

        #region ** object model

        /// <summary>
        /// Loads the RTF from given file.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public void Load(string fileName)
        {
            // Defaults to the RichText stream type; the stream overload does the same.
            Load(fileName, System.Windows.Forms.RichTextBoxStreamType.RichText);
        }

        /// <summary>
        /// Loads the RTF from given file.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="streamType">File stream type.</param>
        public void Load(string fileName, System.Windows.Forms.RichTextBoxStreamType streamType)
        {
            using (C1RichText tf = this.CreateC1RichText())
            {
                tf.Load(fileName, streamType);
                // Loaded content replaces the stored RTF and length without the wrapping that the
                // Rtf setter applies.
                _rtf = tf.GetRtf();
                _textLength = tf.TextLength;
            }
        }

        /// <summary>
        /// Loads the RTF from given file.
        /// </summary>
        /// <param name="stream">File stream.</param>
        public void Load(System.IO.Stream stream)
        {
            Load(stream, System.Windows.Forms.RichTextBoxStreamType.RichText);
        }

        /// <summary>
        /// Loads the RTF from given file.
        /// </summary>
        /// <param name="stream">File stream.</param>
        /// <param name="streamType">File stream type.</param>
        public void Load(System.IO.Stream stream, System.Windows.Forms.RichTextBoxStreamType streamType)
        {
            using (C1RichText tf = this.CreateC1RichText())
            {
                tf.Load(stream, streamType);
                _rtf = tf.GetRtf();
                _textLength = tf.TextLength;
            } 
        }

        /// <summary>
        /// Gets a value indicating whether the object has RTF.
        /// </summary>
        public bool HasRtf
        {
            get 
            {
                return (_rtf != null && _rtf.Length > 0);
            }
        }

        /// <summary>
        /// Gets or sets the RTF text.
        /// </summary>
        public string Rtf
        {
            get
            {
                if (_rtf != null)
                    return _rtf;

                return string.Empty;
            }
            set
            {
                int i = 0;
                // Walks back past trailing characters at or below space. For "{\rtf1 x}\r\n" it
                // stops on '}', so the value is not wrapped; for "" it starts and ends at -1.
                i = value.Length - 1;
                while (i >= 0 && value[i] <= ' ')
                    i--;

                // Input not already a complete RTF group gets wrapped, e.g. "abc" becomes
                // "{\rtf1 abc}"; whitespace-only or empty input is wrapped too, because i ends at
                // -1.
                if (!value.StartsWith(@"{\rtf") || (i < 0) || (value[i] != '}')) value = @"{\rtf1 " + value + "}";

                // Normalizes the possibly wrapped value and records its plain-text length in the
                // same step.
                using (C1RichText tmpTfb = this.CreateC1RichText())
                {
                    tmpTfb.SetRtf(value);
                    _rtf = tmpTfb.GetRtf();
                    _textLength = tmpTfb.TextLength;
                }
            }
        }

        /// <summary>
        /// Only stored here; it takes effect the next time CreateC1RichText builds a control, so
        /// the RTF already held is not reprocessed.
        /// </summary>
        public bool DetectUrls
        {
            get
            {
                return _detectUrls;
            }
            set
            {
                _detectUrls = value;
            }
        }

        
        #endregion

        #region IRichRenderTextObject Members

        
        protected internal override int GetApproximateCountOfFragmentsToProcess()
        {
            // Estimates from the total text length, the last character index reached by the latest
            // fragment, and the number of fragments built so far.
            return Utils.GetApproximateCountOfFragmentsToProcess(this.TextLength, ((RenderRichTextFragment)this.LastFragment).LastCharIndex, this.Fragments.Count);
        }
        internal override RenderFragment InternalBuildFragment()
        {
            RenderRichTextFragment fragment = new RenderRichTextFragment(this as RenderObject);

            // The main fragment starts at the first character of the text.
            fragment.FirstCharIndex = 0;
            fragment.Length = -1;

            base.BuildMainFragmentProcessChildren(fragment);


            return fragment;
        }

        /// <summary>
        /// Forwards to the public HasRtf property.
        /// </summary>
        bool IRichRenderTextObject.HasRtf
        {
            get { return HasRtf; }
        }
        #endregion


        #region CreateC1RichText
        internal C1RichText CreateC1RichText()
        {
            C1RichText txt = new C1RichText();

            // Applies the current DetectUrls value to each new control before any RTF is set or
            // loaded into it.
            txt.DetectUrls = this.DetectUrls;

            if (Document != null)
            {
                // The background is transparent unless the document asks for a white RTF
                // background; without a document the control keeps its default.
                txt.Transparent = !Document.CompatibilityOptions.WhiteRtfBackground;
            }

            return txt;
        }
        #endregion

        /// <summary>
        /// Value recorded by the last Rtf assignment, Load, deserialization or AssignFrom.
        /// </summary>
        public int TextLength
        {
            get { return _textLength; }
        }
    }
}
