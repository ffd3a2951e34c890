/*
 * Evaluates expressions and runs scripts for a print document through a nested Engine built on
 * ScriptEngine. InternalCalculate and InternalExecute push the engine's current context, switch to
 * the caller's context and pop it back afterwards, so nested evaluations restore the outer
 * context. An expression that throws is recorded in _wrongScripts, warned about once, and returned
 * as its own text; IsScriptWrong skips recorded texts until ClearTemporaryInfo. Engine resolves
 * names through a per-context cache and a fixed lookup order, and setting its CurrentContext links
 * or unlinks section fragments with the report wrappers.
 */
using System;
using System.Collections.Generic;
using C1.TalleRen.Util.ScriptEngine;
using System.Reflection;
using System.Drawing.Drawing2D;
using System.Data.Common;
using C1.FenleVel.DataBinding;
using System.Data.OracleClient;
using static C1.FenleVel.DataBinding.Aggregate;
using C1.FenleVel.Scripting.TalleRenScript.Wrappers;
using Field = C1.FenleVel.Scripting.TalleRenScript.Wrappers.Field;


namespace C1.FenleVel.Scripting
{
	[System.Reflection.Obfuscation(Exclude=true)]
	internal class TalleRenScriptEngine : ScriptEngineBase
	{
		private Engine _engine;
		/// <summary>
		/// Saved outer contexts; each call adds one entry and removes it when done, keeping the
		/// stack balanced.
		/// </summary>
		private List<IScriptContext> _contextsStack = new List<IScriptContext>();
		/// <summary>
		/// Keys are expression texts that threw; the values are always null.
		/// </summary>
		private Dictionary<string, object> _wrongScripts;
		public TalleRenScriptEngine() : base()
		{
			_engine = new Engine(this);
		}

		protected override bool IsScriptWrong(string script, IScriptContext context)
		{
			if ( _wrongScripts == null || _wrongScripts.Count <= 0 )
			{ return false; }
			return _wrongScripts.ContainsKey(script);
		}

		protected override bool InternalCalculate(string expressionText, IScriptContext context, out object value, out DependenciesEnum dependencies)
		{
			// Cleared first so the flags returned describe only this expression; name lookups OR
			// flags in during evaluation.
			_engine.Dependencies = DependenciesEnum.None;
			_contextsStack.Add(_engine.CurrentContext);
			_engine.CurrentContext = context;
			try
			{
				// A leading "=" is dropped, e.g. "=Page" is evaluated as "Page".
				if ( expressionText.StartsWith("=") )
				{ expressionText = expressionText.Substring(1);}
				value = _engine.Evaluate(expressionText);
				dependencies = _engine.Dependencies;
				return true;
			}
			catch ( Exception ex )
			{
				//XXX: (10.1.07) Check that exception is PageNotAvailableException or
				//contains PageNotAvailableException in InnerException property.
				if ( ex is PageNotAvailableException || ex.InnerException is PageNotAvailableException )
				{
					// A missing page is not an error: false is returned with the dependencies
					// collected so far, and nothing is recorded or warned.
					value = null;
					dependencies = _engine.Dependencies;
					return false;
				}

				//XXX (06.11.07) - currntly error in process and in Warning log before add.
				//value may be not null and containg script text, becase process will replace
				//all errors to good values and add info message to document warning log.
				if ( _wrongScripts == null )
				{ _wrongScripts = new Dictionary<string, object>(); }
				// The warning is added only the first time a given text fails.
				if ( !_wrongScripts.ContainsKey(expressionText) )
				{
					_wrongScripts.Add(expressionText, null);
					AddWarning(context.Document, context as IDocumentLocation, expressionText, ex.Message);
				}
				// Returns true with the expression text as the value, so the output shows the text
				// instead of a failure.
				value = expressionText;
				dependencies = DependenciesEnum.None;
				return true;
			}finally
			{
				// Runs on every path, restoring the context that was current before the call.
				_engine.CurrentContext = _contextsStack[_contextsStack.Count - 1];
				_contextsStack.RemoveAt(_contextsStack.Count - 1);
			}
		}

		protected override void InternalExecute(string script, IScriptContext context)
		{
			_contextsStack.Add(_engine.CurrentContext);
			_engine.CurrentContext = context;
			try
			{
				// Any exception from the script is swallowed; the context is then restored below.
				_engine.Execute(script);
			}
			catch {}

			_engine.CurrentContext = _contextsStack[_contextsStack.Count - 1];
			_contextsStack.RemoveAt(_contextsStack.Count - 1);
		}

		public override void Initialize(C1PrintDocument document)
		{
			_engine.Initialize(document);
		}

