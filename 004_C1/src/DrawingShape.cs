/*
 * Holds a drawing shape as a raw table of ushort-keyed properties, along with a shape type, an
 * anchor type, a child property table and optional image bytes. ReadProperties replaces the table
 * from a dictionary and WriteProperties adds it back, so these properties round-trip without being
 * interpreted.
 */
using System.Collections;
using C1.C1Excel;

internal class DrawingShape : Shape
{
	private Hashtable properties;

	private AnchorType anchorType;

	private ShapeType shapeType;

	private Hashtable childProperties;

	private byte[] imageData;

	internal DrawingShape()
		: this(null)
	{
	}

	internal DrawingShape(Worksheet sheet)
		: base(sheet)
	{
		anchorType = AnchorType.Default;
		properties = new Hashtable();
		childProperties = new Hashtable();
		shapeType = ShapeType.None;
	}

	/// <summary>
	/// A shape with no properties counts as empty, and GraphicShapeCollection.InsertShape refuses
	/// empty shapes.
	/// </summary>
	public override bool IsEmpty()
	{
		return properties.Count == 0;
	}

	/// <summary>
	/// Returns the field itself, so a caller's changes alter this shape.
	/// </summary>
	internal Hashtable GetProperties()
	{
		return properties;
	}

	internal override ShapeType GetShapeType()
	{
		return shapeType;
	}

	internal override AnchorType GetAnchorType()
	{
		return anchorType;
	}

	/// <summary>
	/// Only Rectangle, RoundRectangle and TextBox report a text frame.
	/// </summary>
	internal override bool HasTextFrame()
	{
		ShapeType s = this.GetShapeType();
		if (s != ShapeType.Rectangle && s != ShapeType.RoundRectangle)
		{
			if (s != ShapeType.TextBox)
			{
				return false;
			}
		}
		return true;
	}

	internal byte[] GetImageData()
	{
		return imageData;
	}

	internal void SetImageData(byte[] data)
	{
		imageData = data;
	}

	internal Hashtable GetChildProperties()
	{
		return childProperties;
	}

	internal void SetShapeType(ShapeType type)
	{
		shapeType = type;
	}

	internal void SetAnchorType(AnchorType type)
	{
		anchorType = type;
	}

	/// <summary>
	/// Clearing first makes the table hold exactly the incoming keys; each key must be a boxed
	/// ushort or the foreach cast throws.
	/// </summary>
	protected internal override void ReadProperties(IDictionary values)
	{
		properties.Clear();
		foreach (ushort key in values.Keys)
		{
			properties.Add(key, values[key]);
		}
	}

	/// <summary>
	/// Entries are added, not set, so a key already in values makes IDictionary.Add throw.
	/// </summary>
	protected internal override void WriteProperties(IDictionary values)
	{
		foreach (ushort key in properties.Keys)
		{
			values.Add(key, properties[key]);
		}
	}
}
