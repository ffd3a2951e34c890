/*
 * Maps UTF-16 code units to named Unicode blocks and selects the blocks a culture needs, for
 * subsetting fonts. A static table lists each block with a number, inclusive first and last codes
 * and a name. The static constructor indexes the table by number and by name in two hashtables,
 * while lookup by code binary-searches the table, which is kept in ascending order.
 * GetRangesCulture picks a fixed list of blocks from the culture name, always starting with Basic
 * Latin, and throws for cultures it does not list.
 */
using System;
using System.Globalization;
using System.Collections;

namespace C1.FenleVel
{
    #region UnicodeRange

    /// <summary>
    /// Helpers class for determination of subsetting of fonts by unicode ranges.
    /// </summary>
    internal class UnicodeRange
    {
        /// <summary>
        /// Table of unicode ranges.
        /// </summary>
        internal static UnicodeRange[] s_table;

        /// <summary>
        /// Keys are the boxed byte Number. An int key such as 0 is not equal to the boxed byte 0
        /// and would find nothing, which is why every lookup below casts to byte.
        /// </summary>
        static Hashtable s_numberBy = new Hashtable();
        /// <summary>
        /// Keyed by the exact name string, so lookups by name are case-sensitive.
        /// </summary>
        static Hashtable s_nameBy = new Hashtable();

