using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Drawing;

namespace C1.TalleRen.Util.ScriptEngine
{
	/// <summary>
	/// An expression evaluator.
	/// </summary>
	/// <remarks>
	/// Create an instance of this class to parse and evaluate script expressions.
	/// Setting the <c>CacheUserObjects</c> property controls whether user objects
	/// are cached when evaluating expressions. When this property is set to true
	/// (the default value), the ScriptEngine will call the <c>GetObjectByName</c>
	/// method the first time an object name is used, and reuse the value that
	/// was returned for future calls.
	/// </remarks>
	internal class ScriptEngine
	{
		//-----------------------------------------------------------------------------
		// inits
		static private CultureInfo _cinfo = CultureInfo.InvariantCulture;
		/// <summary>
		/// Finds a single-line "if ... then stmt" (text after "then" on the same line, before any
		/// comment) and captures it up to the line break, so PreProcess can append an EndIf.
		/// Multi-line ifs have nothing after "then" and are left alone.
		/// </summary>
		static private Regex _rxIf = new Regex(@"(?<stmt>if[ \t]+.*[ \t]+then[ \t]+[^'\n\r]+)[^\n\r]*[\n\r]+", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Multiline);
		/// <summary>
		/// "end if" is rewritten to the single token EndIf so the tokenizer sees one keyword.
		/// </summary>
		static private Regex _rxEndIf = new Regex(@"end if", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Multiline);

		/// <summary>
		/// Both tables are shared by every engine instance; tokens taken from them are copied by
		/// value into _token.
		/// </summary>
		static private Hashtable _symbolTbl = Token.GetSymbolTable();
		static private Hashtable _keywordTbl = Token.GetKeywordTable();
		/// <summary>
		/// Keys are always lower-cased names, so lookups are case-insensitive.
		/// </summary>
		Hashtable _objects = new Hashtable();

		//-----------------------------------------------------------------------------
		// User object processing statics

		/// <summary>
		/// Returns a user object given its name.
		/// </summary>
		/// <remarks>
		/// Override this method to provide user objects, values and functions to the engine.
		/// If you set the <c>CacheUserObjects</c> property to false, this method will be
		/// called every time one of those objects is used. This may help your application
		/// conserve memory and do real-time updates.
		/// </remarks>
		/// <param name="name">Name of the object to be retrieved.</param>
		/// <returns>A reference to the user object, or null if the object cannot be found.</returns>
		virtual public Object GetObjectByName(string name)
		{
			return _objects[name];
		}

		/// <summary>
		/// Returns the value of a user object.
		/// </summary>
		/// <remarks>
		/// For user values, simply return the current value of the object.
		/// For user functions, execute the function and return the function's
		/// result.<br/>
		/// <b>UserExpression</b> objects provide a <c>Parent</c> property
		/// that may help determine the parent object to use.
		/// </remarks>
		/// <param name="expr">Reference to the current value of the object.</param>
		/// <returns>The value of the object with the given name.</returns>
		virtual public Object GetObjectValue(UserExpression expr)
		{
			return expr.GetObjectValue();
		}

		/// <summary>
		/// Sets the value of an assignable user object.
		/// </summary>
		/// <remarks>
		/// For user constants or read-only properties this method will
		/// cause an <c>EvaluateException</c> exception to be thrown.<br/>
		/// <b>UserExpression</b> objects provide a <c>Parent</c> property
		/// that may help determine the parent object to use.
		/// </remarks>
		/// <param name="expr">Reference to the object to be updated.</param>
		/// <param name="val">The new value for the object.</param>
		virtual public void SetObjectValue(UserExpression expr, Object val)
		{
			expr.SetObjectValue(val);
		}
		/// <summary>
		/// Returns true here, so GetScriptObject stores every object found by GetObjectByName in
		/// _objects.
		/// </summary>
		virtual public bool CacheUserObjects 
		{
			get { return true; }
		}
		//-----------------------------------------------------------------------------
		// inits
		/// <summary>
		/// Resets the expression evaluator, removing all user objects
		/// and re-initializing all globals.
		/// </summary>
		public void Reset()
		{
			// clear the user objects
			_objects.Clear();

			// register built-in globals
			AddScriptObject("vbCr", "\x0D");
			// Colors are VB-style BGR integers, so vbRed is 0x0000FF and vbBlue is 0xFF0000.
			AddScriptObject("vbCrLf", "\x0D\x0A");
			AddScriptObject("vbLf", "\x0A");
			AddScriptObject("vbFormFeed", "\x0C");
			AddScriptObject("vbNewLine", "\x0D\x0A");
			AddScriptObject("vbNullChar", "\x00");
			AddScriptObject("vbTab", "\x09");
			AddScriptObject("vbVerticalTab", "\x0B");
			AddScriptObject("vbBlack", 0x000000);
			AddScriptObject("vbRed", 0x0000FF);
			AddScriptObject("vbGreen", 0x00FF00);
			AddScriptObject("vbYellow", 0x00FFFF);
			AddScriptObject("vbBlue", 0xFF0000);
			AddScriptObject("vbMagenta", 0xFF00FF);
			AddScriptObject("vbCyan", 0xFFFF00);
			AddScriptObject("vbWhite", 0xFFFFFF);
		}
		/// <summary>
		/// Adds a named value to the current scope.
		/// </summary>
		/// <param name="name">Name of the value to add.</param>
		public void AddScriptObject(string name)
		{
			// A wrapper with only a name stands for a missing field; GetScriptObject relies on
			// this to stop its recursion.
			_objects[name.ToLower(_cinfo)] = new ScriptValueWrapper(name);
		}
		/// <summary>
		/// Adds a named value and its associated value to the current scope.
		/// </summary>
		/// <param name="name">Name of the object to add.</param>
		/// <param name="value">Value of the object to add.</param>
		public void AddScriptObject(string name, object value)
		{
			// Values and strings are wrapped so they can be assigned or marked constant; reference
			// objects are stored as they are so members can be called on them.
			if (value == null || value is string || value.GetType().IsValueType)
			{
				value = new ScriptValueWrapper(name, value);
			}
			_objects[name.ToLower(_cinfo)] = value;
		}
		private object GetScriptObject(string name)
		{
			name = name.ToLower(_cinfo);

