/*
 **********************************************************************
 * Description:
 * This file provides the programming for transferring information between the shape and rtf objects .
 *
 * RtfShape class can manipulate the following entities of the RTF documents:
 *  1.shp => 2.sp
 *  
 **********************************************************************
 */

using System;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Text;
using C1.C1Rtf.Canvas;

namespace C1.C1Rtf.Object
{
	/// <summary>
	/// Holds one RTF drawing shape (a shp group). It keeps its geometry and part of its styling in
	/// a DrawingShape from the canvas layer, and keeps the remaining drawing options in its own
	/// fields. Read parses the shp group: it takes the shape id and any picture, and passes each sp
	/// property to an RtfParamCollection owned by this shape. The Parameters getter and setter map
	/// properties to and from that collection. The getter omits values equal to the defaults set in
	/// Reset, so Reset and Parameters must agree. Write emits the id, the parameters and, for text
	/// boxes, the text content.
	/// </summary>
	internal class RtfShape : RtfObject
	{
		// Fields
		private DrawingShape _shape;
		/// <summary>
		/// Text content written inside the shptxt group. It is only written when the shape is a
		/// text box.
		/// </summary>
		private IRtfContent _resultContent;
		/// <summary>
		/// Picture read from a shpinst group, or assigned by callers. It is emitted as the pib
		/// parameter when set.
		/// </summary>
		private RtfPicture _picture;
		/// <summary>
		/// Shape id written as shplid. It is separate from the Id property, which reads and writes
		/// the DrawingShape's own Id.
		/// </summary>
		private int _id;
		private bool _flipHorizontal;
		private bool _flipVertical;
		private int _shapePath;
		private bool _fill;
		private bool _filled;
		private bool _arrowheads;
		private bool _layoutInCell;
		private Color _lineColor;
		private int _lineWidth;
		private bool _lineEndArrowhead;
		private bool _recolorFillAsPicture;
		private bool _useShapeAnchor;
		private bool _line;
		private bool _ofLines;
		private bool _lockText;
		private bool _shadow;
		private bool _3d;
		private bool _noFillHitTest;
		private bool _preferRelativeResize;
		/// <summary>
		/// Text id. The Parameters getter treats 65535 as "no linked text" and writes lTxid only
		/// above it.
		/// </summary>
		private int _textId;
		private RtfTextFlowEnum _textFlow;
		/// <summary>
		/// Text insets. Reset sets them to 4500 and 2340, and those values are omitted on write.
		/// </summary>
		private float _textLeft;
		private float _textTop;
		private float _textRight;
		private float _textBottom;
		private bool _fitShapeToText;
		private float _geoRight;
		private float _geoBottom;
		/// <summary>
		/// Adjust value. It is written only for round rectangles, and only when it differs from
		/// 200.
		/// </summary>
		private float _adjustValue;
		/// <summary>
		/// Vertex table and segment info are stored as given. They are passed through unchanged as
		/// pVerticies and pSegmentInfo.
		/// </summary>
		private int[,] _verticies;
		private int[] _segmentInfo;
		/// <summary>
		/// Raw hyperlink. The Hyperlink getter returns it without one leading '#'.
		/// </summary>
		private string _hyperlink;

		// Constructor
		internal RtfShape(RtfObject owner)
			: this(owner, ShapeType.None)
		{
		}

		/// <summary>
		/// Both constructors go through the ShapeType setter, so _shape is never null after
		/// construction. Members that dereference _shape rely on this.
		/// </summary>
		internal RtfShape(RtfObject owner, ShapeType type)
			: base(owner)
		{
			ShapeType = type;
		}

		// Properties

		internal DrawingShape DrawingShape
		{
			get { return _shape; }
		}

