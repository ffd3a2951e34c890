/*
 * Represents a function call in a formula as a token that carries a FuncItemType code, and holds
 * the table that maps each code to a FunctionInfo entry with a function name and argument
 * descriptors. The code is set after construction through SetItemType. TokenType looks the code up
 * in GetFunctionInfo on every call, and TokenKind goes through TokenType. ToText and TypeName
 * render the enum member name instead. FormatArguments joins already-formatted argument strings
 * into call text, and ParseItemType maps a name back to a code by scanning enum names for codes 0
 * to 367 without consulting the table.
 */
using System.Text;
using C1.C1Excel.Tokens;
/// <summary>
/// Abstract base for function tokens. Its only state is one function code. TokenType is the one
/// virtual member this class adds, so a subclass can change the token type, and through it
/// TokenKind, while the name and text methods keep reading the stored code.
/// </summary>
internal abstract class FunctionToken : ExcelToken
{
	/// <summary>
	/// The only state of the token. It starts at UNKNOWN and changes only through SetItemType.
	/// Every accessor below reads it directly, so a token whose code was never set reports
	/// UNKNOWN's enum name and whatever GetFunctionInfo returns for that code.
	/// </summary>
	private FuncItemType itemType = FuncItemType.UNKNOWN;

	/// <summary>
	/// Passes the workbook to ExcelToken and selects no function. Callers must call SetItemType
	/// before TokenType, TokenKind, ToText or TypeName give anything but the UNKNOWN results.
	/// </summary>
	public FunctionToken(Workbook workbook)
		: base(workbook)
	{
		// Repeats the field initializer's value. In C# the field initializer runs before
		// base(workbook) and this body runs after it, so the token is UNKNOWN when construction
		// returns.
		itemType = FuncItemType.UNKNOWN;
	}

	/// <summary>
	/// Plain getter that returns the code set last. It does no lookup and builds no FunctionInfo.
	/// </summary>
	public FuncItemType ItemType()
	{
		return itemType;
	}

	/// <summary>
	/// No range check is made, so any FuncItemType value is accepted. That includes codes with no
	/// case in GetFunctionInfo, which resolve to its default result when TokenType is next called.
	/// </summary>
	public void SetItemType(FuncItemType value)
	{
		itemType = value;
	}

	/// <summary>
	/// Gives the enum member name of the code, which is the same text ToText returns. The
	/// FunctionInfo name string is not used here. For a numeric value that has no named member,
	/// enum formatting yields the digits instead.
	/// </summary>
	public string TypeName()
	{
		return itemType.ToString();
	}

	/// <summary>
	/// True only when the code equals the SPECIAL member. This compares codes directly and never
	/// consults GetFunctionInfo.
	/// </summary>
	public bool IsSpecial()
	{
		return itemType == FuncItemType.SPECIAL;
	}

	/// <summary>
	/// Builds a fresh FunctionInfo through GetFunctionInfo on every call and returns its tt member,
	/// so the result depends only on the current code and nothing is cached between calls. Because
	/// the method is virtual, a subclass can return a token type without the table, and TokenKind
	/// follows whatever this returns.
	/// </summary>
	public virtual int TokenType()
	{
		return GetFunctionInfo(itemType).tt;
	}

	/// <summary>
	/// Routes the base-class kind query through the virtual TokenType. An override of TokenType in
	/// a subclass therefore also changes what TokenKind reports.
	/// </summary>
	public override int TokenKind()
	{
		return this.TokenType();
	}

	/// <summary>
	/// Builds call text from argument strings that are already formatted, in the order given.
	/// Example: with arguments {"A1", "B2:C3"} the result is this token's ToString() text followed
	/// by "(A1,B2:C3)". With an empty array it is that text followed by "()", because the
	/// parentheses are appended outside the loop.
	/// </summary>
	public override string FormatArguments(string[] arguments)
	{
		// The prefix comes from ToString(), a separate method from ToText() below, so changing one
		// does not change the other.
		StringBuilder builder = new StringBuilder(ToString());
		builder.Append('(');
		// A null array throws NullReferenceException at Length. A null element appends nothing to
		// the StringBuilder and leaves two adjacent commas.
		for (int index = 0; index < arguments.Length; index++)
		{
			// A comma goes before every argument except the first, so n arguments give n-1
			// separators and no trailing comma. No spaces are inserted.
			if (index > 0)
			{
				builder.Append(',');
			}
			// Each argument is appended verbatim, with no quoting or escaping, so every string
			// must already be in the form it should take in the output.
			builder.Append(arguments[index]);
		}
		builder.Append(')');
		return builder.ToString();
	}

	/// <summary>
	/// The text form is the enum member name of the code, not the name string passed to
	/// FunctionInfo in the table below. The two come from separate sources and agree only where the
	/// enum names match the table.
	/// </summary>
	public override string ToText()
	{
		return itemType.ToString();
	}

