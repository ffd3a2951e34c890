/*
 * Compiles statement scripts into a class whose InternalExecute body is the script text, and runs
 * that class against a context. Compile errors are passed to the engine as wrong scripts and
 * runtime exceptions as warnings, so neither escapes Execute.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Web.Configuration;
using Microsoft.CSharp;
using System.Windows;

namespace C1.FenleVel.Scripting.NetScript
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ScriptBase<TContext>: ScriptManagerBase<TContext> where TContext: IScriptContext
	{
		#region Script objects

		public abstract class ScriptObjectBase: ScriptManagerBase<TContext>.ScriptObjectBase
		{
			internal DependenciesEnum Dependencies = DependenciesEnum.NotInitialized;

			protected abstract void InternalExecute();

			/// <summary>
			/// Locks the cached object because every context running the same script text shares
			/// it. Context is cleared in finally, even when the script throws.
			/// </summary>
			internal void Execute(TContext context)
			{
				lock (this)
				{
					this.Context = context;
					try
					{
						this.InternalExecute();
					}
					finally
					{
						this.Context = default(TContext);
					}
				}
			}
		}

		#endregion

		#region Script methods

		/// <summary>
		/// A null ReturnType gives a void method, and the script is pasted verbatim as its
		/// statements.
		/// </summary>
		protected override void BuildScriptObject(CodeTypeDeclaration ctd, string script)
		{
			CodeMemberMethod cmm = new CodeMemberMethod();
			ctd.Members.Add(cmm);
			cmm.Name = "InternalExecute";
			cmm.ReturnType = null;
			cmm.Attributes = MemberAttributes.Family | MemberAttributes.Override;

			CodeSnippetStatement scriptStmt = new CodeSnippetStatement();
			cmm.Statements.Add(scriptStmt);
			scriptStmt.Value = script;
		}

		internal void Execute(NetScriptEngine engine, string script, TContext context)
		{
			string errorMessage;
			ScriptObjectBase so = (ScriptObjectBase)GetScriptObject(context, script, out errorMessage);
			if (so == null)
			{
				engine.AddWrongScript(script, context, errorMessage);
				return;
			}
			try
			{
				so.Execute(context);
			}
			catch (Exception ex)
			{
				engine.AddWarning(context.Document, context as IDocumentLocation, script, ex.Message);
			}
		}

		#endregion
	}
}