		/// <summary>
		/// Reading the type delegates to the current DrawingShape. Setting it replaces that
		/// DrawingShape with a new instance of the matching subclass.
		/// </summary>
		internal ShapeType ShapeType
		{
			get { return _shape.ShapeType; }
			set
			{
				// Assigning the type the shape already has keeps the existing DrawingShape and all
				// its settings.
				if (_shape != null && _shape.ShapeType == value)
					return;

				DrawingShape sp = null;
				switch (value)
				{
					// None
					case ShapeType.None:
						sp = new NoneShape();
						break;
					// Rectangle
					case ShapeType.Rectangle:
						sp = new RectangleShape();
						break;
					// RoundRectangle
					case ShapeType.RoundRectangle:
						sp = new RoundRectangleShape();
						break;
					// Ellipse
					case ShapeType.Ellipse:
						sp = new EllipseShape();
						break;
					// Diamond
					case ShapeType.Diamond:
						sp = new DiamondShape();
						break;
					// IsocelesTriangle
					case ShapeType.IsocelesTriangle:
						sp = new IsocelesTriangleShape();
						break;
					// RightTriangle
					case ShapeType.RightTriangle:
						sp = new RightTriangleShape();
						break;
					// Parallelogram
					case ShapeType.Parallelogram:
						sp = new ParallelogramShape();
						break;
					// Trapezoid
					case ShapeType.Trapezoid:
						sp = new TrapezoidShape();
						break;
					// Hexagon
					case ShapeType.Hexagon:
						sp = new HexagonShape();
						break;
					// Octagon
					case ShapeType.Octagon:
						sp = new OctagonShape();
						break;
					// Plus
					case ShapeType.Plus:
						sp = new PlusShape();
						break;
					// Star
					case ShapeType.Star:
						sp = new StarShape();
						break;
					// Arrow
					case ShapeType.Arrow:
						sp = new ArrowShape();
						break;
					// ThickArrow
					case ShapeType.ThickArrow:
						sp = new ThickArrowShape();
						break;
					// HomePlate
					case ShapeType.HomePlate:
						sp = new HomePlateShape();
						break;
					// Cube
					case ShapeType.Cube:
						sp = new CubeShape();
						break;
					// Balloon
					case ShapeType.Balloon:
						sp = new BalloonShape();
						break;
					// Seal
					case ShapeType.Seal:
						sp = new SealShape();
						break;
					// Arc
					case ShapeType.Arc:
						sp = new ArcShape();
						break;
					// Line
					case ShapeType.Line:
						sp = new LineShape();
						break;
					// Plaque
					case ShapeType.Plaque:
						sp = new PlaqueShape();
						break;
					// Can
					case ShapeType.Can:
						sp = new CanShape();
						break;
					// Donut
					case ShapeType.Donut:
						sp = new DonutShape();
						break;
					// TextSimple
					case ShapeType.TextSimple:
						sp = new TextSimpleShape();
						break;
					// TextOctagon
					case ShapeType.TextOctagon:
						sp = new TextOctagonShape();
						break;
					// TextHexagon
					case ShapeType.TextHexagon:
						sp = new TextHexagonShape();
						break;
					// TextCurve
					case ShapeType.TextCurve:
						sp = new TextCurveShape();
						break;
					// TextWave
					case ShapeType.TextWave:
						sp = new TextWaveShape();
						break;
					// TextRing
					case ShapeType.TextRing:
						sp = new TextRingShape();
						break;
					// TextOnCurve
					case ShapeType.TextOnCurve:
						sp = new TextOnCurveShape();
						break;
					// TextOnRing
					case ShapeType.TextOnRing:
						sp = new TextOnRingShape();
						break;
					// StraightConnector1
					case ShapeType.StraightConnector1:
						sp = new StraightConnector1Shape();
						break;
					// BentConnector2
					case ShapeType.BentConnector2:
						sp = new BentConnector2Shape();
						break;
					// BentConnector3
					case ShapeType.BentConnector3:
						sp = new BentConnector3Shape();
						break;
					// BentConnector4
					case ShapeType.BentConnector4:
						sp = new BentConnector4Shape();
						break;
					// BentConnector5
					case ShapeType.BentConnector5:
						sp = new BentConnector5Shape();
						break;
					// CurvedConnector2
					case ShapeType.CurvedConnector2:
						sp = new CurvedConnector2Shape();
						break;
					// CurvedConnector3
					case ShapeType.CurvedConnector3:
						sp = new CurvedConnector3Shape();
						break;
					// CurvedConnector4
					case ShapeType.CurvedConnector4:
						sp = new CurvedConnector4Shape();
						break;
					// CurvedConnector5
					case ShapeType.CurvedConnector5:
						sp = new CurvedConnector5Shape();
						break;
					// Callout1
					case ShapeType.Callout1:
						sp = new Callout1Shape();
						break;
					// Callout2
					case ShapeType.Callout2:
						sp = new Callout2Shape();
						break;
					// Callout3
					case ShapeType.Callout3:
						sp = new Callout3Shape();
						break;
					// AccentCallout1
					case ShapeType.AccentCallout1:
						sp = new AccentCallout1Shape();
						break;
					// AccentCallout2
					case ShapeType.AccentCallout2:
						sp = new AccentCallout2Shape();
						break;
					// AccentCallout3
					case ShapeType.AccentCallout3:
						sp = new AccentCallout3Shape();
						break;
					// BorderCallout1
					case ShapeType.BorderCallout1:
						sp = new BorderCallout1Shape();
						break;
					// BorderCallout2
					case ShapeType.BorderCallout2:
						sp = new BorderCallout2Shape();
						break;
					// BorderCallout3
					case ShapeType.BorderCallout3:
						sp = new BorderCallout3Shape();
						break;
					// AccentBorderCallout1
					case ShapeType.AccentBorderCallout1:
						sp = new AccentBorderCallout1Shape();
						break;
					// AccentBorderCallout2
					case ShapeType.AccentBorderCallout2:
						sp = new AccentBorderCallout2Shape();
						break;
					// AccentBorderCallout3
					case ShapeType.AccentBorderCallout3:
						sp = new AccentBorderCallout3Shape();
						break;
					// Ribbon
					case ShapeType.Ribbon:
						sp = new RibbonShape();
						break;
					// Ribbon2
					case ShapeType.Ribbon2:
						sp = new Ribbon2Shape();
						break;
					// Chevron
					case ShapeType.Chevron:
						sp = new ChevronShape();
						break;
					// Pentagon
					case ShapeType.Pentagon:
						sp = new PentagonShape();
						break;
					// NoSmoking
					case ShapeType.NoSmoking:
						sp = new NoSmokingShape();
						break;
					// Seal8
					case ShapeType.Seal8:
						sp = new Seal8Shape();
						break;
					// Seal16
					case ShapeType.Seal16:
						sp = new Seal16Shape();
						break;
					// Seal32
					case ShapeType.Seal32:
						sp = new Seal32Shape();
						break;
					// WedgeRectCallout
					case ShapeType.WedgeRectCallout:
						sp = new WedgeRectCalloutShape();
						break;
					// WedgeRRectCallout
					case ShapeType.WedgeRRectCallout:
						sp = new WedgeRRectCalloutShape();
						break;
					// WedgeEllipseCallout
					case ShapeType.WedgeEllipseCallout:
						sp = new WedgeEllipseCalloutShape();
						break;
					// Wave
					case ShapeType.Wave:
						sp = new WaveShape();
						break;
					// FoldedCorner
					case ShapeType.FoldedCorner:
						sp = new FoldedCornerShape();
						break;
					// LeftArrow
					case ShapeType.LeftArrow:
						sp = new LeftArrowShape();
						break;
					// DownArrow
					case ShapeType.DownArrow:
						sp = new DownArrowShape();
						break;
					// UpArrow
					case ShapeType.UpArrow:
						sp = new UpArrowShape();
						break;
					// LeftRightArrow
					case ShapeType.LeftRightArrow:
						sp = new LeftRightArrowShape();
						break;
					// UpDownArrow
					case ShapeType.UpDownArrow:
						sp = new UpDownArrowShape();
						break;
					// IrregularSeal1
					case ShapeType.IrregularSeal1:
						sp = new IrregularSeal1Shape();
						break;
					// IrregularSeal2
					case ShapeType.IrregularSeal2:
						sp = new IrregularSeal2Shape();
						break;
					// LightningBolt
					case ShapeType.LightningBolt:
						sp = new LightningBoltShape();
						break;
					// Heart
					case ShapeType.Heart:
						sp = new HeartShape();
						break;
					// PictureFrame
					case ShapeType.PictureFrame:
						sp = new PictureShape();
						break;
					// QuadArrow
					case ShapeType.QuadArrow:
						sp = new QuadArrowShape();
						break;
					// LeftArrowCallout
					case ShapeType.LeftArrowCallout:
						sp = new LeftArrowCalloutShape();
						break;
					// RightArrowCallout
					case ShapeType.RightArrowCallout:
						sp = new RightArrowCalloutShape();
						break;
					// UpArrowCallout
					case ShapeType.UpArrowCallout:
						sp = new UpArrowCalloutShape();
						break;
					// DownArrowCallout
					case ShapeType.DownArrowCallout:
						sp = new DownArrowCalloutShape();
						break;
					// LeftRightArrowCallout
					case ShapeType.LeftRightArrowCallout:
						sp = new LeftRightArrowCalloutShape();
						break;
					// UpDownArrowCallout
					case ShapeType.UpDownArrowCallout:
						sp = new UpDownArrowCalloutShape();
						break;
					// QuadArrowCallout
					case ShapeType.QuadArrowCallout:
						sp = new QuadArrowCalloutShape();
						break;
					// Bevel
					case ShapeType.Bevel:
						sp = new BevelShape();
						break;
					// LeftBracket
					case ShapeType.LeftBracket:
						sp = new LeftBracketShape();
						break;
					// RightBracket
					case ShapeType.RightBracket:
						sp = new RightBracketShape();
						break;
					// LeftBrace
					case ShapeType.LeftBrace:
						sp = new LeftBraceShape();
						break;
					// RightBrace
					case ShapeType.RightBrace:
						sp = new RightBraceShape();
						break;
					// LeftUpArrow
					case ShapeType.LeftUpArrow:
						sp = new LeftUpArrowShape();
						break;
					// BentUpArrow
					case ShapeType.BentUpArrow:
						sp = new BentUpArrowShape();
						break;
					// BentArrow
					case ShapeType.BentArrow:
						sp = new BentArrowShape();
						break;
					// Seal24
					case ShapeType.Seal24:
						sp = new Seal24Shape();
						break;
					// StripedRightArrow
					case ShapeType.StripedRightArrow:
						sp = new StripedRightArrowShape();
						break;
					// NotchedRightArrow
					case ShapeType.NotchedRightArrow:
						sp = new NotchedRightArrowShape();
						break;
					// BlockArc
					case ShapeType.BlockArc:
						sp = new BlockArcShape();
						break;
					// SmileyFace
					case ShapeType.SmileyFace:
						sp = new SmileyFaceShape();
						break;
					// VerticalScroll
					case ShapeType.VerticalScroll:
						sp = new VerticalScrollShape();
						break;
					// HorizontalScroll
					case ShapeType.HorizontalScroll:
						sp = new HorizontalScrollShape();
						break;
					// CircularArrow
					case ShapeType.CircularArrow:
						sp = new CircularArrowShape();
						break;
					// NotchedCircularArrow
					case ShapeType.NotchedCircularArrow:
						sp = new NotchedCircularArrowShape();
						break;
					// UturnArrow
					case ShapeType.UturnArrow:
						sp = new UturnArrowShape();
						break;
					// CurvedRightArrow
					case ShapeType.CurvedRightArrow:
						sp = new CurvedRightArrowShape();
						break;
					// CurvedLeftArrow
					case ShapeType.CurvedLeftArrow:
						sp = new CurvedLeftArrowShape();
						break;
					// CurvedUpArrow
					case ShapeType.CurvedUpArrow:
						sp = new CurvedUpArrowShape();
						break;
					// CurvedDownArrow
					case ShapeType.CurvedDownArrow:
						sp = new CurvedDownArrowShape();
						break;
					// CloudCallout
					case ShapeType.CloudCallout:
						sp = new CloudCalloutShape();
						break;
					// EllipseRibbon
					case ShapeType.EllipseRibbon:
						sp = new EllipseRibbonShape();
						break;
					// EllipseRibbon2
					case ShapeType.EllipseRibbon2:
						sp = new EllipseRibbon2Shape();
						break;
					// FlowChartProcess
					case ShapeType.FlowChartProcess:
						sp = new FlowChartProcessShape();
						break;
					// FlowChartDecision
					case ShapeType.FlowChartDecision:
						sp = new FlowChartDecisionShape();
						break;
					// FlowChartInputOutput
					case ShapeType.FlowChartInputOutput:
						sp = new FlowChartInputOutputShape();
						break;
					// FlowChartPredefinedProcess
					case ShapeType.FlowChartPredefinedProcess:
						sp = new FlowChartPredefinedProcessShape();
						break;
					// FlowChartInternalStorage
					case ShapeType.FlowChartInternalStorage:
						sp = new FlowChartInternalStorageShape();
						break;
					// FlowChartDocument
					case ShapeType.FlowChartDocument:
						sp = new FlowChartDocumentShape();
						break;
					// FlowChartMultidocument
					case ShapeType.FlowChartMultidocument:
						sp = new FlowChartMultidocumentShape();
						break;
					// FlowChartTerminator
					case ShapeType.FlowChartTerminator:
						sp = new FlowChartTerminatorShape();
						break;
					// FlowChartPreparation
					case ShapeType.FlowChartPreparation:
						sp = new FlowChartPreparationShape();
						break;
					// FlowChartManualInput
					case ShapeType.FlowChartManualInput:
						sp = new FlowChartManualInputShape();
						break;
					// FlowChartConnector
					case ShapeType.FlowChartConnector:
						sp = new FlowChartConnectorShape();
						break;
					// FlowChartPunchedCard
					case ShapeType.FlowChartPunchedCard:
						sp = new FlowChartPunchedCardShape();
						break;
					// FlowChartPunchedTape
					case ShapeType.FlowChartPunchedTape:
						sp = new FlowChartPunchedTapeShape();
						break;
					// FlowChartSummingJunction
					case ShapeType.FlowChartSummingJunction:
						sp = new FlowChartSummingJunctionShape();
						break;
					// FlowChartOr
					case ShapeType.FlowChartOr:
						sp = new FlowChartOrShape();
						break;
					// FlowChartCollate
					case ShapeType.FlowChartCollate:
						sp = new FlowChartCollateShape();
						break;
					// FlowChartSort
					case ShapeType.FlowChartSort:
						sp = new FlowChartSortShape();
						break;
					// FlowChartExtract
					case ShapeType.FlowChartExtract:
						sp = new FlowChartExtractShape();
						break;
					// FlowChartMerge
					case ShapeType.FlowChartMerge:
						sp = new FlowChartMergeShape();
						break;
					// FlowChartOfflineStorage
					case ShapeType.FlowChartOfflineStorage:
						sp = new FlowChartOfflineStorageShape();
						break;
					// FlowChartOnlineStorage
					case ShapeType.FlowChartOnlineStorage:
						sp = new FlowChartOnlineStorageShape();
						break;
					// FlowChartMagneticTape
					case ShapeType.FlowChartMagneticTape:
						sp = new FlowChartMagneticTapeShape();
						break;
					// FlowChartMagneticDisk
					case ShapeType.FlowChartMagneticDisk:
						sp = new FlowChartMagneticDiskShape();
						break;
					// FlowChartMagneticDrum
					case ShapeType.FlowChartMagneticDrum:
						sp = new FlowChartMagneticDrumShape();
						break;
					// FlowChartDisplay
					case ShapeType.FlowChartDisplay:
						sp = new FlowChartDisplayShape();
						break;
					// FlowChartDelay
					case ShapeType.FlowChartDelay:
						sp = new FlowChartDelayShape();
						break;
					// TextPlainText
					case ShapeType.TextPlainText:
						sp = new TextPlainTextShape();
						break;
					// TextStop
					case ShapeType.TextStop:
						sp = new TextStopShape();
						break;
					// TextTriangle
					case ShapeType.TextTriangle:
						sp = new TextTriangleShape();
						break;
					// TextTriangleInverted
					case ShapeType.TextTriangleInverted:
						sp = new TextTriangleInvertedShape();
						break;
					// TextChevron
					case ShapeType.TextChevron:
						sp = new TextChevronShape();
						break;
					// TextChevronInverted
					case ShapeType.TextChevronInverted:
						sp = new TextChevronInvertedShape();
						break;
					// TextRingInside
					case ShapeType.TextRingInside:
						sp = new TextRingInsideShape();
						break;
					// TextRingOutside
					case ShapeType.TextRingOutside:
						sp = new TextRingOutsideShape();
						break;
					// TextArchUpCurve
					case ShapeType.TextArchUpCurve:
						sp = new TextArchUpCurveShape();
						break;
					// TextArchDownCurve
					case ShapeType.TextArchDownCurve:
						sp = new TextArchDownCurveShape();
						break;
					// TextCircleCurve
					case ShapeType.TextCircleCurve:
						sp = new TextCircleCurveShape();
						break;
					// TextButtonCurve
					case ShapeType.TextButtonCurve:
						sp = new TextButtonCurveShape();
						break;
					// TextArchUpPour
					case ShapeType.TextArchUpPour:
						sp = new TextArchUpPourShape();
						break;
					// TextArchDownPour
					case ShapeType.TextArchDownPour:
						sp = new TextArchDownPourShape();
						break;
					// TextCirclePour
					case ShapeType.TextCirclePour:
						sp = new TextCirclePourShape();
						break;
					// TextButtonPour
					case ShapeType.TextButtonPour:
						sp = new TextButtonPourShape();
						break;
					// TextCurveUp
					case ShapeType.TextCurveUp:
						sp = new TextCurveUpShape();
						break;
					// TextCurveDown
					case ShapeType.TextCurveDown:
						sp = new TextCurveDownShape();
						break;
					// TextCascadeUp
					case ShapeType.TextCascadeUp:
						sp = new TextCascadeUpShape();
						break;
					// TextCascadeDown
					case ShapeType.TextCascadeDown:
						sp = new TextCascadeDownShape();
						break;
					// TextWave1
					case ShapeType.TextWave1:
						sp = new TextWave1Shape();
						break;
					// TextWave2
					case ShapeType.TextWave2:
						sp = new TextWave2Shape();
						break;
					// TextWave3
					case ShapeType.TextWave3:
						sp = new TextWave3Shape();
						break;
					// TextWave4
					case ShapeType.TextWave4:
						sp = new TextWave4Shape();
						break;
					// TextInflate
					case ShapeType.TextInflate:
						sp = new TextInflateShape();
						break;
					// TextDeflate
					case ShapeType.TextDeflate:
						sp = new TextDeflateShape();
						break;
					// TextInflateBottom
					case ShapeType.TextInflateBottom:
						sp = new TextInflateBottomShape();
						break;
					// TextDeflateBottom
					case ShapeType.TextDeflateBottom:
						sp = new TextDeflateBottomShape();
						break;
					// TextInflateTop
					case ShapeType.TextInflateTop:
						sp = new TextInflateTopShape();
						break;
					// TextDeflateTop
					case ShapeType.TextDeflateTop:
						sp = new TextDeflateTopShape();
						break;
					// TextDeflateInflate
					case ShapeType.TextDeflateInflate:
						sp = new TextDeflateInflateShape();
						break;
					// TextDeflateInflateDeflate
					case ShapeType.TextDeflateInflateDeflate:
						sp = new TextDeflateInflateDeflateShape();
						break;
					// TextFadeRight
					case ShapeType.TextFadeRight:
						sp = new TextFadeRightShape();
						break;
					// TextFadeLeft
					case ShapeType.TextFadeLeft:
						sp = new TextFadeLeftShape();
						break;
					// TextFadeUp
					case ShapeType.TextFadeUp:
						sp = new TextFadeUpShape();
						break;
					// TextFadeDown
					case ShapeType.TextFadeDown:
						sp = new TextFadeDownShape();
						break;
					// TextSlantUp
					case ShapeType.TextSlantUp:
						sp = new TextSlantUpShape();
						break;
					// TextSlantDown
					case ShapeType.TextSlantDown:
						sp = new TextSlantDownShape();
						break;
					// TextCanUp
					case ShapeType.TextCanUp:
						sp = new TextCanUpShape();
						break;
					// TextCanDown
					case ShapeType.TextCanDown:
						sp = new TextCanDownShape();
						break;
					// FlowChartAlternateProcess
					case ShapeType.FlowChartAlternateProcess:
						sp = new FlowChartAlternateProcessShape();
						break;
					// FlowChartOffpageConnector
					case ShapeType.FlowChartOffpageConnector:
						sp = new FlowChartOffpageConnectorShape();
						break;
					// Callout90
					case ShapeType.Callout90:
						sp = new Callout90Shape();
						break;
					// AccentCallout90
					case ShapeType.AccentCallout90:
						sp = new AccentCallout90Shape();
						break;
					// BorderCallout90
					case ShapeType.BorderCallout90:
						sp = new BorderCallout90Shape();
						break;
					// AccentBorderCallout90
					case ShapeType.AccentBorderCallout90:
						sp = new AccentBorderCallout90Shape();
						break;
					// LeftRightUpArrow
					case ShapeType.LeftRightUpArrow:
						sp = new LeftRightUpArrowShape();
						break;
					// Sun
					case ShapeType.Sun:
						sp = new SunShape();
						break;
					// Moon
					case ShapeType.Moon:
						sp = new MoonShape();
						break;
					// BracketPair
					case ShapeType.BracketPair:
						sp = new BracketPairShape();
						break;
					// BracePair
					case ShapeType.BracePair:
						sp = new BracePairShape();
						break;
					// Seal4
					case ShapeType.Seal4:
						sp = new Seal4Shape();
						break;
					// DoubleWave
					case ShapeType.DoubleWave:
						sp = new DoubleWaveShape();
						break;
					// ActionButtonBlank
					case ShapeType.ActionButtonBlank:
						sp = new ActionButtonBlankShape();
						break;
					// ActionButtonHome
					case ShapeType.ActionButtonHome:
						sp = new ActionButtonHomeShape();
						break;
					// ActionButtonHelp
					case ShapeType.ActionButtonHelp:
						sp = new ActionButtonHelpShape();
						break;
					// ActionButtonInformation
					case ShapeType.ActionButtonInformation:
						sp = new ActionButtonInformationShape();
						break;
					// ActionButtonForwardNext
					case ShapeType.ActionButtonForwardNext:
						sp = new ActionButtonForwardNextShape();
						break;
					// ActionButtonBackPrevious
					case ShapeType.ActionButtonBackPrevious:
						sp = new ActionButtonBackPreviousShape();
						break;
					// ActionButtonEnd
					case ShapeType.ActionButtonEnd:
						sp = new ActionButtonEndShape();
						break;
					// ActionButtonBeginning
					case ShapeType.ActionButtonBeginning:
						sp = new ActionButtonBeginningShape();
						break;
					// ActionButtonReturn
					case ShapeType.ActionButtonReturn:
						sp = new ActionButtonReturnShape();
						break;
					// ActionButtonDocument
					case ShapeType.ActionButtonDocument:
						sp = new ActionButtonDocumentShape();
						break;
					// ActionButtonSound
					case ShapeType.ActionButtonSound:
						sp = new ActionButtonSoundShape();
						break;
					// ActionButtonMovie
					case ShapeType.ActionButtonMovie:
						sp = new ActionButtonMovieShape();
						break;
					// HostControl
					case ShapeType.HostControl:
						// Host controls have no DrawingShape counterpart, so selecting this type
						// throws NotSupportedException and leaves the current shape unchanged.
						throw new NotSupportedException();
					// TextBox
					case ShapeType.TextBox:
						sp = new TextBoxShape();
						break;
				}

				// sync attributes
				if (_shape != null)
				{
					// ----- sizes ----- //
					sp.Rectangle = _shape.Rectangle;
					// ----- attributes ----- //
					sp.DashedLineStyle = _shape.DashedLineStyle;
					// Only the rectangle and the line, hyperlink, options, rotation and tag values
					// carry over. Fill and wrap settings of a FilledShape are not copied, so they
					// must be set after the type is chosen.
					sp.Hyperlink = _shape.Hyperlink;
					sp.LineColor = _shape.LineColor;
					sp.LineStyle = _shape.LineStyle;
					sp.LineWidth = _shape.LineWidth;
					sp.Options = _shape.Options;
					sp.Rotation = _shape.Rotation;
					sp.Tag = _shape.Tag;
					// ----- addition ----- //
					if (_shape.IsExtrusion)
						sp.Extrusion = _shape.Extrusion.Clone(sp);
					// Extrusion and shadow are cloned with the new shape as their owner, rather
					// than shared with the old one.
					if (_shape.IsShadow)
						sp.Shadow = _shape.Shadow.Clone(sp);
				}

				// The old DrawingShape is dropped here. References previously obtained from
				// DrawingShape no longer reflect this RtfShape.
				_shape = sp;
			}
		}