		/// <summary>
		/// Clears the name cache, report and context, and forgets failed texts so they are tried
		/// again.
		/// </summary>
		public override void ClearTemporaryInfo()
		{
			_engine.ClearTemporaryInfo();
			if ( _wrongScripts != null )
			{ _wrongScripts.Clear(); }
		}
		private class Engine : C1.TalleRen.Util.ScriptEngine.ScriptEngine
		{
			private TalleRenScriptEngine _owner;

			/// <summary>
			/// Aggregate kinds and their script names at matching indexes, built once in the static
			/// constructor.
			/// </summary>
			private static AggregateFuncEnum[] s_Aggregates;
			private static string[] s_AggregatesNames;
			private static string[] s_AggregatesNamesWithBracket;
			private C1.FenleVel.Scripting.TalleRenScript.Wrappers.TalleRen _report;
			private PageField _pageField;
			private PagesField _pagesField;
			/// <summary>
			/// Set by Evaluate when the text calls an aggregate; GetParams uses it to pick the
			/// binding for group sections.
			/// </summary>
			private bool _expressionWithAggregates;

			private IScriptContext _currentContext;

			public DependenciesEnum Dependencies;
			/// <summary>
			/// Resolved objects keyed first by context, then by lowercased name.
			/// </summary>
			private Dictionary<IScriptContext, Dictionary<string, object>> _objectsCache = new Dictionary<IScriptContext, Dictionary<string, object>>();

			public Engine(TalleRenScriptEngine owner)
			{
				_owner = owner;
				_pageField = new PageField(this);
				_pagesField = new PagesField(this);
			}

