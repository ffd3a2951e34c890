/*
 * Expression manager whose script objects evaluate text against a whole C1PrintDocument, giving
 * the expression the document and its tags. The single instance reached through Instance holds the
 * cache of compiled objects.
 */
using System;
using System.ComponentModel;

namespace C1.FenleVel.Scripting.NetScript
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DocumentExpression: ExpressionBase<C1PrintDocument>
	{
		#region ScriptObject

		public new abstract class ScriptObject: ExpressionBase<C1PrintDocument>.ScriptObjectBase
		{
			protected C1PrintDocument Document
			{
				get { return this.Context; }
			}

			protected TagCollection Tags
			{
				get { return this.Document.Tags; }
			}
		}

		#endregion

		#region ctor, Instance

		/// <summary>
		/// The constructor is private, so Instance is the only object and every document expression
		/// shares its cache.
		/// </summary>
		private DocumentExpression()
		{
		}

		protected override Type GetScriptObjectType()
		{
			return typeof(ScriptObject);
		}

		private static DocumentExpression s_Instance = new DocumentExpression();
		internal static DocumentExpression Instance
		{
			get { return s_Instance; }
		}

		#endregion
	}
}
