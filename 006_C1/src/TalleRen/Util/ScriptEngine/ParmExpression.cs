/*
 * Implements built-in script function calls, such as math, string, date, formatting and dialog
 * functions, as an expression node that keeps a token and a list of argument objects. Evaluate
 * switches on the token id, picks a library overload from the argument count, and pulls each
 * argument through typed accessors. Each accessor evaluates an Expression argument when it is
 * read, so an argument is only computed when a branch asks for it. Any function id or argument
 * count with no matching branch ends in an ArgumentException.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

using Microsoft.VisualBasic;

namespace C1.TalleRen.Util.ScriptEngine
{
	/// <summary>
	/// Function-call node; the arguments live in _parms and are read by index through the Parm
	/// accessors, which can be called more than once per argument.
	/// </summary>
	internal class ParmExpression : Expression
	{
		// ** parser/evaluator interface
		internal ParmExpression(Token tk, ArrayList parms)
		{
			// The token's _id selects the function in Evaluate, and its _literal is the name that
			// ToString prints.
			_token = tk;
			// Items may be Expression nodes, which are evaluated on each read, or plain objects,
			// which are returned as they are.
			_parms = parms;
		}
		internal ParmExpression()
		{
		}

		// ** methods
		public int ParmCnt
		{
			get
			{
				// A null list counts as zero arguments, so the parameterless constructor gives a
				// node whose ParmCnt is 0.
				return _parms == null ? 0 : _parms.Count;
			}
		}
		public object Parm(int i)
		{
			return Parm(i, true);
		}
		public object Parm(int i, bool castNumber)
		{
			// An index past the end throws from the ArrayList indexer.
			object v = _parms[i];
			if (v is Expression)
			{
				Expression exp = (Expression)v;
				v = exp.Evaluate();
				// Only evaluated Expression results go through ScriptEngine.CastNumber; a plain
				// object stored in the list is returned without it.
				if (castNumber) v = ScriptEngine.CastNumber(v);
			}
			return v;
		}
		public string ParmStr(int i)
		{
			object v = _parms[i];
			if (v is Expression)
			{
				Expression exp = (Expression)v;
				v = exp.Evaluate();
			}
			// Null and DBNull both become the empty string, so string functions such as LEN give 0
			// for them.
			if (v == null || v == DBNull.Value)
				return String.Empty;
			if (v is string)
				return (string)v;
			return v.ToString();
		}
		public DateTime ParmDate(int i)
		{
			object v = Parm(i);
			if (v is DateTime)
				return (DateTime)v;
			// Any other value is turned into text and parsed with the _cinfo culture.
			return DateTime.Parse(v.ToString(),_cinfo);
		}
		public double ParmDbl(int i)
		{
			object v = Parm(i);
			if (v is double)
				return (double)v;
			else
				if (v is int)
				return (int)v;
			// Booleans follow the Basic convention: true gives -1 and false gives 0.
			if (v is bool)
			{
				return (bool)v == true ? -1 : 0;
			}
			double dbl;
			// The text is parsed first with _cinfo; if that fails, double.Parse retries with the
			// current culture and throws when neither can read it.
			return double.TryParse(
				v.ToString(),
				NumberStyles.Any,
				_cinfo,
				out dbl)
				? dbl : double.Parse(v.ToString(), NumberStyles.Any);
		}
		public int ParmInt(int i)
		{
			object v = Parm(i);
			// Casting a double truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
			if (v is double)
				return (int)(double)v;
			else if (v is int)
				return (int)v;
			if (v is bool)
			{
				return (bool)v == true ? -1 : 0;
			}
			// Any other value is parsed as text with _cinfo and throws if it is not an integer.
			return int.Parse(v.ToString(),_cinfo);
		}

		// ** Expression interface
		public override object Evaluate()
		{
			// Functions with optional arguments use an inner switch on ParmCnt; an unlisted count
			// reaches break and then the exception at the end.
			switch (_token._id)
			{
				// Math
				case TKID.ABS:
					return Math.Abs(ParmDbl(0));
				case TKID.ACOS:
					return Math.Acos(ParmDbl(0));
				case TKID.ASC:
					return Strings.Asc((string)Parm(0));
				case TKID.ASIN:
					return Math.Asin(ParmDbl(0));
				case TKID.ATN:
					return Math.Atan(ParmDbl(0));
				case TKID.CBOOL:
					// The result is the int -1 or 0, not a bool, matching how ParmDbl and ParmInt
					// read booleans back.
					return ParmDbl(0) == 0 ? 0 : -1;
				case TKID.CBYTE:
					return (byte)ParmDbl(0);
				case TKID.CCUR:
					return ParmDbl(0);
				case TKID.CDATE:
					return ParmDate(0);
				case TKID.CDBL:
					return ParmDbl(0);
				case TKID.CHR:
					return Strings.Chr(ParmInt(0));
				case TKID.CINT:
					// Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4; the result
					// stays a double.
					return Math.Round(ParmDbl(0));
				case TKID.CLNG:
					return Math.Round(ParmDbl(0));
				case TKID.COS:
					return Math.Cos(ParmDbl(0));
				case TKID.CSNG:
					return ParmDbl(0);
				case TKID.CSTR:
					return ParmStr(0);
				case TKID.DATE:
					return DateTime.Now.Date;
				case TKID.DATEADD:
					return DateAndTime.DateAdd(ParmStr(0), ParmDbl(1), Parm(2));
				case TKID.DATEDIFF:
					switch(ParmCnt)
					{
						case 3:
							return DateAndTime.DateDiff(ParmStr(0), Parm(1), Parm(2));
						case 4:
							return DateAndTime.DateDiff(ParmStr(0), Parm(1), Parm(2), (FirstDayOfWeek)this.ParmInt(3));
						case 5:
							return DateAndTime.DateDiff(ParmStr(0), Parm(1), Parm(2), (FirstDayOfWeek)this.ParmInt(3), (FirstWeekOfYear)this.ParmInt(4));
					}
					break;
				case TKID.DATEPART:
					switch(ParmCnt)
					{
						case 2:
							return DateAndTime.DatePart(ParmStr(0), Parm(1));
						case 3:
							return DateAndTime.DatePart(ParmStr(0), Parm(1), (FirstDayOfWeek)this.ParmInt(2));
						case 4:
							return DateAndTime.DatePart(ParmStr(0), Parm(1), (FirstDayOfWeek)this.ParmInt(2), (FirstWeekOfYear)this.ParmInt(3));
					}
					break;
				case TKID.DATESERIAL:
					return DateAndTime.DateSerial(ParmInt(0),ParmInt(1),ParmInt(2));
				case TKID.DATEVALUE:
					return ParmDate(0);
				case TKID.DAY:
					return ParmDate(0).Day;
				case TKID.EXP:
					return Math.Exp(ParmDbl(0));
				case TKID.FIX:
					return Conversion.Fix(Parm(0));
				case TKID.FORMAT:
					switch (ParmCnt)
					{
						case 1:
							// Parm(0, false) hands Format the evaluated value without CastNumber;
							// only the format string and counts are converted.
							return ScriptEngine.Format(Parm(0, false), "");
						case 2:
							return ScriptEngine.Format(Parm(0, false), this.ParmStr(1));
						case 3:
							// With three arguments the fourth Format argument is fixed at 1.
							return ScriptEngine.Format(Parm(0, false), this.ParmStr(1), this.ParmInt(2), 1);
						case 4:
							return ScriptEngine.Format(Parm(0, false), this.ParmStr(1), this.ParmInt(2), this.ParmInt(3));
					}
					break;
				case TKID.FORMATCURRENCY:
					switch(ParmCnt)
					{
						case 1:
							return Strings.FormatCurrency(Parm(0));
						case 2:
							return Strings.FormatCurrency(Parm(0), ParmInt(1));
						case 3:
							return Strings.FormatCurrency(Parm(0), ParmInt(1), (TriState)ParmInt(2));
						case 4:
							return Strings.FormatCurrency(Parm(0), ParmInt(1), (TriState)ParmInt(2), (TriState)ParmInt(3));
						case 5:
							return Strings.FormatCurrency(Parm(0), ParmInt(1), (TriState)ParmInt(2), (TriState)ParmInt(3), (TriState)ParmInt(4));
					}
					break;
				case TKID.FORMATDATETIME:
					switch(ParmCnt)
					{
						case 1:
							return Strings.FormatDateTime(ParmDate(0));
						case 2:
							return Strings.FormatDateTime(ParmDate(0), (DateFormat)ParmInt(1));
					}
					break;
				case TKID.FORMATNUMBER:
					switch(ParmCnt)
					{
						case 1:
							return Strings.FormatNumber(Parm(0));
						case 2:
							return Strings.FormatNumber(Parm(0), ParmInt(1));
						case 3:
							return Strings.FormatNumber(Parm(0), ParmInt(1), (TriState)ParmInt(2));
						case 4:
							return Strings.FormatNumber(Parm(0), ParmInt(1), (TriState)ParmInt(2), (TriState)ParmInt(3));
						case 5:
							return Strings.FormatNumber(Parm(0), ParmInt(1), (TriState)ParmInt(2), (TriState)ParmInt(3), (TriState)ParmInt(4));
					}
					break;
				case TKID.FORMATPERCENT:
					switch(ParmCnt)
					{
						case 1:
							return Strings.FormatPercent(Parm(0));
						case 2:
							return Strings.FormatPercent(Parm(0), ParmInt(1));
						case 3:
							return Strings.FormatPercent(Parm(0), ParmInt(1), (TriState)ParmInt(2));
						case 4:
							return Strings.FormatPercent(Parm(0), ParmInt(1), (TriState)ParmInt(2), (TriState)ParmInt(3));
						case 5:
							return Strings.FormatPercent(Parm(0), ParmInt(1), (TriState)ParmInt(2), (TriState)ParmInt(3), (TriState)ParmInt(4));
					}
					break;
				case TKID.HEX:
					return Conversion.Hex(Parm(0));
				case TKID.HOUR:
					return ParmDate(0).Hour;
				case TKID.IIF:
					// The condition goes through ParmInt, so 0 selects the third argument and any
					// other value selects the second. Only the chosen branch is evaluated, so a
					// branch with side effects, such as MSGBOX, runs only when it is picked.
					return ParmInt(0) == 0 ? Parm(2, false) : Parm(1, false);
				case TKID.INPUTBOX:
					// input box
					var bounds = Screen.PrimaryScreen.Bounds;
					switch(ParmCnt)
					{
						case 1:
							// When no position is given, the box goes at a third of the primary
							// screen size; for a 1920 by 1080 screen that is 640 and 360.
							return Interaction.InputBox(ParmStr(0), String.Empty, String.Empty, bounds.Width / 3, bounds.Height / 3);
						case 2:
							return Interaction.InputBox(ParmStr(0), ParmStr(1), String.Empty, bounds.Width / 3, bounds.Height / 3);
						case 3:
							return Interaction.InputBox(ParmStr(0), ParmStr(1), ParmStr(2), bounds.Width / 3, bounds.Height / 3);
						case 4:
							return Interaction.InputBox(ParmStr(0), ParmStr(1), ParmStr(2), ParmInt(3), bounds.Height / 3);
						case 5:
							return Interaction.InputBox(ParmStr(0), ParmStr(1), ParmStr(2), ParmInt(3), ParmInt(4));
					}
					break;
				case TKID.INSTR:
					switch(ParmCnt)
					{
						case 2:
							return Strings.InStr(ParmStr(0), ParmStr(1));
						case 3:
							return Strings.InStr(ParmInt(0), ParmStr(1), ParmStr(2));
						case 4:
							return Strings.InStr(ParmInt(0), ParmStr(1), ParmStr(2), (CompareMethod)ParmInt(3));
					}
					break;
				case TKID.INSTRREV:
					switch(ParmCnt)
					{
						case 2:
							return Strings.InStrRev(ParmStr(0), ParmStr(1));
						case 3:
							return Strings.InStrRev(ParmStr(0), ParmStr(1), ParmInt(2));
						case 4:
							return Strings.InStrRev(ParmStr(0), ParmStr(1), ParmInt(2), (CompareMethod)ParmInt(3));
					}
					break;
				case TKID.INT:
					return Conversion.Int(Parm(0));
				case TKID.ISDATE:
					return Information.IsDate(Parm(0)) ? -1 : 0;
				case TKID.ISEMPTY:
					return Information.IsNothing(Parm(0)) ? -1 : 0;
				case TKID.ISNULL:
					return Information.IsNothing(Parm(0)) ? -1 : 0;
				case TKID.ISNUMERIC:
					return Information.IsNumeric(Parm(0)) ? -1 : 0;
				case TKID.ISOBJECT:
					return Information.IsReference(Parm(0)) ? -1 : 0;
				case TKID.LCASE:
					return ParmStr(0).ToLower(_cinfo);
				case TKID.LEFT:
					return Strings.Left(ParmStr(0), ParmInt(1));
				case TKID.LEN:
					return ParmStr(0).Length;
				case TKID.LOG:
					return Math.Log(ParmDbl(0));
				case TKID.LTRIM:
					return ParmStr(0).TrimStart();
				case TKID.MID:
					switch(ParmCnt)
					{
						case 2:
							return Strings.Mid(ParmStr(0), ParmInt(1));
						case 3:
							return Strings.Mid(ParmStr(0), ParmInt(1), ParmInt(2));
					}
					break;
				case TKID.MINUTE:
					return ParmDate(0).Minute;
				case TKID.MONTH:
					return ParmDate(0).Month;
				case TKID.MONTHNAME:
					switch(ParmCnt)
					{
						case 1:
							return DateAndTime.MonthName(ParmInt(0));
						case 2:
							// The comparisons against "True" yield false when the second argument
							// is 0 and true otherwise.
							return DateAndTime.MonthName(ParmInt(0), ParmDbl(1) == 0 ? Boolean.FalseString == "True" : Boolean.TrueString == "True");
					}
					break;
				case TKID.MSGBOX:
					switch(ParmCnt)
					{
						case 1:
							return (int)MessageBox.Show(ParmStr(0));
						case 2:
							// Two arguments are told apart by type: a numeric second argument is
							// the buttons code with an empty caption, and anything else is the
							// caption.
							return (int)(Information.IsNumeric(Parm(1))
								? MessageBox.Show(ParmStr(0), "", (MessageBoxButtons)ParmInt(1))
								: MessageBox.Show(ParmStr(0), ParmStr(1)));
						case 3:
							// With three arguments, the second is the buttons code and the third
							// is the caption; the DialogResult is returned as an int.
							return (int)MessageBox.Show(ParmStr(0), ParmStr(2), (MessageBoxButtons)ParmInt(1));
					}
					break;
				case TKID.NOW:
					return DateTime.Now;
				case TKID.OCT:
					return Conversion.Oct(Parm(0));
				case TKID.PI:
					return  Math.PI;
				case TKID.REPLACE:
					switch(ParmCnt)
					{
						case 3:
							return Strings.Replace(ParmStr(0), ParmStr(1), ParmStr(2));
						case 4:
							return Strings.Replace(ParmStr(0), ParmStr(1), ParmStr(2), ParmInt(3));
						case 5:
							return Strings.Replace(ParmStr(0), ParmStr(1), ParmStr(2), ParmInt(3), ParmInt(4));
						case 6:
							return Strings.Replace(ParmStr(0), ParmStr(1), ParmStr(2), ParmInt(3), ParmInt(4), (CompareMethod)ParmInt(5));
					}
					break;
				case TKID.RGB:
					// Each part keeps its low 8 bits, and red, green and blue fill bytes 0, 1 and
					// 2; for 255, 128, 0 this is 255 + 32768 = 33023, and an input of 256 counts
					// as 0.
					return (byte)ParmInt(0)|((byte)ParmInt(1))<<8|((byte)ParmInt(2))<<16;
				case TKID.RIGHT:
					return Strings.Right(ParmStr(0), ParmInt(1));
				case TKID.RND:
					switch(ParmCnt)
					{
						case 0:
							// With no arguments ParmCnt is 0, so this branch also serves a node
							// built without a list.
							return VBMath.Rnd();
						case 1:
							return VBMath.Rnd((float)ParmDbl(0));
					}
					break;
				case TKID.ROUND:
					switch(ParmCnt)
					{
						case 1:
							return Math.Round(ParmDbl(0), 0);
						case 2:
							return Math.Round(ParmDbl(0), ParmInt(1));
					}
					break;
				case TKID.RTRIM:
					return ParmStr(0).TrimEnd();
				case TKID.SECOND:
					return ParmDate(0).Second;
				case TKID.SGN:
					// Returns the int 1, -1 or 0; for -3.2 the first test fails and the second
					// gives -1.
					return ParmDbl(0) > 0 ? 1 : ParmDbl(0) < 0 ? -1 : 0;
				case TKID.SIN:
					return Math.Sin(ParmDbl(0));
				case TKID.SIGN:
					return ParmDbl(0) > 0 ? 1 : ParmDbl(0) < 0 ? -1 : 0;
				case TKID.SPACE:
					return Strings.Space(ParmInt(0));
				case TKID.SQR:
					return Math.Sqrt(ParmDbl(0));
				case TKID.STRCOMP:
					switch(ParmCnt)
					{
						case 2:
							return Strings.StrComp(ParmStr(0), ParmStr(1));
						case 3:
							return Strings.StrComp(ParmStr(0), ParmStr(1), (CompareMethod)ParmInt(2));
					}
					break;
				case TKID.STRING:
					return Strings.StrDup(ParmInt(0), ParmStr(1));
				case TKID.TAN:
					return Math.Tan(ParmDbl(0));
				case TKID.TIME:
					// Returns a TimeSpan, not a DateTime.
					return DateTime.Now.TimeOfDay;
				case TKID.TIMER:
					return DateAndTime.Timer;
				case TKID.TIMESERIAL:
					return DateAndTime.TimeSerial(this.ParmInt(0), this.ParmInt(1), this.ParmInt(2));
				case TKID.TIMEVALUE:
					return DateAndTime.TimeValue(this.ParmStr(0));
				case TKID.TRIM :
					return ParmStr(0).Trim();
				case TKID.TYPENAME:
					return Parm(0).GetType().ToString();
				case TKID.UCASE:
					return ParmStr(0).ToUpper(_cinfo);
				case TKID.VARTYPE:
					// The raw evaluated value is inspected without CastNumber, so its own runtime
					// type decides the code.
					object p = this.Parm(0, false);
					if (p != null)
					{
						switch (Type.GetTypeCode(p.GetType()))
						{
							case TypeCode.Boolean:
								return 11;
							case TypeCode.Byte:
							case TypeCode.SByte:
								return 0x11;
							case TypeCode.Char:
							case TypeCode.String:
								return 8;
							case TypeCode.DBNull:
								return 1;
							case TypeCode.DateTime:
								return 7;
							case TypeCode.Decimal:
								return 6;
							case TypeCode.Double:
								return 5;
							case TypeCode.Empty:
								return 1;
							case TypeCode.Int16:
							case TypeCode.Int32:
							case TypeCode.UInt16:
							case TypeCode.UInt32:
								return 2;
							case TypeCode.Int64:
							case TypeCode.UInt64:
								return 3;
							case TypeCode.Object:
								return 9;
							case TypeCode.Single:
								return 4;
						}
					}
					// A null value and any type code not listed above both give 1.
					return 1;
				case TKID.WEEKDAY:
					switch(ParmCnt)
					{
						case 1:
							// With one argument the week is counted from Sunday.
							return DateAndTime.Weekday(this.ParmDate(0), FirstDayOfWeek.Sunday);
						case 2:
							return DateAndTime.Weekday(this.ParmDate(0), (FirstDayOfWeek)this.ParmInt(1));
					}
					break;
				case TKID.WEEKDAYNAME:
					switch (ParmCnt)
					{
						case 1:
							return DateAndTime.WeekdayName(this.ParmInt(0), false);
						case 2:
							return DateAndTime.WeekdayName(this.ParmInt(0), this.ParmDbl(1) == 0 ? Boolean.FalseString == "True" : Boolean.TrueString == "True");
						case 3:
							return DateAndTime.WeekdayName(this.ParmInt(0), this.ParmDbl(1) == 0 ? Boolean.FalseString == "True" : Boolean.TrueString == "True", (FirstDayOfWeek)this.ParmInt(2));
					}
					break;
				case TKID.YEAR:
					return ParmDate(0).Year;
			}
			// Reached by an unhandled function id and by an argument count that no inner switch
			// lists.
			throw new ArgumentException("Bad expression.");
		}
		public override string ToString()
		{
			// Prints the name followed by the arguments in brackets, so a LEFT call with arguments
			// a and 3 prints "LEFT[a, 3]", and a call with no arguments prints just the name.
			String s = _token._literal.ToString();
			for (int i = 0; i < ParmCnt; i++)
			{
				s += i == 0 ? "[" : ", ";
				s += _parms[i].ToString();
			}
			if (ParmCnt > 0)
				s += "]";
			return s;
		}

		// ** object model
		internal ArrayList _parms;
	}
}
