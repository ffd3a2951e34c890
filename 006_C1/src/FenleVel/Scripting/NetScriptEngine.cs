/*
 * Runs scripts and expressions by handing each to the manager that matches the context's runtime
 * type. It remembers scripts that failed to compile, so each failure is reported once. An
 * expression is first looked up as a system tag and then as a document tag, before any
 * compilation.
 */
using System.Collections.Generic;
using C1.FenleVel.DataBinding;
using C1.FenleVel.Scripting.NetScript;

namespace C1.FenleVel.Scripting
{
	internal class NetScriptEngine: ScriptEngineBase
	{
		/// <summary>
		/// Holds the failed script texts for each key. The inner values are always null, so the
		/// inner dictionary works as a set. It is created lazily and emptied by ClearTemporaryInfo.
		/// </summary>
		private Dictionary<object, Dictionary<string, object>> _wrongScripts;

		/// <summary>
		/// Render objects, fragments and paragraph contexts share the key typeof(RenderObject), so
		/// text that fails for one of them counts as failed for all. Any other context is keyed by
		/// its own instance.
		/// </summary>
		private object GetKeyByScriptContext(IScriptContext context)
		{
			if (context is RenderObject || context is RenderFragment || context is ParagraphObject.ScriptContext)
			{
				return typeof(RenderObject);
			}
			return context;
		}

		internal void AddWrongScript(string script, IScriptContext context, string errorMessage)
		{
			if (_wrongScripts == null)
			{
				_wrongScripts = new Dictionary<object, Dictionary<string, object>>();
			}
			object key = GetKeyByScriptContext(context);
			Dictionary<string, object> scripts;
			if (!_wrongScripts.TryGetValue(key, out scripts))
			{
				scripts = new Dictionary<string, object>();
				_wrongScripts.Add(key, scripts);
			}
			// Only the first failure of a text under a key raises a warning; repeats add nothing.
			if (!scripts.ContainsKey(script))
			{
				scripts.Add(script, null);
				AddWarning(context.Document, context as IDocumentLocation, script, errorMessage);
			}
		}

		public override void ClearTemporaryInfo()
		{
			base.ClearTemporaryInfo();
			if (_wrongScripts != null)
			{
				_wrongScripts.Clear();
			}
		}

		/// <summary>
		/// Reports whether AddWrongScript recorded this text under the context's key.
		/// </summary>
		protected override bool IsScriptWrong(string script, IScriptContext context)
		{
			if (_wrongScripts == null || _wrongScripts.Count <= 0)
			{
				return false;
			}
			object key = GetKeyByScriptContext(context);
			Dictionary<string, object> scripts;
			return _wrongScripts.TryGetValue(key, out scripts) && scripts.ContainsKey(script);
		}

		protected override bool InternalCalculate(string expressionText, IScriptContext context, out object value, out DependenciesEnum dependencies)
		{
			// Text that names a tag is answered by that tag and never compiled; system tags are
			// checked before document tags.
			TagBase tag = context.Document.SystemTags[expressionText];
			if (tag == null)
			{
				tag = context.Document.Tags[expressionText];
			}
			if (tag != null)
			{
				return tag.GetValue(context, out value, out dependencies);
			}

			// A paragraph context is unwrapped to its inner context before dispatch.
			ParagraphObject.ScriptContext paragraphContext = context as ParagraphObject.ScriptContext;
			if (paragraphContext != null)
			{
				context = paragraphContext.Context;
			}

			// The first type test that matches wins. A context of none of these types gives false
			// with no dependencies.
			RenderObject renderObject = context as RenderObject;
			if (renderObject != null)
			{
				return RenderObjectExpression.Instance.Calculate(this, expressionText, renderObject, out value, out dependencies);
			}
			RenderFragment renderFragment = context as RenderFragment;
			if (renderFragment != null)
			{
				return RenderFragmentExpression.Instance.Calculate(this, expressionText, renderFragment, out value, out dependencies);
			}
			C1DataBinding dataBinding = context as C1DataBinding;
			if (dataBinding != null)
			{
				return DataBindingExpression.Instance.Calculate(this, expressionText, dataBinding, out value, out dependencies);
			}
			IDBDataHandler dataHandler = context as IDBDataHandler;
			if (dataHandler != null)
			{
				return DataSetFieldExpression.Instance.Calculate(this, expressionText, dataHandler, out value, out dependencies);
			}
			C1PrintDocument document = context as C1PrintDocument;
			if (document != null)
			{
				return DocumentExpression.Instance.Calculate(this, expressionText, document, out value, out dependencies);
			}
			TableVector tableVector = context as TableVector;
			if (tableVector != null)
			{
				return TableVectorExpression.Instance.Calculate(this, expressionText, tableVector, out value, out dependencies);
			}
			TableCell tableCell = context as TableCell;
			if (tableCell != null)
			{
				return TableCellExpression.Instance.Calculate(this, expressionText, tableCell, out value, out dependencies);
			}

			value = null;
			dependencies = DependenciesEnum.None;
			return false;
		}

		/// <summary>
		/// Only documents, render objects and fragments run statement scripts; any other context is
		/// ignored silently.
		/// </summary>
		protected override void InternalExecute(string script, IScriptContext context)
		{
			C1PrintDocument document = context as C1PrintDocument;
			if (document != null)
			{
				DocumentScript.Instance.Execute(this, script, document);
				return;
			}
			RenderObject renderObject = context as RenderObject;
			if (renderObject != null)
			{
				RenderObjectScript.Instance.Execute(this, script, renderObject);
				return;
			}
			RenderFragment renderFragment = context as RenderFragment;
			if (renderFragment != null)
			{
				RenderFragmentScript.Instance.Execute(this, script, renderFragment);
			}
		}
	}
}