			static Engine()
			{
				s_Aggregates = (AggregateFuncEnum[])Enum.GetValues(typeof(AggregateFuncEnum));
				s_AggregatesNames = new string[s_Aggregates.Length];
				s_AggregatesNamesWithBracket = new string[s_Aggregates.Length];
				for ( int i = 0; i < s_AggregatesNames.Length; i++ )
				{
					// Average is named "avg", and any other kind gets its enum name lowercased;
					// each name with "(" appended is used to detect aggregate calls.
					if ( s_Aggregates[i] == AggregateFuncEnum.Average )
					{ s_AggregatesNames[i] = "avg"; }
					else
					{ s_AggregatesNames[i] = s_Aggregates[i].ToString().ToLower(); }
					s_AggregatesNamesWithBracket[i] = s_AggregatesNames[i] + "(";
				}
			}
			/// <summary>
			/// Points each section whose RenderSection or AdditionalSection is the fragment's
			/// Original at the fragment, and each field matching a child fragment's Original at
			/// that child.
			/// </summary>
			private void SetSectionFragment(RenderSectionFragment rsf)
			{
				if ( rsf.RenderObject.Original == null )
				{ return; }

				foreach( Section section in _report.Sections )
				{
					if ( section.RenderSection == rsf.RenderObject.Original || section.AdditionalSection == rsf.RenderObject.Original )
					{
						section.RenderFragment = rsf;
						if ( rsf.HasChildren )
						{
							foreach ( RenderFieldFragment rff in rsf.Children )
							{
								foreach ( Field field in _report.Fields )
								{
									if ( field.RenderField == rff.RenderObject.Original || field.AdditionalField == rff.RenderObject.Original )
									{
										field.RenderFragment = rff;
									}
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Undoes SetSectionFragment by clearing the same links to null.
			/// </summary>
			private void ResetSectionFragment(RenderSectionFragment rsf)
			{
				if ( rsf.RenderObject.Original == null )
				{ return; }

				foreach( Section section in _report.Sections )
				{
					if ( section.RenderSection == rsf.RenderObject.Original || section.AdditionalSection == rsf.RenderObject.Original )
					{
						section.RenderFragment = null;
						if ( rsf.HasChildren )
						{
							foreach ( RenderFieldFragment rff in rsf.Children )
							{
								foreach ( Field field in _report.Fields )
								{
									if ( field.RenderField == rff.RenderObject.Original || field.AdditionalField == rff.RenderObject.Original )
									{
										field.RenderFragment = null;
									}
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Picks the data binding and report wrapper for a context; the report defaults to
			/// _report and the binding to null.
			/// </summary>
			private void GetParams(IScriptContext context, out C1DataBinding dataBinding, out C1.FenleVel.Scripting.TalleRenScript.Wrappers.TalleRen report)
			{
				dataBinding = null;
				report = _report;

				C1PrintDocument document = context as C1PrintDocument;
				if ( document != null )
				{
					// For a document, the binding comes from the first Detail section or render
					// area among the body's children.
					foreach ( RenderObject o in document.Body.Children )
					{
						RenderSection rs = o as RenderSection;
						if ( rs != null )
						{
							if ( rs.Type != SectionTypeEnum.Detail )
							{ continue; }
							dataBinding = rs.DataBinding;
							break;
						}
						RenderArea ra = o as RenderArea;
						if ( ra != null )
						{
							dataBinding = ra.DataBinding;
							break;
						}
					}
					return;
				}

				RenderObject ro = context as RenderObject;
				if ( ro == null )
				{
					RenderFragment rf = context as RenderFragment;
					if ( rf == null )
					{
						dataBinding = context.GetActiveDataBinding();
						return;
					}
					ro = rf.RenderObject;
				}

				// Wrappers are matched against the Original object, so the lookup moves to it when
				// present.
				if ( ro.Original != null )
				{ ro = ro.Original; }

				// Walks up the parents to the nearest RenderReport that has a wrapper.
				for ( RenderObject o = ro; o != null; o = o.Parent )
				{
					RenderReport rr = o as RenderReport;
					if ( rr != null && rr.Wrapper != null )
					{
						report = rr.Wrapper;
						break;
					}
				}

				RenderSection section = ro as RenderSection;
				if ( section == null )
				{
					RenderField field = ro as RenderField;
					if ( field != null )
					{
						// Assumes a field's parent is a section.
						section = (RenderSection)field.Parent;
					}
					else
					{
						dataBinding = context.GetActiveDataBinding();
						return;
					}
				}

				switch ( section.Type )
				{
					// Page headers and footers get no binding.
					case SectionTypeEnum.PageHeader:
					case SectionTypeEnum.PageFooter:
						break;
					case SectionTypeEnum.Detail:
						dataBinding = section.DataBinding;
						break;
					case SectionTypeEnum.Header:
					case SectionTypeEnum.Footer:
					case SectionTypeEnum.GroupHeader1:
					case SectionTypeEnum.GroupFooter1:
					case SectionTypeEnum.GroupHeader2:
					case SectionTypeEnum.GroupFooter2:
					case SectionTypeEnum.GroupHeader3:
					case SectionTypeEnum.GroupFooter3:
					case SectionTypeEnum.GroupHeader4:
					case SectionTypeEnum.GroupFooter4:
						// With aggregates, or for report headers and footers, the first Detail
						// section or area among the section's siblings supplies the binding;
						// otherwise the parent's binding is used.
						if ( _expressionWithAggregates || section.Type == SectionTypeEnum.Header || section.Type == SectionTypeEnum.Footer )
						{
							//XXX: Ascending search of the first Detail section.
							IRenderObjectContainer container = section.OwnerInt;
							for ( int i = 0; i < container.RenderObjectCount; i++ )
							{
								RenderSection rs = container[i] as RenderSection;
								if ( rs != null )
								{
									if ( rs.Type == SectionTypeEnum.Detail )
									{
										dataBinding = rs.DataBinding;
										break;
									}
								}
								else
								{
									RenderArea ra = container[i] as RenderArea;
									if ( ra != null )
									{
										dataBinding = ra.DataBinding;
										break;
									}
								}
							}
						}
						else
						{
							dataBinding = section.Parent.DataBinding;
						}
						break;
				}
			}

			private object GetObject(string name)
			{
				// Order decides which wins: a document tag matched case-insensitively hides a data
				// field, report field, section or group of the same name.
				C1PrintDocument document = CurrentContext.Document;
				if ( document != null )
				{
					foreach ( Tag tag in document.Tags )
					{
						if ( string.Compare(tag.Name, name, true) == 0 )
						{ return tag.Value; }
					}
				}

				C1DataBinding dataBinding;
				C1.FenleVel.Scripting.TalleRenScript.Wrappers.TalleRen report;
				GetParams(CurrentContext, out dataBinding, out report);

				if ( dataBinding != null )
				{
					// The binding is initialized before its Fields are read.
					dataBinding.Initialize();
					for ( int i = 0; i < dataBinding.Fields.Count; i++ )
					{
						//Utils.BracketEqual - Added to bind the columns names like [Some column name]
						if ( Utils.BracketEqual( dataBinding.Fields[i].Name, name ))
						{
							// Data fields mark the data-binding dependency.
							Dependencies |= DependenciesEnum.DependsOnDataBinding;
							return new DbField(dataBinding, i);
						}
					}
				}
				
				if ( report != null )
				{
					foreach ( Field f in report.Fields )
					{
						//Utils.BracketEqual - Added to bind the columns names like [Some field name]
						if ( Utils.BracketEqual( f.Name, name ) ) 
						{ return f; }
					}
				}

				if ( report != null )
				{
					foreach ( Section s in report.Sections )
					{
						//Utils.BracketEqual - Added to bind the columns names like [Some section name]
						if ( Utils.BracketEqual( s.Name, name ) ) 
						{ return s; }
					}
				}

				if ( report != null )
				{
					foreach ( Group g in report.Groups )
					{
						//Utils.BracketEqual - Added to bind the columns names like [Some group name]
						if ( Utils.BracketEqual(g.Name, name) )
						{ return g; }
					}
				}

				if ( string.Compare(name, "Page", true) == 0 )
				{
					return _pageField;
				}

				if ( string.Compare(name, "Pages", true) == 0 )
				{
					return _pagesField;
				}

				// An aggregate name such as "avg" returns an AggregateObject for the resolved
				// binding, which may be null, and marks the aggregate dependency.
				for ( int i = 0; i < s_AggregatesNames.Length; i++ )
				{
					if ( string.Compare(s_AggregatesNames[i], name, true) == 0 )
					{
						Dependencies |= DependenciesEnum.DependsOnAggregate;
						return new AggregateObject(dataBinding, s_Aggregates[i]);
					}
				}

				if ( string.Compare(name, "Report", true) == 0 )
				{
					return report;
				}

				// Falls back to the base engine's own lookup.
				object result =  base.GetObjectByName(name);
				if ( result != null )
				{ return result; }

				return null;
			}

			public override object Evaluate(string strExpression)
			{
				_expressionWithAggregates = false;
				// E.g. "Avg(Price)" lowercases to "avg(price)", which contains "avg(", so the flag
				// is set.
				string s = strExpression.ToLower();
				for ( int i = 0; i < s_AggregatesNamesWithBracket.Length; i++ )
				{
					if ( s.Contains(s_AggregatesNamesWithBracket[i]) )
					{
						_expressionWithAggregates = true;
						break;
					}
				}
				return base.Evaluate(strExpression);
			}

			#region ScriptEngine overrides
			public override object GetObjectByName(string name)
			{
				// Lowercasing makes lookup and cache keys case-insensitive.
				name = name.ToLower();

				//Utilizing objects.
				object o;
				Dictionary<string, object> dictionary;
				// Null results are never cached, so an unknown name is searched again on every
				// use.
				if ( _objectsCache.TryGetValue(CurrentContext, out dictionary) && dictionary.TryGetValue(name, out o) )
				{
					return o;
				}

				//Obtaining objects.
				o = GetObject(name);
				if ( o == null )
				{ return null; }

				//Storing in the dictionary
				if ( dictionary == null )
				{
					dictionary = new Dictionary<string, object>();
					_objectsCache.Add(CurrentContext, dictionary);
				}
				dictionary.Add(name, o);
				return o;
			}

			public override bool CacheUserObjects
			{
				get { return false; }
			}
			#endregion

			public void ClearTemporaryInfo()
			{
				_objectsCache.Clear();
				_report = null;
				CurrentContext = null;
			}

			public void Initialize(C1PrintDocument document)
			{
				_report = C1.FenleVel.Scripting.TalleRenScript.Wrappers.TalleRen.FromDocument(document);
				// Builds the report wrappers from the document before resetting the base engine.
				Reset();
			}
			public IScriptContext CurrentContext
			{
				get { return _currentContext; }
				set
				{
					// The old fragment is unlinked before switching and the new one linked after,
					// only while a report is loaded.
					RenderSectionFragment rsf = _currentContext as RenderSectionFragment;
					if ( rsf != null && _report != null )
					{ ResetSectionFragment(rsf); }
					_currentContext = value;
					rsf = _currentContext as RenderSectionFragment;
					if ( rsf != null && _report != null )
					{ SetSectionFragment(rsf); }
				}
			}

			[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
			class PageField
			{
				private Engine _engine;

				public PageField(Engine engine)
				{
					this._engine = engine;
				}

				public object Value
				{
					get
					{
						// The flag is set before the page check, so the dependency is reported
						// even when the exception follows.
						_engine.Dependencies |= DependenciesEnum.DependsOnPage;
						C1Page page = _engine.CurrentContext.Page;
						// InternalCalculate treats this exception as a missing page and returns
						// false.
						if ( page == null )
						{ throw new PageNotAvailableException(); }
						return page.PageNo;
					}
					set
					{
						// Non-numbers are ignored; a number sets the page numbering from the
						// current page's index, truncated to int.
						if ( !Utils.IsNumber(value) )
						{ return; }
						C1PrintDocument document = _engine.CurrentContext.Document;
						if ( document == null )
						{ return; }
						document.ChangePageNumbering(document.CurrentPage.Index
							, new PageNumberingChange(PageNumberingChangeModeEnum.Set, (int)Utils.AsNumber(value)));
					}
				}
			}
			[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
			class PagesField
			{
				private Engine _engine;

				public PagesField(Engine engine)
				{
					this._engine = engine;
				}

				public object Value
				{
					get
					{
						// Like Page, reports the page dependency and throws when no page is
						// available.
						_engine.Dependencies |= DependenciesEnum.DependsOnPage;
						C1Page page = _engine.CurrentContext.Page;
						if ( page == null )
						{ throw new PageNotAvailableException(); }
						return page.PageCount;
					}
				}
			}
		}
	}
}
