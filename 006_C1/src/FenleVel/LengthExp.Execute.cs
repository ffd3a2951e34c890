using System;
using System.Collections.Generic;

namespace C1.FenleVel
{
	public partial class LengthExp
	{
		/// <summary>
		/// A resolved length: a value and the page area whose coordinates it is given in
		/// (null for a plain size).
		/// </summary>
		public struct Coord
		{
			public PageAreaBase PageArea;
			public double Value;

			public Coord(PageAreaBase pageArea, double value)
			{
				PageArea = pageArea;
				Value = value;
			}
		}

		/// <summary>
		/// Resolves the operands of an expression for Compiler.Execute.
		/// </summary>
		public interface IExecuteContext
		{
			/// <summary>Resolves a length operand; returns a Coord (or a double), null if it can not be resolved.</summary>
			object TranslateLength(LengthBase length, object callbackData);
			/// <summary>Resolves an identifier operand; returns a Coord (or a double), null if it can not be resolved.</summary>
			object TranslateIdent(string ident, object callbackData);
			/// <summary>Turns a number without unit into a length in the document's default unit.</summary>
			Coord NumberToCoord(double number, object callbackData);
			/// <summary>The length a bare percentage refers to.</summary>
			Coord GetDefaultPercentCoord(object callbackData);
		}

		public static partial class Compiler
		{
			/// <summary>
			/// Evaluates postfix elements. Numbers stay numbers while combined with numbers only
			/// (so "self.width/2" halves a length); a number added to or compared with a length is
			/// taken in the document's default unit. The result is given in the page area of the
			/// first operand that has one. Returns false with the error text on failure.
			/// </summary>
			public static bool Execute(IExecuteContext context, object[] elements, object callbackData,
				out PageAreaBase pageArea, out double value, out string errorText)
			{
				pageArea = null;
				value = 0;
				errorText = null;
				Stack<object> stack = new Stack<object>();
				foreach (object element in elements)
				{
					Operator op = element as Operator;
					OpFunction fn = element as OpFunction;
					if (element is double)
						stack.Push(element);
					else if (element is LengthBase || element is string)
					{
						object v = element is string
							? context.TranslateIdent((string)element, callbackData)
							: context.TranslateLength((LengthBase)element, callbackData);
						if (v == null)
						{
							errorText = element is string
								? string.Format(Strings.LengthExpCompiler.Errors.InvalidIdent, element)
								: string.Format(Strings.LengthExpCompiler.Errors.InvalidLength, element);
							return false;
						}
						if (v is double || v is Coord)
							stack.Push(v);
						else
						{
							errorText = string.Format(Strings.LengthExpCompiler.Errors.UnknownObjectInExpression, v.GetType());
							return false;
						}
					}
					else if (fn != null)
					{
						if (stack.Count < fn.ParamCount)
						{
							errorText = string.Format(Strings.LengthExpCompiler.Errors.InvalidNumberOfOperationOperands, fn.Function, stack.Count, fn.ParamCount);
							return false;
						}
						if (fn.ParamCount == 0)
						{
							errorText = string.Format(Strings.LengthExpCompiler.Errors.ErrorInFunction, fn.Function, fn.ParamCount);
							return false;
						}
						object[] args = new object[fn.ParamCount];
						for (int i = fn.ParamCount - 1; i >= 0; i--)
							args[i] = stack.Pop();
						stack.Push(MinMax(context, callbackData, fn.Function == Max, args));
					}
					else if (op != null)
					{
						if (stack.Count < op.ArgCount || op.ArgCount < 1)
						{
							errorText = string.Format(Strings.LengthExpCompiler.Errors.InvalidNumberOfOperationOperands, op, stack.Count, op.ArgCount);
							return false;
						}
						object result;
						if (op.ArgCount == 1)
						{
							object a = stack.Pop();
							if (!Unary(context, callbackData, op, a, out result))
							{
								errorText = string.Format(Strings.LengthExpCompiler.Errors.InvalidUnaryOperationOperandType, op, a.GetType().Name, a);
								return false;
							}
						}
						else
						{
							object b = stack.Pop();
							object a = stack.Pop();
							if (!Binary(context, callbackData, op, a, b, out result))
							{
								errorText = string.Format(Strings.LengthExpCompiler.Errors.InvalidOperationOperandType, op, a.GetType().Name, a, b.GetType().Name, b);
								return false;
							}
						}
						stack.Push(result);
					}
					else
					{
						errorText = string.Format(Strings.LengthExpCompiler.Errors.UnknownObjectInExpression, element == null ? "null" : element.GetType().ToString());
						return false;
					}
				}
				if (stack.Count != 1)
				{
					errorText = Strings.LengthExpCompiler.Errors.InvalidExpression;
					return false;
				}
				Coord c = ToCoord(context, callbackData, stack.Pop());
				pageArea = c.PageArea;
				value = c.Value;
				return true;
			}

