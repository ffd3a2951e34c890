using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Text;
using C1.FenleVel.Localization;

namespace C1.FenleVel
{
    /// <summary>
    /// Specifies number(s) of page(s) to process.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OutputRange : System.Collections.IEnumerable, ICloneable
    {
        /// <summary>
        /// Delegates let ParseString accept other digit sets and number formats than plain decimal.
        /// </summary>
        internal delegate bool IsNumericDelegate(char c);
        internal delegate int StringToNumberDelegate(string s);

        /// <summary>
        /// Represents a dash. A constant defined to indicate
        /// that the previous number is rule for an interval between
        /// that previous number and the next number,
        /// one negative number cannot be followed by other negative numbers.
        /// Negative number must be preceded by at least one positive number.
        /// Ex. pageNumbers = [1 3 6 9 -1 12 13] - [1,3,6,7,8,9,10,11,12,13];
        ///     Negative items not affect normalized string representation, so
        ///     [1 3 6 7 8 9 10 11 12 13] ~ [1 3 6 9 -1 12 13].
        /// </summary>
        public const int Dash = -1;

        /// <summary>
        /// Represents NoPage value. No real page has number 0.
        /// </summary>
        public const int NoPage = 0;

        // Cached "all pages" object
        static readonly OutputRange s_All;
        
        // Where all data is stored
        OutputRangeTypeEnum _type;
        /// <summary>
        /// Normalized page list: numbers with Dash entries between interval ends; a trailing Dash
        /// means up to MaxPageNumber.
        /// </summary>
        int[] _pageNumbers;
        /// <summary>
        /// When set, enumeration runs from the last page back to the first.
        /// </summary>
        bool _inverted;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputRange"/> class for the "all pages" range.
        /// </summary>
        public OutputRange()
        {
            _type = OutputRangeTypeEnum.All;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputRange"/> class for the "all pages" range.
        /// </summary>
        /// <param name="maxPageNumber">The max page number.</param>
        public OutputRange(int maxPageNumber)
        {
            _type = OutputRangeTypeEnum.All;
            _maxPageNumber = maxPageNumber;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputRange"/> class for the given page range.
        /// </summary>
        /// <param name="fromPage">From.</param>
        /// <param name="toPage">To.</param>
        public OutputRange(int fromPage, int toPage)
        {
            if (fromPage == toPage)
            {
                _type = OutputRangeTypeEnum.PageList;
                _pageNumbers = new int[] { fromPage };
            }
            else
            {
                _type = OutputRangeTypeEnum.PageRange;
                _pageNumbers = new int[] { fromPage, Dash, toPage };
                // Dropping the Dash leaves {n, n+1}, which still lists exactly both pages.
                _normalizePageNumbers();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputRange"/> class for the given page numbers.
        /// </summary>
        /// <param name="pageNumbers">The page numbers.</param>
        public OutputRange(int[] pageNumbers)
        {
            if (pageNumbers == null)
                throw new System.ArgumentNullException();
            _type = OutputRangeTypeEnum.PageList;
            // The caller's array is stored and normalized in place, so later changes to it show up
            // here.
            _pageNumbers = (int[])pageNumbers;
            _normalizePageNumbers();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputRange"/> class for the given
        /// page numbers string representation.
        /// </summary>
        /// <param name="pages">The pages.</param>
        public OutputRange(string pages)
        {
            _type = OutputRangeTypeEnum.PageList;
            _pageNumbers = ParseString(pages);
            // ParseString returns null for empty or malformed text, such as two dashes in one
            // item.
            if (_pageNumbers == null)
                throw new Exception(string.Format(Strings.InvalidString, pages, typeof(OutputRange).Name));
            _normalizePageNumbers();
        }

        /// <summary>
        /// Assigns the value of the given <see cref="OutputRange"/> instance to this instance.
        /// </summary>
        /// <param name="source">The <see cref="OutputRange"/> instance to copy the value.</param>
        public void AssignFrom(OutputRange source)
        {
            _type = source._type;
            if (source._pageNumbers == null)
                _pageNumbers = null;
            else
                _pageNumbers = (int[])source._pageNumbers.Clone();
            _maxPageNumber = source._maxPageNumber;
            _inverted = source._inverted;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A copy of this instance.</returns>
        public OutputRange Clone()
        {
            OutputRange clone = new OutputRange();
            clone.AssignFrom(this);
            return clone;
        }

        /// <summary>
        /// Returns the <see cref="OutputRange.PageNumbers">PageNumbers</see> string representation.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            switch (_type)
            {
                case OutputRangeTypeEnum.All:
                    return Strings.OutputRange.AllPages;
                case OutputRangeTypeEnum.PageList:
                case OutputRangeTypeEnum.PageRange:
                    if (_pageNumbers == null || _pageNumbers.Length == 0)
                        return Strings.OutputRange.NoPages;
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < _pageNumbers.Length; i++)
                    {
                        if (_pageNumbers[i] == Dash)
                        {
                            sb.Append('-');
                            // Dash consumes the next element too; a trailing Dash prints as
                            // "-...".
                            if (++i == _pageNumbers.Length)
                            {
                                // Show an end of interval if last page number is Dash.
                                sb.Append("...");
                                break;
                            }
                        }
                        else if (i > 0) sb.Append(',');
                        sb.Append(NumberToString(_pageNumbers[i]));
                    }
                    return sb.ToString();
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Gets the page number of the first page to process.
        /// </summary>
        /// <returns>The first page number.</returns>
        public int GetFirstPage()
        {
            switch (_type)
            {
                case OutputRangeTypeEnum.All:
                    // Inverted "all pages" starts at MaxPageNumber, which is Int32.MaxValue unless
                    // set.
                    if (_inverted)
                        return _maxPageNumber;
                    else
                        return _maxPageNumber <= 0 ? NoPage : 1;
                case OutputRangeTypeEnum.PageList:
                case OutputRangeTypeEnum.PageRange:
                    return _inverted ? _findLastPage() : _findFirstPage();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Gets the next page number.
        /// </summary>
        /// <param name="pageNumber">Current page number.</param>
        /// <returns>Next (subsequent) page number</returns>
        public int GetNextPage(int pageNumber)
        {
            int cookie = 0;
            return GetNextPage(pageNumber, ref cookie);
        }

        /// <summary>
        /// Gets the next page number using the <paramref name="cookie"/> 
        /// of the previous call.
        /// </summary>
        /// <param name="pageNumber">Current page number.</param>
        /// <param name="cookie">Search position kept between calls.</param>
        /// <returns>Next page number for current <paramref name="pageNumber"/>.</returns>
        public int GetNextPage(int pageNumber, ref int cookie)
        {
            switch (_type)
            {
                case OutputRangeTypeEnum.All:
                    // Pages run up to MaxPageNumber and then end with NoPage.
                    if (!_inverted)
                        return (++pageNumber) <= _maxPageNumber ? pageNumber : NoPage;
                    else
                        return (--pageNumber) >= 1 ? pageNumber : NoPage;
                case OutputRangeTypeEnum.PageList:
                case OutputRangeTypeEnum.PageRange:
                    int prev, next;
                    // The cookie carries the search position so successive calls do not rescan
                    // from the start.
                    if (_findSequentialPages(pageNumber, ref cookie, out prev, out next))
                        return _inverted ? prev : next;
                    else
                        return NoPage;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Determines whether the <see cref="OutputRange"/> contains the given
        /// <paramref name="pageNumber"/>.
        /// </summary>
        /// <param name="pageNumber">The page number to check.</param>
        /// <returns>
        ///   <c>true</c> if the <see cref="OutputRange"/> contains the given pageNumber; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(int pageNumber)
        {
            if (pageNumber <= 0)
                return false;
            switch (_type)
            {
                case OutputRangeTypeEnum.All:
                    return pageNumber <= _maxPageNumber;
                case OutputRangeTypeEnum.PageList:
                case OutputRangeTypeEnum.PageRange:
                    // A page inside an interval still counts only when it is not above
                    // MaxPageNumber.
                    if (_pageNumbers.Length == 0) return false;
                    for (int i = 0; i < _pageNumbers.Length; i++)
                    {
                        if (_pageNumbers[i] == pageNumber) return true;
                        if (_pageNumbers[i] == Dash)
                        {
                            int fromInterval, toInterval;
                            fromInterval = i > 0 ? _pageNumbers[i - 1] : 1;
                            // A Dash at the end means the interval runs to MaxPageNumber.
                            toInterval = i + 1 < _pageNumbers.Length ? _pageNumbers[i + 1] : _maxPageNumber;
                            if (pageNumber >= Math.Min(fromInterval, toInterval) &&
                                pageNumber <= Math.Max(fromInterval, toInterval))
                                return pageNumber <= _maxPageNumber;
                            i++; // skip interval (needless to check - see ParseString)
                        }
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Enumerates pages specified by this <see cref="OutputRange"/>.
        /// </summary>
        /// <returns>Enumerator that enumerates all pages specified by this
        /// OutputRange.</returns>
        public IEnumerator GetEnumerator()
        {
            return new OutputRange.Enumerator(this);
        }

        /// <summary>
        /// Enumerates pages of an <see cref="OutputRange"/>.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private OutputRange _range;

            /// <summary>
            /// NoPage in _current means enumeration has not started, so MoveNext fetches the first
            /// page.
            /// </summary>
            private int _current;
            /// <summary>
            /// Cookie passed between GetNextPage calls.
            /// </summary>
            private int _interval;

            /// <summary>
            /// Creates an enumerator for the given range.
            /// </summary>
            /// <param name="range">The range to enumerate.</param>
            public Enumerator(OutputRange range)
            {
                _range = range;
            }

            #region IEnumerator members
            /// <summary>
            /// Gets the current page number.
            /// </summary>
            public object Current
            {
                get
                {
                    if (_range == null || _current < 1)
                        throw new InvalidOperationException();
                    return _current;
                }
            }

            /// <summary>
            /// Resets the enumerator.
            /// </summary>
            public void Reset()
            {
                _current = NoPage;
                _interval = NoPage;
            }

            /// <summary>
            /// Moves to the next page.
            /// </summary>
            /// <returns>true if there is a next page; otherwise, false.</returns>
            public bool MoveNext()
            {
                // Iteration starts at the first page; after the last page MoveNext returns false
                // and resets to NoPage, so the enumerator restarts.
                if (_current == NoPage)
                    _current = _range.GetFirstPage();
                else
                    _current = _range.GetNextPage(_current, ref _interval);
                return _current != NoPage;
            }
            #endregion
        }

        /// <summary>
        /// Indicates whether the <see cref="OutputRange"/> is in inverted mode when
        /// enumerating <see cref="PageNumbers"/>.
        /// </summary>
        public bool Inverted
        {
            get { return _inverted; }
            set { _inverted = value; }
        }

        /// <summary>
        /// Int32.MaxValue means unlimited.
        /// </summary>
        int _maxPageNumber = Int32.MaxValue;

        /// <summary>
        /// Gets/sets MaxPageNumber
        /// </summary>
        public int MaxPageNumber
        {
            get { return _maxPageNumber; }
            set { _maxPageNumber = value; }
        }

        /// <summary>
        /// Gets the type of the output range.
        /// </summary>
        public OutputRangeTypeEnum Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Gets the <see cref="OutputRange.PageNumbers">PageNumbers</see> list.
        /// </summary>
        public int[] PageNumbers
        {
            // A copy is returned, so callers cannot change the range; throws when the range is
            // "all pages", which has no list.
            get { return (int[])_pageNumbers.Clone(); }
        }

        /// <summary>
        /// Returns count of specified pages,
        /// Int32.MaxValue if MaxPageNumber is not limited.
        /// </summary>
        public int PageCount
        {
            get
            {
                // With no limit the count is Int32.MaxValue instead of enumerating without end.
                if (MaxPageNumber == Int32.MaxValue) return MaxPageNumber;
                int pageCount = 0;
                foreach (int pageNumber in this)
                    pageCount++;
                return pageCount;
            }
        }

        /// <summary>
        /// Gets the from page number.
        /// </summary>
        public int FromPage
        {
            get
            {
                if (_type != OutputRangeTypeEnum.PageRange)
                    throw new ArgumentException();
                return _pageNumbers[0];
            }
        }

        /// <summary>
        /// Gets the to page number.
        /// </summary>
        public int ToPage
        {
            get
            {
                if (_type != OutputRangeTypeEnum.PageRange)
                    throw new ArgumentException();
                // Normalizing may have removed the Dash between consecutive pages, leaving the end
                // at index 1.
                return (_pageNumbers[1] != Dash) ? _pageNumbers[1] : _pageNumbers[2];
            }
        }

        /// <summary>
        /// Cached "all pages" instance.
        /// </summary>
        public static OutputRange All
        {
            get { return s_All; }
        }

        static OutputRange()
        {
            s_All = new OutputRange();
        }

        // removes "dashes" between equal or sequential numbers.
        void _normalizePageNumbers()
        {
            int cnt = 0;
            // Only inner Dash entries are checked; a leading or trailing Dash stays. E.g. [3 -1 4]
            // becomes [3 4], [5 -1 4] becomes [5 4].
            for (int i = 1; i < _pageNumbers.Length - 1; i++)
            {
                if (_pageNumbers[i] == Dash)
                {
                    if (_pageNumbers[i - 1] + 1 == _pageNumbers[i + 1] ||
                        _pageNumbers[i - 1] - 1 == _pageNumbers[i + 1])
                    {
                        // NoPage is a marker for removal; no real page uses 0.
                        _pageNumbers[i] = NoPage;
                        cnt++;
                    }
                }
            }
            if (cnt > 0)
            {
                int[] oldArr = _pageNumbers;
                int[] newArr = new int[oldArr.Length - cnt];
                int j = 0;
                foreach (int n in oldArr)
                    if (n != NoPage) newArr[j++] = n;
                _pageNumbers = newArr;
            }
        }

        bool _findSequentialPages(int pageNo, ref int cookie, out int prev, out int next)
        {
            prev = next = NoPage;
            int i, fromInterval, toInterval;
            for (i = cookie; i < _pageNumbers.Length; i++)
            {
                if (_pageNumbers[i] == pageNo)
                {
                    if (i == 0) prev = NoPage;
                    else if (_pageNumbers[i - 1] != Dash) prev = _pageNumbers[i - 1];
                    else if (i == 1) prev = pageNo > 1 ? pageNo - 1 : NoPage;
                    else if (_pageNumbers[i - 2] < pageNo) prev = pageNo - 1;
                    else if (_pageNumbers[i - 2] > pageNo) prev = pageNo + 1;

                    if (i == _pageNumbers.Length - 1) next = NoPage;
                    else if (_pageNumbers[i + 1] != Dash) next = _pageNumbers[i + 1];
                    else if (i == _pageNumbers.Length - 2) next = pageNo < _maxPageNumber ? pageNo + 1 : NoPage;
                    else if (_pageNumbers[i + 2] > pageNo) next = pageNo + 1;
                    else if (_pageNumbers[i + 2] < pageNo) next = pageNo - 1;

                    // The cookie moves past this entry in the current direction.
                    cookie = i + (_inverted ? -1 : 1);
                    return true;
                }
                if (_pageNumbers[i] == Dash)
                {
                    fromInterval = i == 0 ? 1 : _pageNumbers[i - 1];
                    toInterval = i == _pageNumbers.Length - 1 ? _maxPageNumber : _pageNumbers[i + 1];
                    // Interval ends are excluded here; they match as explicit entries on their own
                    // index.
                    if (pageNo > Math.Min(fromInterval, toInterval) &&
                        pageNo < Math.Max(fromInterval, toInterval))
                    {
                        if (fromInterval < pageNo) prev = pageNo - 1;
                        else if (fromInterval > pageNo) prev = pageNo + 1;

                        if (toInterval > pageNo) next = pageNo + 1;
                        else if (toInterval < pageNo) next = pageNo - 1;

                        cookie = i;
                        // On reaching the interval end the cookie moves to the end entry so the
                        // next call finds it exactly.
                        if (!_inverted && next == toInterval) cookie++;
                        else if (_inverted && prev == fromInterval) cookie--;
                        return true;
                    }
                }
            }
            // Not found: the cookie points past the end so later calls fail at once.
            cookie = _pageNumbers.Length;
            return false;
        }

        int _findFirstPage()
        {
            // A leading Dash means the range starts at page 1.
            return _pageNumbers[0] != Dash ? _pageNumbers[0] : 1;
        }

        int _findLastPage()
        {
            return _pageNumbers[_pageNumbers.Length - 1] != Dash ?
                _pageNumbers[_pageNumbers.Length - 1] : _maxPageNumber;
        }

        static bool IsNumeric(char c)
        {
            return c >= '0' && c <= '9';
        }

        static int StringToNumber(string s)
        {
            return Int32.Parse(s);
        }

        // may be overridden in descendant classes to allow
        // more complex output range strings
        internal virtual string NumberToString(int n)
        {
            return n.ToString();
        }

        internal static int[] ParseString(string s)
        {
            return ParseString(s, IsNumeric, StringToNumber);
        }

        internal static int[] ParseString(string s,
                IsNumericDelegate isNumeric,
                StringToNumberDelegate stringToNumber)
        {
            s = s.Trim();
            if (s.Length == 0) return null;
            System.Collections.ArrayList pagesArray = new System.Collections.ArrayList();
            // Dash in these locals means "not set yet".
            int fromPageInInterval = Dash;
            int toPageInInterval = Dash;
            for (int i = 0; i < s.Length;)
            {
                if (s[i] == '-')
                {
                    // Only one dash per comma-separated item.
                    if (fromPageInInterval != Dash) return null;
                    // A dash with no number before it starts at page 1, as in "-5".
                    fromPageInInterval = toPageInInterval == Dash ? 1 : toPageInInterval;
                    toPageInInterval = Dash;
                    i++;
                    continue;
                }
                if (s[i] == ',')
                {
                    // An open-ended item like "7-" stores Int32.MaxValue as its end; "5-5"
                    // collapses to the single page.
                    if (fromPageInInterval != Dash && fromPageInInterval != toPageInInterval)
                    {
                        pagesArray.Add(fromPageInInterval);
                        pagesArray.Add(Dash);
                        pagesArray.Add(toPageInInterval == Dash ? Int32.MaxValue : toPageInInterval);
                    }
                    else if (toPageInInterval != Dash)
                    {
                        pagesArray.Add(toPageInInterval);
                    }
                    else return null;
                    fromPageInInterval = Dash;
                    toPageInInterval = Dash;
                    i++;
                    continue;
                }
                if (isNumeric(s[i]))
                {
                    int from = i;
                    while (i < s.Length && isNumeric(s[i]))
                        i++;
                    // Digits overflowing Int32 make Int32.Parse throw rather than return null.
                    toPageInInterval = stringToNumber(s.Substring(from, i - from));
                    continue;
                }
                if (s[i] == ' ')
                {
                    i++;
                    continue;
                }
                // string has invalid character => object cannot be created
                return null;
            }
            // The last item has no trailing comma, so it is flushed here with the same rules.
            if (fromPageInInterval != Dash && fromPageInInterval != toPageInInterval)
            {
                pagesArray.Add(fromPageInInterval);
                pagesArray.Add(Dash);
                pagesArray.Add(toPageInInterval == Dash ? Int32.MaxValue : toPageInInterval);
            }
            else if (toPageInInterval != Dash)
            {
                pagesArray.Add(toPageInInterval);
            }
            else return null;

            return (int[])pagesArray.ToArray(typeof(int));
        }

        /// <summary>
        /// Packs ascending runs into interval form; e.g. [1 2 3 7] becomes [1 -1 3 7], while a run
        /// of two stays as two numbers.
        /// </summary>
        internal static int[] PackNumbers(int[] numbers)
        {
            List<int> arrayNumbers = new List<int>();
            for (int i = 0; i < numbers.Length; )
            {
                arrayNumbers.Add(numbers[i]);
                int first = numbers[i];
                int last = first;
                do
                {
                    i++; last++;
                } while (i < numbers.Length && numbers[i] == last);
                if (first < last - 1)
                {
                    arrayNumbers.Add(Dash);
                    arrayNumbers.Add(last - 1);
                }
            }
            return arrayNumbers.ToArray();
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
