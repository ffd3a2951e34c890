/*
 * Defines a report field render object that decides, the first time its values are resolved,
 * whether to show a sub report, a picture, a barcode, a check box glyph, RTF or plain text, and
 * caches the outcome in numbered calculated-value slots. InternalResolveCalculatedValues drives
 * the decision: it evaluates the script text, applies duplicate hiding through the original
 * field's last shown value, then tries the Is* helpers in a fixed order, each of which stores its
 * own calculated picture or text. The GetRendered* methods later read those slots, falling back to
 * evaluating Text again or to Text itself. Border style, color, width and slant settings are
 * turned into style border or shape-line properties by RebuildBorderProps.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Xml.Serialization;

using C1.FenleVel.Serialization;
using C1.FenleVel.Scripting;
using C1.FenleVel.DataBinding;
using C1.FenleVel.Import;
using C1.TalleRen;
using C1.TalleRen.Util.ScriptEngine;
using C1.Win.C1BarCode;

#endregion Using directives

namespace C1.FenleVel
{
    /// <summary>
    /// Represents a report field.
    /// </summary>
    [C1ClassSerialization(true)]
    public class RenderField : RenderObject, IRenderTextObject, IRichRenderTextObject
    {

        #region Types

        /// <summary>
        /// Kind of content chosen for the field; it is stored in the c_flgCVContentType
        /// calculated-value slot and read back through ContentType, which yields Empty when nothing
        /// has been stored yet.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal enum ContentTypeEnum
        {
            Empty,
            SubReport,
            Image,
            CheckBox,
            Rtf,
            Text
        }

        #endregion Types

        #region Consts

        /// <summary>
        /// Single-bit masks read and written through GetFlag and SetFlag by the boolean properties
        /// below; each bit is distinct, so the settings combine in one flag word.
        /// </summary>
        internal const int c_flgCalculated = 0x10;
        internal const int c_flgHideDuplicates = 0x20;
        internal const int c_flgRTF = 0x40;
        internal const int c_flgGeneralTextAlignment = 0x80;
        internal const int c_flgCanGrow = 0x100;
        internal const int c_flgCanShrink = 0x200;
        internal const int c_flgDetectUrls = 0x400;
        internal const int c_flgHidePicture = 0x800;

        /// <summary>
        /// Defaults that match the DefaultValue attributes declared on the corresponding fields
        /// below.
        /// </summary>
        internal const LineSlantEnum c_DefLineSlant = LineSlantEnum.NoLine;
        internal const CheckBoxEnum c_DefCheckBox = CheckBoxEnum.NoCheckBox;
        internal const C1.TalleRen.BarCodeEnum c_DefBarCodeType = C1.TalleRen.BarCodeEnum.None;
        internal const C1.TalleRen.AnchorEnum c_DefAnchor = AnchorEnum.Top;

        /// <summary>
        /// Slot indices, not bit masks, passed to GetCalculatedValue, SetCalculatedValue and
        /// HasCalculatedValue: 0 holds the rendered text, 1 the picture, 2 the content type and 4
        /// the raw calculated value.
        /// </summary>
        internal const int c_flgCVText = 0;
        internal const int c_flgCVPicture = 1;
        internal const int c_flgCVContentType = 2;
        internal const int c_flgCVRichTextPlainLength = 3;
        internal const int c_flgCVValue = 4;

        /// <summary>
        /// Glyph strings that IsCheckBox stores as the field's calculated text;
        /// InternalResolvingFinished reports check box text under the WingDings font name and
        /// character set captured in the static constructor.
        /// </summary>
        internal const string CHKSTR_CHECKED = "\xF0FE";
        internal const string CHKSTR_CROSSED = "\xF0FD";
        internal const string CHKSTR_UNCHECKED = "\xF0A8";
        internal const string CHKSTR_RADIOON = "\xF0A4";
        internal const string CHKSTR_RADIOOFF = "\xF0A1";
        
        #endregion Consts

        #region Fields

        /// <summary>
        /// Filled once by the static constructor and passed to HandleFont when the content is a
        /// check box.
        /// </summary>
        internal static string s_WingDingsFontName;
        internal static byte s_WingDingsFontCharSet;

        /// <summary>
        /// Two-operand maximum and minimum operators that GetActualHeight uses to build the grow
        /// and shrink height expressions.
        /// </summary>
        private static LengthExp.OpFunction s_Max;
        private static LengthExp.OpFunction s_Min;

        [XmlAttribute("Text")]
        private string _text;

        [C1TypeSerialization(C1TypeSerializationEnum.None)]
        [XmlElement("TabPositions")]
        private TabPositionCollection _tabPositions;

        /// <summary>
        /// Holds either an Image or a string naming an image file or a script; the two serializable
        /// wrapper properties below split it by type.
        /// </summary>
        private object _picture;
        [XmlAttribute("Format")]
        private string _format;

        [DefaultValue(LineSlantEnum.NoLine)]
        [XmlAttribute("LineSlant")]
        private LineSlantEnum _lineSlant;
        
        [XmlAttribute("CheckBox")]
        [DefaultValue(CheckBoxEnum.NoCheckBox)]
        private CheckBoxEnum _checkBox;

        [XmlAttribute("BarCodeType")]
        [DefaultValue(C1.TalleRen.BarCodeEnum.None)]
        private C1.TalleRen.BarCodeEnum _barCodeType;

        [XmlAttribute("Anchor")]
        [DefaultValue(AnchorEnum.Top)]
        private AnchorEnum _anchor;

        [XmlAttribute("BorderStyle")]
        [DefaultValue(BorderStyleEnum.Transparent)]
        private BorderStyleEnum _borderStyle;

        [DefaultValue(typeof(System.Windows.Media.Color), "Black")]
        [XmlAttribute("BorderColor")]
        private System.Windows.Media.Color _borderColor = System.Windows.Media.Colors.Black;

        /// <summary>
        /// Zero or a negative value makes RebuildBorderProps fall back to a default width.
        /// </summary>
        [XmlAttribute("LineWidth")]
        [DefaultValue(0d)]
        private double _lineWidth;

        /// <summary>
        /// Last text shown by data-bound copies, kept on the original field so HideDuplicates can
        /// compare consecutive copies; it is cleared when Text changes and by
        /// InternalClearTemporaryInfo.
        /// </summary>
        private string _lastValue;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderField"/> class.
        /// </summary>
        public RenderField() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderField"/> class.
        /// </summary>
        /// <param name="document"></param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderField(C1PrintDocument document)
            : base(document)
        {
        }

        static RenderField()
        {
            s_Max = new LengthExp.OpFunction(LengthExp.Max, 2);
            s_Min = new LengthExp.OpFunction(LengthExp.Min, 2);

            // Stores the name and GDI character set reported by the created Font, then disposes
            // it; only these two values are kept for later font handling.
            using (Font font = new Font("WingDings", 10))
            {
                s_WingDingsFontCharSet = font.GdiCharSet;
                s_WingDingsFontName = font.Name;
            }
        }

        #endregion Constructors

        #region INTERNALS

        /// <summary>
        /// Lets the serializer skip Format when it is null or empty.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeFormat()
        {
            return _format != null && _format.Length > 0;
        }

        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeTabPositions()
        {
            return HasTabPositions;
        }

        /// <summary>
        /// Serialization view of _picture when it holds a string; the getter yields null when
        /// _picture is an Image, and ShouldSerializePictureAsString keeps empty strings out of the
        /// output.
        /// </summary>
        [XmlAttribute("PictureAsString")]
        private string PictureAsString
        {
            set { _picture = value; }
            get { return _picture as string; }
        }

        [Obfuscation(Exclude = true)]
        private bool ShouldSerializePictureAsString()
        {
            string picture = _picture as string;
            return picture != null && picture.Length > 0;
        }

        /// <summary>
        /// Serialization view of _picture when it holds an Image, wrapped in C1DImageData;
        /// ShouldSerializePictureAsImage limits output to that case, since the getter's cast would
        /// throw for a string.
        /// </summary>
        [XmlAttribute("PictureAsImage")]
        private C1DImageData PictureAsImage
        {
            set { _picture = value.Image; }
            get { return new C1DImageData((System.Drawing.Image)_picture); }
        }

        [Obfuscation(Exclude = true)]
        private bool ShouldSerializePictureAsImage()
        {
            System.Drawing.Image image = _picture as System.Drawing.Image;
            return image != null;
        }

        #region Serializable Calculated Values

        /// <summary>
        /// Exposes the calculated text slot for serialization so a resolved field keeps its
        /// rendered text; it is written only when the slot has a value.
        /// </summary>
        [XmlAttribute("CVText")]
        private string CVText
        {
            get
            {
                return (string)GetCalculatedValue(c_flgCVText);
            }
            set
            {
                SetCalculatedValue(c_flgCVText, value);
            }
        }

        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeCVText()
        {
            return HasCalculatedValue(c_flgCVText);
        }

        /// <summary>
        /// Exposes the calculated picture slot, such as a loaded image or a generated barcode, for
        /// serialization through C1DImageData.
        /// </summary>
        [XmlAttribute("CVPicture")]
        private C1DImageData CVPicture
        {
            set
            {
                SetCalculatedValue(c_flgCVPicture, value.Image);
            }
            get
            {
                return new C1DImageData((System.Drawing.Image)GetCalculatedValue(c_flgCVPicture));
            }
        }

        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeCVPicture()
        {
            return HasCalculatedValue(c_flgCVPicture);
        }

        /// <summary>
        /// Exposes the calculated content type for serialization; once it is restored,
        /// InternalResolveCalculatedValues returns early instead of resolving the field again.
        /// </summary>
        [XmlAttribute("CVContentType")]
        private ContentTypeEnum CVContentType
        {
            set
            {
                SetCalculatedValue(c_flgCVContentType, value);
            }
            get
            {
                return (ContentTypeEnum)GetCalculatedValue(c_flgCVContentType);
            }
        }

        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeCVContentType()
        {
            return HasCalculatedValue(c_flgCVContentType);
        }
        #endregion Serializable Calculated Values

        /// <summary>
        /// Builds the rich text control used for RTF content; URL detection is switched on
        /// unconditionally here, and the background is transparent unless the document's
        /// compatibility options ask for a white RTF background. Without a Document, the control
        /// keeps its own default transparency.
        /// </summary>
        private C1RichText CreateC1RichText()
        {
            C1RichText richText = new C1RichText();
            richText.DetectUrls = true;
            if (Document != null)
            {
                richText.Transparent = !Document.CompatibilityOptions.WhiteRtfBackground;
            }
            return richText;
        }

        /// <summary>
        /// Decides whether Picture yields an image and, when it is a path or an expression, caches
        /// the image in the picture slot. An Image object returns true at once without caching,
        /// because GetRenderedImage reads _picture directly.
        /// </summary>
        private bool IsImageContent()
        {
            if (_picture is System.Drawing.Image)
            {
                return true;
            }

            string imagePath = _picture as string;
            if (imagePath == null || imagePath.Length <= 0)
            {
                return false;
            }

            System.Drawing.Image image = null;
            object value = null;
            DependenciesEnum dependencies = DependenciesEnum.None;
            // A string naming an existing file is loaded first, with the document directory name
            // passed along to the loader.
            if (File.Exists(imagePath))
            {
                image = Utils.LoadImage(imagePath, Document.DocumentDirectoryName);
            }

            // Otherwise the string is evaluated as a script against the original field; a string
            // result replaces the path for the next load attempt, and a byte array result is
            // decoded as an image.
            if (image == null)
            {
                if (Document.ScriptEngine.Calculate(imagePath, Original == null ? this : Original, out value, out dependencies))
                {
                    if (value is string)
                    {
                        imagePath = (string)value;
                    }
                    else if (value is byte[])
                    {
                        image = Utils.LoadFromByteArray((byte[])value);
                    }
                }
            }

            // The last attempt loads the original string, or the script's string result, as an
            // image path; if this also fails, the field is not image content.
            if (image == null)
            {
                image = Utils.LoadImage(imagePath, Document.DocumentDirectoryName);
            }

            if (image == null)
            {
                return false;
            }

            // The cached picture is marked data dependent only when the script reported a data
            // dependency; plain file loads leave dependencies at None and pass false.
            SetCalculatedValue(c_flgCVPicture, image, (dependencies & DependenciesEnum.DependsOnData) != 0);
            return true;
        }

        /// <summary>
        /// Renders the text as a barcode when BarCodeType is set and stores the bitmap in the
        /// picture slot; it returns false for None or when the control produces no image, so
        /// resolution moves on to the check box test.
        /// </summary>
        private bool IsBarCode(string text, bool dataDependent)
        {
            if (BarCodeType == C1.TalleRen.BarCodeEnum.None)
            {
                return false;
            }
            using (C1BarCode barCode = new C1BarCode())
            {
                barCode.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                // The TalleRen enum is shifted by one against the control's enum, with None
                // handled above; for example, a BarCodeType whose integer value is 3 selects
                // control code type 2.
                barCode.CodeType = (C1.Win.C1BarCode.CodeTypeEnum)((int)BarCodeType - 1);
                barCode.Text = (string)text;
                // The text color comes from the original field's style when this is a copy; a
                // color equal to Color.Black is replaced by RGB(1,1,1) before it is given to the
                // control.
                System.Drawing.Color color = Utils.FromWpfColor(Style.GetTextColor(Original == null ? this : Original));
                if (color.Equals(System.Drawing.Color.Black))
                {
                    barCode.ForeColor = System.Drawing.Color.FromArgb(1, 1, 1);
                }
                else
                {
                    barCode.ForeColor = color;
                }

                // The bar direction follows the field's text angle: only Up and Down are carried
                // over, and every other direction draws normally.
                switch (TalleRenImporter.TextDirectionFromTextAngle(this))
                {
                    case TextDirectionEnum.Down :
                        barCode.BarDirection = C1.Win.C1BarCode.BarDirectionEnum.Down;
                        break;
                    case TextDirectionEnum.Up :
                        barCode.BarDirection = C1.Win.C1BarCode.BarDirectionEnum.Up;
                        break;
                    default :
                        barCode.BarDirection = C1.Win.C1BarCode.BarDirectionEnum.Normal;
                        break;
                }

                // A new Bitmap copy is taken because the control, and with it its image, is
                // disposed when the using block ends.
                System.Drawing.Image theImage = barCode.Image != null ? new System.Drawing.Bitmap(barCode.Image) : null;
                if (theImage == null)
                {
                    return false;
                }

                SetCalculatedValue(c_flgCVPicture, theImage, dataDependent);
                return true;
            }
        }

        /// <summary>
        /// Maps the text to a checked or unchecked glyph whenever CheckBox is set, and claims the
        /// content in that case even for text that parses as nothing.
        /// </summary>
        private bool IsCheckBox(string text, bool dataDependent)
        {
            if (CheckBox == CheckBoxEnum.NoCheckBox)
            {
                return false;
            }

            // Parsing tries bool, then int, then double: "True" checks the box, "0" and "0.0"
            // leave it unchecked, "2" or "1.5" check it, and unparsable text such as "abc" counts
            // as unchecked. The numeric parses use the current culture.
            bool isChecked;
            if (!bool.TryParse(text, out isChecked))
            {
                int intResult;
                if (int.TryParse(text, out intResult))
                {
                    isChecked = intResult != 0;
                }
                else
                {
                    double doubleResult;
                    if (double.TryParse(text, out doubleResult))
                    {
                        isChecked = doubleResult != 0;
                    }
                    else
                    {
                        isChecked = false;
                    }
                }
            }

            // The glyph pairs differ by style: check box and cross box share the same unchecked
            // glyph, while the radio button has its own on and off pair.
            switch (CheckBox)
            {
                case CheckBoxEnum.CheckBox :
                    SetCalculatedValue(c_flgCVText, isChecked ? RenderField.CHKSTR_CHECKED : RenderField.CHKSTR_UNCHECKED, dataDependent);
                    break;
                case CheckBoxEnum.CrossBox :
                    SetCalculatedValue(c_flgCVText, isChecked ? RenderField.CHKSTR_CROSSED : RenderField.CHKSTR_UNCHECKED, dataDependent);
                    break;
                case CheckBoxEnum.RadioButton :
                    SetCalculatedValue(c_flgCVText, isChecked ? RenderField.CHKSTR_RADIOON : RenderField.CHKSTR_RADIOOFF, dataDependent);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Accepts any non-empty text. Only calculated fields store it in the text slot; for plain
        /// fields GetRenderedText returns Text directly, so nothing needs caching.
        /// </summary>
        private bool IsText(string text, bool dataDependent)
        {
            if (text.Length <= 0)
            {
                return false;
            }
            if (Calculated)
            {
                SetCalculatedValue(c_flgCVText, text, dataDependent);
            }
            return true;
        }

        /// <summary>
        /// Accepts non-empty text only when the RTF flag is set; like IsText, it caches the text
        /// only for calculated fields, and GetRenderedC1RichText later wraps or parses it.
        /// </summary>
        private bool IsRichText(string text, bool dataDependent)
        {
            if (!RTF || text.Length <= 0)
            {
                return false;
            }
            if (Calculated)
            {
                SetCalculatedValue(c_flgCVText, text, dataDependent);
            }
            return true;
        }

        /// <summary>
        /// Turns the stored border fields into style properties. With a non-transparent style and a
        /// non-empty color, one LineDef serves all sides; otherwise the shape line is emptied and
        /// the four border properties are removed.
        /// </summary>
        private void RebuildBorderProps()
        {
            LineDef lineHorz = null;
            LineDef lineVert = null;

            if (_borderStyle != BorderStyleEnum.Transparent && !GraphicsUtils.IsColorEmpty(_borderColor))
            {
                // The default width is 1440 divided by C1PrintDocument.MeasurementDpi, times 1.2;
                // for example, a dpi of 1440 gives 1.2.
                double lineWidth = _lineWidth;
                if (lineWidth <= 0)
                {
                    lineWidth = 1440d / C1PrintDocument.MeasurementDpi * 1.2;
                }
                lineVert = TalleRenUtils.BorderToLineDef(lineWidth, _borderColor, _borderStyle);
                lineHorz = lineVert;
            }

            if (lineHorz == null && lineVert == null)
            {
                Style.ShapeLine = LineDef.Empty;

                Style.DeletePropValue(Style.c_propBorderTop);
                Style.DeletePropValue(Style.c_propBorderRight);
                Style.DeletePropValue(Style.c_propBorderBottom);
                Style.DeletePropValue(Style.c_propBorderLeft);
                return;
            }

            // Without a slant, the line is drawn as a full rectangle border and any shape line is
            // cleared. With a slant, the same line becomes the shape line that GetLineSlant reads
            // and the rectangle borders are removed, so a field shows one or the other.
            if (_lineSlant == LineSlantEnum.NoLine)
            {
                Style.DeletePropValue(Style.c_propShapeLine);

                Style.SetPropValue(Style.c_propBorderTop, lineHorz);
                Style.SetPropValue(Style.c_propBorderBottom, lineHorz);
                Style.SetPropValue(Style.c_propBorderLeft, lineVert);
                Style.SetPropValue(Style.c_propBorderRight, lineVert);
            }
            else
            {
                if (lineHorz == null)
                {
                    Style.ShapeLine = LineDef.Empty;
                }
                else
                {
                    Style.ShapeLine = lineHorz;
                }
                Style.DeletePropValue(Style.c_propBorderTop);
                Style.DeletePropValue(Style.c_propBorderRight);
                Style.DeletePropValue(Style.c_propBorderBottom);
                Style.DeletePropValue(Style.c_propBorderLeft);
            }
        }
        #endregion INTERNALS

        #region Public interface

        /// <summary>
        /// Copies the properties of another render object to this field.
        /// </summary>
        public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren, bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
        {
            // Field-specific state is copied only when the source is a RenderField; the base call
            // handles the rest according to the assign flags.
            base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
            RenderField field = source as RenderField;
            if (field != null)
            {
                // Tab positions are copied as new TabPosition objects so the two fields do not
                // share entries; a source without a collection resets this one to null.
                if (field._tabPositions != null)
                {
                    TabPositions.Clear();
                    foreach (TabPosition tabPosition in field._tabPositions)
                    {
                        TabPositions.Add(new TabPosition(tabPosition.Position, tabPosition.Alignment, tabPosition.FillChar));
                    }
                }
                else
                {
                    _tabPositions = null;
                }
                _text = field._text;
                // Picture is assigned by reference, so both fields point at the same Image or
                // string.
                _picture = field._picture;
                _format = field._format;
                _lineSlant = field._lineSlant;
                _checkBox = field._checkBox;
                _barCodeType = field._barCodeType;
                _anchor = field._anchor;
                _borderStyle = field._borderStyle;
                _borderColor = field._borderColor;
                _lineWidth = field._lineWidth;
            }
        }

        /// <summary>
        /// Gets reference to the parent field if this object is a copy for data bound parent.
        /// </summary>
        public RenderField Original
        {
            get
            {
                return (RenderField)base.Original;
            }
        }

        /// <summary>
        /// Returns collection of tab positions.
        /// </summary>
        public TabPositionCollection TabPositions
        {
            // The collection is created on first access, so merely reading TabPositions allocates
            // it; HasTabPositions tests without creating it.
            get
            {
                if (_tabPositions == null)
                {
                    _tabPositions = new TabPositionCollection();
                }
                return _tabPositions;
            }
        }

        /// <summary>
        /// Returns true if the collection of tab positions has been initialized and is not empty.
        /// </summary>
        public bool HasTabPositions
        {
            get
            {
                return _tabPositions != null && _tabPositions.Count > 0;
            }
        }

        /// <summary>
        /// Gets or sets content to substitute field by it.
        /// </summary>
        public string Text
        {
            get
            {
                // Never returns null; an unset text reads as an empty string.
                return _text != null ? _text : string.Empty;
            }
            set
            {
                // Changing the text forgets the last shown value, so duplicate hiding starts
                // afresh.
                _text = value;
                _lastValue = null;
            }
        }

        /// <summary>
        /// Gets or sets picture object (an object of Image type or a string containing path to an image file).
        /// </summary>
        public object Picture
        {
            get { return _picture; }
            set { _picture = value; }
        }

        /// <summary>
        /// Returns true if <see cref="RenderField.Text"/> should be parsed for hyperlinks.
        /// </summary>
        public bool DetectUrls
        {
            get
            {
                return GetFlag(c_flgDetectUrls);
            }
            set
            {
                SetFlag(c_flgDetectUrls, value);
            }
        }

        /// <summary>
        /// Returns true if <see cref="RenderField.Text"/> contains script to be processed.
        /// </summary>
        public bool Calculated
        {
            get { return GetFlag(c_flgCalculated); }
            set { SetFlag(c_flgCalculated, value); }
        }

        /// <summary>
        /// Gets or sets whether a field should display a duplicated value only once. A field is considered
        /// duplicated if its value equals to the previous one.
        /// </summary>
        public bool HideDuplicates
        {
            get { return GetFlag(c_flgHideDuplicates); }
            set { SetFlag(c_flgHideDuplicates, value); }
        }

        /// <summary>
        /// Gets or sets format of field value (used if field inherits .NET FormattableString interface) .
        /// </summary>
        public string Format
        {
            get
            {
                return _format != null ? _format : string.Empty;
            }
            set
            {
                _format = value;
            }
        }

        /// <summary>
        /// Gets or sets LineSlant property. see <see cref="LineSlantEnum"/>
        /// </summary>
        public LineSlantEnum LineSlant
        {
            get { return _lineSlant; }
            // Unlike LineSlantWrapper, setting this property does not rebuild the border and
            // shape-line style values.
            set { _lineSlant = value; }
        }

        /// <summary>
        /// Gets or sets CheckBox property. see <see cref="CheckBoxEnum"/>
        /// </summary>
        public CheckBoxEnum CheckBox
        {
            get { return _checkBox; }
            set { _checkBox = value; }
        }

        /// <summary>
        /// Returns true if script calculation result can be RTF (contains value "rtf" at the beginning or expr
        /// with function RTF).
        /// </summary>
        public bool RTF
        {
            get { return GetFlag(c_flgRTF); }
            set { SetFlag(c_flgRTF, value); }
        }

        /// <summary>
        /// Gets or sets barcode type used to generate barcode instead of passed value (see <see cref="C1.TalleRen.BarCodeEnum"/>).
        /// </summary>
        public C1.TalleRen.BarCodeEnum BarCodeType
        {
            get { return _barCodeType; }
            set { _barCodeType = value; }
        }

        /// <summary>
        /// Returns true if alignment of the content should defined by data type (e.g., left alignment for string, right for numbers).
        /// </summary>
        public bool GeneralTextAlignment
        {
            get { return GetFlag(c_flgGeneralTextAlignment); }
            set { SetFlag(c_flgGeneralTextAlignment, value); }
        }

        /// <summary>
        /// Returns true if the picture is hidden for data bound fields.
        /// </summary>
        public bool HidePicture
        {
            get { return GetFlag(c_flgHidePicture); }
            set { SetFlag(c_flgHidePicture, value); }
        }

        /// <summary>
        /// Returns sub report object if the field contains a sub report.
        /// </summary>
        public RenderReport SubReport
        {
            // The sub report is the first child; the setter replaces all existing children with
            // the given report.
            get { return HasChildren ? (RenderReport)Children[0] : null; }
            set
            {
                if (HasChildren)
                {
                    Children.Clear();
                }
                Children.Add(value);
            }
        }

        /// <summary>
        /// Gets or sets whether the field can grow if it contains too much content.
        /// </summary>
        public bool CanGrow
        {
            get { return GetFlag(c_flgCanGrow); }
            set { SetFlag(c_flgCanGrow, value); }
        }

        /// <summary>
        /// Gets or sets whether the field can shrink if it contains too few content.
        /// </summary>
        public bool CanShrink
        {
            get { return GetFlag(c_flgCanShrink); }
            set { SetFlag(c_flgCanShrink, value); }
        }

        /// <summary>
        /// Gets or sets field anchor for sections.
        /// </summary>
        public AnchorEnum Anchor
        {
            get { return _anchor; }
            set { _anchor = value; }
        }

        #endregion Public interface

        #region Protected overrides

        /// <summary>
        /// Gets or sets BorderStyle property. It is BorderStyleEnum.Transparent by default.
        /// </summary>
        internal BorderStyleEnum BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                // BorderStyle, BorderColor, LineWidth and LineSlantWrapper rebuild the style only
                // when the value actually changes.
                if (_borderStyle != value)
                {
                    _borderStyle = value;
                    RebuildBorderProps();
                }
            }
        }

        /// <summary>
        /// Gets or sets BorderColor property.
        /// </summary>
        internal System.Windows.Media.Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                if (_borderColor != value)
                {
                    _borderColor = value;
                    RebuildBorderProps();
                }
            }
        }

        /// <summary>
        /// Gets or sets LineWidth property.
        /// </summary>
        internal double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                if (_lineWidth != value)
                {
                    _lineWidth = value;
                    RebuildBorderProps();
                }
            }
        }

        /// <summary>
        /// Gets or sets LineSlant property.
        /// </summary>
        internal LineSlantEnum LineSlantWrapper
        {
            get { return _lineSlant; }
            set
            {
                if (_lineSlant != value)
                {
                    _lineSlant = value;
                    RebuildBorderProps();
                }
            }
        }

        #endregion Protected overrides

        #region Resolve and Render utilities

        /// <summary>
        /// Passes the fonts used by the rendered text of the field to <see cref="C1PrintDocument.HandleFont"/>.
        /// </summary>
        protected override void InternalResolvingFinished()
        {
            if (Document.FontHandling != FontHandling.None)
            {
                // Only text and check box content is reported to HandleFont, and only when font
                // handling is enabled. Check box glyphs are reported under the WingDings name and
                // character set combined with the style font's style, and the style font reference
                // is disposed in both cases.
                if (ContentType == ContentTypeEnum.Text || ContentType == ContentTypeEnum.CheckBox)
                {
                    switch (ContentType)
                    {
                        case ContentTypeEnum.Rtf :
                            break;
                        case ContentTypeEnum.Text:
                            Style.FontRef font = Style.GetFont((IScriptContext)null);
                            try
                            {
                                Document.HandleFont(GetRenderedText(this), font.Font.Name, font.Font.GdiCharSet, font.Font.Style);
                            }
                            finally
                            {
                                font.Dispose();
                            }
                            break;
                        case ContentTypeEnum.CheckBox:
                            Style.FontRef font1 = Style.GetFont((IScriptContext)null);
                            try
                            {
                                Document.HandleFont(GetRenderedText(this),
                                    RenderField.s_WingDingsFontName, RenderField.s_WingDingsFontCharSet, font1.Font.Style);
                            }
                            finally
                            {
                                font1.Dispose();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns Unit( PropParentWidth )
        /// </summary>
        /// <returns></returns>
        protected override Unit GetDefaultWidth()
        {
            // Fields default to the full width of their parent.
            return new Unit(LengthRef.Predefined.ParentWidth);
        }

        /// <summary>
        /// Resets the resolved layout information of the field.
        /// </summary>
        protected override void InternalResetLayoutDimensions(RefDim dimensions)
        {
            // Clearing these resolved flags forces tab positions, text indent and line direction
            // to be worked out again for the new layout.
            base.InternalResetLayoutDimensions(dimensions);
            ResolvedInfo.IsTabPositionsResolved = false;
            ResolvedInfo.IsTextIndentResolved = false;
            ResolvedInfo.IsLinesDirectionResolved = false;
        }

        /// <summary>
        /// The grow and shrink flags adjust only absolute heights; relative heights follow the base
        /// rule.
        /// </summary>
        internal override Unit GetActualHeight()
        {
            if (!Height.IsAbs)
            {
                return base.GetActualHeight();
            }

            // Hidden fields report an empty unit before grow or shrink is considered.
            if (IsHidden())
            {
                return Unit.Empty;
            }

            // With both flags set, the content alone decides the height. For a 1 inch field with 2
            // inches of content, CanGrow alone gives max(1, 2) = 2 inches; CanShrink alone with
            // 0.5 inch of content gives min(1, 0.5) = 0.5 inch; with neither flag, the height
            // stays at 1 inch.
            if (CanGrow && CanShrink)
            {
                return Unit.Auto;
            }

            if (CanGrow)
            {
                return (Unit)new LengthExp(this.Height, Unit.Auto, s_Max);
            }

            if (CanShrink)
            {
                return (Unit)new LengthExp(this.Height, Unit.Auto, s_Min);
            }

            return this.Height;
        }

        internal override RenderFragment InternalBuildFragment()
        {
            RenderFieldFragment fieldFragment = new RenderFieldFragment(this);
            // The fragment length is 0 when there is no text and -1 otherwise.
            fieldFragment.Length = System.String.IsNullOrEmpty(Text) ? 0 : -1;
            BuildMainFragmentProcessChildren(fieldFragment);
            return fieldFragment;
        }

        /// <summary>
        /// Determines approximate count of fragments to process based on text length and characters rendered.
        /// </summary>
        /// <returns></returns>
        protected internal override int GetApproximateCountOfFragmentsToProcess()
        {
            // Text and check box content estimate from the raw Text length, and RTF from the plain
            // length of the rendered rich text; both cast LastFragment, so at least one fragment
            // must already exist.
            switch (ContentType)
            {
                case RenderField.ContentTypeEnum.CheckBox:
                case RenderField.ContentTypeEnum.Text:
                    return Utils.GetApproximateCountOfFragmentsToProcess(Text.Length, ((RenderFieldFragment)LastFragment).LastCharIndex, Fragments.Count);
                case RenderField.ContentTypeEnum.Rtf:
                    return Utils.GetApproximateCountOfFragmentsToProcess(GetRenderedRtfPlainLength(this), ((RenderFieldFragment)LastFragment).LastCharIndex, Fragments.Count);
                default :
                    return base.GetApproximateCountOfFragmentsToProcess();
            }
        }


        /// <summary>
        /// Clears temporary internal information at the post processing.
        /// </summary>
        protected override void InternalClearTemporaryInfo()
        {
            // Resetting the last value makes the next pass compare duplicates from scratch.
            base.InternalClearTemporaryInfo();
            _lastValue = null;
        }

        /// <summary>
        /// Evaluates calculated values - called only when field has a calculation, but no value has been calculated, yet.
        /// </summary>
        protected override void InternalResolveCalculatedValues()
        {
            // A stored content type, whether resolved earlier or read back by deserialization,
            // ends resolution at once.
            if (HasCalculatedValue((int)RenderField.c_flgCVContentType))
            {
                return;
            }

            ContentTypeEnum contentType;
            RenderField orig = Original;
            // When this is a data-bound copy, the sub report is looked up on the original field.
            RenderReport subReport = orig == null ? SubReport : orig.SubReport;

            // Priority order: sub report, then picture, then the evaluated text as barcode, check
            // box, RTF and plain text, and finally Empty.
            if (subReport != null)
            {
                contentType = ContentTypeEnum.SubReport;
            }
            else if (IsImageContent())
            {
                contentType = ContentTypeEnum.Image;
            }
            else
            {
                object value;
                string text;
                bool calculationFailed = false;
                DependenciesEnum dependencies = DependenciesEnum.None;
                if (Calculated)
                {
                    text = Text;
                    // Rewrites count(*) style calls before evaluation, and the two contains checks
                    // skip the regex for most texts; for example, "Count( *)" becomes "count(1)".
                    if (text.IndexOf('*') > -1 && text.ToLower().IndexOf("count") > -1)
                    {
                        text = Regex.Replace(text, @"count\s*\(\s*\*", "count(1", RegexOptions.IgnoreCase);
                    }
                    // For copies, scripts run against the original field; a successful value is
                    // formatted with Format to produce the displayed text.
                    if (Document.ScriptEngine.Calculate(text, Original == null ? this : Original, out value, out dependencies))
                    {
                        text = ScriptEngine.Format(value, Format);
                    }
                    else
                    {
                        calculationFailed = true;
                    }
                }
                else
                {
                    value = Text;
                    text = Text;
                }

                // When evaluation fails nothing is cached, so the content type is Rtf or Text
                // according to the RTF flag, and GetRenderedText later retries the script and
                // falls back to Text.
                if (calculationFailed)
                {
                    if (RTF)
                    {
                        contentType = ContentTypeEnum.Rtf;
                    }
                    else
                    {
                        contentType = ContentTypeEnum.Text;
                    }
                }
                else
                {
                    // The raw value is cached before duplicate hiding, so GetRenderedValue and
                    // general alignment see the real value even when the shown text is blanked.
                    SetCalculatedValue(c_flgCVValue, value, (dependencies & DependenciesEnum.DependsOnData) != 0);
                    if (orig != null)
                    {
                        // Duplicates are judged only across copies of one original: text equal to
                        // the previous copy's text is blanked, and any other text becomes the new
                        // last value. For example, values "A", "A", "B" show "A", "", "B".
                        if (HideDuplicates && orig._lastValue != null && orig._lastValue == text)
                        {
                            text = string.Empty;
                        }
                        else
                        {
                            orig._lastValue = text;
                        }
                    }

                    // Each helper both tests and caches, and the first that accepts decides the
                    // type; each one receives whether the script depended on data.
                    if (IsBarCode(text, (dependencies & DependenciesEnum.DependsOnData) != 0))
                    {
                        contentType = ContentTypeEnum.Image;
                    }
                    else if (IsCheckBox(text, (dependencies & DependenciesEnum.DependsOnData) != 0))
                    {
                        contentType = ContentTypeEnum.CheckBox;
                    }
                    else if (IsRichText(text, (dependencies & DependenciesEnum.DependsOnData) != 0))
                    {
                        contentType = ContentTypeEnum.Rtf;
                    }
                    else if (IsText(text, (dependencies & DependenciesEnum.DependsOnData) != 0))
                    {
                        contentType = ContentTypeEnum.Text;
                    }
                    else
                    {
                        contentType = ContentTypeEnum.Empty;
                    }
                }
            }
            SetCalculatedValue(c_flgCVContentType, contentType, true);// Must be the last to avoid recalculation while serializion
        }

        /// <summary>
        /// Creates a copy of the field whose content is data bound.
        /// </summary>
        /// <returns>Returns a copy with data bound content.</returns>
        protected override RenderObject CreateDataBindingCopy(OutlineNode parentOutline)
        {
            // For a field holding a sub report, the field's text is evaluated into a row filter
            // and applied to the first sub report child whose initialized data source is a
            // DataSet; later children are left unfiltered.
            RenderObject copy = base.CreateDataBindingCopy(parentOutline);

            RenderReport subReport = this.SubReport;
            if (subReport != null)
            {
                string text;
                DependenciesEnum dependencies = DependenciesEnum.None;

                if (Calculated)
                {
                    object value;
                    if (this.Document.ScriptEngine.Calculate(Text, Original == null ? this : Original, out value, out dependencies))
                    {
                        text = value.ToString();
                    }
                    else
                    {
                        // A failed evaluation produces an empty filter.
                        text = string.Empty;
                    }
                }
                else
                {
                    text = Text;
                }

                if (subReport.HasChildren)
                {
                    foreach (RenderObject ro in subReport.Children)
                    {
                        if (ro.DataBindingDefined)
                        {
                            ro.DataBinding.Initialize();
                            DataSet dataSet = ro.DataBinding.CalculatedDataSource as DataSet;
                            if (dataSet != null)
                            {
                                dataSet.RowFilter = text;
                                break;
                            }
                        }
                    }
                }
            }
            return copy;
        }
        #endregion Resolve and Render utilities

        #region INTERNAL

        internal override FragmentResolvedInfo CreateResolvedInfo()
        {
            // Supplies the field-specific resolved info object that the ResolvedInfo property
            // casts back to FieldResolvedInfo.
            return new FieldResolvedInfo();
        }

        internal override bool ForceCopyCreation
        {
            get
            {
                // Copies are forced only for the TalleRen script language and only for originals,
                // never for copies of copies.
                return this.Document.ScriptingOptions.Language == ScriptLanguageEnum.TalleRen && Original == null;
            }
        }

        internal ContentTypeEnum ContentType
        {
            get
            {
                // Reads the cached content type; before resolution, or when nothing was stored, it
                // reports Empty.
                object value;
                if (GetCalculatedValue(c_flgCVContentType, out value))
                { 
                    return (ContentTypeEnum)value;
                }
                return ContentTypeEnum.Empty;
            }
        }

        internal FieldResolvedInfo ResolvedInfo
        {
            get
            {
                return (FieldResolvedInfo)base.ResolvedInfo;
            }
        }

        /// <summary>
        /// Prefers the cached raw value. Otherwise plain fields return Text, and calculated fields
        /// are evaluated in the given context, returning Text when evaluation fails. Unlike
        /// GetRenderedText, the result is not formatted.
        /// </summary>
        internal object GetRenderedValue(IScriptContext context)
        {
            object value;
            if (GetCalculatedValue(c_flgCVValue, out value))
            {
                return value;
            }

            if (!Calculated)
            {
                return Text;
            }

            DependenciesEnum dependencies;
            if (Document.ScriptEngine.Calculate(this.Text, context, out value, out dependencies))
            {
                return value;
            }

            return this.Text;
        }

        /// <summary>
        /// Returns alignment of the content.
        /// </summary>
        /// <param name="context"></param>
        internal void GetRenderedTextAlignment(IScriptContext context, out AlignHorzEnum horzAlign, out AlignVertEnum vertAlign)
        {
            // General alignment ignores the style: numbers align right, anything else aligns left,
            // and the vertical alignment is Top. The value tested is Text for plain fields,
            // otherwise the cached value, otherwise a fresh evaluation that falls back to Text.
            if (GeneralTextAlignment)
            {
                object value;
                if (!Calculated)
                {
                    value = this.Text;
                }
                else if (!GetCalculatedValue(c_flgCVValue, out value))
                {
                    DependenciesEnum dependencies;
                    if (!Document.ScriptEngine.Calculate(Text, context, out value, out dependencies))
                    {
                        value = Text;
                    }
                }

                vertAlign = AlignVertEnum.Top;
                if (Utils.IsNumber(value))
                {
                    horzAlign = AlignHorzEnum.Right;
                }
                else
                {
                    horzAlign = AlignHorzEnum.Left;
                }
            }
            else
            {
                horzAlign = Style.GetTextAlignHorz(context);
                vertAlign = Style.GetTextAlignVert(context);
            }
        }

        /// <summary>
        /// Returns the rendered text on basis of the context.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal string GetRenderedText(IScriptContext context)
        {
            // The cached text slot is checked first; it holds check box glyphs and calculated
            // text. Otherwise the fallback chain matches GetRenderedValue, except that a
            // successful result is formatted with Format.
            object value;
            if (GetCalculatedValue(c_flgCVText, out value))
            {
                return (string)value;
            }

            if (!Calculated)
            {
                return Text;
            }

            DependenciesEnum dependencies;
            if (Document.ScriptEngine.Calculate(this.Text, context, out value, out dependencies))
            {
                return ScriptEngine.Format(value, Format);
            }

            return this.Text;
        }

        /// <summary>
        /// Returns length of the text rendered.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal int GetRenderedTextLength(IScriptContext context)
        {
            return GetRenderedText(context).Length;
        }

        /// <summary>
        /// Returns C1RichText object to perform rendering support.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal C1RichText GetRenderedC1RichText(IScriptContext context)
        {
            string rtf = this.GetRenderedText(context);
            int i = 0;
            i = rtf.Length - 1;
            // Walks back over trailing whitespace and control characters to find the last
            // meaningful character; for "{\rtf1 x}\r\n" it stops on the closing brace, so the text
            // is used as is.
            while (i >= 0 && rtf[i] <= ' ')
            {
                i--;
            }

            // Text that is not a complete "{\rtf ... }" group is wrapped, for example "abc"
            // becomes "{\rtf1 abc}". Empty or all-blank text also gets wrapped.
            if (!rtf.StartsWith(@"{\rtf") || i < 0 || rtf[i] != '}')
            {
                rtf = @"{\rtf1 " + rtf + '}';
            }

            // The caller owns the returned control; GetRenderedRtfPlainLength disposes it right
            // after reading TextLength.
            C1RichText result = CreateC1RichText();
            result.SetRtf(rtf);
            return result;
        }

        /// <summary>
        /// Returns length of text just with plain text.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal int GetRenderedRtfPlainLength(IScriptContext context)
        {
            using (C1RichText res = GetRenderedC1RichText(context))
            {
                return res.TextLength;
            }
        }

        /// <summary>
        /// Returns the rendered image object if such image object exists.
        /// </summary>
        /// <returns></returns>
        internal System.Drawing.Image GetRenderedImage()
        {
            // An Image assigned directly to Picture wins over the cached picture slot, which holds
            // loaded files, script results and barcodes.
            if (_picture is System.Drawing.Image)
            {
                return (System.Drawing.Image)_picture;
            }

            object value;
            if (GetCalculatedValue(c_flgCVPicture, out value)) 
            { 
                return (System.Drawing.Image)value; 
            }

            return null;
        }

        /// <summary>
        /// Returns the diagonal line only when a slant is set and the style's shape line is not
        /// empty; RebuildBorderProps is what places the border line into the shape line.
        /// </summary>
        internal LineDef GetLineSlant()
        {
            if (LineSlant == LineSlantEnum.NoLine)
            {
                return null;
            }

            LineDef result = Style.GetShapeLine(null);
            if (result.IsEmpty())
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Sets all four border values and then rebuilds once, instead of the separate rebuilds the
        /// individual setters would trigger.
        /// </summary>
        internal void SetBorderProps(BorderStyleEnum borderStyle, System.Windows.Media.Color borderColor, double lineWidth, LineSlantEnum lineSlant)
        {
            _borderColor = borderColor;
            _borderStyle = borderStyle;
            _lineWidth = lineWidth;
            _lineSlant = lineSlant;
            RebuildBorderProps();
        }

        #endregion INTERNAL

        #region IRenderTextObject

        bool IRenderTextObject.HasText
        {
            get
            {
                // Check box glyphs count as text for text rendering, while RTF content is reported
                // through HasRtf instead.
                ContentTypeEnum ct = ContentType;
                return ct == ContentTypeEnum.Text || ct == ContentTypeEnum.CheckBox;
            }
        }

        TabPositionCollection IRenderTextObject.TabPositions
        {
            get
            {
                // Returns null rather than an empty collection and, unlike the public TabPositions
                // getter, never creates one.
                return HasTabPositions ? _tabPositions : null;
            }
        }
        #endregion IRenderTextObject

        #region IRichRenderTextObject
        bool IRichRenderTextObject.HasRtf
        {
            get
            {
                return this.ContentType == ContentTypeEnum.Rtf;
            }
        }
        #endregion IRichRenderTextObject

    }
}
