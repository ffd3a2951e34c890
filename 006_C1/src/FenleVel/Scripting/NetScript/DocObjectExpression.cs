/*
 * Holds page-position helpers that expression script objects for document items inherit.
 * Subclasses supply the document, render object, fragment and page. Every page value here is read
 * through the abstract Page getter, so these helpers behave however that getter behaves when no
 * page exists.
 */
using System.ComponentModel;

namespace C1.FenleVel.Scripting.NetScript
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class DocObjectExpression<TContext>: ExpressionBase<TContext> where TContext: IScriptContext
	{
		#region ScriptObject

		public new abstract class ScriptObject: ExpressionBase<TContext>.ScriptObjectBase
		{
			#region All DocObject Expressions

			protected abstract C1PrintDocument Document
			{
				get;
			}

			protected abstract RenderObject RenderObject
			{
				get;
			}

			protected abstract RenderFragment RenderFragment
			{
				get;
			}

			protected abstract C1Page Page
			{
				get;
			}

			protected TagCollection Tags
			{
				get { return this.Document.Tags; }
			}

			protected int PageNo
			{
				get { return this.Page.PageNo; }
			}

			protected int PageCount
			{
				get { return this.Page.PageCount; }
			}

			/// <summary>
			/// Page.X and Page.Y are zero-based, and adding 1 gives scripts one-based values: the
			/// first page column reports 1.
			/// </summary>
			protected int PageX
			{
				get { return this.Page.X + 1; }
			}

			protected int PageY
			{
				get { return this.Page.Y + 1; }
			}

			/// <summary>
			/// The counts come from the owner's highest zero-based index, so a MaxPageX of 2 gives
			/// 3.
			/// </summary>
			protected int PageXCount
			{
				get { return this.Page.Owner.MaxPageX + 1; }
			}

			protected int PageYCount
			{
				get { return this.Page.Owner.MaxPageY + 1; }
			}

			#endregion
		}

		#endregion
	}
}
