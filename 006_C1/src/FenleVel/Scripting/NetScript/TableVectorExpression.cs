/*
 * Expression manager for table rows or columns given as TableVector contexts. It reaches the
 * document through the vector's table. It has no page, so page members mark DependsOnPage and
 * throw. It exposes aggregates and the active data binding with its fields and row number.
 */
using System;
using System.ComponentModel;
using C1.FenleVel.DataBinding;

namespace C1.FenleVel.Scripting.NetScript
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TableVectorExpression: DocObjectExpression<TableVector>
	{
		#region ScriptObject

		public new abstract class ScriptObject: DocObjectExpression<TableVector>.ScriptObject
		{
			protected override C1.FenleVel.C1PrintDocument Document
			{
				get { return this.Context.Table.Document; }
			}

			protected override RenderObject RenderObject
			{
				get { return this.Context.Table; }
			}

			protected override C1Page Page
			{
				get
				{
					this.Dependencies |= DependenciesEnum.DependsOnPage;
					throw new ScriptEngineBase.PageNotAvailableException();
				}
			}

			protected override RenderFragment RenderFragment
			{
				get
				{
					this.Dependencies |= DependenciesEnum.DependsOnPage;
					throw new ScriptEngineBase.PageNotAvailableException();
				}
			}

			protected AggregateCollection Aggregates
			{
				get
				{
					this.Dependencies |= DependenciesEnum.DependsOnAggregate;
					return this.Document.DataSchema.Aggregates;
				}
			}

			/// <summary>
			/// A null active binding marks DependsOnDataBinding and throws, so Fields and RowNumber
			/// also make Calculate return false until a binding exists.
			/// </summary>
			protected C1DataBinding DataBinding
			{
				get
				{
					this.Dependencies |= DependenciesEnum.DependsOnDataBinding;
					C1DataBinding db = this.Context.GetActiveDataBinding();
					if (db == null)
					{
						throw new ScriptEngineBase.DataBindingNotAvailableException();
					}
					return db;
				}
			}

			protected FieldCollection Fields
			{
				get { return this.DataBinding.Fields; }
			}

			protected int RowNumber
			{
				get { return this.DataBinding.RowNumber; }
			}
		}

		#endregion

		#region ctor, Instance

		private TableVectorExpression()
		{
		}

		protected override Type GetScriptObjectType()
		{
			return typeof(ScriptObject);
		}

		private static TableVectorExpression s_Instance = new TableVectorExpression();
		internal static TableVectorExpression Instance
		{
			get { return s_Instance; }
		}

		#endregion
	}
}