		internal int Id
		{
			get { return _shape.Id; }
			set { _shape.Id = value; }
		}

		/// <summary>
		/// Setting null is ignored, so existing content cannot be cleared through this property. A
		/// non-null value must be an RtfObject, because its Owner is set to this shape.
		/// </summary>
		internal IRtfContent ResultContent
		{
			get { return _resultContent; }
			set
			{
				if (value != null)
				{
					((RtfObject)value).Owner = this;
					_resultContent = value;
				}

			}
		}

		/// <summary>
		/// Coordinates are stored in the DrawingShape as integers in twentieths of the unit exposed
		/// here. Getters divide by 20, and setters multiply by 20 and round. For example, setting
		/// 3.33 stores 67, which reads back as 3.35.
		/// </summary>
		internal float Left
		{
			get { return _shape.Left / 20.0f; }
			set
			{
				// Moving the left edge keeps the width, so the right edge moves with it.
				_shape.Rectangle = new Rectangle((int)Math.Round(value * 20), _shape.Top,
					_shape.Width, _shape.Height);
			}
		}

		internal float Top
		{
			get { return _shape.Top / 20.0f; }
			set
			{
				_shape.Rectangle = new Rectangle(_shape.Left, (int)Math.Round(value * 20),
					_shape.Width, _shape.Height);
			}
		}

