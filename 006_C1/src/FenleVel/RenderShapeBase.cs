using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
  /// <summary>
  /// The base for all shape classes.
  /// </summary>
  public abstract class RenderShapeBase : RenderObject
  {
    /// <summary>
    /// Passed as the background colour when a shadow is stroked, so only the shadow colour shows.
    /// </summary>
    static internal readonly System.Windows.Media.Color c_TransparentColor = System.Windows.Media.Colors.Transparent;
    /// <summary>
    /// The struct that containts information that can help to the derived classes to draw shape.
    /// </summary>
    protected struct ShapeParams
    {
      /// <summary>
      /// Null when the style has no line, the line is empty, or its width is under one pixel;
      /// derived classes treat null as "no outline".
      /// </summary>
      public LineDef          Pen;
      /// <summary>
      /// Pen width in device pixels at the horizontal DPI; zero whenever Pen is null.
      /// </summary>
      public int              PenWidth;
      public bool             ShadowVisible;
      /// <summary>
      /// Filled only when ShadowVisible is true; otherwise it keeps its default values.
      /// </summary>
      public ShadowParams     ShadowParams;
      public IScriptContext   Context;
    }
    /// <summary>
    /// The props are serialized as content under the "Properties" element, not as a reference.
    /// </summary>
    [XmlElement("Properties")]
    [C1TypeSerialization(C1TypeSerializationEnum.Content)]
    private ShapeProps _props;
    /// <summary>
    /// Creates <see cref="Shape"/> properties object that will be used by shape rendering object.
    /// </summary>
    /// <returns>New <see cref="Shape"/> properties object.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected abstract ShapeProps CreateProps();
    /// <summary>
    /// Draws shape represented with this render object.
    /// </summary>
    /// <param name="g">Graphics object to which to draw a shape.</param>
    /// <param name="drawBoundsPx">A rectangle (in pixels) that surround the shape maximally.</param>
    /// <param name="shapeParams">Some additional information about shape.</param>
    protected abstract void DrawShape(System.Drawing.Graphics g, System.Drawing.Rectangle drawBoundsPx, ShapeParams shapeParams);
    /// <summary>
    /// Creates new instance of RenderShapeBase object.
    /// </summary>
    public RenderShapeBase() : this(null) {}
    /// <summary>
    /// Creates new instance of RenderShapeBase object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderShapeBase(C1PrintDocument document) : base(document) {}

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override void InitRenderObject()
    {
      base.InitRenderObject();
      // The props come from the derived class during base initialisation, so CreateProps must not
      // rely on fields set in the derived constructor.
      _props = CreateProps();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override bool GetDefaultClip()
    {
      // Shapes are not clipped to their bounds by default, so wide outlines and shadows may draw
      // past the block.
      return false;
    }

    ///<summary>
    ///Makes the instance a clone (deep copy) of the specified RenderObject.
    ///</summary>
    ///<param name="source">A source object.</param>
    ///<param name="assignDataBinding">Whether to assign data binding too.</param>
    ///<param name="assignChildren">Where do deep cloning.</param>
    ///<param name="assignAnchors">Whether to assign anchors info too.</param>
    ///<param name="assignHyperlink">Whether to assign hyperlink info too.</param>
    ///<param name="assignName">Whether to assign name too.</param>
    ///<param name="assignStyle">Whether to assign object's style or not.</param>
    public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren, bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
    {
      base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
      RenderShapeBase sourceShape = source as RenderShapeBase;
      // Props are copied only when the source is also a shape; otherwise this object keeps its own
      // props.
      if (sourceShape != null) _props.AssignFrom(sourceShape._props);
    }
    /// <summary>
    /// Gets common shape properties.
    /// </summary>
    public ShapeProps Shape
    {
      get { return _props; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override void InternalResetLayoutDimensions(RefDim dimensions)
    {
      base.InternalResetLayoutDimensions(dimensions);
      // A layout reset marks the shape unresolved, so resolved points and bounds are worked out
      // again before the next draw.
      ResolvedInfo.IsShapeResolved = false;
    }

    /// <summary>
    /// Resolves the pen and shadow for this draw and passes them to the shape-specific overload.
    /// </summary>
    internal void DrawShape(System.Drawing.Graphics g, IScriptContext context, System.Drawing.Rectangle drawBoundsPx)
    {
      ShapeParams shapeParams = new ShapeParams();
      shapeParams.Context = context;
      shapeParams.PenWidth = 0;
      shapeParams.Pen = Style.GetShapeLine(context);
      if (shapeParams.Pen != null)
      {
        if (shapeParams.Pen.IsEmpty())
          shapeParams.Pen = null;
        else
        {
          // The line width must be an absolute length, or the cast throws. It is converted to
          // whole pixels at DpiX and used for both axes.
          shapeParams.PenWidth = Document.FromRU(Document.GetLengthAbsValue((LengthAbs)shapeParams.Pen.Width.AsUnit, Style, context), g.DpiX, false);
          if (shapeParams.PenWidth <= 0) shapeParams.Pen = null;
        }
      }
      // A shadow is drawn only when the block has no borders and no background; otherwise the
      // shape gets none.
      shapeParams.ShadowVisible = Style.IsShadowVisible(context) && !Style.IsHasBorders(context) && !Style.IsHasBackground(context);
      if (shapeParams.ShadowVisible)
        shapeParams.ShadowParams = GetShadowParams(g, this);
      DrawShape(g, drawBoundsPx, shapeParams);
    }

    internal override FragmentResolvedInfo CreateResolvedInfo()
    {
      return new ShapeResolvedInfo();
    }

    internal ShapeResolvedInfo ResolvedInfo
    {
      get { return (ShapeResolvedInfo)base.ResolvedInfo; }
    }
  }
}
