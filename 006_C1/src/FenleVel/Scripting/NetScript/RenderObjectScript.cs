/*
 * Script manager for statement scripts run with a RenderObject as context, with the object, its
 * document and its tags available to the generated code; the shared Instance holds the compile
 * cache.
 */
using System;
using System.ComponentModel;

namespace C1.FenleVel.Scripting.NetScript
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RenderObjectScript: ScriptBase<RenderObject>
	{
		#region ScriptObject

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new abstract class ScriptObject: ScriptBase<RenderObject>.ScriptObjectBase
		{
			/// <summary>
			/// Gets current render object.
			/// </summary>
			public RenderObject RenderObject
			{
				get { return this.Context; }
			}

			/// <summary>
			/// These getters read Context, so they work only while ScriptBase.Execute has a context
			/// bound.
			/// </summary>
			public C1PrintDocument Document
			{
				get { return this.Context.Document; }
			}

			public TagCollection Tags
			{
				get { return this.Context.Document.Tags; }
			}
		}

		#endregion

		#region ctor, Instance

		protected override Type GetScriptObjectType()
		{
			return typeof(ScriptObject);
		}

		private static RenderObjectScript s_Instance = new RenderObjectScript();
		internal static RenderObjectScript Instance
		{
			get { return s_Instance; }
		}

		#endregion
	}
}