		/// <summary>
		/// Setting the right edge keeps Left fixed and derives the stored width as the new edge
		/// minus Left plus one. With Left stored as 100, setting Right to 10 gives 200 - 100 + 1 =
		/// 101.
		/// </summary>
		internal float Right
		{
			get { return _shape.Right / 20.0f; }
			set
			{
				_shape.Rectangle = new Rectangle(_shape.Left, _shape.Top,
					(int)Math.Round(value * 20) - _shape.Left + 1, _shape.Height);
			}
		}

		/// <summary>
		/// The bottom edge is handled like Right, with height = round(value * 20) - Top + 1.
		/// </summary>
		internal float Bottom
		{
			get { return _shape.Bottom / 20.0f; }
			set
			{
				_shape.Rectangle = new Rectangle(_shape.Left, _shape.Top,
					_shape.Width, (int)Math.Round(value * 20) - _shape.Top + 1);
			}
		}

		/// <summary>
		/// Unlike Right, setting Width stores the rounded value directly, without the +1.
		/// </summary>
		internal float Width
		{
			get { return _shape.Width / 20.0f; }
			set
			{
				_shape.Rectangle = new Rectangle(_shape.Left, _shape.Top,
					(int)Math.Round(value * 20), _shape.Height);
			}
		}

		internal float Height
		{
			get { return _shape.Height / 20.0f; }
			set
			{
				_shape.Rectangle = new Rectangle(_shape.Left, _shape.Top,
					_shape.Width, (int)Math.Round(value * 20));
			}
		}