			private static Coord ToCoord(IExecuteContext context, object callbackData, object v)
			{
				if (v is Coord)
					return (Coord)v;
				return context.NumberToCoord((double)v, callbackData);
			}

			private static bool Unary(IExecuteContext context, object callbackData, Operator op, object a, out object result)
			{
				if (op == Neg)
				{
					if (a is double)
						result = -(double)a;
					else
					{
						Coord c = (Coord)a;
						result = new Coord(c.PageArea, -c.Value);
					}
					return true;
				}
				if (op == PercentOfDefault && a is double)
				{
					Coord c = context.GetDefaultPercentCoord(callbackData);
					result = new Coord(c.PageArea, c.Value * (double)a / 100);
					return true;
				}
				result = null;
				return false;
			}

			private static bool Binary(IExecuteContext context, object callbackData, Operator op, object a, object b, out object result)
			{
				result = null;
				if (a is double && b is double)
				{
					double x = (double)a, y = (double)b;
					if (op == Add)
						result = x + y;
					else if (op == Sub)
						result = x - y;
					else if (op == Mul)
						result = x * y;
					else if (op == Div)
						result = x / y;
					else if (op == Percent)
					{
						// "50%10" is half of 10 in the default unit
						Coord c = context.NumberToCoord(y, callbackData);
						result = new Coord(c.PageArea, c.Value * x / 100);
					}
					return result != null;
				}
				if (op == Add || op == Sub)
				{
					Coord x = ToCoord(context, callbackData, a);
					Coord y = ToCoord(context, callbackData, b);
					result = new Coord(x.PageArea ?? y.PageArea, op == Add ? x.Value + y.Value : x.Value - y.Value);
					return true;
				}
				if (op == Mul)
				{
					if (a is Coord && b is double)
						result = new Coord(((Coord)a).PageArea, ((Coord)a).Value * (double)b);
					else if (a is double && b is Coord)
						result = new Coord(((Coord)b).PageArea, (double)a * ((Coord)b).Value);
					return result != null;
				}
				if (op == Div)
				{
					if (a is Coord && b is double)
						result = new Coord(((Coord)a).PageArea, ((Coord)a).Value / (double)b);
					else if (a is Coord && b is Coord)
						result = ((Coord)a).Value / ((Coord)b).Value;
					return result != null;
				}
				if (op == Percent && a is double && b is Coord)
				{
					Coord c = (Coord)b;
					result = new Coord(c.PageArea, c.Value * (double)a / 100);
					return true;
				}
				return false;
			}

			private static object MinMax(IExecuteContext context, object callbackData, bool max, object[] args)
			{
				bool allNumbers = true;
				foreach (object o in args)
					if (!(o is double))
						allNumbers = false;
				if (allNumbers)
				{
					double r = (double)args[0];
					for (int i = 1; i < args.Length; i++)
						r = max ? Math.Max(r, (double)args[i]) : Math.Min(r, (double)args[i]);
					return r;
				}
				Coord result = ToCoord(context, callbackData, args[0]);
				for (int i = 1; i < args.Length; i++)
				{
					Coord c = ToCoord(context, callbackData, args[i]);
					if (max ? c.Value > result.Value : c.Value < result.Value)
						result = c;
				}
				return result;
			}
		}
	}
}
