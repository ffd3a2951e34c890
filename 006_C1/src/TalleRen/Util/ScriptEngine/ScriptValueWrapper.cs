/*
 * Supplies the value holders, error type and expression tree of the script engine.
 * ScriptValueWrapper guards reads of unset variables and reassignment of constants. Expression
 * evaluates a literal token, and UnaryExpression and BinaryExpression evaluate their operands
 * recursively, then apply their operator. Operands pass through ScriptEngine.CastNumber and CDbl,
 * where true is -1 and false, null and DBNull are 0.
 */
using System;
using System.Globalization;
using C1.FenleVel;

namespace C1.TalleRen.Util.ScriptEngine
{
	// This encloses a script value, then returns it through the Value property.
	internal class ScriptValueWrapper
	{
		private String			_name;
		private Object			_value = null;
		private bool			_const = false;
		private bool			_hasValue = false;

		/// <summary>
		/// A read before any assignment throws VariableNotInitialized.
		/// </summary>
		internal ScriptValueWrapper(String name)
		{
			// Constructor for uninitialized values.
			_name = name;
			_value = null;
			_const = false;
			_hasValue = false;
		}
		internal ScriptValueWrapper(String name, Object value)
		{
			// Constructor for intialized values.
			_name = name;
			_value = value;
			_const = false;
			_hasValue = true;
		}

		public Object Value
		{
			get
			{
				if (!_hasValue)
				{
					throw new ScriptException(C1.FenleVel.Strings.TalleRenScript.VariableNotInitialized, _name);
				}
				return _value;
			}
			// A constant still accepts its first assignment, because _hasValue is false until
			// then.
			set 
			{
				if (_const && _hasValue)
				{
					throw new ScriptException(C1.FenleVel.Strings.TalleRenScript.CannotAssignNewValueToConstant, _name);
				}
				_value = value;
				_hasValue = true;
			}
		}

		public bool IsConstant
		{
			get
			{
				return _const;
			}
			set 
			{
				_const = value;
			}
		}


		public override string ToString()
		{
			return _name;
		}
	}

	// An exception specific to scripting.
	internal class ScriptException : Exception
	{
		private String _message;

		public ScriptException(String msg)
		{
			_message = msg;
		}
		public ScriptException(String fmt, String item)
		{
			_message = String.Format(fmt, item);
		}
		/// <summary>
		/// Appends the position to msg, naming the nearest token only when it is non-empty.
		/// </summary>
		public ScriptException(String msg, string token, int line, int column)
		{
			if (token.Length > 0)
			{
				// message pattern with position and nearest token.
				msg += String.Format(C1.FenleVel.Strings.TalleRenScript.NearErrorPos, token, line, column);
			}
			else
			{
				// message pattern with position.
				msg += String.Format(C1.FenleVel.Strings.TalleRenScript.ErrorPos, line, column);
			}
			_message = msg;
		}
		/// <summary>
		/// Message returns the stored text, which the constructors build themselves.
		/// </summary>
		public override String Message
		{
			get 
			{
				return _message;
			}
		}
	}

	// Used in the evaluation of a parsed program.
	internal class Expression
	{
		internal Token _token;
		static internal CultureInfo _cinfo = CultureInfo.InvariantCulture;

		internal Expression()
		{
		}
		internal Expression(Token tk)
		{
			_token = tk;
		}

		public virtual Object Evaluate()
		{
			if (_token._type != TKTYPE.LIT)
			{
				throw new ArgumentException("Bad expression.");
			}
			return _token._literal;
		}

		public override string ToString()
		{
			return _token._literal.ToString();
		}

		/// <summary>
		/// Other values are parsed with NumberStyles.Any in the invariant culture, so "1,234.5"
		/// gives 1234.5. A string that cannot be parsed throws FormatException.
		/// </summary>
		internal static double CDbl(object o)
		{
			if (o is string)
			{
				string s = (string)o;
				if (String.Compare(s, "true", true, _cinfo) == 0)
				{
					return -1;
				}
				if (String.Compare(s, "false", true, _cinfo) == 0)
				{
					return 0;
				}
			}
			if (o is double)
			{
				return (double)o;
			}
			if (o is int)
			{
				return (int)o;
			}
			if (o is bool)
			{
				return (bool)o ? -1 : 0;
			}

			if (o == null || o == System.DBNull.Value)
				return 0;
			
			return Double.Parse(o.ToString(), System.Globalization.NumberStyles.Any, _cinfo);
		}
	}