	/// <summary>
	/// Maps a code to its FunctionInfo by a switch on the code cast to short. Every listed case
	/// except code 1 builds a new instance, so callers get a separate object per call. Codes with
	/// no case reach the default, which returns FunctionInfo.b(). These include 55, 171 to 174,
	/// 202, 203, 217, 218, 223 to 226, 249, 250, 333, and codes above 367 that fit in a short.
	/// </summary>
	internal static FunctionInfo GetFunctionInfo(FuncItemType itemType)
	{
		// The short value only picks the case. Each constructed entry receives the original
		// itemType argument, not the cast value.
		switch ((short)itemType)
		{
		// Each constructed entry passes the code back in first, then the function name, an
		// ArgumentKind, an integer and one trailing ArgumentKind; only CELL at code 125 passes two
		// trailing kinds. The integer here takes only the values -2, -1 and 0 through 4. It is 0
		// on exactly the entries whose last kind is None. Example: code 0 gives "COUNT" with
		// Value, -1, Reference.
		case 0:
			return new FunctionInfo(itemType, "COUNT", ArgumentKind.Value, -1, ArgumentKind.Reference);
		// Code 1 is the only listed case that builds no entry here. Its result comes from
		// FunctionInfo.a().
		case 1:
			return FunctionInfo.a();
		case 2:
			return new FunctionInfo(itemType, "ISNA", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 3:
			return new FunctionInfo(itemType, "ISERROR", ArgumentKind.Value, 1, ArgumentKind.Value);
		// Worked trace: for a token set to code 4, TokenType builds the SUM entry (Value, -1,
		// Reference) and returns its tt. ToText on the same token returns the enum name of code 4,
		// which comes from the enum and not from the "SUM" string here.
		case 4:
			return new FunctionInfo(itemType, "SUM", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 5:
			return new FunctionInfo(itemType, "AVERAGE", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 6:
			return new FunctionInfo(itemType, "MIN", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 7:
			return new FunctionInfo(itemType, "MAX", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 8:
			return new FunctionInfo(itemType, "ROW", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 9:
			return new FunctionInfo(itemType, "COLUMN", ArgumentKind.Value, -1, ArgumentKind.Reference);
		// NA at code 10 is the first entry with integer 0 and last kind None. PI at 19 has the
		// same values, and the blocks from 79 onward repeat that pattern with other leading kinds.
		case 10:
			return new FunctionInfo(itemType, "NA", ArgumentKind.Value, 0, ArgumentKind.None);
		case 11:
			return new FunctionInfo(itemType, "NPV", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 12:
			return new FunctionInfo(itemType, "STDEV", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 13:
			return new FunctionInfo(itemType, "DOLLAR", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 14:
			return new FunctionInfo(itemType, "FIXED", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 15:
			return new FunctionInfo(itemType, "SIN", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 16:
			return new FunctionInfo(itemType, "COS", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 17:
			return new FunctionInfo(itemType, "TAN", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 18:
			return new FunctionInfo(itemType, "ATAN", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 19:
			return new FunctionInfo(itemType, "PI", ArgumentKind.Value, 0, ArgumentKind.None);
		case 20:
			return new FunctionInfo(itemType, "SQRT", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 21:
			return new FunctionInfo(itemType, "EXP", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 22:
			return new FunctionInfo(itemType, "LN", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 23:
			return new FunctionInfo(itemType, "LOG10", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 24:
			return new FunctionInfo(itemType, "ABS", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 25:
			return new FunctionInfo(itemType, "INT", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 26:
			return new FunctionInfo(itemType, "SIGN", ArgumentKind.Value, 1, ArgumentKind.Value);
		// The integer varies between entries of the same leading kind. ROUND carries 2 here, MID
		// at 31 carries 3 and REPLACE at 119 carries 4, while SUM and AVERAGE above carry -1.
		case 27:
			return new FunctionInfo(itemType, "ROUND", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 28:
			return new FunctionInfo(itemType, "LOOKUP", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 29:
			return new FunctionInfo(itemType, "INDEX", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 30:
			return new FunctionInfo(itemType, "REPT", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 31:
			return new FunctionInfo(itemType, "MID", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 32:
			return new FunctionInfo(itemType, "LEN", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 33:
			return new FunctionInfo(itemType, "VALUE", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 34:
			return new FunctionInfo(itemType, "TRUE", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 35:
			return new FunctionInfo(itemType, "FALSE", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 36:
			return new FunctionInfo(itemType, "AND", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 37:
			return new FunctionInfo(itemType, "OR", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 38:
			return new FunctionInfo(itemType, "NOT", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 39:
			return new FunctionInfo(itemType, "MOD", ArgumentKind.Value, 2, ArgumentKind.Value);
		// DCOUNT through DSTDEV at 40 to 45, DVAR at 47, DPRODUCT at 189, DSTDEVP and DVARP at 195
		// and 196, DCOUNTA at 199 and DGET at 235 all carry integer 3 with last kind Reference.
		case 40:
			return new FunctionInfo(itemType, "DCOUNT", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 41:
			return new FunctionInfo(itemType, "DSUM", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 42:
			return new FunctionInfo(itemType, "DAVERAGE", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 43:
			return new FunctionInfo(itemType, "DMIN", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 44:
			return new FunctionInfo(itemType, "DMAX", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 45:
			return new FunctionInfo(itemType, "DSTDEV", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 46:
			return new FunctionInfo(itemType, "VAR", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 47:
			return new FunctionInfo(itemType, "DVAR", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 48:
			return new FunctionInfo(itemType, "TEXT", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 49:
			return new FunctionInfo(itemType, "LINEST", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 50:
			return new FunctionInfo(itemType, "TREND", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 51:
			return new FunctionInfo(itemType, "LOGEST", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 52:
			return new FunctionInfo(itemType, "GROWTH", ArgumentKind.Value, -1, ArgumentKind.Reference);
		// GOTO and HALT at 53 and 54 are two of the five entries whose leading kind is None. The
		// others are ERROR and STEP at 84 and 85, and FCLOSE at 133. FCLOSE is the only one of the
		// five with a nonzero integer and a last kind other than None.
		case 53:
			return new FunctionInfo(itemType, "GOTO", ArgumentKind.None, 0, ArgumentKind.None);
		case 54:
			return new FunctionInfo(itemType, "HALT", ArgumentKind.None, 0, ArgumentKind.None);
		// Code 55 has no case, so a token with that code gets the default FunctionInfo.b() result.
		// The table resumes here at 56.
		case 56:
			return new FunctionInfo(itemType, "PV", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 57:
			return new FunctionInfo(itemType, "FV", ArgumentKind.Value, -1, ArgumentKind.Value);
		// PV to RATE at 56 to 60 carry -1 with last kind Value, unlike the -1 entries such as SUM
		// above, which end with Reference. The integer and the last kind are set independently per
		// entry.
		case 58:
			return new FunctionInfo(itemType, "NPER", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 59:
			return new FunctionInfo(itemType, "PMT", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 60:
			return new FunctionInfo(itemType, "RATE", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 61:
			return new FunctionInfo(itemType, "MIRR", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 62:
			return new FunctionInfo(itemType, "IRR", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 63:
			return new FunctionInfo(itemType, "RAND", ArgumentKind.Value, 1, ArgumentKind.Reference);
		case 64:
			return new FunctionInfo(itemType, "MATCH", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 65:
			return new FunctionInfo(itemType, "DATE", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 66:
			return new FunctionInfo(itemType, "TIME", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 67:
			return new FunctionInfo(itemType, "DAY", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 68:
			return new FunctionInfo(itemType, "MONTH", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 69:
			return new FunctionInfo(itemType, "YEAR", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 70:
			return new FunctionInfo(itemType, "WEEKDAY", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 71:
			return new FunctionInfo(itemType, "HOUR", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 72:
			return new FunctionInfo(itemType, "MINUTE", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 73:
			return new FunctionInfo(itemType, "SECOND", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 74:
			return new FunctionInfo(itemType, "NOW", ArgumentKind.Value, 1, ArgumentKind.Reference);
		case 75:
			return new FunctionInfo(itemType, "AREAS", ArgumentKind.Value, 1, ArgumentKind.Reference);
		case 76:
			return new FunctionInfo(itemType, "ROWS", ArgumentKind.Value, 1, ArgumentKind.Reference);
		case 77:
			return new FunctionInfo(itemType, "COLUMNS", ArgumentKind.Value, 1, ArgumentKind.Reference);
		case 78:
			return new FunctionInfo(itemType, "OFFSET", ArgumentKind.Value, -1, ArgumentKind.Value);
		// ABSREF and RELREF at 79 and 80 begin the entries with leading kind Reference, integer 0
		// and last kind None. The same values recur at 91 to 96, 100, 103, 104, 106, 107 and 122.
		case 79:
			return new FunctionInfo(itemType, "ABSREF", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 80:
			return new FunctionInfo(itemType, "RELREF", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 81:
			return new FunctionInfo(itemType, "ARGUMENT", ArgumentKind.Value, 0, ArgumentKind.None);
		case 82:
			return new FunctionInfo(itemType, "SEARCH", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 83:
			return new FunctionInfo(itemType, "TRANSPOSE", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 84:
			return new FunctionInfo(itemType, "ERROR", ArgumentKind.None, 0, ArgumentKind.None);
		case 85:
			return new FunctionInfo(itemType, "STEP", ArgumentKind.None, 0, ArgumentKind.None);
		case 86:
			return new FunctionInfo(itemType, "TYPE", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 87:
			return new FunctionInfo(itemType, "ECHO", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 88:
			return new FunctionInfo(itemType, "SETNAME", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 89:
			return new FunctionInfo(itemType, "CALLER", ArgumentKind.Value, 0, ArgumentKind.None);
		case 90:
			return new FunctionInfo(itemType, "DEREF", ArgumentKind.Value, 0, ArgumentKind.None);
		case 91:
			return new FunctionInfo(itemType, "WINDOWS", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 92:
			return new FunctionInfo(itemType, "SERIES", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 93:
			return new FunctionInfo(itemType, "DOCUMENTS", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 94:
			return new FunctionInfo(itemType, "ACTIVECELL", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 95:
			return new FunctionInfo(itemType, "SELECTION", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 96:
			return new FunctionInfo(itemType, "RESULT", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 97:
			return new FunctionInfo(itemType, "ATAN2", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 98:
			return new FunctionInfo(itemType, "ASIN", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 99:
			return new FunctionInfo(itemType, "ACOS", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 100:
			return new FunctionInfo(itemType, "CHOOSE", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 101:
			return new FunctionInfo(itemType, "HLOOKUP", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 102:
			return new FunctionInfo(itemType, "VLOOKUP", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 103:
			return new FunctionInfo(itemType, "LINKS", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 104:
			return new FunctionInfo(itemType, "INPUT", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 105:
			return new FunctionInfo(itemType, "ISREF", ArgumentKind.Value, 1, ArgumentKind.Reference);
		case 106:
			return new FunctionInfo(itemType, "GETFORMULA", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 107:
			return new FunctionInfo(itemType, "GETNAME", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 108:
			return new FunctionInfo(itemType, "SETVALUE", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 109:
			return new FunctionInfo(itemType, "LOG", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 110:
			return new FunctionInfo(itemType, "EXEC", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 111:
			return new FunctionInfo(itemType, "CHAR", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 112:
			return new FunctionInfo(itemType, "LOWER", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 113:
			return new FunctionInfo(itemType, "UPPER", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 114:
			return new FunctionInfo(itemType, "PROPER", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 115:
			return new FunctionInfo(itemType, "LEFT", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 116:
			return new FunctionInfo(itemType, "RIGHT", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 117:
			return new FunctionInfo(itemType, "EXACT", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 118:
			return new FunctionInfo(itemType, "TRIM", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 119:
			return new FunctionInfo(itemType, "REPLACE", ArgumentKind.Value, 4, ArgumentKind.Value);
		case 120:
			return new FunctionInfo(itemType, "SUBSTITUTE", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 121:
			return new FunctionInfo(itemType, "CODE", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 122:
			return new FunctionInfo(itemType, "NAMES", ArgumentKind.Reference, 0, ArgumentKind.None);
		case 123:
			return new FunctionInfo(itemType, "DIRECTORY", ArgumentKind.Value, 0, ArgumentKind.None);
		case 124:
			return new FunctionInfo(itemType, "FIND", ArgumentKind.Value, -1, ArgumentKind.Value);
		// CELL at code 125 is the only call in the table with two trailing kinds, Value then
		// Reference, so FunctionInfo has to accept a sixth constructor argument.
		case 125:
			return new FunctionInfo(itemType, "CELL", ArgumentKind.Value, 2, ArgumentKind.Value, ArgumentKind.Reference);
		case 126:
			return new FunctionInfo(itemType, "ISERR", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 127:
			return new FunctionInfo(itemType, "ISTEXT", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 128:
			return new FunctionInfo(itemType, "ISNUMBER", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 129:
			return new FunctionInfo(itemType, "ISBLANK", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 130:
			return new FunctionInfo(itemType, "T", ArgumentKind.Value, 1, ArgumentKind.Reference);
		case 131:
			return new FunctionInfo(itemType, "N", ArgumentKind.Value, 1, ArgumentKind.Reference);
		case 132:
			return new FunctionInfo(itemType, "FOPEN", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 133:
			return new FunctionInfo(itemType, "FCLOSE", ArgumentKind.None, 1, ArgumentKind.Value);
		case 134:
			return new FunctionInfo(itemType, "FSIZE", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 135:
			return new FunctionInfo(itemType, "FREADLN", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 136:
			return new FunctionInfo(itemType, "FREAD", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 137:
			return new FunctionInfo(itemType, "FWRITELN", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 138:
			return new FunctionInfo(itemType, "FWRITE", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 139:
			return new FunctionInfo(itemType, "FPOS", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 140:
			return new FunctionInfo(itemType, "DATEVALUE", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 141:
			return new FunctionInfo(itemType, "TIMEVALUE", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 142:
			return new FunctionInfo(itemType, "SLN", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 143:
			return new FunctionInfo(itemType, "SYD", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 144:
			return new FunctionInfo(itemType, "DDB", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 145:
			return new FunctionInfo(itemType, "GETDEF", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 146:
			return new FunctionInfo(itemType, "REFTEXT", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 147:
			return new FunctionInfo(itemType, "TEXTREF", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 148:
			return new FunctionInfo(itemType, "INDIRECT", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 149:
			return new FunctionInfo(itemType, "REGISTER", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 150:
			return new FunctionInfo(itemType, "CALL", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 151:
			return new FunctionInfo(itemType, "ADDBAR", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 152:
			return new FunctionInfo(itemType, "ADDMENU", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 153:
			return new FunctionInfo(itemType, "ADDCOMMAND", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 154:
			return new FunctionInfo(itemType, "ENABLECOMMAND", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 155:
			return new FunctionInfo(itemType, "CHECKCOMMAND", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 156:
			return new FunctionInfo(itemType, "RENAMECOMMAND", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 157:
			return new FunctionInfo(itemType, "SHOWBAR", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 158:
			return new FunctionInfo(itemType, "DELETEMENU", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 159:
			return new FunctionInfo(itemType, "DELETECOMMAND", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 160:
			return new FunctionInfo(itemType, "GETCHARTITEM", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 161:
			return new FunctionInfo(itemType, "DIALOGBOX", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 162:
			return new FunctionInfo(itemType, "CLEAN", ArgumentKind.Value, 1, ArgumentKind.Value);
		// MDETERM at 163 begins the entries whose last kind is Array. The same last kind appears
		// on MINVERSE, MMULT, SUMPRODUCT at 228, every code from 303 to 315, and MODE at 330.
		case 163:
			return new FunctionInfo(itemType, "MDETERM", ArgumentKind.Value, 1, ArgumentKind.Array);
		case 164:
			return new FunctionInfo(itemType, "MINVERSE", ArgumentKind.Value, 1, ArgumentKind.Array);
		case 165:
			return new FunctionInfo(itemType, "MMULT", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 166:
			return new FunctionInfo(itemType, "FILES", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 167:
			return new FunctionInfo(itemType, "IPMT", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 168:
			return new FunctionInfo(itemType, "PPMT", ArgumentKind.Value, -1, ArgumentKind.Reference);
		// COUNTA at 169 is the first entry with integer -2. Every -2 entry in the table ends with
		// Value. All but GETCELL, GETWORKSPACE, GETWINDOW and GETDOCUMENT at 185 to 188 also lead
		// with Value; those four lead with Reference.
		case 169:
			return new FunctionInfo(itemType, "COUNTA", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 170:
			return new FunctionInfo(itemType, "CANCELKEY", ArgumentKind.Value, -2, ArgumentKind.Value);
		// Codes 171 to 174 have no case and fall to the default. The table resumes at 175.
		case 175:
			return new FunctionInfo(itemType, "INITIATE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 176:
			return new FunctionInfo(itemType, "REQUEST", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 177:
			return new FunctionInfo(itemType, "POKE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 178:
			return new FunctionInfo(itemType, "EXECUTE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 179:
			return new FunctionInfo(itemType, "TERMINATE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 180:
			return new FunctionInfo(itemType, "RESTART", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 181:
			return new FunctionInfo(itemType, "HELP", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 182:
			return new FunctionInfo(itemType, "GETBAR", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 183:
			return new FunctionInfo(itemType, "PRODUCT", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 184:
			return new FunctionInfo(itemType, "FACT", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 185:
			return new FunctionInfo(itemType, "GETCELL", ArgumentKind.Reference, -2, ArgumentKind.Value);
		case 186:
			return new FunctionInfo(itemType, "GETWORKSPACE", ArgumentKind.Reference, -2, ArgumentKind.Value);
		case 187:
			return new FunctionInfo(itemType, "GETWINDOW", ArgumentKind.Reference, -2, ArgumentKind.Value);
		case 188:
			return new FunctionInfo(itemType, "GETDOCUMENT", ArgumentKind.Reference, -2, ArgumentKind.Value);
		case 189:
			return new FunctionInfo(itemType, "DPRODUCT", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 190:
			return new FunctionInfo(itemType, "ISNONTEXT", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 191:
			return new FunctionInfo(itemType, "GETNOTE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 192:
			return new FunctionInfo(itemType, "NOTE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 193:
			return new FunctionInfo(itemType, "STDEVP", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 194:
			return new FunctionInfo(itemType, "VARP", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 195:
			return new FunctionInfo(itemType, "DSTDEVP", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 196:
			return new FunctionInfo(itemType, "DVARP", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 197:
			return new FunctionInfo(itemType, "TRUNC", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 198:
			return new FunctionInfo(itemType, "ISLOGICAL", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 199:
			return new FunctionInfo(itemType, "DCOUNTA", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 200:
			return new FunctionInfo(itemType, "DELETEBAR", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 201:
			return new FunctionInfo(itemType, "UNREGISTER", ArgumentKind.Value, -2, ArgumentKind.Value);
		// Codes 202 and 203 have no case and reach the default. The table continues at 204.
		case 204:
			return new FunctionInfo(itemType, "USDOLLAR", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 205:
			return new FunctionInfo(itemType, "FINDB", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 206:
			return new FunctionInfo(itemType, "SEARCHB", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 207:
			return new FunctionInfo(itemType, "REPLACEB", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 208:
			return new FunctionInfo(itemType, "LEFTB", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 209:
			return new FunctionInfo(itemType, "RIGHTB", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 210:
			return new FunctionInfo(itemType, "MIDB", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 211:
			return new FunctionInfo(itemType, "LENB", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 212:
			return new FunctionInfo(itemType, "ROUNDUP", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 213:
			return new FunctionInfo(itemType, "ROUNDDOWN", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 214:
			return new FunctionInfo(itemType, "ASC", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 215:
			return new FunctionInfo(itemType, "DBCS", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 216:
			return new FunctionInfo(itemType, "RANK", ArgumentKind.Value, -2, ArgumentKind.Value);
		// Codes 217 and 218 have no case and reach the default.
		case 219:
			return new FunctionInfo(itemType, "ADDRESS", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 220:
			return new FunctionInfo(itemType, "DAYS360", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 221:
			return new FunctionInfo(itemType, "TODAY", ArgumentKind.Value, 1, ArgumentKind.Reference);
		case 222:
			return new FunctionInfo(itemType, "VDB", ArgumentKind.Value, -1, ArgumentKind.Value);
		// Codes 223 to 226 have no case. MEDIAN at 227 is the next listed entry.
		case 227:
			return new FunctionInfo(itemType, "MEDIAN", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 228:
			return new FunctionInfo(itemType, "SUMPRODUCT", ArgumentKind.Value, -1, ArgumentKind.Array);
		case 229:
			return new FunctionInfo(itemType, "SINH", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 230:
			return new FunctionInfo(itemType, "COSH", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 231:
			return new FunctionInfo(itemType, "TANH", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 232:
			return new FunctionInfo(itemType, "ASINH", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 233:
			return new FunctionInfo(itemType, "ACOSH", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 234:
			return new FunctionInfo(itemType, "ATANH", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 235:
			return new FunctionInfo(itemType, "DGET", ArgumentKind.Value, 3, ArgumentKind.Reference);
		case 236:
			return new FunctionInfo(itemType, "CREATEOBJECT", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 237:
			return new FunctionInfo(itemType, "VOLATILE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 238:
			return new FunctionInfo(itemType, "LASTERROR", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 239:
			return new FunctionInfo(itemType, "CUSTOMUNDO", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 240:
			return new FunctionInfo(itemType, "CUSTOMREPEAT", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 241:
			return new FunctionInfo(itemType, "FORMULACONVERT", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 242:
			return new FunctionInfo(itemType, "GETLINKINFO", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 243:
			return new FunctionInfo(itemType, "TEXTBOX", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 244:
			return new FunctionInfo(itemType, "INFO", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 245:
			return new FunctionInfo(itemType, "GROUP", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 246:
			return new FunctionInfo(itemType, "GETOBJECT", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 247:
			return new FunctionInfo(itemType, "DB", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 248:
			return new FunctionInfo(itemType, "PAUSE", ArgumentKind.Value, -2, ArgumentKind.Value);
		// Codes 249 and 250 have no case and reach the default.
		case 251:
			return new FunctionInfo(itemType, "RESUME", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 252:
			return new FunctionInfo(itemType, "FREQUENCY", ArgumentKind.Value, 2, ArgumentKind.Reference);
		case 253:
			return new FunctionInfo(itemType, "ADDTOOLBAR", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 254:
			return new FunctionInfo(itemType, "DELETETOOLBAR", ArgumentKind.Value, -2, ArgumentKind.Value);
		// AVG at 255 carries integer 1 with Value. AVERAGE at 5 carries -1 with Reference, so the
		// two codes give entries with different values.
		case 255:
			return new FunctionInfo(itemType, "AVG", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 256:
			return new FunctionInfo(itemType, "RESETTOOLBAR", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 257:
			return new FunctionInfo(itemType, "EVALUATE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 258:
			return new FunctionInfo(itemType, "GETTOOLBAR", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 259:
			return new FunctionInfo(itemType, "GETTOOL", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 260:
			return new FunctionInfo(itemType, "SPELLINGCHECK", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 261:
			return new FunctionInfo(itemType, "ERRORTYPE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 262:
			return new FunctionInfo(itemType, "APPTITLE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 263:
			return new FunctionInfo(itemType, "WINDOWTITLE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 264:
			return new FunctionInfo(itemType, "SAVETOOLBAR", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 265:
			return new FunctionInfo(itemType, "ENABLETOOL", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 266:
			return new FunctionInfo(itemType, "PRESSTOOL", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 267:
			return new FunctionInfo(itemType, "REGISTERID", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 268:
			return new FunctionInfo(itemType, "GETWORKBOOK", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 269:
			return new FunctionInfo(itemType, "AVEDEV", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 270:
			return new FunctionInfo(itemType, "BETADIST", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 271:
			return new FunctionInfo(itemType, "GAMMALN", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 272:
			return new FunctionInfo(itemType, "BETAINV", ArgumentKind.Value, -1, ArgumentKind.Value);
		// Integer 4 is the largest in the table. It appears on REPLACE at 119, BINOMDIST,
		// GAMMADIST at 286, HYPGEOMDIST at 289, NORMDIST at 293, WEIBULL at 302, TTEST at 316 and
		// ISPMT at 350.
		case 273:
			return new FunctionInfo(itemType, "BINOMDIST", ArgumentKind.Value, 4, ArgumentKind.Value);
		case 274:
			return new FunctionInfo(itemType, "CHIDIST", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 275:
			return new FunctionInfo(itemType, "CHIINV", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 276:
			return new FunctionInfo(itemType, "COMBIN", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 277:
			return new FunctionInfo(itemType, "CONFIDENCE", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 278:
			return new FunctionInfo(itemType, "CRITBINOM", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 279:
			return new FunctionInfo(itemType, "EVEN", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 280:
			return new FunctionInfo(itemType, "EXPONDIST", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 281:
			return new FunctionInfo(itemType, "FDIST", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 282:
			return new FunctionInfo(itemType, "FINV", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 283:
			return new FunctionInfo(itemType, "FISHER", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 284:
			return new FunctionInfo(itemType, "FISHERINV", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 285:
			return new FunctionInfo(itemType, "FLOOR", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 286:
			return new FunctionInfo(itemType, "GAMMADIST", ArgumentKind.Value, 4, ArgumentKind.Value);
		case 287:
			return new FunctionInfo(itemType, "GAMMAINV", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 288:
			return new FunctionInfo(itemType, "CEILING", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 289:
			return new FunctionInfo(itemType, "HYPGEOMDIST", ArgumentKind.Value, 4, ArgumentKind.Value);
		case 290:
			return new FunctionInfo(itemType, "LOGNORMDIST", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 291:
			return new FunctionInfo(itemType, "LOGINV", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 292:
			return new FunctionInfo(itemType, "NEGBINOMDIST", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 293:
			return new FunctionInfo(itemType, "NORMDIST", ArgumentKind.Value, 4, ArgumentKind.Value);
		case 294:
			return new FunctionInfo(itemType, "NORMSDIST", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 295:
			return new FunctionInfo(itemType, "NORMINV", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 296:
			return new FunctionInfo(itemType, "NORMSINV", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 297:
			return new FunctionInfo(itemType, "STANDARDIZE", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 298:
			return new FunctionInfo(itemType, "ODD", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 299:
			return new FunctionInfo(itemType, "PERMUT", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 300:
			return new FunctionInfo(itemType, "POISSON", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 301:
			return new FunctionInfo(itemType, "TDIST", ArgumentKind.Value, 3, ArgumentKind.Value);
		case 302:
			return new FunctionInfo(itemType, "WEIBULL", ArgumentKind.Value, 4, ArgumentKind.Value);
		case 303:
			return new FunctionInfo(itemType, "SUMXMY2", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 304:
			return new FunctionInfo(itemType, "SUMX2MY2", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 305:
			return new FunctionInfo(itemType, "SUMX2PY2", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 306:
			return new FunctionInfo(itemType, "CHITEST", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 307:
			return new FunctionInfo(itemType, "CORREL", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 308:
			return new FunctionInfo(itemType, "COVAR", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 309:
			return new FunctionInfo(itemType, "FORECAST", ArgumentKind.Value, 3, ArgumentKind.Array);
		case 310:
			return new FunctionInfo(itemType, "FTEST", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 311:
			return new FunctionInfo(itemType, "INTERCEPT", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 312:
			return new FunctionInfo(itemType, "PEARSON", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 313:
			return new FunctionInfo(itemType, "RSQ", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 314:
			return new FunctionInfo(itemType, "STEYX", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 315:
			return new FunctionInfo(itemType, "SLOPE", ArgumentKind.Value, 2, ArgumentKind.Array);
		case 316:
			return new FunctionInfo(itemType, "TTEST", ArgumentKind.Value, 4, ArgumentKind.Value);
		case 317:
			return new FunctionInfo(itemType, "PROB", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 318:
			return new FunctionInfo(itemType, "DEVSQ", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 319:
			return new FunctionInfo(itemType, "GEOMEAN", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 320:
			return new FunctionInfo(itemType, "HARMEAN", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 321:
			return new FunctionInfo(itemType, "SUMSQ", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 322:
			return new FunctionInfo(itemType, "KURT", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 323:
			return new FunctionInfo(itemType, "SKEW", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 324:
			return new FunctionInfo(itemType, "ZTEST", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 325:
			return new FunctionInfo(itemType, "LARGE", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 326:
			return new FunctionInfo(itemType, "SMALL", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 327:
			return new FunctionInfo(itemType, "QUARTILE", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 328:
			return new FunctionInfo(itemType, "PERCENTILE", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 329:
			return new FunctionInfo(itemType, "PERCENTRANK", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 330:
			return new FunctionInfo(itemType, "MODE", ArgumentKind.Value, -1, ArgumentKind.Array);
		case 331:
			return new FunctionInfo(itemType, "TRIMMEAN", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 332:
			return new FunctionInfo(itemType, "TINV", ArgumentKind.Value, 2, ArgumentKind.Value);
		// Code 333 has no case and reaches the default.
		case 334:
			return new FunctionInfo(itemType, "MOVIECOMMAND", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 335:
			return new FunctionInfo(itemType, "GETMOVIE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 336:
			return new FunctionInfo(itemType, "CONCATENATE", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 337:
			return new FunctionInfo(itemType, "POWER", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 338:
			return new FunctionInfo(itemType, "PIVOTADDDATA", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 339:
			return new FunctionInfo(itemType, "GETPIVOTTABLE", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 340:
			return new FunctionInfo(itemType, "GETPIVOTFIELD", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 341:
			return new FunctionInfo(itemType, "GETPIVOTITEM", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 342:
			return new FunctionInfo(itemType, "RADIANS", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 343:
			return new FunctionInfo(itemType, "DEGREES", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 344:
			return new FunctionInfo(itemType, "SUBTOTAL", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 345:
			return new FunctionInfo(itemType, "SUMIF", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 346:
			return new FunctionInfo(itemType, "COUNTIF", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 347:
			return new FunctionInfo(itemType, "COUNTBLANK", ArgumentKind.Value, 1, ArgumentKind.Reference);
		case 348:
			return new FunctionInfo(itemType, "SCENARIOGET", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 349:
			return new FunctionInfo(itemType, "OPTIONSLISTSGET", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 350:
			return new FunctionInfo(itemType, "ISPMT", ArgumentKind.Value, 4, ArgumentKind.Value);
		case 351:
			return new FunctionInfo(itemType, "DATEDIF", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 352:
			return new FunctionInfo(itemType, "DATESTRING", ArgumentKind.Value, 1, ArgumentKind.Value);
		case 353:
			return new FunctionInfo(itemType, "NUMBERSTRING", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 354:
			return new FunctionInfo(itemType, "ROMAN", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 355:
			return new FunctionInfo(itemType, "OPENDIALOG", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 356:
			return new FunctionInfo(itemType, "SAVEDIALOG", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 357:
			return new FunctionInfo(itemType, "VIEWGET", ArgumentKind.Value, -2, ArgumentKind.Value);
		case 358:
			return new FunctionInfo(itemType, "GETPIVOTDATA", ArgumentKind.Value, 2, ArgumentKind.Value);
		case 359:
			return new FunctionInfo(itemType, "HYPERLINK", ArgumentKind.Value, -1, ArgumentKind.Value);
		case 360:
			return new FunctionInfo(itemType, "PHONETIC", ArgumentKind.Value, 1, ArgumentKind.Reference);
		// Codes 361 to 367 are the last cases, and each carries -1 with last kind Reference. 367
		// is also the upper bound that ParseItemType scans to, so the two ranges line up.
		case 361:
			return new FunctionInfo(itemType, "AVERAGEA", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 362:
			return new FunctionInfo(itemType, "MAXA", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 363:
			return new FunctionInfo(itemType, "MINA", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 364:
			return new FunctionInfo(itemType, "STDEVPA", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 365:
			return new FunctionInfo(itemType, "VARPA", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 366:
			return new FunctionInfo(itemType, "STDEVA", ArgumentKind.Value, -1, ArgumentKind.Reference);
		case 367:
			return new FunctionInfo(itemType, "VARA", ArgumentKind.Value, -1, ArgumentKind.Reference);
		// Reached by any code that no case lists, including the gaps noted above. The result comes
		// from FunctionInfo.b() rather than a new entry built with the code, so the code passed in
		// is not handed to it.
		default:
			return FunctionInfo.b();
		}
	}

	/// <summary>
	/// Reverse lookup by enum member name. It tries each code from 0 to 367 in order and returns
	/// the first whose enum ToString() equals name. It never consults GetFunctionInfo, so the name
	/// strings in that table take no part and only the enum names matter. The == comparison is
	/// ordinal and case-sensitive, so "sum" does not match a member named SUM.
	/// </summary>
	internal static FuncItemType ParseItemType(string name)
	{
		// The upper bound 367 matches the last case in GetFunctionInfo. A table code above 367
		// would not be reachable by name unless this bound grows with it, so the two must be kept
		// in step.
		for (int code = 0; code <= 367; code++)
		{
			// A code with no named enum member formats as its digits, so a name made of digits can
			// match such a code.
			FuncItemType type = (FuncItemType)(short)code;
			// Each iteration formats the enum anew, so a miss costs 368 ToString calls. Returning
			// on the first hit gives the lowest code whose name matches.
			if (name == type.ToString())
			{
				return type;
			}
		}
		// Reached when no code from 0 to 367 matches, including for a null name, since == against
		// null is false for every formatted name.
		return FuncItemType.UNKNOWN;
	}
}