        /// <summary>
        /// Runs once before the type is first used. Both indexes are built here, so a duplicate
        /// number or name in the table makes Hashtable.Add throw and the type fails to initialise.
        /// </summary>
        static UnicodeRange()
        {
            // Entries must stay sorted by First without overlaps because GetRangeByCode
            // binary-searches this array. Numbers are not indexes: several are skipped, among them
            // 16, 41, 47 and 78, so number 17 sits at index 16. Codes in a gap, such as 0x07C0 to
            // 0x08FF between Thaana and Devanagari, belong to no entry.
            s_table = new UnicodeRange[] {
                new UnicodeRange(0,  0x0000, 0x007F, "Basic Latin"),
                new UnicodeRange(1,  0x0080, 0x00FF, "Latin-1 Supplement"),
                new UnicodeRange(2,  0x0100, 0x017F, "Latin Extended-A"),
                new UnicodeRange(3,  0x0180, 0x024F, "Latin Extended-B"),
                new UnicodeRange(4,  0x0250, 0x02AF, "IPA Extensions"),
                new UnicodeRange(5,  0x02B0, 0x02FF, "Spacing Modifier Letters"),
                new UnicodeRange(6,  0x0300, 0x036F, "Combining Diacritical Marks"),
                new UnicodeRange(7,  0x0370, 0x03FF, "Basic Greek"),
                new UnicodeRange(8,  0x0400, 0x04FF, "Cyrillic"),
                new UnicodeRange(9,  0x0500, 0x052F, "Cyrillic Supplement"),
                new UnicodeRange(10, 0x0530, 0x058F, "Armenian"),
                new UnicodeRange(11, 0x0590, 0x05FF, "Basic Hebrew"),
                new UnicodeRange(12, 0x0600, 0x06FF, "Basic Arabic"),
                new UnicodeRange(13, 0x0700, 0x074F, "Syriac"),
                new UnicodeRange(14, 0x0750, 0x077F, "Arabic Supplement"),
                new UnicodeRange(15, 0x0780, 0x07BF, "Thaana"),
                new UnicodeRange(17, 0x0900, 0x097F, "Devanagari"),
                new UnicodeRange(18, 0x0980, 0x09ff, "Bengali"),
                new UnicodeRange(19, 0x0A00, 0x0a7f, "Gurmukhi"),
                new UnicodeRange(20, 0x0A80, 0x0aff, "Gujarati"),
                new UnicodeRange(21, 0x0B00, 0x0b7f, "Oriya"),
                new UnicodeRange(22, 0x0B80, 0x0bff, "Tamil"),
                new UnicodeRange(23, 0x0C00, 0x0c7f, "Telugu"),
                new UnicodeRange(24, 0x0C80, 0x0cff, "Kannada"),
                new UnicodeRange(25, 0x0D00, 0x0d7f, "Malayalam"),
                new UnicodeRange(26, 0x0d80, 0x0dff, "Sinhala"),
                new UnicodeRange(27, 0x0e00, 0x0e7f, "Thai"),
                new UnicodeRange(28, 0x0e80, 0x0eff, "Lao"),
                new UnicodeRange(29, 0x0f00, 0x0fcf, "Tibetan"),
                new UnicodeRange(30, 0x1000, 0x109f, "Myanmar"),
                new UnicodeRange(31, 0x10a0, 0x10ff, "Basic Georgian"),
                new UnicodeRange(32, 0x1100, 0x11ff, "Hangul Jamo"),
                new UnicodeRange(33, 0x1200, 0x137f, "Ethiopic"),
                new UnicodeRange(34, 0x1380, 0x139f, "Ethiopic Supplement"),
                new UnicodeRange(35, 0x13A0, 0x13FF, "Cherokee"),
                new UnicodeRange(36, 0x1400, 0x167f, "Canadian Aboriginal Syllabics"),
                new UnicodeRange(37, 0x1680, 0x169F, "Ogham"),
                new UnicodeRange(38, 0x16A0, 0x16FF, "Runic"),
                new UnicodeRange(39, 0x1780, 0x17FF, "Khmer"),
                new UnicodeRange(40, 0x1800, 0x18AF, "Mongolian"),
                new UnicodeRange(42, 0x1900, 0x194F, "Limbu"),
                new UnicodeRange(43, 0x1950, 0x197F, "Tai Le"),
                new UnicodeRange(44, 0x1980, 0x19DF, "New Tai Lue"),
                new UnicodeRange(45, 0x19E0, 0x19FF, "Khmer Symbols"),
                new UnicodeRange(46, 0x1A00, 0x1A1F, "Buginese"),
                new UnicodeRange(48, 0x1D00, 0x1D7F, "Phonetic Extensions"),
                new UnicodeRange(49, 0x1D80, 0x1DBF, "Phonetic Extensions Supplement"),
                new UnicodeRange(50, 0x1DC0, 0x1DFF, "Combining Diacritical Marks Supplement"),
                new UnicodeRange(51, 0x1E00, 0x1EFF, "Latin Extended Additional"),
                new UnicodeRange(52, 0x1F00, 0x1FFF, "Greek Extended"),
                new UnicodeRange(53, 0x2000, 0x206F, "General Punctuation"),
                new UnicodeRange(54, 0x2070, 0x209F, "Subscripts and Superscripts"),
                new UnicodeRange(55, 0x20a0, 0x20cF, "Currency Symbols"),
                new UnicodeRange(56, 0x20D0, 0x20Ff, "Combining Diacritical Marks for Symbols"),
                new UnicodeRange(57, 0x2100, 0x214F, "Letter-like Symbols"),
                new UnicodeRange(58, 0x2150, 0x218F, "Number Forms"),
                new UnicodeRange(59, 0x2190, 0x21ff, "Arrows"),
                new UnicodeRange(60, 0x2200, 0x22FF, "Mathematical Operators"),
                new UnicodeRange(61, 0x2300, 0x23FF, "Miscellaneous Technical"),
                new UnicodeRange(62, 0x2400, 0x243F, "Control Pictures"),
                new UnicodeRange(63, 0x2440, 0x245F, "Optical Character Recognition"),
                new UnicodeRange(64, 0x2460, 0x24ff, "Enclosed Alphanumerics"),
                new UnicodeRange(65, 0x2500, 0x257F, "Box Drawing"),
                new UnicodeRange(66, 0x2580, 0x259F, "Block Elements"),
                new UnicodeRange(67, 0x25A0, 0x25ff, "Geometric Shapes"),
                new UnicodeRange(68, 0x2600, 0x26ff, "Miscellaneous Symbols"),
                new UnicodeRange(69, 0x2700, 0x27BF, "Dingbats"),
                new UnicodeRange(70, 0x27C0, 0x27EF, "Miscellaneous Mathematical Symbols-A"),
                new UnicodeRange(71, 0x27F0, 0x27FF, "Supplemental Arrows-A"),
                new UnicodeRange(72, 0x2800, 0x28FF, "Braille"),
                new UnicodeRange(73, 0x2900, 0x297F, "Supplemental Arrows-B"),
                new UnicodeRange(74, 0x2980, 0x29FF, "Miscellaneous Mathematical Symbols-B"),
                new UnicodeRange(75, 0x2A00, 0x2AFF, "Supplemental Mathematical Operators"),
                new UnicodeRange(76, 0x2B00, 0x2BFF, "Miscellaneous Symbols and Arrows"),
                new UnicodeRange(77, 0x2c00, 0x2c5f, "Glagolitic"),
                new UnicodeRange(79, 0x2c80, 0x2cff, "Coptic"),
                new UnicodeRange(80, 0x2d00, 0x2d2f, "Georgian Supplement"),
                new UnicodeRange(81, 0x2d30, 0x2d7f, "Tifinagh"),
                new UnicodeRange(82, 0x2d80, 0x2ddf, "Ethiopic Extended"),
                new UnicodeRange(84, 0x2E00, 0x2E7f, "Supplemental Punctuation"),
                new UnicodeRange(85, 0x2E80, 0x2eff, "CJK Radicals Supplement"),
                new UnicodeRange(86, 0x2F00, 0x2FDF, "Kangxi Radicals"),
                new UnicodeRange(88, 0x2ff0, 0x2fff, "Ideographic Description"),
                new UnicodeRange(89, 0x3000, 0x303f, "Chinese, Japanese, and Korean (CJK) Symbols and Punctuation"),
                new UnicodeRange(90, 0x3040, 0x309f, "Hiragana"),
                new UnicodeRange(91, 0x30a0, 0x30ff, "Katakana"),
                new UnicodeRange(92, 0x3100, 0x312f, "Bopomofo"),
                new UnicodeRange(93, 0x3130, 0x318f, "Hangul Compatibility Jamo"),
                new UnicodeRange(94, 0x3190, 0x319f, "CJK Miscellaneous"),
                new UnicodeRange(95, 0x31A0, 0x31bF, "Extended Bopomofo"),
                new UnicodeRange(96, 0x31C0, 0x31EF, "CJK Strokes"),
                new UnicodeRange(97, 0x31F0, 0x31ff, "Katakana Phonetic Extensions"),
                new UnicodeRange(98, 0x3200, 0x32ff, "Enclosed CJK Letters and Months"),
                new UnicodeRange(99, 0x3300, 0x33ff, "CJK Compatibility"),
                new UnicodeRange(100, 0x3400, 0x4DBF, "CJK Unified Ideograph Extension A"),
                new UnicodeRange(101, 0x4DC0, 0x4DFF, "Yijing Hexagram Symbols"),
                new UnicodeRange(102, 0x4e00, 0x9FFF, "CJK Unified Ideographs"),
                new UnicodeRange(103, 0xa000, 0xa48c, "Yi Syllables"),
                new UnicodeRange(104, 0xa490, 0xa4cf, "Yi Radicals"),
                new UnicodeRange(106, 0xa700, 0xa71f, "Modifier Tone Letters"),
                new UnicodeRange(108, 0xa800, 0xa82F, "Syloti Nagri"),
                new UnicodeRange(110, 0xAC00, 0xD7a3, "Hangul Syllables"),
                new UnicodeRange(112, 0xD800, 0xDfff, "Surrogates"),
                new UnicodeRange(113, 0xe000, 0xf8ff, "Private Use Area"),
                new UnicodeRange(114, 0xF900, 0xFaff, "CJK Compatibility Ideographs"),
                new UnicodeRange(115, 0xfb00, 0xfb4f, "Alphabetic Presentation Forms"),
                new UnicodeRange(116, 0xfb50, 0xfdff, "Arabic Presentation Forms-A"),
                new UnicodeRange(117, 0xfe20, 0xfe2f, "Combining Half Marks"),
                new UnicodeRange(118, 0xfe30, 0xfe4f, "CJK Compatibility Forms"),
                new UnicodeRange(119, 0xfe50, 0xfe6f, "Small Form Variants"),
                new UnicodeRange(120, 0xfe70, 0xfefe, "Arabic Presentation Forms-B"),
                new UnicodeRange(121, 0xff00, 0xffef, "Halfwidth and Fullwidth Forms"),
                new UnicodeRange(122, 0xfff0, 0xfffd, "Specials")
            };

            // Registers each entry under both its number and its name, so the two lookup methods
            // below need no search.
            for (int i = 0; i < s_table.Length; ++i)
            {
                UnicodeRange r = s_table[i];
                s_numberBy.Add(r.Number, r);
                s_nameBy.Add(r.Name, r);
            }
        }

