/*
 * Represents an abstract drawing object on a worksheet as two corner points plus line, fill, text
 * and image attributes. The constructor sets the default colours and opacity that WriteProperties
 * treats as "unset" and therefore skips. ReadProperties loads a dictionary keyed by ushort
 * property ids into the fields, and WriteProperties turns non-default fields back into such
 * entries. Concrete subclasses supply visibility, kind, anchoring and resize behaviour.
 */
using System;
using System.Drawing;
using C1.C1Excel;
using System.Collections;

internal abstract class Shape : ICloneable {
	internal Worksheet				Container;
	internal int					Index;
	internal int					Row;
	internal int					Level;
	/// <summary>
	/// Stored in whatever order they were set, so topLeft need not be above or left of bottomRight;
	/// GetBounds normalises them.
	/// </summary>
	Point							topLeft, bottomRight;	//	Start and end point of drawing object
	object							tag;
	float							rotation;
	string							caption;
	SaveOptions						fill;
	float							lineWidth;
	Color							lineColor;
	LineStyle2						borderStyle;
	TextAlignment					arrowHead;
	Color							fillColor;
	Color							backColor;
	int								opacity;
	string							altText;
	string							toolTip;
	Record							textFormat;
	byte[]							imageData;

	public abstract bool IsHidden{get;}
	internal abstract ShapeType ShapeKind{get;}
	internal abstract AnchorType AnchorKind{get;}
	internal abstract bool IsResizable{get;}

	/// <summary>
	/// Index -1 marks a shape not yet placed; opacity 65536 is the upper bound SetOpacity allows
	/// and is the value WriteProperties omits.
	/// </summary>
	internal Shape(){ fillColor = Color.Transparent; backColor = Color.Transparent; lineColor = Color.Black; opacity = 65536; Index = -1;}

	internal Shape(Worksheet owner) : this(){ Container = owner; }

	#region interface implementations

	object ICloneable.Clone() { return ShallowCopy(); }

	#endregion
	
	#region public properties

	public int GetIndex() { return Index; }

	public int GetRow() { return Row; }

	public int GetLevel() { return Level; }

	public Worksheet GetContainer() { return Container; }

	public Workbook GetWorksheet() { return Container == null ? null : Container.GetWorkbook(); }

	/// <summary>
	/// Builds the rectangle from the smaller coordinates and absolute differences, e.g. topLeft
	/// (50,40) with bottomRight (10,20) gives location (10,20), width 40, height 20.
	/// </summary>
	public Rectangle GetBounds() {
		Point				location = new Point(Math.Min(topLeft.X, bottomRight.X), Math.Min(topLeft.Y, bottomRight.Y));
		int					height = Math.Abs(topLeft.Y - bottomRight.Y), width = Math.Abs(topLeft.X - bottomRight.X);
                
		return new Rectangle(location.X, location.Y, width, height);
	}

	/// <summary>
	/// Compares against the normalised bounds, so an equal rectangle leaves reversed corners
	/// untouched.
	/// </summary>
	public void SetBounds(Rectangle value) { if (value != GetBounds()) { topLeft = value.Location; bottomRight = new Point(value.Right, value.Bottom); } }

	public float GetRotation() { return rotation; }

	public void SetRotation(float value) { rotation = value; }

	public float GetLineWidth() { return lineWidth; }

	public void SetLineWidth(float value) { lineWidth = value; }

	public Color GetLineColor() { return lineColor; }

	public void SetLineColor(Color value) { lineColor = value; }

	public LineStyle2 GetBorderStyle() { return borderStyle; }

	public void SetBorderStyle(LineStyle2 value) { borderStyle = value; }

	public TextAlignment GetArrowHead() { return arrowHead; }

	public void SetArrowHead(TextAlignment value) { arrowHead = value; }

	internal Color GetFillColor() { return fillColor; }

	internal void SetFillColor(Color value) { fillColor = value; }

	internal Color GetBackColor() { return backColor; }

	internal void SetBackColor(Color value) { backColor = value; }

	internal int GetOpacity() { return opacity; }

	/// <summary>
	/// Clamps to 0..65536, e.g. 70000 becomes 65536 and -5 becomes 0.
	/// </summary>
	internal void SetOpacity(int value) { opacity = Math.Max(0, Math.Min(value, 65536)); }

	public string GetCaption() { if (caption == null) return string.Empty; return caption; }

	public void SetCaption(string value) { caption = value; }

