using System;
using System.Collections;
using System.Xml.Serialization;

using C1.FenleVel.Serialization;
using Strings = C1.FenleVel.Strings;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a collection of render objects.
	/// </summary>
	public class RenderObjectCollection : OwnedCollection, IRenderObjectContainer
	{
		#region Initialization

		internal RenderObjectCollection()
			: base()
		{
		}

		internal RenderObjectCollection(ICollectionOwner owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Maps each non-empty Name to its object so names stay unique and name lookups avoid a
		/// scan. Created lazily on the first named insert, so null means no named object has been
		/// added since the last clear.
		/// </summary>
		private RenderObjectCollection.NamesHashTable _namesTable;

		private class NamesHashTable : Hashtable
		{
			public NamesHashTable()
				: base()
			{
			}
		}

		#endregion ENDOF Initialization

		#region Protected overrides

		/// <summary>
		/// Dropping the whole table is enough after Clear, because the next named insert rebuilds
		/// it from scratch.
		/// </summary>
		protected override void OnClearComplete()
		{
			this._namesTable = null;
		}

		/// <summary>
		/// Unnamed objects were never entered in the table, so only a non-empty name has to be
		/// removed.
		/// </summary>
		protected override void OnRemoveComplete(int index, Object value)
		{
			base.OnRemoveComplete(index, value);
			if (this._namesTable != null)
			{
				string name = ((RenderObject)value).Name;
				if (name != null && name.Length > 0)
				{
					this._namesTable.Remove(name);
				}
			}
		}

		/// <summary>
		/// The new value's name was already registered in OnSet, so only the replaced object's name
		/// is released here.
		/// </summary>
		protected override void OnSetComplete(int index, Object oldValue, Object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			if (this._namesTable != null)
			{
				string name = ((RenderObject)oldValue).Name;
				if (name != null && name.Length > 0)
				{
					this._namesTable.Remove(name);
				}
			}
		}

		#endregion ENDOF Protected overrides

		#region Public overrides

		/// <summary>
		/// The new name is checked before the slot is replaced, so a duplicate throws and leaves
		/// the collection unchanged. The old value's name is still registered at this point, so
		/// assigning an object whose name equals the one it replaces also throws.
		/// </summary>
		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			base.OnSet(index, oldValue, newValue);
			RenderObject renObj = (RenderObject)newValue;
			CheckRenderObjectName(renObj, renObj.Name);
		}

		/// <summary>
		/// Registers the name before the item is stored, so a duplicate name throws and nothing is
		/// inserted.
		/// </summary>
		protected override void OnInsert(int index, Object value)
		{
			base.OnInsert(index, value);
			RenderObject renObj = (RenderObject)value;
			CheckRenderObjectName(renObj, renObj.Name);
		}

		#endregion ENDOF Public overrides

		#region Type

		/// <summary>
		/// Gets the type of an item in the collection.
		/// </summary>
		protected override Type GetItemType()
		{
			return typeof(RenderObject);
		}

		#endregion ENDOF Type

		#region Internal functions

		/// <summary>
		/// Returns total count of all objects included in this collection, including all nested children's.
		/// </summary>
		internal int GetNestedObjectCount()
		{
			int count = 0;
			foreach (RenderObject renObj in this)
			{
				if (renObj.Copies == null)
				{
					count += 1 + renObj.GetNestedObjectCount();
				}
				else
				{
					foreach (RenderObject copyObj in renObj.Copies)
					{
						count += 1 + copyObj.GetNestedObjectCount();
					}
				}
			}
			return count;
		}

		#endregion ENDOF Internal functions

		#region Implementation of IRenderObjectContainer

		/// <summary>
		/// Names are unique only within this one collection, not across the tree. Null or empty
		/// names are not tracked, so any number of unnamed objects is allowed.
		/// </summary>
		void IRenderObjectContainer.CheckRenderObjectName(RenderObject ro, string newName)
		{
			this.CheckRenderObjectName(ro, newName);
		}

		internal void CheckRenderObjectName(RenderObject ro, string newName)
		{
			if (newName == null || newName.Length == 0)
			{
				this.RemoveOldRenderObjectName(ro, newName);
				return;
			}
			if (this._namesTable == null)
			{
				this._namesTable = new RenderObjectCollection.NamesHashTable();
			}
			// Hashtable keys use the default string comparison, so names that differ only in case
			// are treated as distinct.
			if (this._namesTable.ContainsKey(newName))
			{
				throw new Exception(String.Format(Strings.NamedCollection.Errors.NameAlreadyExists, newName));
			}
			this.RemoveOldRenderObjectName(ro, newName);
			this._namesTable.Add(newName, ro);
		}

		private void RemoveOldRenderObjectName(RenderObject ro, string newName)
		{
			string oldName = ro.Name;
			if (this._namesTable != null && oldName != null && oldName.Length > 0 && oldName != newName
				&& (object)this._namesTable[oldName] == (object)ro)
			{
				this._namesTable.Remove(oldName);
			}
		}
		#endregion ENDOF Implementation of IRenderObjectContainer

		#region Public functions

		/// <summary>
		/// Adds ro into the collection.
		/// </summary>
		/// <param name="ro">Object to be added.</param>
		/// <returns>Index, at which the item is inserted.</returns>
		public int Add(RenderObject ro)
		{
			return base.AddInt(ro);
		}

		/// <summary>
		/// Removes ro from the collection.
		/// </summary>
		/// <param name="ro">Object to be removed.</param>
		public void Remove(RenderObject ro)
		{
			this.RemoveInt(ro);
		}

		/// <summary>
		/// Inserts ro into the collection at the specified position.
		/// </summary>
		/// <param name="index">Position to insert item at.</param>
		/// <param name="ro">Object to be inserted. Can not be null.</param>
		public void Insert(int index, RenderObject ro)
		{
			this.InsertInt(index, ro);
		}

		/// <summary>
		/// Gets zero-based index of the item with the given name in the collection.
		/// </summary>
		public int IndexOfName(string name)
		{
			// Returns -1 for a name that is not registered, because the lookup yields null and
			// IndexOf(null) finds nothing.
			if (name == null || name.Length == 0 || this._namesTable == null || this._namesTable.Count == 0)
			{
				return -1;
			}
			RenderObject ro = ((RenderObject)_namesTable[name]);
			return base.IndexOf(ro);
		}

		/// <summary>
		/// Gets first RenderObject in the collection (or its children, or one it's copy) that contains anchor with the specified (case insensitive) name.
		/// </summary>
		public RenderObject FindByAnchorName(string anchorName, out C1Anchor anchor)
		{
			foreach (RenderObject renObj in this)
			{
				if (renObj.HasAnchors)
				{
					if (renObj.Copies == null)
					{
						if ((anchor = renObj.Anchors.FindByName(anchorName)) != null)
						{
							return renObj;
						}
					}
					else
					{
						// When an object has copies, the copies' own anchors are searched first.
						foreach (RenderObject copy in renObj.Copies)
						{
							if (copy.HasAnchors)
							{
								if ((anchor = copy.Anchors.FindByName(anchorName)) != null)
								{
									return copy;
								}
							}
						}
						// An anchor on the source object is reported as its first copy. If the
						// object has no copies at all, a match on the source is ignored.
						if ((anchor = renObj.Anchors.FindByName(anchorName)) != null && renObj.Copies.Count > 0)
						{
							return renObj.Copies[0];
						}
					}
				}
				if (renObj.HasChildren)
				{
					RenderObject foundRenderObject = renObj.Children.FindByAnchorName(anchorName, out anchor);
					if (foundRenderObject != null)
					{
						return foundRenderObject;
					}
				}
			}
			// The out parameter may hold an earlier failed lookup's result, so it is reset before
			// returning null.
			anchor = null;
			return null;
		}

		IDocumentPart IRenderObjectContainer.DocumentPart
		{
			get
			{
				return Owner as IDocumentPart;
			}
		}
		#endregion ENDOF Public functions

		#region Public Properties

		/// <summary>
		/// Gets the RenderObject object containing this collection.
		/// </summary>
		RenderObject IRenderObjectContainer.RenderObject
		{
			get
			{
				return Owner as RenderObject;
			}
		}

		/// <summary>
		/// Gets the number of RenderObject objects contained directly by this collection.
		/// </summary>
		int IRenderObjectContainer.RenderObjectCount
		{
			get { return this.Count; }
		}

		/// <summary>
		/// Gets an item from the collection based on it's name.
		/// </summary>
		public RenderObject this[string index]
		{
			get
			{
				// Returns null, rather than throwing, when the name is null, empty or unknown.
				if (index == null || index.Length == 0 || this._namesTable == null)
				{
					return null;
				}
				return (RenderObject)_namesTable[index];
			}
		}

		/// <summary>
		/// Gets an item from the collection.
		/// </summary>
		public RenderObject this[int index]
		{
			get { return (RenderObject)this.GetByIndex(index); }
			set { this.SetByIndex(index, value); }
		}


		/// <summary>
		/// Gets RenderObject in the collection, based on it's ZBuffer id.
		/// </summary>
		public RenderObject FindById(int id)
		{
			// This is a linear scan of direct items only, and nested children are not searched.
			foreach (RenderObject renObj in this)
			{
				if (renObj.Id == id)
				{
					return renObj;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets RenderObject in the collection, based on the original obejct. 
		/// This technique is used when cross-referencing objects from the collection 
		/// to new objects (i.e. making a copy of the collection will automaticly create new objects, 
		/// booth collections may be cross-references).
		/// </summary>
		public RenderObject FindByOriginal(RenderObject original)
		{
			foreach (RenderObject renObj in this)
			{
				// Compares by reference, so overloaded equality on RenderObject cannot match a
				// different instance.
				if ((object)renObj.Original == (object)original)
				{
					return renObj;
				}
			}
			return null;
		}

		RenderObject IRenderObjectContainer.this[int index]
		{
			get
			{
				return this[index];
			}
		}
		#region C1.FenleVel.IRenderObjectContainer Members (see also index)

		int IRenderObjectContainer.IndexOfRenderObject(RenderObject ro)
		{
			return base.IndexOf(ro);
		}
		#endregion
		#endregion ENDOF Public Properties
	}
}