	internal class UnaryExpression : Expression
	{
		internal Expression _expr;

		internal UnaryExpression(Token tk, Expression expr)
		{
			_token = tk;
			_expr = expr;
		}
		public override Object Evaluate()
		{
			Object o = _expr.Evaluate();
			switch (_token._id)
			{
				case TKID.ADD:
					return Convert.ToDouble(o);
				case TKID.SUB:
					return -Convert.ToDouble(o);
				case TKID.NOT:
					// A Boolean gets logical negation; anything else gets a bitwise complement, so
					// NOT 5 gives -6.
					return o is Boolean ? (object)!(bool)o : ~Convert.ToInt32(o);
				default:
					throw new ArgumentException("Bad expression.");
			}
		}
	}

	internal class BinaryExpression : Expression
	{
		internal Expression _left;
		internal Expression _right;

		internal BinaryExpression(Token tk, Expression exprLeft, Expression exprRight)
		{
			_token = tk;
			_left = exprLeft;
			_right = exprRight;
		}
		/// <summary>
		/// Both operands are always evaluated, so AND and OR never short-circuit. They are replaced
		/// by doubles only when both cast to numbers.
		/// </summary>
		public override Object Evaluate()
		{
			Object o = _left.Evaluate();
			Object p = _right.Evaluate();

			if (_token._id != TKID.CONCAT)
			{
				// Don't parse for numbers if concatenation operator.
				Object lobj = ScriptEngine.CastNumber(o);
				Object robj = ScriptEngine.CastNumber(p);
				if (lobj is double && robj is double)
				{
					o = (double)lobj;
					p = (double)robj;
				}
			}

			switch (_token._id)
			{
				case TKID.AND:
					return (int)(double)o & (int)(double)p;
				case TKID.OR:
					return (int)(double)o | (int)(double)p;
				case TKID.GT:
				case TKID.LT:
				case TKID.GE:
				case TKID.LE:
				case TKID.EQ:
				case TKID.NE:
					return ScriptEngine.Compare(_token._id, o, p);
				case TKID.ADD:
					if (o is System.String || p is System.String)
					{
						if (o == null)
							o = string.Empty;
						if (p == null)
							p = string.Empty;
						return ConcatString(o) + ConcatString(p);
					}
					// Concatenation is chosen if either operand is still a string after casting;
					// null becomes empty text.
					return CDbl(o) + CDbl(p);
				case TKID.SUB:
					return CDbl(o) - CDbl(p);
				case TKID.CONCAT:
					if (o == null)
						o = string.Empty;
					if (p == null)
						p = string.Empty;
					return ConcatString(o) + ConcatString(p);
				case TKID.MUL:
					return CDbl(o) * CDbl(p);
				case TKID.DIV:
					return CDbl(o) / CDbl(p);
				case TKID.DIVINT:
					// Truncates toward zero: 7/2 = 3.5 gives 3, and -7/2 gives -3.
					return (double)(int)(CDbl(o) / CDbl(p));
				case TKID.MOD:
					// The remainder is truncated too: 7.5 mod 2 = 1.5 gives 1.
					return (double)(int)(CDbl(o) % CDbl(p));
				case TKID.POW:
					return Math.Pow(CDbl(o), CDbl(p));
				default:
					throw new ArgumentException("Bad expression.");
			}
		}
		private string ConcatString(object o)
		{
			// A DateTime is joined in "Short Date" form; other values use ToString.
			if (!(o is System.DateTime))
				return o.ToString();
			return ScriptEngine.Format(o, "Short Date");
		}
		public override string ToString()
		{
			return
				"(" + _left.ToString() + _token._literal.ToString() + _right.ToString() + ")";
		}
	}
}