        /// <summary>
        /// Stores the four values unchanged; callers supply First no greater than Last, and both
        /// bounds are inclusive.
        /// </summary>
        protected UnicodeRange(byte number, ushort first, ushort last, string name)
        {
            Number = number;
            First = first;
            Last = last;
            Name = name;
        }

        /// <summary>
        /// Unique block identifier used by GetRangeByNumber and by the culture lists below; unique
        /// but not contiguous.
        /// </summary>
        public readonly byte Number;
        /// <summary>
        /// Lowest code in the block, inclusive.
        /// </summary>
        public readonly ushort First;
        /// <summary>
        /// Highest code in the block, inclusive, as the &lt;= test in GetRangeByCode shows.
        /// </summary>
        public readonly ushort Last;
        /// <summary>
        /// Display name, also the key for GetRangeByName.
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Returns unicode range by number.
        /// </summary>
        public static UnicodeRange GetRangeByNumber(byte number)
        {
            // A number with no entry, such as 16, gives null because the Hashtable indexer returns
            // null for a missing key.
            return (UnicodeRange)s_numberBy[number];
        }

        /// <summary>
        /// Returns unicode range by name.
        /// </summary>
        public static UnicodeRange GetRangeByName(string name)
        {
            // Needs the exact table spelling, for example "Basic Greek"; any other spelling gives
            // null.
            return (UnicodeRange)s_nameBy[name];
        }