		/// <summary>
		/// Each component is rounded on its own. The stored right edge can therefore differ by one
		/// unit from rounding Right directly.
		/// </summary>
		internal RectangleF Rectangle
		{
			get { return new RectangleF(_shape.Left / 20.0f, _shape.Top / 20.0f, _shape.Width / 20.0f, _shape.Height / 20.0f); }
			set
			{
				_shape.Rectangle = new Rectangle(
					(int)Math.Round(value.Left * 20),
					(int)Math.Round(value.Top * 20),
					(int)Math.Round(value.Width * 20),
					(int)Math.Round(value.Height * 20));
			}
		}

		internal bool IsFlipHorizontal
		{
			get { return _flipHorizontal; }
			set { _flipHorizontal = value; }
		}

		internal bool IsFlipVertical
		{
			get { return _flipVertical; }
			set { _flipVertical = value; }
		}

		internal int ShapePath
		{
			get { return _shapePath; }
			set { _shapePath = value; }
		}

		internal RtfPicture Picture
		{
			get { return _picture; }
			set { _picture = value; }
		}

		internal float Rotation
		{
			get { return _shape.Rotation; }
			set { _shape.Rotation = value; }
		}

		internal bool IsFill
		{
			get { return _fill; }
			set { _fill = value; }
		}

		internal bool IsFilled
		{
			get { return _filled; }
			set { _filled = value; }
		}

		internal bool IsArrowheads
		{
			get { return _arrowheads; }
			set { _arrowheads = value; }
		}

		internal bool IsLayoutInCell
		{
			get { return _layoutInCell; }
			set { _layoutInCell = value; }
		}

		internal Color LineColor
		{
			get { return _lineColor; }
			set { _lineColor = value; }
		}

		internal int LineWidth
		{
			get { return _lineWidth; }
			set { _lineWidth = value; }
		}

		internal bool IsLineEndArrowhead
		{
			get { return _lineEndArrowhead; }
			set { _lineEndArrowhead = value; }
		}

		/// <summary>
		/// These members cast to FilledShape and throw InvalidCastException when the current shape
		/// type is not filled.
		/// </summary>
		internal Color FillColor
		{
			get { return ((FilledShape)_shape).FillColor; }
			set { ((FilledShape)_shape).FillColor = value; }
		}

		/// <summary>
		/// The value 65536 serves as the "unset" opacity. It is returned for unfilled or non-filled
		/// shapes, and the Parameters getter skips writing it.
		/// </summary>
		internal int FillOpacity
		{
			get
			{
				if (_shape is FilledShape && (((FilledShape)_shape)).IsFilled)
					return ((FilledShape)_shape).Fill.Opacity;
				else
					return 65536;
			}
			// Assigning an opacity also marks a FilledShape as filled. On other shape types the
			// value is silently dropped.
			set
			{
				if (_shape is FilledShape)
				{
					((FilledShape)_shape).IsFilled = true;
					((FilledShape)_shape).Fill.Opacity = value;
				}
			}
		}

		internal bool IsRecolorFillAsPicture
		{
			get { return _recolorFillAsPicture; }
			set { _recolorFillAsPicture = value; }
		}

		internal bool IsUseShapeAnchor
		{
			get { return _useShapeAnchor; }
			set { _useShapeAnchor = value; }
		}

		internal bool IsLine
		{
			get { return _line; }
			set { _line = value; }
		}

		internal bool IsConsistOfLines
		{
			get { return _ofLines; }
			set { _ofLines = value; }
		}

		internal bool IsLockText
		{
			get { return _lockText; }
			set { _lockText = value; }
		}

		internal bool IsShadow
		{
			get { return _shadow; }
			set { _shadow = value; }
		}

		internal bool Is3D
		{
			get { return _3d; }
			set { _3d = value; }
		}

		internal bool IsNoFillHitTest
		{
			get { return _noFillHitTest; }
			set { _noFillHitTest = value; }
		}

		internal bool IsPreferRelativeResize
		{
			get { return _preferRelativeResize; }
			set { _preferRelativeResize = value; }
		}

		internal int TextId
		{
			get { return _textId; }
			set { _textId = value; }
		}

		internal RtfTextFlowEnum TextFlow
		{
			get { return _textFlow; }
			set { _textFlow = value; }
		}

		internal float TextLeft
		{
			get { return _textLeft; }
			set { _textLeft = value; }
		}

		internal float TextTop
		{
			get { return _textTop; }
			set { _textTop = value; }
		}

		internal float TextRight
		{
			get { return _textRight; }
			set { _textRight = value; }
		}

