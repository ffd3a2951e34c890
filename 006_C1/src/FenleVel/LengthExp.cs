using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace C1.FenleVel
{
	/// <summary>
	/// Length given by an expression such as "100%parent", "prev.right+2mm" or
	/// "max(self.height,2cm)". The expression is kept in postfix order: operands
	/// (double numbers, LengthBase lengths, identifier strings) followed by their
	/// Operator or OpFunction.
	/// </summary>
	[Serializable()]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public partial class LengthExp : LengthBase
	{
		/// <summary>Binary addition.</summary>
		public static readonly Operator Add = new Operator("+", 2, 1);
		/// <summary>Binary subtraction.</summary>
		public static readonly Operator Sub = new Operator("-", 2, 1);
		/// <summary>Binary multiplication.</summary>
		public static readonly Operator Mul = new Operator("*", 2, 2);
		/// <summary>Binary division.</summary>
		public static readonly Operator Div = new Operator("/", 2, 2);
		/// <summary>Percentage of a length: 50%parent.width.</summary>
		public static readonly Operator Percent = new Operator("%", 2, 3);
		/// <summary>Percentage of the default dimension (a bare "50%").</summary>
		public static readonly Operator PercentOfDefault = new Operator("%", 1, 3);
		/// <summary>Unary minus.</summary>
		public static readonly Operator Neg = new Operator("-", 1, 4);
		/// <summary>Function min(a, b, ...).</summary>
		public static readonly Operator Min = new Operator("min", -1, 5);
		/// <summary>Function max(a, b, ...).</summary>
		public static readonly Operator Max = new Operator("max", -1, 5);

		private object[] _elements;

		/// <summary>
		/// Initializes a new instance of the LengthExp class from postfix elements.
		/// </summary>
		public LengthExp(object[] elements)
			: base()
		{
			_elements = elements;
			for (int i = 0; i < _elements.Length; i++)
				if (_elements[i] is Unit)
					_elements[i] = ((Unit)_elements[i]).AsUnit;
		}

		/// <summary>
		/// Initializes a new instance of the LengthExp class that applies operation to two operands.
		/// </summary>
		public LengthExp(object operand1, object operand2, object operation)
			: this(new object[] { operand1, operand2, operation })
		{
		}

		/// <summary>
		/// Gets the postfix elements of the expression.
		/// </summary>
		public object[] Elements
		{
			get { return _elements; }
		}

		internal override bool DependsOnAuto
		{
			get
			{
				foreach (object o in _elements)
				{
					LengthBase lb = o as LengthBase;
					if (lb != null && (lb.IsAuto || lb.DependsOnAuto))
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Whether this expression has the same elements.
		/// </summary>
		public bool Equals(object[] elements)
		{
			if (elements == null || elements.Length != _elements.Length)
				return false;
			for (int i = 0; i < elements.Length; i++)
				if (!object.Equals(elements[i], _elements[i]))
					return false;
			return true;
		}

		public override bool Equals(object obj)
		{
			LengthExp other = obj as LengthExp;
			return other != null && Equals(other._elements);
		}

		public override int GetHashCode()
		{
			int hash = _elements.Length;
			foreach (object o in _elements)
				hash = hash * 31 + (o == null ? 0 : o.GetHashCode());
			return hash;
		}

		/// <summary>
		/// Infix text of the expression, which Compiler.Compile reads back to equal elements.
		/// </summary>
		public override string ToString()
		{
			Stack<KeyValuePair<string, int>> stack = new Stack<KeyValuePair<string, int>>();
			foreach (object o in _elements)
			{
				Operator op = o as Operator;
				OpFunction fn = o as OpFunction;
				if (fn != null)
				{
					string[] args = new string[fn.ParamCount];
					for (int i = fn.ParamCount - 1; i >= 0; i--)
						args[i] = stack.Count > 0 ? stack.Pop().Key : string.Empty;
					stack.Push(new KeyValuePair<string, int>(fn.Function.Name + "(" + string.Join(",", args) + ")", int.MaxValue));
				}
				else if (op != null && op.ArgCount == 2)
				{
					KeyValuePair<string, int> b = stack.Count > 0 ? stack.Pop() : new KeyValuePair<string, int>(string.Empty, int.MaxValue);
					KeyValuePair<string, int> a = stack.Count > 0 ? stack.Pop() : new KeyValuePair<string, int>(string.Empty, int.MaxValue);
					// the right operand of - and / needs brackets at equal priority too
					string sa = a.Value < op.Priority ? "(" + a.Key + ")" : a.Key;
					string sb = (b.Value < op.Priority || (b.Value == op.Priority && (op == Sub || op == Div))) ? "(" + b.Key + ")" : b.Key;
					stack.Push(new KeyValuePair<string, int>(sa + op.Name + sb, op.Priority));
				}
				else if (op != null)
				{
					KeyValuePair<string, int> a = stack.Count > 0 ? stack.Pop() : new KeyValuePair<string, int>(string.Empty, int.MaxValue);
					string sa = a.Value < op.Priority ? "(" + a.Key + ")" : a.Key;
					stack.Push(new KeyValuePair<string, int>(op == Neg ? "-" + sa : sa + op.Name, op.Priority));
				}
				else if (o is double)
					stack.Push(new KeyValuePair<string, int>(((double)o).ToString("R", CultureInfo.InvariantCulture), int.MaxValue));
				else
					stack.Push(new KeyValuePair<string, int>(Convert.ToString(o, CultureInfo.InvariantCulture), int.MaxValue));
			}
			return stack.Count > 0 ? stack.Peek().Key : string.Empty;
		}

		//*************************************************************************
		#region Operator, OpFunction

		/// <summary>
		/// An operator or function of a length expression.
		/// </summary>
		[Serializable()]
		public sealed class Operator
		{
			private string _name;
			private int _argCount;
			private int _priority;

			internal Operator(string name, int argCount, int priority)
			{
				_name = name;
				_argCount = argCount;
				_priority = priority;
			}

			/// <summary>Operator character or function name.</summary>
			public string Name
			{
				get { return _name; }
			}

			/// <summary>Number of operands; -1 for functions, whose call gives the count.</summary>
			public int ArgCount
			{
				get { return _argCount; }
			}

			internal int Priority
			{
				get { return _priority; }
			}

			public override string ToString()
			{
				return _name;
			}
		}

		/// <summary>
		/// A call of a function (Min, Max) with a given number of parameters.
		/// </summary>
		[Serializable()]
		public sealed class OpFunction
		{
			private Operator _function;
			private int _paramCount;

			public OpFunction(Operator function, int paramCount)
			{
				_function = function;
				_paramCount = paramCount;
			}

			public Operator Function
			{
				get { return _function; }
			}

			public int ParamCount
			{
				get { return _paramCount; }
			}

			public override bool Equals(object obj)
			{
				OpFunction other = obj as OpFunction;
				return other != null && other._function == _function && other._paramCount == _paramCount;
			}

			public override int GetHashCode()
			{
				return _function.GetHashCode() ^ _paramCount;
			}

			public override string ToString()
			{
				return _function.Name + "/" + _paramCount.ToString(CultureInfo.InvariantCulture);
			}
		}

		#endregion

		//*************************************************************************
		#region Predefined

		/// <summary>
		/// Shared instances of often used expressions.
		/// </summary>
		public static class Predefined
		{
			/// <summary>Horizontal centre of the object: self.width/2.</summary>
			public static readonly LengthExp HorzCenter = new LengthExp(LengthRef.Predefined.SelfWidth, 2.0, Div);
			/// <summary>Vertical centre of the object: self.height/2.</summary>
			public static readonly LengthExp VertCenter = new LengthExp(LengthRef.Predefined.SelfHeight, 2.0, Div);

			private static readonly LengthExp[] s_values = { HorzCenter, VertCenter };

			/// <summary>All predefined expressions; equal new expressions reuse these instances.</summary>
			public static IEnumerable<LengthExp> Values
			{
				get { return s_values; }
			}
		}

		#endregion

		//*************************************************************************
		#region Compiler

		/// <summary>
		/// Translates the text of an expression into postfix elements, and evaluates them.
		/// </summary>
		public static partial class Compiler
		{
			/// <summary>
			/// Characters that make LengthBase.Parse treat a string as an expression.
			/// </summary>
			public const string OperatorChars = "+-*/%";

			/// <summary>
			/// Compiles s. Numbers without unit become double, numbers with a unit LengthAbs,
			/// identifiers ("parent.width", "prev.right", "auto") the LengthBase they parse to.
			/// Returns false with the error text when s is not a valid expression.
			/// </summary>
			public static bool Compile(string s, out object[] elements, out string error)
			{
				elements = null;
				error = null;
				if (s == null)
				{
					error = Strings.LengthExpCompiler.Errors.InvalidExpression;
					return false;
				}
				Parser parser = new Parser(s);
				List<object> result = new List<object>();
				if (!parser.ParseExpression(result, out error))
					return false;
				parser.SkipSpaces();
				if (!parser.AtEnd)
				{
					char c = parser.Current;
					if (c == ')')
						error = Strings.LengthExpCompiler.Errors.InvalidBrackets;
					else if (c == ',')
						error = string.Format(Strings.LengthExpCompiler.Errors.ParameterWithoutFunction, parser.Position);
					else
						error = string.Format(Strings.LengthExpCompiler.Errors.UnknownOperation, c, parser.Position);
					return false;
				}
				elements = result.ToArray();
				return true;
			}

			/// <summary>
			/// Recursive descent parser, precedence from low to high: + -, * /, unary -, %.
			/// </summary>
			private class Parser
			{
				private string _s;
				private int _pos;

				public Parser(string s)
				{
					_s = s;
				}

				public bool AtEnd
				{
					get { return _pos >= _s.Length; }
				}

				public char Current
				{
					get { return _s[_pos]; }
				}

				public int Position
				{
					get { return _pos; }
				}

				public void SkipSpaces()
				{
					while (_pos < _s.Length && char.IsWhiteSpace(_s[_pos]))
						_pos++;
				}

				private bool Next(char c)
				{
					SkipSpaces();
					if (_pos < _s.Length && _s[_pos] == c)
					{
						_pos++;
						return true;
					}
					return false;
				}

				public bool ParseExpression(List<object> output, out string error)
				{
					if (!ParseTerm(output, out error))
						return false;
					while (true)
					{
						if (Next('+'))
						{
							if (!ParseTerm(output, out error))
								return false;
							output.Add(Add);
						}
						else if (Next('-'))
						{
							if (!ParseTerm(output, out error))
								return false;
							output.Add(Sub);
						}
						else
							return true;
					}
				}

				private bool ParseTerm(List<object> output, out string error)
				{
					if (!ParseUnary(output, out error))
						return false;
					while (true)
					{
						if (Next('*'))
						{
							if (!ParseUnary(output, out error))
								return false;
							output.Add(Mul);
						}
						else if (Next('/'))
						{
							if (!ParseUnary(output, out error))
								return false;
							output.Add(Div);
						}
						else
							return true;
					}
				}

				private bool ParseUnary(List<object> output, out string error)
				{
					if (Next('-'))
					{
						if (!ParseUnary(output, out error))
							return false;
						output.Add(Neg);
						return true;
					}
					if (Next('+'))
						return ParseUnary(output, out error);
					return ParsePercent(output, out error);
				}

				private bool ParsePercent(List<object> output, out string error)
				{
					if (!ParsePrimary(output, out error))
						return false;
					while (Next('%'))
					{
						SkipSpaces();
						// "50%parent.width" takes the length that follows; a bare "50%" refers to the
						// default dimension
						if (!AtEnd && (char.IsLetter(Current) || Current == '_' || Current == '('))
						{
							if (!ParsePrimary(output, out error))
								return false;
							output.Add(Percent);
						}
						else
							output.Add(PercentOfDefault);
					}
					return true;
				}

				private bool ParsePrimary(List<object> output, out string error)
				{
					error = null;
					SkipSpaces();
					if (AtEnd)
					{
						error = Strings.LengthExpCompiler.Errors.InvalidExpression;
						return false;
					}
					char c = Current;
					if (c == '(')
					{
						_pos++;
						if (!ParseExpression(output, out error))
							return false;
						if (!Next(')'))
						{
							error = Strings.LengthExpCompiler.Errors.InvalidBrackets;
							return false;
						}
						return true;
					}
					if ((c >= '0' && c <= '9') || c == '.')
						return ParseNumber(output, out error);
					if (char.IsLetter(c) || c == '_')
						return ParseIdent(output, out error);
					if (c == ')')
						error = Strings.LengthExpCompiler.Errors.InvalidBrackets;
					else if (c == ',')
						error = string.Format(Strings.LengthExpCompiler.Errors.ParameterWithoutFunction, _pos);
					else
						error = string.Format(Strings.LengthExpCompiler.Errors.UnknownUnaryOperation, c, _pos);
					return false;
				}

				private bool ParseNumber(List<object> output, out string error)
				{
					error = null;
					int start = _pos;
					while (_pos < _s.Length)
					{
						char c = _s[_pos];
						if ((c >= '0' && c <= '9') || c == '.')
							_pos++;
						else if ((c == 'e' || c == 'E') && _pos + 1 < _s.Length &&
							(_s[_pos + 1] == '-' || (_s[_pos + 1] >= '0' && _s[_pos + 1] <= '9')))
							_pos += 2;
						else
							break;
					}
					string number = _s.Substring(start, _pos - start);
					int unitStart = _pos;
					while (_pos < _s.Length && char.IsLetter(_s[_pos]))
						_pos++;
					string unit = _s.Substring(unitStart, _pos - unitStart);
					double value;
					if (!double.TryParse(number, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out value))
					{
						error = string.Format(Strings.LengthExpCompiler.Errors.InvalidNumber, number + unit, start);
						return false;
					}
					if (unit.Length == 0)
					{
						output.Add(value);
						return true;
					}
					UnitTypeEnum units = UnitTypeEnum.Default;
					if (!StringToUnitType(unit, ref units))
					{
						error = string.Format(Strings.LengthExpCompiler.Errors.InvalidNumber, number + unit, start);
						return false;
					}
					output.Add(CreateLengthAbs(value, units));
					return true;
				}

				private bool ParseIdent(List<object> output, out string error)
				{
					error = null;
					int start = _pos;
					while (_pos < _s.Length && (char.IsLetterOrDigit(_s[_pos]) || _s[_pos] == '_' || _s[_pos] == '.'))
					{
						_pos++;
						// "pageindex-1" is one reference step, not a subtraction
						if (_pos + 1 < _s.Length && _s[_pos] == '-' && _s[_pos + 1] >= '0' && _s[_pos + 1] <= '9' &&
							_s.Substring(start, _pos - start).ToLowerInvariant().EndsWith("pageindex"))
							_pos++;
					}
					string ident = _s.Substring(start, _pos - start);
					string lower = ident.ToLowerInvariant();
					SkipSpaces();
					if (!AtEnd && Current == '(')
					{
						Operator function;
						if (lower == Min.Name)
							function = Min;
						else if (lower == Max.Name)
							function = Max;
						else
						{
							error = string.Format(Strings.LengthExpCompiler.Errors.UnknownFunction, ident, start);
							return false;
						}
						_pos++;
						int count = 0;
						if (!Next(')'))
						{
							do
							{
								if (!ParseExpression(output, out error))
									return false;
								count++;
							}
							while (Next(','));
							if (!Next(')'))
							{
								error = Strings.LengthExpCompiler.Errors.InvalidBrackets;
								return false;
							}
						}
						output.Add(new OpFunction(function, count));
						return true;
					}
					if (lower == "auto")
					{
						output.Add(LengthBase.Auto);
						return true;
					}
					LengthRef.UnitRefElem[] refs = null;
					DimensionEnum dimension = DimensionEnum.Default;
					if (!ParseLengthRef(ident, false, ref refs, ref dimension))
					{
						error = string.Format(Strings.LengthExpCompiler.Errors.InvalidIdent, ident);
						return false;
					}
					output.Add(CreateLengthRef(refs, dimension));
					return true;
				}
			}
		}

		#endregion
	}
}
