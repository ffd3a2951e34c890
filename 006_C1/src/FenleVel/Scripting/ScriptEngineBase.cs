using System;
using System.Text;
using C1.TalleRen.Util.ScriptEngine;

namespace C1.FenleVel.Scripting
{
	internal abstract class ScriptEngineBase
	{
		internal class PageNotAvailableException : Exception {
			public PageNotAvailableException() : base() {}
		}

		internal class DataBindingNotAvailableException : Exception
		{
			public DataBindingNotAvailableException() : base() { }
		}

		internal class UsageInfoNotAvailableException : Exception
		{
			public UsageInfoNotAvailableException() : base() { }
		}

		private IScriptContext _currentScriptContext;
		internal IScriptContext CurrentScriptContext
		{
			get { return _currentScriptContext; }
			set { _currentScriptContext = value; }
		}

		public virtual void Initialize(C1PrintDocument document)
		{
		}

		public virtual void ClearTemporaryInfo()
		{
		}

		/// <summary>
		/// Null, empty or previously failed expressions return false with no value and no
		/// dependencies; InternalCalculate never sees them.
		/// </summary>
		public bool Calculate(string expressionText, IScriptContext context, out object value, out DependenciesEnum dependencies)
		{
			if ( expressionText == null || expressionText.Length == 0 )
			{
				value = null;
				dependencies = DependenciesEnum.None;
				return false;
			}
			if ( IsScriptWrong(expressionText, context) )
			{
				value = null;
				dependencies = DependenciesEnum.None;
				return false;
			}
			return InternalCalculate(expressionText, context, out value, out dependencies);
		}

		#region Format
		/// <summary>
		/// True when subString occurs in s starting at index si. The bounds check keeps the loop
		/// inside s, so a match that would run past the end returns false.
		/// </summary>
		private bool Compare(string s, string subString, int si)
		{
			if ( si + subString.Length > s.Length )
			{
				return false;
			}
			int i = 0;
			for ( ; i < subString.Length && s[si] == subString[i]; i++, si++ );
			return i >= subString.Length;
		}

		/// <summary>
		/// Replaces every open ... close span in format with the value of its expression, and turns
		/// escape+open, escape+close and escape+escape into the literal tag. Returns false when any
		/// expression could not be calculated.
		/// </summary>
		public bool Format(string format, IScriptContext context, out string formattedString, out DependenciesEnum dependencies, out bool hasExpressions)
		{
			dependencies = DependenciesEnum.None;
			string open = context.Document.TagOpenParen;
			string close = context.Document.TagCloseParen;
			string escapeString = context.Document.TagEscapeString;

			bool ok = true;
			hasExpressions = false;
			int offset = 0;

			//XXX (05.11.07) - create formattedString with built in capacity formatted string equal format string.
			StringBuilder sb = new StringBuilder(format.Length);
			while ( offset < format.Length )
			{
				if ( Compare(format, open, offset) ) //In format there is an open string.
				{
					//XXX (06.11.07) - We found in format open tag (like "<%") and skip it.
					offset += open.Length;

					//XXX (06.11.07) - Start position of script text after skiped open tag.
					int startOffset = offset;

					// When open equals close, nesting is not counted, so the first close ends the
					// expression.
					int nested = 0;
					while ( offset < format.Length )
					{
						// Counts inner open tags so that in "<% a <% b %> c %>" only the outer
						// close finishes the expression.
						if ( Compare(format, open, offset ) && open != close )
						{
							offset += open.Length;
							nested++;
						}
						else if ( Compare(format, close, offset) )
						{
							//XXX (06.11.07) - We found in format close tag (like "%>") and skip it.
							offset += close.Length;
							if ( nested == 0 )
							{
								hasExpressions = true;
								object value;
								DependenciesEnum localDependencies;
								// The expression text lies between the tags; offset has already
								// moved past close, so its length is subtracted back out.
								string expressionText = format.Substring(startOffset, offset - startOffset - close.Length);//XXX - the length of stript text.

								if ( Calculate(expressionText, context, out value, out localDependencies) )
								{
									sb.Append(value == null ? string.Empty : value.ToString());
								}
								else
								{
									ok = false;
									// An expression that waits on generated info, such as page
									// numbers, shows value or "XXX" when the context asks for a
									// substitute; any other failure keeps the original tagged
									// text.
									if ( ( localDependencies & DependenciesEnum.DependsOnGeneratedInfo ) != 0 && context.SubstituteDependedValues )
									{
										sb.Append(value == null ? "XXX" : value.ToString());
									}
									else
									{
										// Copies the whole span from the open tag through the
										// close tag.
										sb.Append(format.Substring(startOffset - open.Length, offset - startOffset + open.Length));
									}
								}
								//XXX (06.11.07) - keep for out all script dependencies.
								dependencies |= localDependencies;
								//XXX (06.11.07) - goto process next part of format string.
								break;
							}
							nested--;
						}
						else
						{
							offset++;
						}
					}
				}
				else if ( Compare(format, escapeString, offset) ) //In format there is an escape string.
				{
					//XXX (06.11.07) - check next tag (for example: "<%?%>" or "<?<%", where '?' - any symbol.)
					if ( Compare(format, open, offset + escapeString.Length) )
					{
						sb.Append(open);
						offset += escapeString.Length + open.Length; //XXX (06.11.07) - goto next symbols after tag.
					}
					else if ( Compare(format, close, offset + escapeString.Length) ) 
					{
						sb.Append(close);
						offset += escapeString.Length + close.Length; //XXX (06.11.07) - goto next symbols after tag.
					}
					else if ( Compare(format, escapeString, offset + escapeString.Length) )
					{
						sb.Append(escapeString);
						offset += escapeString.Length + escapeString.Length; //XXX (06.11.07) - goto next symbols after tag.
					}
					else
					{
						// A lone escape string not followed by a tag is kept as it is.
						sb.Append(escapeString);
						offset += escapeString.Length;
					}
				}
				else
				{
					sb.Append(format[offset]);
					offset++;
				}
			}
			formattedString = sb.ToString();
			return ok;
		}
		#endregion

		#region overrides
		protected abstract bool InternalCalculate(string expressionText, IScriptContext context, out object value, out DependenciesEnum dependencies);
		#endregion

		/// <summary>
		/// Empty scripts and scripts already recorded as failing are skipped.
		/// </summary>
		public void Execute(string script, IScriptContext context)
		{
			if ( script == null || script.Length <= 0 )
			{ return; }
			//XXX (06.11.07) - Don't execute wrong scripts (with incorrect syntax) that process earlier as result was error.
			if ( IsScriptWrong(script, context) )
			{
				return;
			}
			InternalExecute(script, context);
		}
		protected internal void AddWarning(C1PrintDocument doc, IDocumentLocation documentLocation, string script, string errorMessage)
		{
			// Warnings are added only when the document is set to report script errors.
			if ( !doc.AddWarningsWhenErrorInScript )
			{ return; }
			doc.AddWarning(GenerateErrorEnum.Scripting, documentLocation, string.Format(C1.FenleVel.Strings.Script.Errors.InvalidExpression2, script, errorMessage));
		}
		protected abstract void InternalExecute(string script, IScriptContext context);

		protected virtual bool IsScriptWrong(string expression, IScriptContext context)
		{
			return false;
		}
	}
}