	internal object ColorCodec() { return tag; }

	internal void SetTag(object value) { tag = value; }

	internal Point GetTopLeft() { return topLeft; }

	internal void SetTopLeft(Point value) { topLeft = value; }

	internal Point GetBottomRight() { return bottomRight; }

	internal void SetBottomRight(Point value) { bottomRight = value; }

	internal string GetAltText() { if (altText == null) return string.Empty; return altText; }

	internal void SetAltText(string value) { altText = value; }

	internal string GetToolTip() { if (toolTip == null) return string.Empty; return toolTip; }

	internal void SetToolTip(string value) { toolTip = value; }

	internal SaveOptions GetFill() { return fill; }

	internal void SetFill(SaveOptions value) { fill = value; }

	internal Record GetTextFormat() { return textFormat; }

	internal void SetTextFormat(Record value) { textFormat = value; }

	internal byte[] GetImageData() { return imageData; }

	internal void SetImageData(byte[] value) { imageData = value; }

	#endregion

	#region protected methods

	/// <summary>
	/// MemberwiseClone is shallow, so the clone shares the imageData array, textFormat and tag with
	/// the original; only Container is reset.
	/// </summary>
	public virtual Shape ShallowCopy(){
		Shape	clone = (Shape)MemberwiseClone();
		clone.Container = null;				//	Will be initialized when added to anything
		return clone;
	}

	/// <summary>
	/// Each key must be a boxed ushort and each value a boxed int, or the casts throw; unknown ids
	/// are ignored.
	/// </summary>
	protected internal virtual void ReadProperties(IDictionary props) {
		int				val;
		foreach(ushort prop in props.Keys) {
			val = (int)props[prop];
			// The mask keeps the low 14 bits of the id, so ids differing only in the top two bits
			// select the same case.
			switch (prop & 0x3fff){
				// Stored in 1/65536 units, e.g. 5898240 reads as 90.
				case 0x0004:	rotation		= (float)val/65536;								break;
				// Only the low 16 bits index the colour, which drops the 0x08000000 bit that
				// WriteProperties adds.
				case 0x0181:	fillColor		= CellStyle.ColorFromIndex(val & 0xffff);		break;
				case 0x0182:	SetOpacity(val & 0xffff);										break;
				case 0x0183:	backColor		= CellStyle.ColorFromIndex(val & 0xffff);		break;
				case 0x01c0:	lineColor		= CellStyle.ColorFromIndex(val & 0xffff);		break;
				// Stored in 1/635 units, e.g. 12700 reads as 20.
				case 0x01cb:	lineWidth		= (float)val / 635;								break;
				case 0x01cd:	borderStyle		= (LineStyle2)val;								break;
				case 0x01ce:	arrowHead		= (TextAlignment)val;							break;
			}
		}
	}

	/// <summary>
	/// Uses Add, so a props dictionary that already holds one of these ids raises an error under
	/// the IDictionary contract; defaults are left out.
	/// </summary>
	protected internal virtual void WriteProperties(IDictionary props) {
		int				val;
		if (rotation != 0) {
			val = (int)Math.Round(rotation * 65536, 0);
			props.Add((ushort)0x0004, val);
		}
		if (fillColor != Color.Transparent) {
			val = CellStyle.IndexFromColor(fillColor);
			props.Add((ushort)0x0181, val | 0x08000000);
		}
		if (opacity != 65536) {
			props.Add((ushort)0x0182, opacity);
		}
		if (backColor != Color.Transparent) {
			val = CellStyle.IndexFromColor(backColor);
			props.Add((ushort)0x0183, val | 0x08000000);
			// A second entry with a fixed value always accompanies a non-transparent backColor.
			props.Add((ushort)0x01bf, 0x00100010);
		}
		if (lineColor != Color.Black) {
			val = CellStyle.IndexFromColor(lineColor);
			props.Add((ushort)0x01c0, val | 0x08000000);
		}
		if (lineWidth > 0) {
			props.Add((ushort)0x01cb, (int)Math.Round(lineWidth * 635, 0));
		}
		// Border style and arrow head are written only when a line width exists; arrowHead is
		// written even when zero, borderStyle only when non-zero.
		if (lineWidth > 0 && borderStyle != 0) {
			props.Add((ushort)0x01cd, (int)borderStyle);
		}
		if (lineWidth > 0) {
			props.Add((ushort)0x01ce, (int)arrowHead);
		}
	}

	#endregion
}
