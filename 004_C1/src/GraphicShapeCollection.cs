/*
 * Keeps a worksheet's shapes in insertion order and finds them by the integer id each shape
 * reports. Lookup, containment and removal all go through the linear IndexOfId scan, and insertion
 * ties each added shape to this collection's sheet.
 */
using System;
using System.Collections;
using System.Reflection;

[DefaultMember("Item")]
internal class GraphicShapeCollection : CollectionBase
{
	private Worksheet sheet;

	internal GraphicShapeCollection(Worksheet sheet)
	{
		this.sheet = sheet;
	}

	public Shape GetShapeAt(int index)
	{
		return (Shape)List[index];
	}

	public Worksheet GetSheet()
	{
		return sheet;
	}

	public bool ContainsShape(Shape shape)
	{
		return this.ContainsId(shape.GetId());
	}

	public bool ContainsId(int id)
	{
		return this.IndexOfId(id) != -1;
	}

	public int IndexOfShape(Shape shape)
	{
		return this.IndexOfId(shape.GetId());
	}

	/// <summary>
	/// Returns the position of the first shape with this id, or -1 when none matches.
	/// </summary>
	public int IndexOfId(int id)
	{
		for (int index = 0; index < Count; index++)
		{
			if (this.GetShapeAt(index).GetId() == id)
			{
				return index;
			}
		}
		return -1;
	}

	public bool RemoveShape(Shape shape)
	{
		if (shape != null)
		{
			return this.RemoveById(shape.GetId());
		}
		return false;
	}

	public bool RemoveById(int id)
	{
		int index = this.IndexOfId(id);
		if (index < 0)
		{
			return false;
		}
		RemoveAt(index);
		return true;
	}

	public Shape AddShape(Shape shape)
	{
		return this.InsertShape(Count, shape);
	}

	/// <summary>
	/// Empty shapes are skipped and give null. The duplicate check runs only when the shape already
	/// has a sheet; if its id is already present, an ArgumentException is thrown.
	/// </summary>
	public virtual Shape InsertShape(int index, Shape shape)
	{
		if (shape.IsEmpty())
		{
			return null;
		}
		if (shape.GetSheet() != null && this.ContainsShape(shape))
		{
			string message = "Graphic canvas shape is already a member of this sheet.";
			ArgumentException ex = new ArgumentException(message);
			throw ex;
		}
		shape.sheet = sheet;
		List.Insert(index, shape);
		return shape;
	}

	/// <summary>
	/// Each shape is copied and then re-pointed to targetSheet by AddShape; copies that are empty
	/// are dropped.
	/// </summary>
	internal GraphicShapeCollection CloneForSheet(Worksheet targetSheet)
	{
		GraphicShapeCollection copy = new GraphicShapeCollection(targetSheet);
		foreach (Shape shape in this)
		{
			copy.AddShape(shape.Copy());
		}
		return copy;
	}
}
