/*
 * Script manager that runs statement scripts with a C1PrintDocument as context, with public
 * Document and Tags members for the compiled code; NetScriptEngine runs document scripts through
 * the shared Instance.
 */
using System;
using System.ComponentModel;

namespace C1.FenleVel.Scripting.NetScript
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DocumentScript: ScriptBase<C1PrintDocument>
	{
		#region ScriptObject

		public new abstract class ScriptObject: ScriptBase<C1PrintDocument>.ScriptObjectBase
		{
			public C1PrintDocument Document
			{
				get { return this.Context; }
			}

			public TagCollection Tags
			{
				get { return this.Context.Tags; }
			}
		}

		#endregion

		#region ctor, Instance

		protected override Type GetScriptObjectType()
		{
			return typeof(ScriptObject);
		}

		private static DocumentScript s_Instance = new DocumentScript();
		internal static DocumentScript Instance
		{
			get { return s_Instance; }
		}

		#endregion
	}
}
