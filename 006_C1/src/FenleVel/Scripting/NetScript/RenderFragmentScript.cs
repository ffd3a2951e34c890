/*
 * Script manager for statement scripts run with a RenderFragment as context. The ScriptObject
 * properties give the generated code the fragment, its owning render object, the document and the
 * document tags. Instance is the one shared manager and holds the compile cache.
 */
using System;
using System.ComponentModel;

namespace C1.FenleVel.Scripting.NetScript
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RenderFragmentScript: ScriptBase<RenderFragment>
	{
		#region ScriptObject

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new abstract class ScriptObject: ScriptBase<RenderFragment>.ScriptObjectBase
		{
			/// <summary>
			/// Gets current render fragment.
			/// </summary>
			public RenderFragment RenderFragment
			{
				get { return this.Context; }
			}

			/// <summary>
			/// Gets render object, owner of the current render fragment.
			/// </summary>
			public RenderObject RenderObject
			{
				get { return this.Context.RenderObject; }
			}

			/// <summary>
			/// Document and Tags are read from the fragment's own Document, not through
			/// RenderObject.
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

		private static RenderFragmentScript s_Instance = new RenderFragmentScript();
		internal static RenderFragmentScript Instance
		{
			get { return s_Instance; }
		}

		#endregion
	}
}