		internal float TextBottom
		{
			get { return _textBottom; }
			set { _textBottom = value; }
		}

		/// <summary>
		/// Non-filled shapes always report false. Because the setter compares against this getter
		/// first, assigning false to such a shape does nothing. Assigning true makes the cast fail.
		/// </summary>
		internal bool IsWrapText
		{
			get
			{
				if (!(_shape is FilledShape))
					return false;
				else
					return ((FilledShape)_shape).IsWrapText;
			}
			set
			{
				// The FilledShape is only touched when the value actually changes, which is what
				// lets Reset assign false for any shape type.
				if (this.IsWrapText != value)
				{
					((FilledShape)_shape).IsWrapText = value;
				}
			}
		}

		internal bool IsFitShapeToText
		{
			get { return _fitShapeToText; }
			set { _fitShapeToText = value; }
		}

		internal float GeoRight
		{
			get { return _geoRight; }
			set { _geoRight = value; }
		}

		internal float GeoBottom
		{
			get { return _geoBottom; }
			set { _geoBottom = value; }
		}

		internal float AdjustValue
		{
			get { return _adjustValue; }
			set { _adjustValue = value; }
		}

		internal int[,] Vertices
		{
			get { return _verticies; }
			set { _verticies = value; }
		}

		internal int[] SegmentInfo
		{
			get { return _segmentInfo; }
			set { _segmentInfo = value; }
		}

		/// <summary>
		/// A null link reads as an empty string. A single leading '#' is removed, so "#top" reads
		/// as "top".
		/// </summary>
		internal string Hyperlink
		{
			get
			{
				if (_hyperlink == null)
					return "";

				if (_hyperlink.StartsWith("#"))
					return _hyperlink.Substring(1);

				return _hyperlink;
			}
			set
			{
				_hyperlink = value;
			}
		}

		/// <summary>
		/// Returns null when the shape is not filled or has no Fill object; otherwise returns the
		/// fill's image.
		/// </summary>
		internal Image FillImage
		{
			get
			{
				if ((!(_shape is FilledShape)) ||
					((FilledShape)_shape).Fill == null)
					return null;

				return ((FilledShape)_shape).Fill.Image;
			}
			set
			{
				// A non-null image sets both this shape's _filled flag and the FilledShape's
				// IsFilled, and switches the fill type to Picture. A null image clears the flags
				// and reverts the type to Solid.
				_filled = ((FilledShape)_shape).IsFilled =
					!(value == null);
				((FilledShape)_shape).Fill.FillType =
					value != null ? FillType.Picture : FillType.Solid;
				((FilledShape)_shape).Fill.Image = value;
			}
		}

		// Methods

		internal bool IsRectangleEqual(RectangleF rc)
		{
			return IsRectangleEqual(rc.Left, rc.Top, rc.Right, rc.Bottom);
		}

		/// <summary>
		/// Compares in the exposed units with a tolerance under 1 on each edge. A stored left of
		/// 20.5 matches 21.4 but not 21.5.
		/// </summary>
		internal bool IsRectangleEqual(float left, float top, float right, float bottom)
		{
			RectangleF rc = Rectangle;
			if (Math.Abs(rc.Left - left) < 1 &&
				Math.Abs(rc.Top - top) < 1 &&
				Math.Abs(rc.Right - right) < 1 &&
				Math.Abs(rc.Bottom - bottom) < 1)
				return true;
			else
				return false;
		}