			// Cached objects win over GetObjectByName, so a registered name hides any user object
			// with the same name.
			object value = _objects[name];
			if (value != null)
				return value;

			value = GetObjectByName(name);
			if (value != null)
			{
				// store value if requested to do so
				if (CacheUserObjects)
					_objects.Add(name, value);

				// return value
				return value;
			}

			// not found!!! 
			AddScriptObject(name); // store DBNull value (missing field)
			// The recursion ends because the line above always stores an entry under this name. An
			// unknown name therefore resolves to a missing-field wrapper instead of failing.
			return GetScriptObject(name); // recursive definition (handles "worked[1]" case)
		}
		//-----------------------------------------------------------------------------
		// exposed functionality

		/// <summary>
		/// Parses an expression.
		/// </summary>
		/// <param name="strExpression">Expression to be parsed.</param>
		public Expression ParseExpression(string strExpression)
		{
			_expr = strExpression;
			_len = _expr.Length;
			_ptr = 0;
			_lastLiteral = String.Empty;
			Expression expr = ParseExpression();
			// Any tokens left after a complete expression are a syntax error, for example "1 2".
			if (_token._id != TKID.END) Throw();
			return expr;
		}
		/// <summary>
		/// Parses and evaluates an expression.
		/// </summary>
		/// <param name="strExpression">Expression to be evaluated.</param>
		/// <returns>The expression value.</returns>
		virtual public object Evaluate(string strExpression)
		{
			Expression expr = ParseExpression(strExpression);
			return expr.Evaluate();
		}

		/// <summary>
		/// Parses a script statement.
		/// </summary>
		/// <param name="strStatement">Statement to be parsed.</param>
		/// <returns>A <see cref="Statement"/> object that may be executed.<see cref="Statement"/> </returns>
		public Statement ParseStatement(string strStatement)
		{
			// prepare batch
			_expr = PreProcess(strStatement);
			_len = _expr.Length;
			_ptr = 0;
			_lastLiteral = String.Empty;
			// Statement parsing needs the first token loaded first; ParseExpression loads its own.
			GetToken();

			// compile statement and check for unexpected tokens
			Statement stmt = ParseStatement();
			if (_token._id != TKID.END)
				Throw(C1.FenleVel.Strings.TalleRenScript.UnexpectedEndOfExpression);

			// done
			return stmt;
		}
		private string PreProcess(string str)
		{
			// Colons outside strings split statements into lines. Comments are dropped in this
			// pass so a colon inside one cannot split a line. The pass runs only when a colon is
			// present.
			if (str.IndexOf(':') > -1)
			{
				StringBuilder sb = new StringBuilder();
				bool isString = false;
				bool isComment = false;
				for (int i = 0; i < str.Length; i++)
				{
					char c = str[i];
					if (c == '\'' && !isString)
					{
						isComment = true;
					}
					if (c == '"')
					{
						isString = !isString;
					}
					if (c == '\r' || c == '\n')
					{
						// A line break always ends both a comment and a string, so an unclosed
						// quote never spans lines.
						isComment = isString = false;
					}
					if (!isComment)
					{
						if (c == ':' && !isString)
						{
							sb.Append("\r\n");
						}
						else
						{
							sb.Append(c);
						}
					}
				}
				// replace string
				str = sb.ToString();
			}

			// normalize single-line if..endif blocks
			str = _rxIf.Replace(str + "\r\n", "${stmt} EndIf\r\n");

			// normalize end-if
			str = _rxEndIf.Replace(str, "EndIf");

			// done
			return str;
		}
		/// <summary>
		/// Parses and executes a script statement.
		/// </summary>
		/// <param name="strStatement">Statement to be parsed.</param>
		virtual public void Execute(string strStatement)
		{
			Statement stmt = ParseStatement(strStatement);
			stmt.Execute();
		}
		//-----------------------------------------------------------------------------
		#region ** parsing engine

