/*
 * Turns length strings into length objects and back. Parse tries four readings in order: the auto
 * keyword, an absolute number with an optional unit, an expression handed to LengthExp.Compiler,
 * and a dotted reference to another element's dimension. Each successful reading goes through a
 * Create method that first looks for an equal predefined instance. The unit and dimension helpers
 * map short keywords to UnitTypeEnum and DimensionEnum values. The nested TypeConverter sends
 * designer string conversion through Parse with exceptions enabled, and LengthAuto is the shared
 * auto value that IsAuto compares against.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;

namespace C1.FenleVel
{
    /// <summary>
    /// Base class for lengths. A length is specified as a number followed by an optional
    /// measurement unit, as an expression, or as a reference to a dimension of another element.
    /// If no measurement unit is specified, the default measurement unit is used.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(LengthBase.TypeConverter))]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class LengthBase
    {
        /// <summary>
        /// Shared auto instance handed out by Parse and the Auto property; IsAuto depends on
        /// reference identity with this one object.
        /// </summary>
        static LengthAuto s_auto = new LengthAuto();
        /// <summary>
        /// Each name's position is cast directly to UnitTypeEnum in StringToUnitType and used as
        /// the index in UnitTypeToString, so the order here must match the enum's values.
        /// </summary>
        static string[] s_unitsNames = { "def", "doc", "in", "mm", "pc", "pix", "pt", "tw",
                                           "inhs", "dsp", "cm", "em", "ex", "ls" };

        /// <summary>
        /// Constructor.
        /// </summary>
        public LengthBase()
        {
        }

        /// <summary>
        /// The base class answers false; derived length types may override it.
        /// </summary>
        internal virtual bool DependsOnAuto
        {
            get { return false; }
        }

        /// <summary>
        /// Converts a string to a measurement unit.
        /// </summary>
        public static bool StringToUnitType(string s, ref UnitTypeEnum units)
        {
            // Default value
            if (s == null || s.Length == 0)
            {
                // A missing or empty unit suffix, as in "12", means the default unit and counts as
                // success.
                units = UnitTypeEnum.Default;
                return true;
            }
            // Matching ignores case but not spaces, so "MM" is accepted while " mm" with a leading
            // space fails.
            s = s.ToLower();
            for (int i = 0; i < s_unitsNames.Length; i++)
            {
                if (s_unitsNames[i] == s)
                {
                    // For example "mm" sits at index 3, so the result is (UnitTypeEnum)3.
                    units = (UnitTypeEnum)i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unit type to string.
        /// </summary>
        public static string UnitTypeToString(UnitTypeEnum units)
        {
            // Default has no written form, so a default-unit length prints as a bare number; other
            // units index the name table directly.
            if (units == UnitTypeEnum.Default)
                return string.Empty;
            return s_unitsNames[(int)units];
        }

        /// <summary>
        /// String to dimension.
        /// </summary>
        public static bool StringToDimension(string s, ref DimensionEnum dimension)
        {
            // Null, empty and "default" all map to DimensionEnum.Default and still report success,
            // which ParseLengthRef relies on when the last section is empty.
            if (s == null)
            {
                dimension = DimensionEnum.Default;
                return true;
            }
            // Surrounding spaces and case are ignored; "x" and "y" are aliases for left and top.
            s = s.Trim().ToLower();
            if (s.Length == 0 || s == "default")
                dimension = DimensionEnum.Default;
            else if (s == "left")
                dimension = DimensionEnum.Left;
            else if (s == "x")
                dimension = DimensionEnum.Left;
            else if (s == "top")
                dimension = DimensionEnum.Top;
            else if (s == "y")
                dimension = DimensionEnum.Top;
            else if (s == "right")
                dimension = DimensionEnum.Right;
            else if (s == "bottom")
                dimension = DimensionEnum.Bottom;
            else if (s == "width")
                dimension = DimensionEnum.Width;
            else if (s == "height")
                dimension = DimensionEnum.Height;
            else return false;
            return true;
        }

        /// <summary>
        /// Parse.
        /// </summary>
        public static LengthBase Parse(string s, bool throwException)
        {
            // Null, empty and "auto" in any case all yield the shared auto instance; the null and
            // length tests must run before s[0] is read below.
            if (string.Compare(s, "auto", true) == 0 || s == null || s.Length == 0)
                return LengthBase.Auto;

            // A leading digit, '.' or '-' suggests an absolute length such as "2.5mm" or "-1in".
            if ((s[0] >= '0' && s[0] <= '9') ||
                (s[0] == '.' || s[0] == '-')
                )
            {
                double dbl = 0;
                UnitTypeEnum units = UnitTypeEnum.Default;
                // The absolute parse runs without exceptions here, so if it fails the string falls
                // through to the expression and reference checks instead of being rejected.
                if (ParseLengthAbs(s, false, ref dbl, ref units))
                    return CreateLengthAbs(dbl, units);
            }

            // Any operator character or parenthesis commits to the expression path: a compile
            // failure returns null or throws, and no reference parse is attempted.
            if ((s.IndexOfAny(LengthExp.Compiler.OperatorChars.ToCharArray()) != -1)
                || s.IndexOf('(') != -1 || s.IndexOf(')') != -1)
            {
                object[] elements = null;
                if (ParseLengthExp(s, throwException, ref elements))
                    return CreateLengthExp(elements);
                else
                    return null;
            }

            // Everything else is read as a dotted element reference, for example "parent.width".
            LengthRef.UnitRefElem[] refs = null;
            DimensionEnum dimen = DimensionEnum.Default;
            if (ParseLengthRef(s, throwException, ref refs, ref dimen))
                return CreateLengthRef(refs, dimen);

            return null;
        }

        /// <summary>
        /// Specifies whether this object is an auto.
        /// </summary>
        public bool IsAuto
        {
            // Compares references, not types, so only the shared s_auto object reports true.
            get { return this == s_auto; }
        }

        /// <summary>
        /// Specifies whether this object is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                LengthAbs lenAbs = this as LengthAbs;
                // Only an absolute length whose value is exactly zero counts as empty; auto,
                // expression and reference lengths never do.
                return (lenAbs != null && lenAbs.Value == 0);
            }
        }

        /// <summary>
        /// Specifies whether this object contains an absolute length.
        /// </summary>
        public bool IsAbs
        {
            get
            {
                return this is LengthAbs;
            }
        }

        // Get absolute length
        internal static LengthAbs CreateLengthAbs(double value, UnitTypeEnum units)
        {
            // Returns a predefined instance with the same value and units when there is one, so
            // equal inputs may share one object; otherwise it allocates a new one.
            foreach (LengthAbs LengthAbs in LengthAbs.Predefined.Values)
            {
                if (LengthAbs.Value == value && LengthAbs.Units == units)
                    return LengthAbs;
            }
            return new LengthAbs(value, units);
        }

        // Get relative length
        internal static LengthExp CreateLengthExp(object[] elements)
        {
            // Same reuse pattern as CreateLengthAbs, testing each predefined expression against
            // the compiled element array.
            foreach (LengthExp LengthExp in LengthExp.Predefined.Values)
                if (LengthExp.Equals(elements))
                    return LengthExp;
            return new LengthExp(elements);
        }

        // Get relative length
        internal static LengthRef CreateLengthRef(LengthRef.UnitRefElem[] elements, DimensionEnum dimension)
        {
            // Same reuse pattern, matching both the reference chain and the dimension.
            foreach (LengthRef LengthRef in LengthRef.Predefined.Values)
                if (LengthRef.Equals(elements, dimension))
                    return LengthRef;
            return new LengthRef(elements, dimension);
        }

        internal static bool ParseLengthAbs(string s, bool throwException, ref double value, ref UnitTypeEnum units)
        {
            if (s == null || s.Length == 0)
            {
                if (throwException)
                    throw new ArgumentException(Strings.LengthBase.Errors.EmptyString);
                else return false;
            }

            // Search for the measurement unit substring
            int i = 0;
            // At most one leading minus is skipped; the scan then collects the numeric prefix and
            // leaves the rest as the unit suffix.
            if (i < s.Length && s[i] == '-')
                i++;

            while (i < s.Length)
            {
                // Digits and dots are taken without counting the dots; double.TryParse below
                // rejects a prefix such as "1.2.3".
                if ((s[i] >= '0' && s[i] <= '9') || s[i] == '.')
                    ++i;
                else if (i < s.Length - 1 && (s[i] == 'e' || s[i] == 'E') &&
                    (s[i + 1] == '-' || (s[i + 1] >= '0' && s[i + 1] <= '9')))
                {
                    // An 'e' or 'E' counts as an exponent only when a digit or '-' follows, and
                    // both characters are consumed. For "1e-3in" the scan stops at i = 4, giving
                    // "1e-3" and "in". In "5em" the 'e' is followed by 'm', so the number is "5"
                    // and the unit "em".
                    i += 2;
                }
                else break;
            }

            // If no number, the string is invalid
            if (i <= 0)
            {
                // Reached when nothing numeric was scanned, as in "mm"; a lone "-" passes this
                // test but fails TryParse below.
                if (throwException)
                    throw new ArgumentException(string.Format(Strings.LengthBase.Errors.ParseLengthAbsInvalidString, s));
                else
                    return false;
            }

            // Parse the number
            if (!double.TryParse(s.Substring(0, i), NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out value))
            {
                // Parsing uses the invariant culture, so the decimal separator is '.' whatever the
                // current culture is.
                if (throwException)
                    throw new ArgumentException(string.Format(Strings.LengthBase.Errors.ParseLengthAbsInvalidString, s));
                else
                    return false;
            }

            // Parse the units
            string measureString = s.Substring(i);
            // An unknown suffix fails; an empty suffix yields the default unit.
            if (!StringToUnitType(measureString, ref units))
            {
                if (throwException)
                    throw new ArgumentException(string.Format(Strings.LengthBase.Errors.ParseLengthAbsUnsupportedUnits, s, measureString));
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Splits the trimmed string on dots into a chain of reference elements plus an optional
        /// final dimension, then checks the allowed shapes of page and column chains.
        /// </summary>
        internal static bool ParseLengthRef(string s, bool throwException, ref LengthRef.UnitRefElem[] elements, ref DimensionEnum dimension)
        {
            // trim spaces
            s = s.Trim();

            // parse "self".[<name>|page[...]|pageIndex[<0-9>].]*...[left|top|width|height|right|bottom]
            if (s.Length == 0)
                if (throwException)
                    throw new ArgumentException(string.Format(Strings.LengthBase.Errors.ParseLengthRefInvalidString, s));
                else return false;

            // dimension:
            string[] sections = s.Split('.');
            int count = sections.Length;
            dimension = DimensionEnum.Default;
            // The last section is dropped from the chain only if it names a dimension; an empty
            // last section, as in "parent.", also counts and leaves Default.
            if (StringToDimension(sections[sections.Length - 1], ref dimension))
                --count;

            // A bare dimension such as "width" leaves no sections, so the reference points at the
            // element itself.
            if (count == 0)
                elements = new LengthRef.UnitRefElem[1] { new LengthRef.UnitRefElem(ReferenceEnum.Self) };
            else
            {
                elements = new LengthRef.UnitRefElem[count];
                for (int i = 0; i < count; i++)
                {
                    string section = sections[i];
                    string lower = section.ToLower();
                    // Plain keywords leave SourceNo at zero because the array is freshly
                    // allocated.
                    switch (lower)
                    {
                        case "parent":
                            elements[i].Source = ReferenceEnum.Parent;
                            continue;
                        case "self":
                            elements[i].Source = ReferenceEnum.Self;
                            continue;
                        case "next":
                            elements[i].Source = ReferenceEnum.Next;
                            continue;
                        case "prev":
                            elements[i].Source = ReferenceEnum.Prev;
                            continue;
                        case "page":
                            elements[i].Source = ReferenceEnum.Page;
                            continue;
                        case "pageindex":
                            elements[i].Source = ReferenceEnum.PageIndex;
                            continue;
                        case "column":
                            elements[i].Source = ReferenceEnum.Column;
                            continue;
                        default:
                            // "pageindex" followed by a number is tried here, before the shorter
                            // "page" prefix below can claim it.
                            if (lower.StartsWith("pageindex") && Utils.TryParseInt(lower.Substring("pageindex".Length), out elements[i].SourceNo))
                            {
                                elements[i].Source = ReferenceEnum.PageIndex;
                                continue;
                            }
                            break;
                    }
                    // Numbered forms such as "page2" or "column3" store their number in SourceNo.
                    if (lower.StartsWith("page") && Utils.TryParseInt(lower.Substring("page".Length), out elements[i].SourceNo))
                    {
                        elements[i].Source = ReferenceEnum.Page;
                    }
                    else if (lower.StartsWith("column") && Utils.TryParseInt(lower.Substring("column".Length), out elements[i].SourceNo))
                    {
                        elements[i].Source = ReferenceEnum.Column;
                    }
                    else
                    {
                        // Any other section is an element name; its original casing is kept even
                        // though keywords were matched in lower case.
                        elements[i].Source = ReferenceEnum.Name;
                        elements[i].SourceName = section;
                    }
                }
            }

            // .Column... - only self or .PageNp.Column...
            if (elements[0].Source == ReferenceEnum.Column && elements.Length > 1)
                if (throwException)
                    throw new ArgumentException(string.Format(Strings.LengthBase.Errors.ParseLengthRefInvalidString, s));
                else
                    return false;

            // .PageNp[1|2|3...fff].Column[3] - only absolute or one level of relation
            if (elements[0].Source == ReferenceEnum.Page)
                if (elements.Length > 2 ||
                    (elements.Length == 2 && elements[1].Source != ReferenceEnum.Column) ||
                    (elements.Length == 2 && elements[0].SourceNo > 0 && elements[1].SourceNo <= 0))
                    if (throwException)
                        throw new ArgumentException(string.Format(Strings.LengthBase.Errors.ParseLengthRefInvalidString, s));
                    else
                        return false;

            // .PageIndex0[-1|0|1...fff].Column[3] - only absolute or one level of relation
            if (elements[0].Source == ReferenceEnum.PageIndex)
                if (elements.Length > 2 ||
                    (elements.Length == 2 && elements[1].Source != ReferenceEnum.Column) ||
                    (elements.Length == 2 && elements[0].SourceNo >= 0 && elements[1].SourceNo <= 0))
                    if (throwException)
                        throw new ArgumentException(string.Format(Strings.LengthBase.Errors.ParseLengthRefInvalidString, s));
                    else
                        return false;

            // Before this point a chain starting with a column must have no other element. A page
            // or pageindex start allows at most one following element, which must be a column. A
            // page with SourceNo above zero, or a pageindex with SourceNo of zero or more, needs a
            // column whose number is positive. So "page2.column1.left" passes and
            // "page2.column.left" fails.
            return true;
        }

        internal static bool ParseLengthExp(string s, bool throwException, ref object[] elements)
        {
            string error;
            // LengthExp.Compiler does the compiling; its error text is placed in the thrown
            // message.
            if (LengthExp.Compiler.Compile(s, out elements, out error))
                return true;
            if (throwException)
                throw new Exception(string.Format(Strings.LengthBase.Errors.ParseLengthExpInvalidString, s, error));
            return false;
        }

        /// <summary>
        /// Returns an instance of LengthAuto.
        /// </summary>
        public static LengthAuto Auto
        {
            // Always returns the same object, so IsAuto holds for every value obtained here.
            get { return s_auto; }
        }

        //*************************************************************************
        #region Class TypeConverter

        public class TypeConverter : TypeConverterBase
        {
            protected override object ObjFromString(string str)
            {
                // Parse runs with exceptions enabled, so errors from the expression and reference
                // helpers reach the designer as exceptions.
                return LengthBase.Parse(str, true);
            }
            protected override string StringFromObj(object o)
            {
                // Relies on each subclass's ToString; for LengthAuto this gives "auto", which
                // Parse maps back to the shared instance.
                return o.ToString();
            }
        }

        #endregion
    }

    /// <summary>
    /// Auto length.
    /// </summary>
    [Serializable()]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class LengthAuto : LengthBase
    {
        internal LengthAuto()
            : base()
        {
        }
        /// <summary>
        /// Return a string representation of the current LengthAuto.
        /// </summary>
        /// <returns>A string representation of the current LengthAuto.</returns>
        public override string ToString()
        {
            // Matches the keyword Parse recognises, so auto survives a round trip through text.
            return "auto";
        }
    }
}
