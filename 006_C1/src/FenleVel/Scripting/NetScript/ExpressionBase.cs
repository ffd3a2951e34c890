/*
 * Compiles expression text into a class whose GetExpressionValue returns that text as a single
 * expression, then evaluates it against a context. Compiled objects are cached and shared, so each
 * evaluation binds the context to the object and to the document's script engine only for the
 * length of the call. Getters such as UsageInfo OR flags into Dependencies while the expression
 * runs. Later calls use those flags to return early when a needed facet is missing, and callers
 * receive the flags as well.
 */
using System;
using System.CodeDom;
using System.ComponentModel;

namespace C1.FenleVel.Scripting.NetScript
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ExpressionBase<TContext>: ScriptManagerBase<TContext> where TContext: IScriptContext
	{
		#region Script objects

		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract class ScriptObjectBase: ScriptManagerBase<TContext>.ScriptObjectBase
		{
			/// <summary>
			/// Starts as NotInitialized, so the first Calculate always runs the expression; after
			/// that it keeps every facet the expression has touched across calls.
			/// </summary>
			internal DependenciesEnum Dependencies = DependenciesEnum.NotInitialized;

			protected abstract object GetExpressionValue();
			
			protected UsageInfo UsageInfo
			{
				get
				{
					// The flag is set before the check, so an evaluation that throws here still
					// records the dependency.
					this.Dependencies |= DependenciesEnum.DependsOnUsageInfo;
					if (this.Context.Document.IsGenerating)
					{
						throw new ScriptEngineBase.UsageInfoNotAvailableException();
					}
					return this.Context.Document.UsageInfo;
				}
			}

			/// <summary>
			/// Returns false when the value cannot be computed yet. For example, once a run has
			/// recorded DependsOnPage, a later call whose context has no page returns false without
			/// running the expression.
			/// </summary>
			internal bool Calculate(out object value)
			{
				value = null;

				if ((this.Dependencies & DependenciesEnum.NotInitialized) == 0)
				{
					if ((this.Dependencies & DependenciesEnum.DependsOnUsageInfo) != 0 && this.Context.Document.IsGenerating)
						return false;
					if ((this.Dependencies & DependenciesEnum.DependsOnPage) != 0 && this.Context.Page == null)
						return false;
					if ((this.Dependencies & DependenciesEnum.DependsOnDataBinding) != 0 && this.Context.GetActiveDataBinding() == null)
						return false;
				}
				// The bit is cleared before evaluating, so the prechecks above apply on later
				// calls even if this run throws.
				this.Dependencies &= ~DependenciesEnum.NotInitialized;

				try
				{
					value = this.GetExpressionValue();
					return true;
				}
				catch (ScriptEngineBase.PageNotAvailableException)
				{
					return false;
				}
				catch (ScriptEngineBase.DataBindingNotAvailableException)
				{
					return false;
				}
			}

			/// <summary>
			/// Locks the shared object, because its Context field holds per-call state, then locks
			/// the engine while setting CurrentScriptContext. The finally blocks reset both, so an
			/// expression that throws leaves no stale context behind.
			/// </summary>
			internal bool Calculate(TContext context, out object value, out DependenciesEnum dependencies)
			{
				value = null;

				lock (this)
				{
					ScriptEngineBase scriptEngine = context.Document.ScriptEngine;
					lock (scriptEngine)
					{
						scriptEngine.CurrentScriptContext = context;
						try
						{
							this.Context = context;
							try
							{
								bool result = this.Calculate(out value);
								dependencies = this.Dependencies;
								return result;
							}
							finally
							{
								this.Context = default(TContext);
							}
						}
						finally
						{
							scriptEngine.CurrentScriptContext = default(TContext);
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Emits "protected override object GetExpressionValue() { return &lt;script&gt;; }", so
		/// the text must be one expression in the document's script language.
		/// </summary>
		protected override void BuildScriptObject(CodeTypeDeclaration ctd, string script)
		{
			CodeMemberMethod cmm = new CodeMemberMethod();
			ctd.Members.Add(cmm);
			cmm.Name = "GetExpressionValue";
			cmm.ReturnType = new CodeTypeReference(typeof(object));
			cmm.Attributes = MemberAttributes.Family | MemberAttributes.Override;

			CodeMethodReturnStatement retStmt = new CodeMethodReturnStatement();
			cmm.Statements.Add(retStmt);
			retStmt.Expression = new CodeSnippetExpression(script);
		}

		/// <summary>
		/// Compile failures go to AddWrongScript. An exception escaping evaluation, directly or as
		/// its InnerException, is mapped to a dependency flag. Only exceptions that match none of
		/// the three kinds are reported as warnings.
		/// </summary>
		internal bool Calculate(NetScriptEngine engine, string expressionText, TContext context, out object value, out DependenciesEnum dependencies)
		{
			string errorMessage;
			ScriptObjectBase so = (ScriptObjectBase)GetScriptObject(context, expressionText, out errorMessage);
			if (so == null)
			{
				engine.AddWrongScript(expressionText, context, errorMessage);
				dependencies = DependenciesEnum.None;
				value = null;
				return false;
			}
			try
			{
				return so.Calculate(context, out value, out dependencies);
			}
			catch (Exception ex)
			{
				value = null;
				dependencies = DependenciesEnum.None;
				bool isPageNotAvailableException = ex is ScriptEngineBase.PageNotAvailableException || ex.InnerException is ScriptEngineBase.PageNotAvailableException;
				if (isPageNotAvailableException)
					dependencies |= DependenciesEnum.DependsOnPage;
				bool isDataBindingNotAvailableException = ex is ScriptEngineBase.DataBindingNotAvailableException || ex.InnerException is ScriptEngineBase.DataBindingNotAvailableException;
				if (isDataBindingNotAvailableException)
					dependencies |= DependenciesEnum.DependsOnDataBinding;
				bool isUsageInfoNotAvailableException = ex is ScriptEngineBase.UsageInfoNotAvailableException || ex.InnerException is ScriptEngineBase.UsageInfoNotAvailableException;
				if (isUsageInfoNotAvailableException)
					dependencies |= DependenciesEnum.DependsOnUsageInfo;

				// If exception doesn't depend on page, databinding or usageinfo, we need to return warning
				if (dependencies == DependenciesEnum.None)
					engine.AddWarning(context.Document, context as IDocumentLocation, expressionText, ex.Message);
				return false;
			}
		}
	}
}
