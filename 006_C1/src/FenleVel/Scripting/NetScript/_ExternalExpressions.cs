/*
 * Defines four script-expression managers, each a single shared instance reached through Instance,
 * that tie compiled script objects to a context: a data binding, a data set handler, a render
 * fragment or a render object. Each manager reports its nested abstract ScriptObject type from
 * GetScriptObjectType, and those objects expose the document, tags, fields and bindings to script
 * code. Render-side script objects OR flags into Dependencies when a page, aggregate or binding
 * member is read, and throw a not-available exception when the context cannot supply it.
 * DataSetFieldExpression reuses a compiled object only when text, options and field names match.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using Scripting = C1.FenleVel.Scripting;

namespace C1.FenleVel.Scripting.NetScript
{
	#region DataBindingExpression

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DataBindingExpression : ExpressionBase<DataBinding.C1DataBinding>
	{
		private DataBindingExpression()
		{
		}

		internal static DataBindingExpression Instance
		{
			get { return s_Instance; }
		}
		/// <summary>
		/// Created during type initialization; the private constructor lets no other code make a
		/// second instance.
		/// </summary>
		static DataBindingExpression s_Instance = new DataBindingExpression();

		protected override Type GetScriptObjectType()
		{
			return typeof(ScriptObject);
		}

		public abstract class ScriptObject : ExpressionBase<DataBinding.C1DataBinding>.ScriptObjectBase
		{
			protected C1PrintDocument Document
			{
				get { return Context.Owner.GetDocument(); }
			}

			protected TagCollection Tags
			{
				get { return Document.Tags; }
			}

			protected DataBinding.C1DataBinding DataBinding
			{
				get { return Context; }
			}

			protected DataBinding.FieldCollection Fields
			{
				get { return Context.Fields; }
			}

			protected DataBinding.C1DataBinding Parent
			{
				get { return Context.Parent; }
			}
		}
	}
	#endregion

	#region DataSetFieldExpression

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DataSetFieldExpression : ExpressionBase<DataBinding.IDBDataHandler>
	{
		private DataSetFieldExpression()
		{
		}

		internal static DataSetFieldExpression Instance
		{
			get { return s_Instance; }
		}
		static DataSetFieldExpression s_Instance = new DataSetFieldExpression();

		protected override Type GetScriptObjectType()
		{
			return typeof(ScriptObject);
		}

		/// <summary>
		/// A cached object is reused only if its script text matches, its field count equals the
		/// data set's, its scripting options compare equal, and each field name equals the data set
		/// field at the same index. Example: cached fields (A, B) against data set fields (A, C)
		/// break at i = 1, so i stays below 2 and the search moves on. When nothing qualifies, null
		/// is returned.
		/// </summary>
		protected override ScriptManagerBase<DataBinding.IDBDataHandler>.ScriptObjectBase FindScriptObject(C1.FenleVel.DataBinding.IDBDataHandler context, string script)
		{
			ScriptingOptions scriptingOptions = context.Document.ScriptingOptions;
			DataBinding.DataSet dataSet = context.DataSet;
			foreach (ScriptObject obj in Objects)
			{
				if (obj.Script != script)
					continue;
				if (obj.Fields.Count != dataSet.Fields.Count)
					continue;
				if (!CompareScriptingOptions(obj, scriptingOptions))
					continue;
				// i is declared outside the loop so that after it ends, i reaching Count means no
				// name mismatched.
				int i = 0;
				for ( ; i < obj.Fields.Count; i++)
					if (obj.Fields[i].Name != dataSet.Fields[i].Name)
						break;
				if (i >= obj.Fields.Count)
					return obj;
			}
			return null;
		}

		/// <summary>
		/// After the base creates the object, its field list gets one Field per data set field, in
		/// data set order, which is what FindScriptObject compares against later. When the base
		/// returns null, no fields are added and null comes back with the error message.
		/// </summary>
		protected override ScriptManagerBase<DataBinding.IDBDataHandler>.ScriptObjectBase CreateScriptObject(C1.FenleVel.DataBinding.IDBDataHandler context, string expressionText, out string errorMessage)
		{
			ScriptObject so = (ScriptObject)base.CreateScriptObject(context, expressionText, out errorMessage);
			if (so != null)
				foreach (DataBinding.DataSetField field in context.DataSet.Fields)
					so.Fields.Add(new DataBinding.Field(field.Name));
			return so;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract class ScriptObject : ExpressionBase<DataBinding.IDBDataHandler>.ScriptObjectBase,
			DataBinding.IFieldCollectionOwner
		{
			public ScriptObject()
			{
				// The collection takes this object as its owner, so field values are read through
				// GetFieldValue below.
				_fields = new C1.FenleVel.DataBinding.FieldCollection(this);
			}

			protected C1PrintDocument Document
			{
				// Walks three Owner links up from the data set to reach the document.
				get { return Context.DataSet.Owner.Owner.Owner; }
			}

			protected TagCollection Tags
			{
				get { return Document.Tags; }
			}

			protected internal DataBinding.FieldCollection Fields
			{
				get { return _fields; }
			}
			C1.FenleVel.DataBinding.FieldCollection _fields;

			#region IFieldCollectionOwner Members

			object DataBinding.IFieldCollectionOwner.GetFieldValue(DataBinding.Field field)
			{
				// Values are read by field name from the current handler context, not by position.
				return Context.GetFieldValue(field.Name);
			}

			#endregion

			#region ICollectionOwner

			void ICollectionOwner.OnClear(object sender)
			{
			}

			void ICollectionOwner.OnClearComplete(object sender)
			{
			}

			void ICollectionOwner.OnInsert(object sender, int index, object item)
			{
			}

			void ICollectionOwner.OnInsertComplete(object sender, int index, object item)
			{
			}

			void ICollectionOwner.OnRemove(object sender, int index, object item)
			{
			}

			void ICollectionOwner.OnRemoveComplete(object sender, int index, object item)
			{
			}

			void ICollectionOwner.OnSet(object sender, int index, object oldValue, object newValue)
			{
			}

			void ICollectionOwner.OnSetComplete(object sender, int index, object oldValue, object newValue)
			{
			}
			#endregion
		}
	}
	#endregion

	#region RenderFragmentExpression

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RenderFragmentExpression : DocObjectExpression<RenderFragment>
	{
		private RenderFragmentExpression()
		{
		}

		internal static RenderFragmentExpression Instance
		{
			get { return s_Instance; }
		}
		static RenderFragmentExpression s_Instance = new RenderFragmentExpression();

		protected override Type GetScriptObjectType()
		{
			return typeof(ScriptObject);
		}

		public abstract class ScriptObject : DocObjectExpression<RenderFragment>.ScriptObject
		{
			protected override C1PrintDocument Document
			{
				get { return Context.Document; }
			}

			protected override C1Page Page
			{
				get
				{
					// The page dependency is recorded before the null check, so it is kept even
					// when the page is absent and the exception is thrown.
					Dependencies |= DependenciesEnum.DependsOnPage;
					if (Context.Page == null)
						throw new ScriptEngineBase.PageNotAvailableException();
					return Context.Page;
				}
			}

			protected override RenderObject RenderObject
			{
				get { return Context.RenderObject; }
			}

			protected override RenderFragment RenderFragment
			{
				get {
					Dependencies |= DependenciesEnum.DependsOnPage;
					if (Context.Page == null)
						throw new ScriptEngineBase.PageNotAvailableException();
					// Returns the context fragment itself, but only once that fragment has a page.
					return Context;
				}
			}
		}
	}
	#endregion

	#region RenderObjectExpression

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RenderObjectExpression : DocObjectExpression<RenderObject>
	{
		private RenderObjectExpression()
		{
		}

		internal static RenderObjectExpression Instance
		{
			get { return s_Instance; }
		}
		static RenderObjectExpression s_Instance = new RenderObjectExpression();

		protected override Type GetScriptObjectType()
		{
			return typeof(ScriptObject);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract class ScriptObject : DocObjectExpression<RenderObject>.ScriptObject
		{
			protected override C1PrintDocument Document
			{
				get { return Context.Document; }
			}

			protected override RenderObject RenderObject
			{
				get { return Context; }
			}

			protected override C1Page Page
			{
				get
				{
					Dependencies |= DependenciesEnum.DependsOnPage;
					// This context has no page to return, so reading Page or RenderFragment
					// records the dependency and then throws.
					throw new ScriptEngineBase.PageNotAvailableException();
				}
			}

			protected override RenderFragment RenderFragment
			{
				get
				{
					Dependencies |= DependenciesEnum.DependsOnPage;
					throw new ScriptEngineBase.PageNotAvailableException();
				}
			}

			protected DataBinding.AggregateCollection Aggregates
			{
				get
				{
					// Reading aggregates records an aggregate dependency; they come from the
					// document's data schema.
					Dependencies |= DependenciesEnum.DependsOnAggregate;
					return Context.Document.DataSchema.Aggregates;
				}
			}

			protected DataBinding.C1DataBinding DataBinding
			{
				get
				{
					Dependencies |= DependenciesEnum.DependsOnDataBinding;
					C1.FenleVel.DataBinding.C1DataBinding result = Context.GetActiveDataBinding();
					// Null means no data binding is active for this render object, and the script
					// gets DataBindingNotAvailableException.
					if (result == null)
						throw new ScriptEngineBase.DataBindingNotAvailableException();
					return result;
				}
			}

			protected DataBinding.FieldCollection Fields
			{
				// Goes through the DataBinding property, so it records the dependency and can
				// throw the same way.
				get { return DataBinding.Fields; }
			}

			protected int RowNumber
			{
				get { return DataBinding.RowNumber; }
			}

			protected DataBinding.C1DataBinding ColDataBinding
			{
				get
				{
					Dependencies |= DependenciesEnum.DependsOnDataBinding;
					// Column and row bindings require the object to sit in a table cell; the
					// binding is looked up by the cell's column index in the table's column
					// groups.
					if (Context.TableCell == null)
						throw new ScriptEngineBase.DataBindingNotAvailableException();
					DataBinding.C1DataBinding result = Context.TableCell.Table.ColGroups.GetDataBinding(Context.TableCell.Col);
					if (result == null)
						throw new ScriptEngineBase.DataBindingNotAvailableException();
					return result;
				}
			}

			protected DataBinding.FieldCollection ColFields
			{
				get { return ColDataBinding.Fields; }
			}

			protected DataBinding.C1DataBinding RowDataBinding
			{
				get
				{
					Dependencies |= DependenciesEnum.DependsOnDataBinding;
					if (Context.TableCell == null)
						throw new ScriptEngineBase.DataBindingNotAvailableException();
					// Same as ColDataBinding, but the cell's row index is looked up in the row
					// groups.
					DataBinding.C1DataBinding result = Context.TableCell.Table.RowGroups.GetDataBinding(Context.TableCell.Row);
					if (result == null)
						throw new ScriptEngineBase.DataBindingNotAvailableException();
					return result;
				}
			}

			protected DataBinding.FieldCollection RowFields
			{
				get { return RowDataBinding.Fields; }
			}
		}
	}
	#endregion
}