		//* parsing console
		string _expr;
		int _len;
		/// <summary>
		/// Parser state lives on the instance, so one engine must not parse two scripts at the same
		/// time.
		/// </summary>
		int _ptr;
		Token _token;
		string _lastLiteral;	// used to make script error messages more helpful

		//* Statement parsing
		Statement ParseStatement()
		{
			return ParseStatement(new Statement());
		}
		Statement ParseStatement(Statement stmt)
		{
			// assign statement
			if (_token._id == TKID.USER)
			{
				AssignStatement stmtAssign = new AssignStatement();
				// ParseAtom has already moved past the target. An "=" token after it is read by
				// ParseExpression, which begins with GetToken.
				stmtAssign._lValue = ParseAtom() as UserExpression;
				if (stmtAssign._lValue == null) 
					Throw(C1.FenleVel.Strings.TalleRenScript.InvalidAssignment.lvalue);
				if (_token._id == TKID.EQ) //value assignment var = expr
				{
					stmtAssign._expr = ParseExpression();
				}
				else //function with results assignment res=functionName param1 param2 ...
				{
					UserExpression ue = stmtAssign._lValue;
					// Without "=", the target is treated as a call only when it has a parameter
					// list. The statement then becomes an expression with no lvalue.
					if (ue.ParmCnt > 1 && ue.Parm(ue.ParmCnt - 1) is ArrayList)
					{
						stmtAssign._expr = stmtAssign._lValue;
						stmtAssign._lValue = null;
					}
					else
						Throw(C1.FenleVel.Strings.TalleRenScript.InvalidAssignment.Equal);
				}
				if (ContinueStatement())
					ParseStatement(stmtAssign);
				stmt._next = stmtAssign;
				return stmt;
			}

			// constant statement
			if (_token._id == TKID.CONST)
			{
				GetToken();
				AssignStatement stmtAssign = new AssignStatement();
				stmtAssign._lValue = ParseAtom() as UserExpression;
				if (stmtAssign._lValue == null || _token._id != TKID.EQ) 
					Throw(C1.FenleVel.Strings.TalleRenScript.InvalidConstantDeclaration);
				// Only script values can be constants. A name seen for the first time resolves to
				// a wrapper, so "Const x = 1" works.
				ScriptValueWrapper svw = stmtAssign._lValue.UserObject as ScriptValueWrapper;
				if (svw == null)
					Throw(C1.FenleVel.Strings.TalleRenScript.InvalidConstantDeclaration);
				svw.IsConstant = true;
				stmtAssign._expr = ParseExpression();

				// continue parsing blocks
				if (ContinueStatement())
					ParseStatement(stmtAssign);

				// return statement
				stmt._next = stmtAssign;
				return stmt;
			}

			// DIM --> comment
			if (_token._id == TKID.DIM)
			{
				// DIM lines are skipped whole; a variable is created the first time it is used.
				AdvanceEOL();
				return ParseStatement(stmt);
			}

			// MsgBox statement (translate MsgBox("xxx") -> xxx
			if (_token._id == TKID.MSGBOX)
			{
				AssignStatement stmtAssign = new AssignStatement();
				// The MsgBox token is copied into an expression with no lvalue; its value is
				// evaluated and not stored.
				stmtAssign._expr = ParseAtom();

				// parse continuation
				if (ContinueStatement())
					ParseStatement(stmtAssign);

				// return statement
				stmt._next = stmtAssign;
				return stmt;
			}
			
			// if statement
			if (_token._id == TKID.IF)
			{
				IfStatement stmtIf = new IfStatement();

				// if -- test expression
				stmtIf._tests.Add(ParseExpression()); 

				// then -- then-block
				if (_token._id != TKID.THEN)
					Throw(C1.FenleVel.Strings.TalleRenScript.InvalidStatement.Then);
				GetToken();
				stmtIf._blocks.Add(ParseStatement());

				// elseif blocks
				while (_token._id == TKID.ELSEIF)
				{
					stmtIf._tests.Add(ParseExpression());
					// This GetToken moves past THEN after an ElseIf test, which is assumed and not
					// checked.
					GetToken();
					stmtIf._blocks.Add(ParseStatement());
				}

				// else block
				if (_token._id == TKID.ELSE)
				{
					// Else is kept as one more test that is always true, so execution can take the
					// first block whose test passes.
					stmtIf._tests.Add(new Expression((Token)_keywordTbl["true"])); // add true expression
					GetToken();
					stmtIf._blocks.Add(ParseStatement());
				}

				// endif
				if (_token._id != TKID.ENDIF)
					Throw(C1.FenleVel.Strings.TalleRenScript.InvalidStatement.EndIf);
				GetToken();

				// continue parsing blocks
				if (ContinueStatement())
					ParseStatement(stmtIf);

				// return statement
				stmt._next = stmtIf;
				return stmt;
			}

			// while statement
			if (_token._id == TKID.WHILE)
			{
				WhileStatement stmtWhile = new WhileStatement();

				// while -- test expression
				stmtWhile._expr = ParseExpression(); 

				// body
				stmtWhile._body = ParseStatement();

				// wend
				if (_token._id != TKID.WEND) 
					Throw(C1.FenleVel.Strings.TalleRenScript.InvalidStatement.Wend);
				GetToken();

				// continue parsing blocks
				if (ContinueStatement())
					ParseStatement(stmtWhile);

				// return statement
				stmt._next = stmtWhile;
				return stmt;
			}

			// for loop
			if (_token._id == TKID.FOR)
			{
				ForStatement stmtFor = new ForStatement();

				// for -- assign statement
				GetToken();
				Statement stmtInit = ParseStatement();
				// The For header must be exactly one assignment. ParseStatement stops at TO
				// because ContinueStatement does not list it, and the assignment's expression ends
				// at TO.
				if (stmtInit._next is AssignStatement && stmtInit._next._next == null)
					stmtFor._for = (AssignStatement)stmtInit._next;
				if (stmtFor._for == null) 
					Throw(C1.FenleVel.Strings.TalleRenScript.InvalidStatement.For);

				// to -- condition expression
				if (_token._id != TKID.TO) 
					Throw(C1.FenleVel.Strings.TalleRenScript.InvalidStatement.To);
				stmtFor._to = ParseExpression(); 
				if (_token._id == TKID.STEP)
					stmtFor._step = ParseExpression(); 

				// body
				stmtFor._body = ParseStatement();

				// next
				if (_token._id != TKID.NEXT)
					Throw(C1.FenleVel.Strings.TalleRenScript.InvalidStatement.Next);
				// Skips the rest of the Next line, so a loop variable name after Next is ignored.
				AdvanceEOL();

				// continue parsing blocks
				if (ContinueStatement())
					ParseStatement(stmtFor);

				// return statement
				stmt._next = stmtFor;
				return stmt;
			}
			
			// no statement
			return stmt;
		}
		void Throw()
		{
			Throw(C1.FenleVel.Strings.TalleRenScript.SyntaxError);
		}
		void Throw(string msg)
		{
			Throw(msg, null);
		}
		void Throw(string fmt, object param)
		{
			// get error location as a point (to identify line number/position)
			Point ptError = GetErrorPosition(_ptr - 1);

			// throw error
			string msg = string.Format(fmt, param);
			throw new ScriptException(msg, _lastLiteral, ptError.Y, ptError.X);
		}
		Point GetErrorPosition(int pos)
		{
			// Trailing whitespace is skipped backward so the reported position falls on the last
			// real character. Columns and lines are 1-based.
			for (; pos > 0 && Char.IsWhiteSpace(_expr, pos); pos--)
			{
			}

			Point pt = new Point(1, 1);
			for (int i = 0; i < pos; i++)
			{
				char c = _expr[i];
				if (c == '\n')
				{
					pt.Y++;
					pt.X = 1;
				}
				else
				{
					pt.X++;
				}
			}
			return pt;
		}
		bool ContinueStatement()
		{
			// These tokens close an enclosing block, so the statement list stops here and the
			// caller checks for them.
			switch (_token._id)
			{
				case	TKID.ELSE:
				case	TKID.ENDIF:
				case	TKID.NEXT:
				case	TKID.WEND:
				case	TKID.END:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Parse an expression from the current position.
		/// </summary>
		Expression ParseExpression()
		{
			GetToken();
			return ParseLogical();
		}
		/// <summary>
		/// The nesting sets precedence from loosest to tightest: logical, compare, add/sub,
		/// mul/div, power, unary. Each level is left-associative, so 2^3^2 is (2^3)^2 = 64.
		/// </summary>
		Expression ParseLogical()
		{
			// get left expression
			Expression operL = ParseCompare();

			// process and/or
			while (_token._type == TKTYPE.LOGICAL)
			{
				Token t = _token;
				GetToken();
				Expression operR = ParseCompare();
				operL = new BinaryExpression(t, operL, operR);
			}
			return operL;
		}
		Expression ParseCompare()
		{
			// get left expression
			Expression operL = ParseAddSub();

			// process relational operators
			while (_token._type == TKTYPE.COMPARE)
			{
				Token t = _token;
				GetToken();
				Expression operR = ParseAddSub();
				operL = new BinaryExpression(t, operL, operR);
			}
			return operL;
		}
		Expression ParseAddSub()
		{
			// get left expression
			Expression operL = ParseMulDiv();

			// process add/sub operators
			while (_token._type == TKTYPE.ADDSUB)
			{
				Token t = _token;
				GetToken();
				Expression operR = ParseMulDiv();
				operL = new BinaryExpression(t, operL, operR);
			}
			return operL;
		}
		Expression ParseMulDiv()
		{
			// get left expression
			Expression operL = ParsePower();

			// process mul/div operators
			while (_token._type == TKTYPE.MULDIV)
			{
				Token t = _token;
				GetToken();
				Expression operR = ParsePower();
				operL = new BinaryExpression(t, operL, operR);
			}
			return operL;
		}
		Expression ParsePower()
		{
			// get left expression
			Expression operL = ParseUnary();

			// process power operator
			while (_token._type == TKTYPE.POWER)
			{
				Token t = _token;
				GetToken();
				Expression operR = ParseUnary();
				operL = new BinaryExpression(t, operL, operR);
			}
			return operL;
		}
		Expression ParseUnary()
		{
			// unary add/sub
			if (_token._id == TKID.ADD || _token._id == TKID.SUB || _token._id == TKID.NOT)
			{
				Token t = _token;
				GetToken();
				// Unary operators bind to a single atom, so -2^2 is (-2)^2 = 4, and "Not a = b" is
				// (Not a) = b.
				return new UnaryExpression(t, ParseAtom());
			}

			// atom
			return ParseAtom();
		}
		Expression ParseAtom()
		{
			Expression atom;
			switch (_token._type)
			{
				case TKTYPE.LIT: // literals
					atom = new Expression(_token);
					break;
				
				case TKTYPE.BUILTIN: // built-in function
					Token tkBuiltIn = _token;
					ArrayList parms = GetParameters();
					int pc = parms == null ? 0 : parms.Count;
					// A bound of -1 means there is no limit on that side.
					if (tkBuiltIn._parmMin != -1 && pc < tkBuiltIn._parmMin)
						Throw("Missing parameters in call to '{0}'.", tkBuiltIn._literal);
					if (tkBuiltIn._parmMax != -1 && pc > tkBuiltIn._parmMax)
						Throw("Too many parameters in call to '{0}'.", tkBuiltIn._literal);
					atom = new ParmExpression(tkBuiltIn, parms);
					break;
				
				case TKTYPE.USER: // user value
					Token tkUser = _token;
					ArrayList members = GetMembers();
					if (members == null)
					{
						// Parameters right after the name are stored as the only member, as an
						// ArrayList, which is how assignment parsing recognizes a call.
						ArrayList parms2 = GetParameters();
						if (parms2 != null)
						{
							members = new ArrayList();
							members.Add(parms2);
						}
					}
					atom = new UserExpression(this, tkUser, members);
					break;
				
				case TKTYPE.GROUP: // ( expr )
					if (_token._id == TKID.CLOSE) 
						Throw(C1.FenleVel.Strings.TalleRenScript.UnbalancedParenthesis);
					if (_token._id != TKID.OPEN) 
						Throw(C1.FenleVel.Strings.TalleRenScript.ExpressionExpected);
					GetToken();
					atom = ParseLogical();
					if (_token._id != TKID.CLOSE) 
						Throw(C1.FenleVel.Strings.TalleRenScript.UnbalancedParenthesis);
					break;
				
				default: // unknown
					Throw();
					return null;
			}
			GetToken();
			return atom;
		}
		void GetToken()
		{
			GetTokenBase();
			// The last literal or user name is remembered so error messages can show where parsing
			// stopped.
			if (_token._type == TKTYPE.LIT || _token._type == TKTYPE.USER)
			{
				if (_token._literal != null)
				{
					_lastLiteral = _token._literal.ToString();
				}
			}
			// Line continuations are skipped so a statement can run across physical lines.
			if (_token._id == TKID.LINECONT)
				GetToken();
		}
		void GetTokenBase()
		{
			// skip spaces
			while (_ptr < _len && _expr[_ptr] <= ' ')
			{
				_ptr++;
			}

			// skip comments...
			if (_ptr < _len && _expr[_ptr] == '\'')
			{
				AdvanceEOL();
				return;
			}

			// check end of expression
			if (_ptr >= _len)
			{
				_token._type = TKTYPE.GROUP;
				_token._id = TKID.END;
				_token._literal = null;
				return;
			}

			char c = _expr[_ptr];
			int i;
			string s;

			// parse symbols (handle special case of '.' followed by digit later)
			if (!Char.IsLetterOrDigit(c) && (c != '.' || _ptr >= _len || !Char.IsDigit(_expr[_ptr + 1])))
			{
				// use table to find symbols
				object value = _symbolTbl[c];
				if (value != null)
				{
					_token = (Token)value;
					_ptr++;
					if (_ptr < _len)
					{
						// make two-character symbols (>=, etc)
						if (c == '>' || c == '<')
						{
							// '<' or '>' is combined with the next character when the pair is a
							// known symbol, so "<=" becomes one token.
							value = _symbolTbl[_expr.Substring(_ptr - 1, 2)];
							if (value != null)
							{
								_token = (Token)value;
								_ptr++;
							}
						}
					}

					// found symbol, return it...
					return;
				}

			}

			// parse numbers (0..9|'.')(0..9|'.'|E|'+'|'-')*
			if (Char.IsDigit(c) || c == '+' || c == '-' || c == '.')
			{
				bool gotDot = false, gotE = false;
				for (i = 0; i + _ptr < _len; i++)
				{
					c = _expr[_ptr + i];
					if (!Char.IsDigit(c))
					{
						if (c == '.' && !gotDot)
						{
							gotDot = true;
							continue;
						}
						if ((c == 'E' || c == 'e') && !gotE)
						{
							gotE = gotDot = true;
							// The exponent swallows an optional sign: "1e-5" is one token. gotDot
							// is set too, so a dot after the exponent ends the number.
							c = _expr[_ptr + i + 1];
							if (c == '+' || c == '-') i++;
							continue;
						}
						break;
					}
				}
				s = _expr.Substring(_ptr, i);
				_ptr += i;
				_token._type = TKTYPE.LIT;
				_token._id = TKID.NUMBER;
				// NumberStyles.Any with the invariant culture also accepts thousands separators
				// and currency signs. All numbers are doubles.
				_token._literal = Double.Parse(s, NumberStyles.Any, _cinfo);
				return;
			}

			// parse strings "xxx"
			if (c == '"')
			{
				for (i = 1; i + _ptr < _len; i++)
				{
					c = _expr[_ptr + i];
					if (c == '"')
					{
						// A doubled quote is an escaped quote. "a""b" gives a"b after the Replace
						// below.
						char cNext = i + _ptr < _len - 1 ? _expr[_ptr + i + 1] : ' ';
						if (cNext != '\x22')
						{
							break;
						}
						i++;
					}
				}
				if (c != '"') Throw("Can't find matching quote.");
				s = _expr.Substring(_ptr + 1, i - 1);
				_ptr += i + 1;
				_token._type = TKTYPE.LIT;
				_token._id = TKID.STRING;
				_token._literal = s.Replace("\"\"", "\"");
				return;
			}

			// parse dates #dd-mm-yyyy#
			if (c == '#')
			{
				for (i = 1; i + _ptr < _len; i++)
				{
					c = _expr[_ptr + i];
					if (c == '#') break;
				}
				if (c != '#') Throw("Can't find matching date delimiter ('#').");
				s = _expr.Substring(_ptr + 1, i - 1);
				_ptr += i + 1;
				_token._type = TKTYPE.LIT;
				_token._id = TKID.DATE;
				// Date literals are parsed with the invariant culture, whatever the current locale
				// is.
				_token._literal = DateTime.Parse(s, _cinfo);
				return;
			}

			// parse user values (after everything else has failed)
			s = GetIdentifier();
			if (s == null) Throw();

			// is this a keyword?
			if (_keywordTbl.Contains(s.ToLower(_cinfo)))
			{
				_token = (Token)_keywordTbl[s.ToLower(_cinfo)];
			}
			else // not a keyword, must be a user value or function
			{
				_token._type = TKTYPE.USER;
				_token._id = TKID.USER;
				// Unknown names never return null here, because GetScriptObject creates a
				// missing-field entry for them.
				_token._literal = GetScriptObject(s);
				if (_token._literal == null) Throw(); // valid ID, but non-existing
			}
		}
		void AdvanceEOL()
		{
			while (_ptr < _len && _expr[_ptr] != '\r' && _expr[_ptr] != '\n')
				_ptr++;
			GetToken();
		}

		/// <summary>
		/// Parses out the current identifier at the cursor position.
		/// </summary>
		string GetIdentifier()
		{
			string id;
			char c = _expr[_ptr];

			// handle quoted identifiers
			if (c == '[')
			{
				int i;
				for (i = 1; i + _ptr < _len; i++)
				{
					c = _expr[_ptr + i];
					// A control character inside brackets makes the identifier invalid, so a
					// bracketed name cannot span lines.
					if (c < ' ') return null;
					if (c == ']')
					{
						id = _expr.Substring(_ptr + 1, i - 1);
						_ptr += i + 1;
						return id;
					}
				}
				return null;
			}

			// handle leading alpha or '_'
			if (!Char.IsLetter(c) && c != '_')
				return null;

			// handle trailing alphanumeric or '_'
			int off;
			for (off = 1; off + _ptr < _len; off++)
			{
				c = _expr[_ptr + off];
				if (!(Char.IsLetterOrDigit(c) || c == '_'))
					break;
			}
			id = _expr.Substring(_ptr, off);
			_ptr += off;
			return id;
		}

		/// <summary>
		/// Parses out the current function parameters at the current position.
		/// </summary>
		ArrayList GetParameters()
		{
			// save pointer in case this is an error(case function name is used not as a function (x = function()))
			int ptrSave = _ptr;
			Token tokenSave = _token;

			// check for open parenthesis (without moving forward)
			GetToken();
			// Parentheses are looked for without consuming anything; on a mismatch both _ptr and
			// _token are restored.
			if (_token._id != TKID.OPEN)
			{
				_ptr = ptrSave;
				_token = tokenSave;
				return null;
			}

			// check for argument-less function name (not followed by open parenthesis)
			ptrSave = _ptr;
			GetToken();
			// An empty "()" gives null, the same as having no parentheses.
			if (_token._id == TKID.CLOSE)
				return null;

			// move back, parse expression list
			_ptr = ptrSave;
			ArrayList parms = new ArrayList();
			Expression expr;
			do
			{
				expr = ParseExpression();
				parms.Add(expr);
			}
			while (_token._id == TKID.COMMA);

			// make sure we got a ')'
			if (_token._id != TKID.CLOSE) Throw();

			// return list
			return parms;
		}
		// parses out the current members (as in "A.B().C.D")
		ArrayList GetMembers()
		{
			// save member list in case this is not a member group
			int ptrSave = _ptr;
			Token tokenSave = _token;

			// check for member operator (without moving forward)
			GetToken();
			if (_token._id != TKID.MEMBER)
			{
				_ptr = ptrSave;
				_token = tokenSave;
				return null; // no member list
			}

			// parse identifiers, store them in list
			ArrayList members = new ArrayList();
			while (_token._id == TKID.MEMBER)
			{
				// get identifier following member operator
				string id = GetIdentifier();
				if (id == null) Throw();
				members.Add(id);

				// get parameters, if any
				ArrayList parms = GetParameters();
				if (parms != null) members.Add(parms);

				// check for terminator
				ptrSave = _ptr;
				GetToken();
			}

			// return list, same token
			_ptr = ptrSave;
			return members;
		}
		//-----------------------------------------------------------------------------
		#endregion
		//-----------------------------------------------------------------------------
		#region ** ScriptEngineUtil

		// compare function for Vidual Basic syntax
		internal static int Compare(TKID id, object o1, object o2)
		{
			int cc = Compare(o1, o2);
			switch (id)
			{
				case TKID.GT:
					// Results follow VB truth values: -1 is True and 0 is False.
					return cc > 0 ? -1 : 0;
				case TKID.LT:
					return cc < 0 ? -1 : 0;
				case TKID.GE:
					return cc >= 0 ? -1 : 0;
				case TKID.LE:
					return cc <= 0 ? -1 : 0;
				case TKID.EQ:
					return cc == 0 ? -1 : 0;
				case TKID.NE:
					return cc != 0 ? -1 : 0;
			}
			return 0;
		}
		// get type-safe comparison between two scripting objects
		// !!! <<B815>> handle IComparable, scrub dbnulls
		static internal int Compare(object o1, object o2)
		{
			// normalize nulls
			if (o1 == null) o1 = DBNull.Value;
			if (o2 == null) o2 = DBNull.Value;

			// special cases
			if (o1 == DBNull.Value)
			{
				// Null and DBNull are equal and sort before every other value.
				return o2 != DBNull.Value ? -1 : 0; // Nulls are smaller than anything (except Nulls)
			}
			if (o2 == DBNull.Value)
			{
				return o1 != DBNull.Value ? +1 : 0;
			}

			// see if arguments have the same type
			Type t1 = o1.GetType();
			Type t2 = o2.GetType();
			if (t1 != t2)
			{
				// handle DateTime comparisons allowing string right-hand side
				if (t1 == typeof(DateTime))
				{
					try
					{
						// When a DateTime meets a different type, the other side is parsed as a
						// date. If that fails, both sides are compared as text.
						o2 = DateTime.Parse(o2.ToString(), _cinfo);
					}
					catch
					{
						o1 = o1.ToString();
					}
				}

				// handle DateTime comparisons allowing string right-hand side
				else if (t2 == typeof(DateTime))
				{
					try
					{
						o1 = DateTime.Parse(o1.ToString(), _cinfo);
					}
					catch
					{
						o2 = o2.ToString();
					}
				}

				// if any arg is a string, convert to strings
				else if (t1 == typeof(String))
				{
					// Mixed string and non-string compare as text, so 10 < "9" is true.
					o2 = o2.ToString();
				}
				else if (t2 == typeof(String))
				{
					o1 = o1.ToString();
				}

				// handle enum args
				else if (t1.IsEnum)
				{
					o1 = Convert.ToDouble(o1);
				}
				else if (t2.IsEnum)
				{
					o2 = Convert.ToDouble(o2);
				}
			}

			// do comparison
			return ((IComparable)o1).CompareTo(o2);
		}
		// cast argument to a double (for script numeric operations)
		static internal object CastNumber(object o)
		{
			// *** <<B813>> Don't use IConvertible, any weirdo may implement it ***
			if (o == DBNull.Value || o == null) return null;
			// Only known primitive types are converted directly. Anything else goes through its
			// string form, and the object is returned unchanged if that form does not parse.
			if (o is int) return (double)(int)o;
			if (o is short) return (double)(short)o;
			if (o is decimal) return (double)(decimal)o;
			if (o is double) return (double)o;
			if (o is float) return (double)(float)o;
			if (o is byte) return (double)(byte)o;
			if (o is char) return (double)(char)o;
			// VB convention: True is -1.
			if (o is bool) return (bool)o ? -1d : 0d;
			string s = o.ToString();
			double dd;
			if (double.TryParse(s, NumberStyles.Any, _cinfo, out dd)) return dd;
			return o;
		}
		static internal string Format(object val, string fmt)
		{
			return Format(val, fmt, 1, 1);
		}
		static internal string Format(object val, string fmt, int fdw, int fwy)
		{
			// In Visual Basic, Us­ing Fmt w No Args gives string rep
			if (val == null)
			{
				// Null becomes 0 when the format has sections, so a zero or null section can
				// apply. Otherwise null gives an empty string.
				if (fmt == null || fmt.IndexOf(';') < 0) // handle Yes/No
					return "";
				else
					val = 0;
			}

			// always use round trip for datetime
			if (fmt == null || fmt.Length == 0)
			{
				if (val is DateTime)
				{
					DateTime dt = (DateTime)val;
					// A date with no time part prints as a short date only.
					if (dt.TimeOfDay == TimeSpan.Zero)
						return dt.ToShortDateString();
					else
						return dt.ToString();
				}
				return val.ToString();
			}

			// handle special date formats (GeneralDate, LongDate, Medium Date, Short Date, Long Time, Medium Time, Short Time.)
			if (val is DateTime)
			{
				switch (fmt)
				{
					case "d":
					case "y":
					case "h":
					case "n":
					case "m":
					case "q":
					case "s":
					case "w":
					case "ww":
					case "yyyy":
						// Single date-part codes return the part as a number (weeks start Sunday,
						// week 1 holds Jan 1), not as a formatted date.
						return Microsoft.VisualBasic.DateAndTime.DatePart(
							fmt, val, Microsoft.VisualBasic.FirstDayOfWeek.Sunday, Microsoft.VisualBasic.FirstWeekOfYear.Jan1).ToString(_cinfo);
				}
			}

			// get first format string
			int pos = fmt.IndexOf(';');

			// *** proper handling of Yes/No ***
			// handle yes/no for numeric & boolean values (07/26)
			if (val is string && pos > -1)
			{
				// <<B817>>Handle Is Null or Is Nothing
				if (((string)val).Length == 0)
					return fmt.Substring(pos + 1);
				else
					fmt = fmt.Substring(0, pos);
			}

			if (val is string)
			{
				if (fmt.IndexOf('>') > -1)
					return val.ToString().ToUpper(_cinfo);
				if (fmt.IndexOf('<') > -1)
					return val.ToString().ToLower(_cinfo);
			}

			if (fmt.IndexOf('@') > -1)
			{
				StringBuilder sb = new StringBuilder();
				string s = val.ToString();
				int iVal = 0;
				for (int iFmt = 0; iFmt < fmt.Length; iFmt++)
				{
					char c = fmt[iFmt];
					// Each '@' takes the next character of the value, or a space once the value
					// runs out. Leftover characters are appended: "@@-@" with "abcd" gives
					// "ab-cd".
					if (c == '@') c = iVal < s.Length ? s[iVal++] : ' ';
					sb.Append(c);
				}
				if (iVal < s.Length) sb.Append(s.Substring(iVal));
				return sb.ToString();
			}

			// convert from .NET format to Visual Basic format where necessary
			if (string.Compare(fmt, "Date", true, _cinfo) == 0)
				fmt = "Short Date";
			if (string.Compare(fmt, "Time", true, _cinfo) == 0)
				fmt = "H:mm";

			// handle Medium Date manually (not available under VB)
			if (string.Compare(fmt, "Medium Date", true, _cinfo) == 0)
				fmt = "dd-MMM-yy";

			// hadle other strange terms
			if (string.Compare(fmt, "$", true, _cinfo) == 0)
				fmt = "Currency";
			if (string.Compare(fmt, "Percentage", true, _cinfo) == 0)
				fmt = "Percent";
			// handle Yes/No format (mvsd 11598)
			if (string.Compare(fmt, "Yes/No", true, _cinfo) == 0)
				fmt = "True;False";

			// Now it's full support for all VB standard types in format at a++(07/26)
			// handle yes/no for numeric & boolean values (07/26)
			if (fmt.IndexOf(';') > 0 && val is bool)
			{
				val = CastNumber(val);
				// True, stored as -1, becomes 1 and False becomes -1, so VB section formats pick
				// the positive or the negative section.
				val = val != null && (double)val != 0 ? (object)1 : (object)(-1);
			}

			// handle '#' for string format (LD error in 40%24 Mix Formats.c1r)
			if (fmt.IndexOf("#") > -1 && val is string)
			{
				// Numeric strings are converted so '#' digit placeholders work on them.
				val = CastNumber(val);
			}

			// format result using Visual Basic functions
			string result = string.Empty;
			// If VB formatting fails, the format string itself is returned instead of throwing.
			try
			{
				// call Microsoft.VisualBasic.Strings.Format
				result = Microsoft.VisualBasic.Strings.Format(val, fmt);
			}
			catch
			{
				// return original format in case of error
				result = fmt;
			}

			// done
			return result;
		}
		#endregion

	}
}