        /// <summary>
        /// Returns unicode range, which contains a specified code.
        /// </summary>
        public static UnicodeRange GetRangeByCode(ushort code)
        {
            // The search narrows the inclusive window [first, last] over s_table. A code below an
            // entry's First moves last left; a code past its Last moves first right.
            int i;
            int prev = -1;
            int first = 0;
            int last = s_table.Length - 1;
            while (first <= last)
            {
                // The table has 113 entries, so the first probe is index 56 (Arrows). For 0x20AC
                // the probes visit indexes 56, 27, 41, 48 and 52; the last is Currency Symbols,
                // 0x20A0 to 0x20CF, which contains it.
                i = first + (last - first) / 2;
                UnicodeRange r = s_table[i];
                if (code >= r.First)
                {
                    // Both bounds are inclusive, so 0x007F returns Basic Latin and 0x0080 returns
                    // Latin-1 Supplement.
                    if (code <= r.Last)
                        return r;
                    else
                        first = i + 1;
                }
                else
                    last = i - 1;

                // Ends the loop if the same midpoint comes up twice in a row.
                if (i == prev)
                    break;
                prev = i;
            }
            // Reached for a code that lies in a gap between blocks or past the last block, for
            // example 0xFFFE after Specials.
            return null;
        }

        /// <summary>
        /// Returns array of desired unicode ranges by specified culture.
        /// </summary>
        public static UnicodeRange[] GetRangesCulture(int culture)
        {
            // Building a CultureInfo from an unknown identifier can throw before any range is
            // chosen.
            return GetRangesCulture(new CultureInfo(culture));
        }

        /// <summary>
        /// Returns array of desired unicode ranges by specified culture.
        /// </summary>
        public static UnicodeRange[] GetRangesCulture(string culture)
        {
            // Same as the identifier overload, but the culture is built from its name.
            return GetRangesCulture(new CultureInfo(culture));
        }