		/// <summary>
		/// The returned collection is owned by this shape. Read calls this method for each sp
		/// group.
		/// </summary>
		internal RtfParamCollection ReadParameters(RtfReader reader)
		{
			RtfParamCollection rp = new RtfParamCollection(this);
			rp.Read(reader);
			return rp;
		}
		/// <summary>
		/// Reading stops when an ordinary group closes at a depth shallower than the depth at
		/// entry, so nested groups inside the shape are consumed without ending the loop.
		/// </summary>
		internal override void Read(RtfReader reader)
		{
			int oldLevel = reader.Depth;

			while (reader.Read())
			{
				switch (reader.ElementType)
				{
					case RtfElementType.NameAttribute:
						switch (reader.Name)
						{
							case "shpinst":
								// The picture is created on first use, so several shpinst groups
								// read into the same RtfPicture.
								if (_picture == null)
									_picture = new RtfPicture(this);
								_picture.Read(reader);
								break;
							case "sp":
								ReadParameters(reader);
								break;
							default:
								// Control words this class does not handle are passed to
								// RtfInnerDocument.RtfFormat instead of being ignored.
								RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.NumberAttribute:
						RtfNumberElement numberElement =
							(RtfNumberElement)reader.Element;
						switch (reader.Name)
						{
							// Only shplid is taken from number attributes. It sets _id, not the
							// DrawingShape's Id.
							case "shplid":
								_id = numberElement.Number;
								break;
							default:
								RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.OrdinaryGroup:
						RtfGroupElement groupElement =
							(RtfGroupElement)reader.Element;
						if (oldLevel > reader.Depth && groupElement.Closed)
							return;
						else
							break;
					case RtfElementType.TextAttribute:
						break;
					case RtfElementType.NewLine:
						break;
					case RtfElementType.SpecificGroup:
						break;
					default:
						RtfInnerDocument.RtfFormat(reader);
						break;
				}
			}
		}

		/// <summary>
		/// Emits a shp group containing a specific group that holds the shplid number followed by
		/// the Parameters collection. The two final end-group calls close the specific group and
		/// then the shp group.
		/// </summary>
		internal override void Write(RtfWriter writer)
		{
			writer.WriteStartGroup();
			writer.WriteName("shp");

			writer.WriteStartSpecificGroup();
			writer.WriteNumber("shplid", _id);
			this.Parameters.Write(writer);
			// Only text boxes write a shptxt group; it stays empty when _resultContent is not set.
			if (ShapeType == ShapeType.TextBox)
			{
				writer.WriteStartGroup();
				writer.WriteName("shptxt");
				// A space follows the shptxt name, so the written content is not read as part of
				// the control word.
				writer.WriteSpace();
				if (_resultContent != null)
					((RtfObject)_resultContent).Write(writer);
				writer.WriteEndGroup();
			}
			writer.WriteEndGroup();
			writer.WriteEndGroup();
		}

		internal override void Read(XmlReader reader)
		{
		}

		internal override void Write(XmlWriter writer)
		{
		}

		/// <summary>
		/// Each reset takes the next value of the shared static counter
		/// RtfDrawingCanvas.ShapeIdentifier, so every reset shape gets a new id.
		/// </summary>
		internal override void Reset()
		{
			base.Reset();
			// reset
			_id = ++RtfDrawingCanvas.ShapeIdentifier;
			// The type is reset before IsWrapText, so the wrap reset below applies to the new
			// shape.
			ShapeType = ShapeType.None;
			_layoutInCell = true;
			_arrowheads = true;
			_lineColor = Color.Black;
			// Defaults here are the values the Parameters getter compares against to omit
			// properties: 9525 line width, black line colour, text id 65535, insets 4500 and 2340,
			// and left-to-right flow. Changing one requires changing the matching comparison.
			_lineWidth = 9525;
			_line = true;
			_preferRelativeResize = true;
			_textId = 65535;
			_textFlow = RtfTextFlowEnum.LeftToRight;
			_textLeft = 4500.0f;
			_textTop = 2340.0f;
			_textRight = 4500.0f;
			_textBottom = 2340.0f;
			this.IsWrapText = false;
		}

		/// <summary>
		/// The getter builds a new collection on every call from the current state. The setter
		/// applies only the keys present in the collection it is given.
		/// </summary>
		internal virtual RtfParamCollection Parameters
		{
			get
			{
				RtfParamCollection pc = new RtfParamCollection(this);

				// Properties into init-parameters
				RtfDrawingCanvas drCanvas = Owner.Owner as RtfDrawingCanvas;
				// Coordinates are written only when the owner's owner is a drawing canvas. They
				// are offset by the canvas's Left and Top.
				if (drCanvas != null)
				{
					float left = drCanvas.Left;
					float top = drCanvas.Top;
					pc["relLeft"] = left + Left;
					pc["relTop"] = top + Top;
					pc["relRight"] = left + Right;
					pc["relBottom"] = top + Bottom;
				}

				pc["fRelFlipH"] = IsFlipHorizontal;
				pc["fRelFlipV"] = IsFlipVertical;
				pc["shapeType"] = ShapeType;
				// Geometry size, path and rotation are written only when greater than zero. A zero
				// or negative rotation is not written.
				if (GeoRight > 0)
					pc["geoRight"] = GeoRight;
				if (GeoBottom > 0)
					pc["geoBottom"] = GeoBottom;
				if (ShapePath > 0)
					pc["shapePath"] = ShapePath;
				if (Rotation > 0)
					pc["rotation"] = Rotation;

				// The text block is written only for shapes with a linked text id or text boxes.
				// Inside it, each value is written only when it differs from its Reset default.
				if (TextId > 65535 || ShapeType == ShapeType.TextBox)
				{
					if (TextId > 65535)
						pc["lTxid"] = TextId;
					if (TextFlow != RtfTextFlowEnum.LeftToRight)
						pc["txflTextFlow"] = (int)TextFlow;
					if (IsLockText)
						pc["fLockText"] = IsLockText;
					if (TextLeft != 4500.0f)
						pc["dxTextLeft"] = TextLeft;
					if (TextTop != 2340.0f)
						pc["dyTextTop"] = TextTop;
					if (TextRight != 4500.0f)
						pc["dxTextRight"] = TextRight;
					if (TextBottom != 2340.0f)
						pc["dyTextBottom"] = TextBottom;
					// The value 2 marks wrapping as off. The setter turns wrapping off only when
					// it reads that exact value.
					if (!IsWrapText)
						pc["WrapText"] = 2;
					// The fit-to-text flag is written when wrapping is on, even if it is false, or
					// whenever it is set.
					if (IsWrapText || IsFitShapeToText)
						pc["fFitShapeToText"] = IsFitShapeToText;
				}

				if (ShapeType == ShapeType.RoundRectangle &&
					AdjustValue != 200.0f)
					pc["adjustValue"] = AdjustValue;
				if (ShapeType == ShapeType.PictureFrame)
					pc["cxk"] = 0;

				if (_picture != null)
				{
					// BeforeWrite is called on each access, so every read of Parameters prepares
					// the picture against the current document again.
					Picture.BeforeWrite(this.Document);
					pc["pib"] = Picture;
					pc["pibFlags"] = 2;
				}

				if (FillImage != null)
				{
					// The fill image is wrapped in a new RtfPicture each time, so no fill picture
					// object is kept on the shape.
					RtfPicture fillPicture = new RtfPicture(this.FillImage);
					fillPicture.BeforeWrite(this.Document);
					pc["fillBlip"] = fillPicture;
				}

				if (Vertices != null)
					pc["pVerticies"] = Vertices;
				if (SegmentInfo != null)
					pc["pSegmentInfo"] = SegmentInfo;

				if (IsShadow)
					pc["fShadowOK"] = IsShadow;
				if (Is3D)
					pc["f3DOK"] = Is3D;
				if (IsConsistOfLines)
					pc["fLineOK"] = IsConsistOfLines;

				if (IsFilled)
					pc["fillColor"] = FillColor;
				// Opacity is written only when it is not the 65536 "unset" value. Text boxes
				// always get the recolor flag, even at default opacity.
				if (FillOpacity != 65536)
					pc["fillOpacity"] = FillOpacity;
				if (FillOpacity != 65536 || ShapeType == ShapeType.TextBox)
					pc["fRecolorFillAsPicture"] = IsRecolorFillAsPicture;
				if (IsUseShapeAnchor ||
					(ShapeType == ShapeType.TextBox && IsWrapText))
					pc["fUseShapeAnchor"] = IsUseShapeAnchor;

				if (IsFill)
					pc["fFillOK"] = IsFill;
				pc["fFilled"] = IsFilled;
				// The fill type is written as the decimal string of its byte value.
				if (IsFilled && ((FilledShape)_shape).Fill != null)
					pc["fillType"] = ((byte)((FilledShape)_shape).Fill.FillType).ToString();

				// Line colour, arrowheads and width are written only when the shape draws a line.
				// The fLine flag itself is written either way.
				if (IsLine)
				{
					if (LineColor != Color.Black)
						pc["lineColor"] = LineColor;
					if (IsLineEndArrowhead)
						pc["lineEndArrowhead"] = IsLineEndArrowhead;
					if (!IsArrowheads)
						pc["fArrowheadsOK"] = IsArrowheads;
					if (LineWidth != 9525)
						pc["lineWidth"] = LineWidth;
				}
				if (IsNoFillHitTest)
					pc["fNoFillHitTest"] = IsNoFillHitTest;
				pc["fLine"] = IsLine;

				if (IsPreferRelativeResize == false)
					pc["fPreferRelativeResize"] = IsPreferRelativeResize;

				// A hyperlink is serialized as a small RTF fragment with hl, hlfr and either hlsrc
				// or hlloc, and stored as bytes under pihlShape. Absolute links gain a trailing
				// '/' if they lack one, and use hlsrc. Other links use hlloc.
				if (Hyperlink.Length > 0)
					using (MemoryStream stream = new MemoryStream())
					{
						using (RtfWriter rw = new RtfWriter(Document, stream))
						{
							string hyperlink = Hyperlink;
							bool isAbsolute = RtfHyperlink.IsAbsoluteLink(hyperlink);
							if (isAbsolute && hyperlink[hyperlink.Length - 1] != '/')
								hyperlink += "/";
							rw.WriteStartSpecificGroup();
							// hl
							rw.WriteName("hl");
							// hlfr
							rw.WriteStartGroup();
							rw.WriteName("hlfr");
							rw.WriteText(hyperlink);
							rw.WriteEndGroup();
							// hlsrc | hlloc
							rw.WriteStartGroup();
							rw.WriteName(isAbsolute ? "hlsrc" : "hlloc");
							rw.WriteText(hyperlink);
							rw.WriteEndGroup();
							rw.WriteEndGroup();

							// The fragment is copied out of the stream before the writer is
							// disposed. fIsButton is written together with it.
							pc["pihlShape"] = stream.ToArray();
							pc["fIsButton"] = 1;
						}
					}

				pc["fLayoutInCell"] = IsLayoutInCell;
				return pc;
			}
			set
			{
				// A null or empty collection leaves the shape untouched.
				if (value == null || value.IsEmpty)
					return;

				RtfDrawingCanvas drCanvas = Owner.Owner as RtfDrawingCanvas;
				if (drCanvas != null)
				{
					float dxCh = drCanvas.Left;
					float dyCh = drCanvas.Top;
					float left = Left;
					float top = Top;
					float right = Right;
					float bottom = Bottom;
					// Each rel value is in twentieths and is made relative to the canvas, and
					// missing edges keep their current value. With relLeft 2400 and canvas Left
					// 100, the left edge becomes 2400 / 20 - 100 = 20.
					if (value.Contains("relLeft")) left = (float)value["relLeft"] / 20.0f - dxCh;
					if (value.Contains("relTop")) top = (float)value["relTop"] / 20.0f - dyCh;
					if (value.Contains("relRight")) right = (float)value["relRight"] / 20.0f - dxCh;
					if (value.Contains("relBottom")) bottom = (float)value["relBottom"] / 20.0f - dyCh;
					// The rectangle is applied before the type change below, and the ShapeType
					// setter copies the rectangle into the new DrawingShape.
					Rectangle = RectangleF.FromLTRB(left, top, right, bottom);
				}

				if (value.Contains("fRelFlipH"))
					IsFlipHorizontal = (bool)value["fRelFlipH"];
				if (value.Contains("fRelFlipV"))
					IsFlipVertical = (bool)value["fRelFlipV"];
				// The type must be applied before the fill, opacity and wrap keys. Those are
				// stored on the DrawingShape, and a later type change would discard them.
				if (value.Contains("shapeType"))
					ShapeType = (ShapeType)value["shapeType"];
				if (value.Contains("geoRight"))
					GeoRight = (float)value["geoRight"] / 20.0f;
				if (value.Contains("geoBottom"))
					GeoBottom = (float)value["geoBottom"] / 20.0f;
				if (value.Contains("shapePath"))
					ShapePath = (int)value["shapePath"];
				// Rotation is divided by 20 on read, while the getter writes Rotation as stored.
				if (value.Contains("rotation"))
					Rotation = (float)value["rotation"] / 20.0f;

				// This condition uses the type just read, so a text box gets its text settings
				// even without lTxid.
				if (value.Contains("lTxid") || ShapeType == ShapeType.TextBox)
				{
					if (value.Contains("lTxid"))
						TextId = (int)value["lTxid"];
					if (value.Contains("txflTextFlow"))
						TextFlow = (RtfTextFlowEnum)value["txflTextFlow"];
					if (value.Contains("fLockText"))
						IsLockText = (bool)value["fLockText"];
					if (value.Contains("dxTextLeft"))
						TextLeft = (float)value["dxTextLeft"] / 20.0f;
					if (value.Contains("dyTextTop"))
						TextTop = (float)value["dyTextTop"] / 20.0f;
					if (value.Contains("dxTextRight"))
						TextRight = (float)value["dxTextRight"] / 20.0f;
					if (value.Contains("dyTextBottom"))
						TextBottom = (float)value["dyTextBottom"] / 20.0f;
					if (value.Contains("WrapText"))
					{
						int wrapText = (int)value["WrapText"];
						// Only the value 2 turns wrapping off. Any other WrapText value leaves the
						// current setting.
						if (wrapText == 2)
							IsWrapText = false;
					}
					if (value.Contains("fFitShapeToText"))
						IsFitShapeToText = (bool)value["fFitShapeToText"];
				}

				// The adjust value is read for any shape type, but the getter writes it back only
				// for round rectangles.
				if (value.Contains("adjustValue"))
					AdjustValue = (float)value["adjustValue"] / 20.0f;
				if (value.Contains("pVerticies"))
					Vertices = (int[,])value["pVerticies"];
				if (value.Contains("pSegmentInfo"))
					SegmentInfo = (int[])value["pSegmentInfo"];

				if (value.Contains("fShadowOK"))
					IsShadow = (bool)value["fShadowOK"];
				if (value.Contains("f3DOK"))
					Is3D = (bool)value["f3DOK"];
				if (value.Contains("fLineOK"))
					IsConsistOfLines = (bool)value["fLineOK"];

				if (value.Contains("fillColor"))
					FillColor = (Color)value["fillColor"];
				if (value.Contains("fillOpacity"))
					FillOpacity = (int)value["fillOpacity"];
				if (value.Contains("fRecolorFillAsPicture"))
					IsRecolorFillAsPicture = (bool)value["fRecolorFillAsPicture"];
				if (value.Contains("fUseShapeAnchor"))
					IsUseShapeAnchor = (bool)value["fUseShapeAnchor"];

				if (value.Contains("fFillOK"))
					IsFill = (bool)value["fFillOK"];
				if (value.Contains("fFilled"))
					IsFilled = (bool)value["fFilled"];

				if (value.Contains("lineColor"))
					LineColor = (Color)value["lineColor"];
				// Unlike the other flags, this one arrives as a number. Any nonzero value means
				// true.
				if (value.Contains("lineEndArrowhead"))
					IsLineEndArrowhead = (int)value["lineEndArrowhead"] != 0 ? true : false;
				if (value.Contains("fArrowheadsOK"))
					IsArrowheads = (bool)value["fArrowheadsOK"];
				if (value.Contains("lineWidth"))
					LineWidth = (int)value["lineWidth"];

				if (value.Contains("fNoFillHitTest"))
					IsNoFillHitTest = (bool)value["fNoFillHitTest"];
				if (value.Contains("fLine"))
					IsLine = (bool)value["fLine"];

				if (value.Contains("fPreferRelativeResize"))
					IsPreferRelativeResize = (bool)value["fPreferRelativeResize"];

				if (value.Contains("pihlShape"))
				{
					// The pihlShape value is read back as a string, encoded as UTF-8 and parsed as
					// RTF. The hl, hlfr, hlsrc and hlloc names are skipped.
					using (MemoryStream stream = new MemoryStream(
						Encoding.UTF8.GetBytes((string)value["pihlShape"])))
					{
						using (RtfReader rw = new RtfReader(Document, stream))
						{
							while (rw.Read())
							{
								switch (rw.ElementType)
								{
									case RtfElementType.NameAttribute:
										switch (rw.Name)
										{
											case "hl":
											case "hlfr":
											case "hlsrc":
											case "hlloc":
												break;
											default:
												RtfInnerDocument.RtfFormat(rw);
												break;
										}
										break;
									case RtfElementType.NumberAttribute:
										RtfNumberElement numberElement =
											(RtfNumberElement)rw.Element;
										string name = rw.Name;
										RtfInnerDocument.RtfFormat(rw);
										break;
									case RtfElementType.TextAttribute:
										// Every text run assigns Hyperlink, so the last text in
										// the fragment wins. The getter writes the same link under
										// both hlfr and the source or location group.
										Hyperlink = rw.Value;
										break;
									case RtfElementType.OrdinaryGroup:
										break;
									case RtfElementType.NewLine:
										break;
									case RtfElementType.SpecificGroup:
										break;
									default:
										RtfInnerDocument.RtfFormat(rw);
										break;
								}
							}
						}
					}
				}

				// The layout-in-cell flag is applied last. It changes nothing that the earlier
				// keys depend on.
				if (value.Contains("fLayoutInCell"))
					IsLayoutInCell = (bool)value["fLayoutInCell"];
			}
		}
	}
}
