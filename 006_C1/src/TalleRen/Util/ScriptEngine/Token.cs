/*
 * Defines the tokens the script engine works with and the two lookup tables that map source text
 * to them. A token pairs an id with a type class and carries its literal text or value. Built-in
 * function tokens also carry their minimum and maximum argument counts. The symbol table holds
 * operators and punctuation. The keyword table holds words, keyed by their lowercase invariant
 * text. Each table is built on its first request, and the same instance is returned after that.
 */
using System;
using System.Collections;
using System.Globalization;
namespace C1.TalleRen.Util.ScriptEngine
{
    /// <summary>
    /// Token is a value type, so a token cast out of a table is a copy. Changing its fields leaves
    /// the table entry as it was.
    /// </summary>
    internal struct Token
    {
        internal TKID   _id;
        internal TKTYPE _type;
        /// <summary>
        /// Holds a char for one-character symbols and a string for words and two-character symbols.
        /// For literal tokens it holds the value itself, for example -1 for True and null for
        /// Nothing.
        /// </summary>
        internal object _literal;
        /// <summary>
        /// Allowed argument counts for built-in functions. Tokens made without a count get 0 for
        /// both.
        /// </summary>
        internal int    _parmMin;
        internal int    _parmMax;

        internal Token(char lit, TKID id, TKTYPE type)
        {
            this._id = id;
            this._type = type;
            this._literal = lit;
            this._parmMin = this._parmMax = 0;
        }
        internal Token(string lit, TKID id, TKTYPE type)
        {
            this._id = id;
            this._type = type;
            this._literal = lit;
            this._parmMin = this._parmMax = 0;
        }
        /// <summary>
        /// Fixed-arity form: a count of 1, as used for Abs, sets both the minimum and the maximum
        /// to 1.
        /// </summary>
        internal Token(string lit, TKID id, TKTYPE type, int paramCnt)
        {
            this._id = id;
            this._type = type;
            this._literal = lit;
            this._parmMin = this._parmMax = paramCnt;
        }
        /// <summary>
        /// Variable-arity form. For example, Mid with 2 and 3 accepts either two or three
        /// arguments.
        /// </summary>
        internal Token(string lit, TKID id, TKTYPE type, int paramMin, int paramMax)
        {
            this._id = id;
            this._type = type;
            this._literal = lit;
            this._parmMin = paramMin;
            this._parmMax = paramMax;
        }
        /// <summary>
        /// Literal tokens always get type LIT. Their value may be null, as it is for Nothing and
        /// Null.
        /// </summary>
        internal Token(object lit, TKID id)
        {
            this._id = id;
            this._type = TKTYPE.LIT;
            this._literal = lit;
            this._parmMin = this._parmMax = 0;
        }
        /// <summary>
        /// Produces TYPE.ID text and appends the literal for literal and user tokens. For example,
        /// True gives "LIT.BOOL (-1)".
        /// </summary>
        public override string ToString()
        {
            string s = _type.ToString() + "." + _id.ToString();
            if (_type == TKTYPE.LIT || _type == TKTYPE.USER) 
                s += " (" + _literal.ToString() + ")";
            return s;
        }
        // ** symbol and keyword tables
        private static CultureInfo _cinfo = CultureInfo.InvariantCulture;
        private static Hashtable _symbolTbl;
        private static Hashtable _keywordTbl;
        internal static Hashtable GetSymbolTable()
        {
            // initialize table on demand (should be read-only!)
            if (_symbolTbl == null)
            {
                // Keys keep their own type. The single-character entries are boxed chars and the
                // last three are strings. A lookup must therefore pass a char for one character,
                // and a string only for "<>", ">=" and "<=". A string "+" would not match the char
                // key.
                Hashtable  ht = new Hashtable();
                AddToken(ht, new Token('+', TKID.ADD,    TKTYPE.ADDSUB));
                AddToken(ht, new Token('-', TKID.SUB,    TKTYPE.ADDSUB));
                AddToken(ht, new Token('&', TKID.CONCAT, TKTYPE.ADDSUB));
                AddToken(ht, new Token('(', TKID.OPEN,   TKTYPE.GROUP));
                AddToken(ht, new Token(')', TKID.CLOSE,  TKTYPE.GROUP));
                AddToken(ht, new Token('*', TKID.MUL,    TKTYPE.MULDIV));
                AddToken(ht, new Token(',', TKID.COMMA,  TKTYPE.GROUP));
                AddToken(ht, new Token('/', TKID.DIV,    TKTYPE.MULDIV));
                // Backslash maps to the DIVINT token, which is separate from the DIV token that
                // '/' maps to. Both share the MULDIV type.
                AddToken(ht, new Token('\\',TKID.DIVINT, TKTYPE.MULDIV));
                AddToken(ht, new Token('=', TKID.EQ,     TKTYPE.COMPARE));
                AddToken(ht, new Token('>', TKID.GT,     TKTYPE.COMPARE));
                AddToken(ht, new Token('<', TKID.LT,     TKTYPE.COMPARE));
                AddToken(ht, new Token('^', TKID.POW,    TKTYPE.POWER));
                AddToken(ht, new Token('.', TKID.MEMBER, TKTYPE.MEMBER));
                // Underscore and colon are given the STATEMENT type rather than an operator type,
                // so they are grouped with the block keywords.
                AddToken(ht, new Token('_', TKID.LINECONT,TKTYPE.STATEMENT));
                AddToken(ht, new Token(':', TKID.STMTSEP,TKTYPE.STATEMENT));
                AddToken(ht, new Token("<>", TKID.NE,  TKTYPE.COMPARE));
                AddToken(ht, new Token(">=", TKID.GE,  TKTYPE.COMPARE));
                AddToken(ht, new Token("<=", TKID.LE,  TKTYPE.COMPARE));
                // The field is assigned only after every entry has been added.
                _symbolTbl = ht;
            }
            return _symbolTbl;
        }
        private static void AddToken(Hashtable ht, Token token)
        {
            // Hashtable.Add throws ArgumentException on a duplicate key, so each literal can
            // appear only once in a table.
            ht.Add(token._literal, token);
        }
        internal static Hashtable GetKeywordTable()
        {	// initialize table on demand (should be read-only!)
            if (_keywordTbl == null)
            {
                // This field is assigned before filling, unlike the symbol table, because
                // AddKeyword adds directly to _keywordTbl.
                _keywordTbl = new Hashtable();
                // visual basic logical operatos
                AddKeyword(new Token("And", TKID.AND, TKTYPE.LOGICAL));
                AddKeyword(new Token("Or", TKID.OR,   TKTYPE.LOGICAL));
                AddKeyword(new Token("Not",TKID.NOT,  TKTYPE.LOGICAL));
                AddKeyword(new Token("Mod",TKID.MOD,  TKTYPE.MULDIV));
                // visual basic keywords
                AddKeyword("True",  new Token(-1, TKID.BOOL));
                AddKeyword("False", new Token(0, TKID.BOOL));
                // Nothing and Null both map to a literal token whose value is null.
                AddKeyword("Nothing", new Token(null, TKID.NULL));
                AddKeyword("Null", new Token(null, TKID.NULL));
                // visual basic built-in functions
                AddKeyword(new Token("Abs",       TKID.ABS,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Acos",      TKID.ACOS,         TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Asc",       TKID.ASC,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Asin",      TKID.ASIN,         TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Atn",       TKID.ATN,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("CBool",     TKID.CBOOL,        TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("CByte",     TKID.CBYTE,        TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("CCur",      TKID.CCUR,         TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("CDate",     TKID.CDATE,        TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("CDbl",      TKID.CDBL,         TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Chr",       TKID.CHR,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("CInt",      TKID.CINT,         TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("CLng",      TKID.CLNG,         TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Cos",       TKID.COS,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("CSng",      TKID.CSNG,         TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("CStr",      TKID.CSTR,         TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Date",      TKID.DATE,         TKTYPE.BUILTIN, 0));
                AddKeyword(new Token("DateAdd",   TKID.DATEADD,      TKTYPE.BUILTIN, 3));
                AddKeyword(new Token("DateDiff",  TKID.DATEDIFF,     TKTYPE.BUILTIN, 3,5));
                AddKeyword(new Token("DatePart",  TKID.DATEPART,     TKTYPE.BUILTIN, 2,4));
                AddKeyword(new Token("DateSerial",TKID.DATESERIAL,   TKTYPE.BUILTIN, 3));
                AddKeyword(new Token("DateValue", TKID.DATEVALUE,    TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Day",       TKID.DAY,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Exp",       TKID.EXP,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Fix",       TKID.FIX,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Format",    TKID.FORMAT,       TKTYPE.BUILTIN, 1, 4));
                AddKeyword(new Token("FormatCurrency",TKID.FORMATCURRENCY,TKTYPE.BUILTIN, 1,5));
                AddKeyword(new Token("FormatDateTime",TKID.FORMATDATETIME,TKTYPE.BUILTIN, 1,2));
                AddKeyword(new Token("FormatNumber",TKID.FORMATNUMBER,TKTYPE.BUILTIN, 1,5));
                AddKeyword(new Token("FormatPercent",TKID.FORMATPERCENT,TKTYPE.BUILTIN, 1,5));
                AddKeyword(new Token("Hex",       TKID.HEX,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Hour",      TKID.HOUR,         TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Iif",       TKID.IIF,          TKTYPE.BUILTIN, 3));
                AddKeyword(new Token("InputBox",  TKID.INPUTBOX,     TKTYPE.BUILTIN, 1, 5));
                AddKeyword(new Token("InStr",     TKID.INSTR,        TKTYPE.BUILTIN, 2,4));
                AddKeyword(new Token("InStrRev",  TKID.INSTRREV,     TKTYPE.BUILTIN, 2,4));
                AddKeyword(new Token("Int",       TKID.INT,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("IsDate",    TKID.ISDATE,       TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("IsEmpty",   TKID.ISEMPTY,      TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("IsNull",    TKID.ISNULL,       TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("IsNumeric", TKID.ISNUMERIC,    TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("IsObject",  TKID.ISOBJECT,     TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("LCase",     TKID.LCASE,        TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Left",      TKID.LEFT,         TKTYPE.BUILTIN, 2));
                AddKeyword(new Token("Len",       TKID.LEN,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Log",       TKID.LOG,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("LTrim",     TKID.LTRIM,        TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Mid",       TKID.MID,          TKTYPE.BUILTIN, 2,3));
                AddKeyword(new Token("Minute",    TKID.MINUTE,       TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Month",     TKID.MONTH,        TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("MonthName", TKID.MONTHNAME,    TKTYPE.BUILTIN, 1, 2));
                AddKeyword(new Token("MsgBox",    TKID.MSGBOX,       TKTYPE.BUILTIN, 1, 3));
                AddKeyword(new Token("Now",       TKID.NOW,          TKTYPE.BUILTIN, 0));
                AddKeyword(new Token("Oct",       TKID.OCT,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Pi",        TKID.PI,           TKTYPE.BUILTIN, 0));
                AddKeyword(new Token("Replace",   TKID.REPLACE,      TKTYPE.BUILTIN, 3, 6));
                AddKeyword(new Token("RGB",       TKID.RGB,          TKTYPE.BUILTIN, 3));
                AddKeyword(new Token("Right",     TKID.RIGHT,        TKTYPE.BUILTIN, 2));
                // Rnd is the only built-in here whose argument is optional, with a count of 0 to
                // 1.
                AddKeyword(new Token("Rnd",       TKID.RND,          TKTYPE.BUILTIN, 0,1));
                AddKeyword(new Token("Round",     TKID.ROUND,        TKTYPE.BUILTIN, 1,2));
                AddKeyword(new Token("RTrim",     TKID.RTRIM,        TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Second",    TKID.SECOND,       TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Sgn",       TKID.SGN,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Sin",       TKID.SIN,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Sign",      TKID.SIGN,         TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Space",     TKID.SPACE,        TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Sqr",       TKID.SQR,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("StrComp",   TKID.STRCOMP,      TKTYPE.BUILTIN, 2,3));
                AddKeyword(new Token("String",    TKID.STRING,       TKTYPE.BUILTIN, 2));
                AddKeyword(new Token("Tan",       TKID.TAN,          TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Time",      TKID.TIME,         TKTYPE.BUILTIN, 0));
                AddKeyword(new Token("Timer",     TKID.TIMER,        TKTYPE.BUILTIN, 0));
                AddKeyword(new Token("TimeSerial",TKID.TIMESERIAL,   TKTYPE.BUILTIN,3));
                AddKeyword(new Token("TimeValue", TKID.TIMEVALUE,    TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("Trim",      TKID.TRIM,         TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("TypeName",  TKID.TYPENAME,     TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("UCase",     TKID.UCASE,        TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("VarType",   TKID.VARTYPE,      TKTYPE.BUILTIN, 1));
                AddKeyword(new Token("WeekDay",   TKID.WEEKDAY,      TKTYPE.BUILTIN, 1, 2));
                AddKeyword(new Token("WeekDayName",TKID.WEEKDAYNAME, TKTYPE.BUILTIN, 1, 3));
                AddKeyword(new Token("Year",      TKID.YEAR,         TKTYPE.BUILTIN, 1));
                // statements
                AddKeyword(new Token("If",      TKID.IF,         TKTYPE.STATEMENT));
                AddKeyword(new Token("Then",    TKID.THEN,       TKTYPE.STATEMENT));
                AddKeyword(new Token("Else",    TKID.ELSE,       TKTYPE.STATEMENT));
                AddKeyword(new Token("ElseIf",  TKID.ELSEIF,     TKTYPE.STATEMENT));
                AddKeyword(new Token("Endif",   TKID.ENDIF,      TKTYPE.STATEMENT));
                AddKeyword(new Token("For",     TKID.FOR,        TKTYPE.STATEMENT));
                AddKeyword(new Token("To",      TKID.TO,         TKTYPE.STATEMENT));
                AddKeyword(new Token("Next",    TKID.NEXT,       TKTYPE.STATEMENT));
                AddKeyword(new Token("Step",    TKID.STEP,       TKTYPE.STATEMENT));
                AddKeyword(new Token("While",   TKID.WHILE,      TKTYPE.STATEMENT));
                AddKeyword(new Token("Wend",    TKID.WEND,       TKTYPE.STATEMENT));
                AddKeyword(new Token("Const",   TKID.CONST,      TKTYPE.STATEMENT));
                AddKeyword(new Token("Dim",     TKID.DIM,        TKTYPE.STATEMENT));
                AddKeyword(new Token("Redim",   TKID.REDIM,      TKTYPE.STATEMENT));
            }
            return _keywordTbl;
        }
        private static void AddKeyword(Token tk)
        {
            // The key is the token's own text. The cast throws for a token whose literal is not a
            // string, so value literals such as True must use the two-argument overload.
            AddKeyword((string)tk._literal, tk);
        }
        private static void AddKeyword(string key, Token tk)
        {
            // Keys are lowercased with the invariant culture, so "CDbl" is stored as "cdbl". A
            // lookup must lowercase its word the same way to find it.
            _keywordTbl.Add(((string)key).ToLower(_cinfo), tk);
        }
    }
}