        /// <summary>
        /// Returns array of desired unicode ranges by specified culture.
        /// </summary>
        public static UnicodeRange[] GetRangesCulture(CultureInfo ci)
        {
            // Basic Latin is added first for every supported culture, and the result keeps
            // insertion order. Every number looked up below exists in s_table, so no element of
            // the result is null.
            ArrayList ranges = new ArrayList();

            // General Unicode ranges.
            ranges.Add(s_numberBy[(byte)0]); // Basic Latin

            // For the languages, that use Latin alphabet, we can use "les European ranges".
            switch (ci.Name)
            {
                // The outer switch compares ci.Name exactly, so only names spelled as listed are
                // recognised. Every culture in this Latin-script group gets Latin-1 Supplement;
                // "fr-FR" yields Basic Latin and Latin-1 Supplement.
                case "ca":
                case "ca-ES":
                case "cs":
                case "cs-CZ":
                case "da":
                case "da-DK":
                case "de":
                case "de-DE":
                case "de-CH":
                case "de-AT":
                case "de-LU":
                case "de-LI":
                case "es":
                case "es-MX":
                case "es-ES":
                case "es-GT":
                case "es-CR":
                case "es-PA":
                case "es-DO":
                case "es-VE":
                case "es-CO":
                case "es-PE":
                case "es-AR":
                case "es-EC":
                case "es-CL":
                case "es-UY":
                case "es-PY":
                case "es-BO":
                case "es-SV":
                case "es-HN":
                case "es-NI":
                case "es-PR":
                case "fi":
                case "fi-FI":
                case "fr":
                case "fr-FR":
                case "fr-BE":
                case "fr-CA":
                case "fr-CH":
                case "fr-LU":
                case "fr-MC":
                case "hu":
                case "hu-HU":
                case "is":
                case "is-IS":
                case "it":
                case "it-IT":
                case "it-CH":
                case "nl":
                case "nl-NL":
                case "nl-BE":
                case "no":
                case "nb-NO":
                case "pl":
                case "pl-PL":
                case "pt":
                case "pt-BR":
                case "pt-PT":
                case "ro":
                case "ro-RO":
                case "hr":
                case "hr-HR":
                case "hr-BA":
                case "sk":
                case "sk-SK":
                case "sq":
                case "sq-AL":
                case "sv":
                case "sv-SE":
                case "sv-FI":
                case "sl":
                case "sl-SI":
                case "et":
                case "et-EE":
                case "lv":
                case "lv-LV":
                case "lt":
                case "lt-LT":
                case "fo":
                case "fo-FO":
                case "az-AZ-Latn":
                case "bs-BA-Latn":
                case "sr-BA-Latn":
                case "sr-SP-Latn":
                case "uz-UZ-Latn":
                case "nn-NO":
                case "sma-NO":
                case "se-SE":
                case "sma-SE":
                case "smn-FI":
                case "se-FI":
                case "sms-FI":
                case "tr":
                case "tr-TR":
                case "vi":
                case "vi-VN":
                    ranges.Add(s_numberBy[(byte)1]); // Latin-1 Supplement
                    // For the "lithuanian", "estonian", "latvian", "czech", "polish", "hungarian" and "turkish", use "Latin Extended-A".
                    switch (ci.TwoLetterISOLanguageName)
                    {
                        // This inner switch keys on the two-letter language code, so any listed
                        // regional variant of these seven languages also gets Latin Extended-A;
                        // "pl-PL" yields Basic Latin, Latin-1 Supplement and Latin Extended-A.
                        case "et":
                        case "lv":
                        case "lt":
                        case "cs":
                        case "pl":
                        case "hu":
                        case "tr":
                            ranges.Add(s_numberBy[(byte)2]);
                            // Jumps to the empty default case, which only leaves the inner switch;
                            // the outer break follows.
                            goto default;
                        default:
                            break;
                    }
                    break;
                // For the "greek", use "Basic Greek" range.
                case "el":
                // Greek gets Basic Greek, for two ranges in all.
                case "el-GR":
                    ranges.Add(s_numberBy[(byte)7]);
                    break;
                // For the cyrillic languages, use the "Cyrillic" range.
                case "az":
                // Cyrillic-script cultures get the Cyrillic block, two ranges in all; the bare
                // "az" and "uz" names belong to this group.
                case "az-AZ-Cyrl":
                case "be":
                case "be-BY":
                case "bg":
                case "bg-BG":
                case "uz":
                case "uz-UZ-Cyrl":
                case "kk":
                case "kk-KZ":
                case "ky":
                case "ky-KG":
                case "mk":
                case "mk-MK":
                case "ru":
                case "ru-RU":
                case "sr":
                case "sr-SP-Cyrl":
                case "sr-BA-Cyrl":
                case "tt":
                case "tt-RU":
                case "uk":
                case "uk-UA":
                    ranges.Add(s_numberBy[(byte)8]);
                    break;
                // For the "armenian", use "Armenian" range.
                case "hy":
                // Armenian gets the Armenian block, two ranges in all.
                case "hy-AM":
                    ranges.Add(s_numberBy[(byte)10]);
                    break;
                // For the "hebrew", use "Basic Hebrew" range.
                case "he":
                // Hebrew gets Basic Hebrew, two ranges in all.
                case "he-IL":
                    ranges.Add(s_numberBy[(byte)11]);
                    break;
                // For the arabic languages, use "Basic Arabic", "Arabic Presentation Forms-A", "Arabic Presentation Forms-B" ranges.
                case "ar":
                // Arabic-script cultures get Basic Arabic plus both presentation-form blocks, four
                // ranges in all.
                case "ar-SA":
                case "ar-IQ":
                case "ar-EG":
                case "ar-LY":
                case "ar-DZ":
                case "ar-MA":
                case "ar-TN":
                case "ar-OM":
                case "ar-YE":
                case "ar-SY":
                case "ar-JO":
                case "ar-LB":
                case "ar-KW":
                case "ar-AE":
                case "ar-BH":
                case "ar-QA":
                case "fa":
                case "fa-IR":
                case "ur":
                case "ur-PK":
                case "syr":
                case "syr-SY":
                    ranges.Add(s_numberBy[(byte)12]);
                    ranges.Add(s_numberBy[(byte)116]);
                    ranges.Add(s_numberBy[(byte)120]);
                    // Only a culture whose TwoLetterISOLanguageName is "syr" adds the Syriac
                    // block, giving five ranges for "syr-SY".
                    if (ci.TwoLetterISOLanguageName == "syr")
                        ranges.Add(s_numberBy[(byte)13]);
                    break;
                // For the "mongolian", use "Cyrillic" and "Mongolian" ranges.
                case "mn":
                case "mn-MN":
                    // Mongolian gets both the Cyrillic and the Mongolian blocks, three ranges in
                    // all.
                    ranges.Add(s_numberBy[(byte)8]);
                    ranges.Add(s_numberBy[(byte)40]);
                    break;
                // For the "georgian", use "Basic Georgian" range.
                case "ka":
                case "ka-GE":
                    // Georgian gets Basic Georgian, two ranges in all.
                    ranges.Add(s_numberBy[(byte)31]);
                    break;
                // For the chineese languages, use large list of ranges.
                case "zh":
                case "zh-CHT":
                case "zh-TW":
                case "zh-CN":
                case "zh-HK":
                case "zh-SG":
                case "zh-MO":
                    // Chinese cultures get eight CJK blocks, nine ranges with Basic Latin.
                    ranges.Add(s_numberBy[(byte)85]); // CJK Radicals Supplement
                    ranges.Add(s_numberBy[(byte)88]); // Ideographic Description
                    ranges.Add(s_numberBy[(byte)89]); // CJK Symbols and Punctuation
                    ranges.Add(s_numberBy[(byte)94]); // CJK Miscellaneous
                    ranges.Add(s_numberBy[(byte)96]); // CJK Strokes
                    ranges.Add(s_numberBy[(byte)98]); // Enclosed CJK Letters and Months
                    ranges.Add(s_numberBy[(byte)99]); // CJK Compatibility
                    ranges.Add(s_numberBy[(byte)102]); // CJK Unified Ideographs
                    break;
                // For the japaneese languages, use large list of ranges.
                case "ja":
                // Japanese gets ten blocks, among them the kana blocks, for eleven ranges with
                // Basic Latin.
                case "ja-JP":
                    // Like the Chinese and Korean lists, this one has the CJK Unified Ideographs
                    // block.
                    ranges.Add(s_numberBy[(byte)90]); // Hiragana
                    ranges.Add(s_numberBy[(byte)91]); // Katakana
                    ranges.Add(s_numberBy[(byte)92]); // Bopomofo
                    ranges.Add(s_numberBy[(byte)97]); // Katakana Phonetic Extensions
                    ranges.Add(s_numberBy[(byte)102]); // CJK Unified Ideographs
                    ranges.Add(s_numberBy[(byte)89]); // CJK Symbols and Punctuation
                    ranges.Add(s_numberBy[(byte)94]); // CJK Miscellaneous
                    ranges.Add(s_numberBy[(byte)96]); // CJK Strokes
                    ranges.Add(s_numberBy[(byte)98]); // Enclosed CJK Letters and Months
                    ranges.Add(s_numberBy[(byte)99]); // CJK Compatibility
                    break;
                // For the korean languages, use large list of ranges.
                case "ko":
                // Korean gets eleven blocks, twelve ranges with Basic Latin.
                case "ko-KR":
                    // Unlike the Chinese list, this one also has Extension A, Hangul Syllables and
                    // Hangul Jamo.
                    ranges.Add(s_numberBy[(byte)110]); // Hangul Syllables
                    ranges.Add(s_numberBy[(byte)32]); // Hangul Jamo
                    ranges.Add(s_numberBy[(byte)85]); // CJK Radicals Supplement
                    ranges.Add(s_numberBy[(byte)88]); // Ideographic Description
                    ranges.Add(s_numberBy[(byte)89]); // CJK Symbols and Punctuation
                    ranges.Add(s_numberBy[(byte)94]); // CJK Miscellaneous
                    ranges.Add(s_numberBy[(byte)96]); // CJK Strokes
                    ranges.Add(s_numberBy[(byte)98]); // Enclosed CJK Letters and Months
                    ranges.Add(s_numberBy[(byte)99]); // CJK Compatibility
                    ranges.Add(s_numberBy[(byte)100]); // CJK Unified Ideograph Extension A
                    ranges.Add(s_numberBy[(byte)102]); // CJK Unified Ideographs
                    break;
                // For the tamilian languages, use "Tamil" range.
                case "ta":
                // Each group from here down to Thaana adds exactly one script block after Basic
                // Latin.
                case "ta-IN":
                    ranges.Add(s_numberBy[(byte)22]);
                    break;
                // For the telugu, use "Telugu" range.
                case "te":
                case "te-IN":
                    ranges.Add(s_numberBy[(byte)23]);
                    break;
                // For kannada, use "Kannada" range.
                case "kn":
                case "kn-IN":
                    ranges.Add(s_numberBy[(byte)24]);
                    break;
                // For the "thai", use "Thai" range.
                case "th":
                case "th-TH":
                    ranges.Add(s_numberBy[(byte)27]);
                    break;
                // For the malay languages, use "Malayalam" range.
                case "ms":
                case "ms-MY":
                case "ms-BN":
                    ranges.Add(s_numberBy[(byte)25]);
                    break;
                // For hindi, marathi, sanskrit and konkani, use "Devanagari" range.
                case "hi":
                // Hindi, Marathi, Sanskrit and Konkani cultures share one block, so all of them
                // return the same two ranges.
                case "hi-IN":
                case "mr":
                case "mr-IN":
                case "sa":
                case "sa-IN":
                case "kok":
                case "kok-IN":
                    ranges.Add(s_numberBy[(byte)17]);
                    break;
                // For punjabi, use "Gurmukhi" range.
                case "pa":
                case "pa-IN":
                    ranges.Add(s_numberBy[(byte)19]);
                    break;
                // For gujarati, use "Gujarati" range.
                case "gu":
                case "gu-IN":
                    ranges.Add(s_numberBy[(byte)20]);
                    break;
                // For divehi, use "Thaana" range.
                case "div":
                case "div-MV":
                    ranges.Add(s_numberBy[(byte)15]);
                    break;
                // For these languages, the "Basic Latin" range is enough.
                case "eu":
                case "eu-ES":
                case "af":
                case "af-ZA":
                case "sw":
                case "sw-KE":
                case "gl":
                case "gl-ES":
                case "id":
                case "id-ID":
                case "zu-ZA":
                case "xh-ZA":
                case "tn-ZA":
                case "quz-PE":
                case "cy-GB":
                case "mi-NZ":
                case "quz-EC":
                case "ns-ZA":
                case "quz-BO":
                case "mt-MT":
                case "en":
                case "en-US":
                case "en-GB":
                case "en-AU":
                case "en-CA":
                case "en-NZ":
                case "en-ZA":
                case "en-IE":
                case "en-JM":
                case "en-CB":
                case "en-BZ":
                case "en-TT":
                case "en-ZW":
                case "en-PH":
                    break;
                default:
                    // Any other name, such as "en-IN" or the invariant culture's empty name,
                    // raises ArgumentException instead of returning Basic Latin alone.
                    throw new ArgumentException("Not support culture.");

            }

            // Copies the list into a typed UnicodeRange array, so callers receive an array rather
            // than the ArrayList.
            return (UnicodeRange[])ranges.ToArray(typeof(UnicodeRange));
        }
    }

    #endregion
}
