/*
 * Writes a report into an Excel workbook by mapping each rendered field's position onto a grid of
 * sheet cells. StartReport creates or loads the book, picks the target sheet and sets column
 * widths from the left and right edges of every field. RenderField is then called once per field:
 * it finds the nearest row and column, writes the value with a cached style and records fields
 * wider than their column. EndReport merges those wide cells, saves to the file name or the
 * stream, and clears the book. Row placement relies on _lastY and _lastRow carried over from the
 * previous RenderField call, and Dispose simply calls EndReport.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using C1.C1Excel;
using C1.FenleVel;
using System.Globalization;

namespace C1.TalleRen
{
    /// <summary>
    /// Exports a report to Excel XLS format.
    /// </summary>
    public class XlsFilter : ExportFilter
    {
        #region ** constructor

        /// <summary>
        /// Creates a new instance of the <see cref="XlsFilter"/> export filter class.
        /// </summary>
        /// <param name="fileName">The file name for the new .XLS file.</param>
        public XlsFilter(string fileName)
        {
            // The file is written in EndReport. If it already exists and SheetName is set,
            // StartReport first loads it, so the exported sheet is added to that workbook.
            _fileName = fileName;
            _shading = true;
            _images = true;
        }
        /// <summary>
        /// Creates a new instance of the <see cref="XlsFilter"/> export filter class.
        /// </summary>
        /// <param name="stream">The Stream object for the new .XLS file.</param>
        public XlsFilter(Stream stream)
        {
            // Output goes to this stream in EndReport, and only when no file name is set; this
            // class never closes the stream.
            _stream = stream;
            _shading = true;
            _images = true;
        }
        #endregion

        #region ** object model

        /// <summary>
        /// Gets or sets the name of the sheet to export report to.
        /// </summary>
        public string SheetName
        {
            get { return _sheetName; }
            set { _sheetName = value; }
        }

        /// <summary>
        /// Gets or sets a value determining whether colors and shading are to be exported 
        /// (<b>True</b>, default), or plain formatting should be used instead (<b>False</b>).
        /// </summary>
        public bool Shading
        {
            get { return _shading; }
            set { _shading = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether images are to be exported 
        /// (<b>True</b>, default), or plain formatting should be used instead (<b>False</b>).
        /// </summary>
        public bool Images
        {
            get { return _images; }
            set { _images = value; }
        }

        /// <summary>
        /// Gets or sets a value determining whether upper rows with page header should be freezed.
        /// </summary>
        public bool FreezePageHeader
        {
            // The number of frozen rows is set in RenderField, from the rows that header fields
            // land on.
            get { return _freezePageHeader; }
            set { _freezePageHeader = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the report is saved in the OpenXml (.XLSX) format.
        /// </summary>
        public bool OpenXml
        {
            // Read only when saving, so it can be changed at any point before EndReport.
            get { return _openXml; }
            set { _openXml = value; }
        }
        #endregion

        #region ** ExportFilter implementation

        /// <summary>
        /// Starts the export steam.
        /// </summary>
        /// <param name="report">The Report to begin export.</param>
        public override void StartReport(TalleRen report)
        {
            _disposed = true;
            _ownerReport = report;
            //
            Layout l = report.Layout;
            // These margins are subtracted from every field rectangle in RenderField, so sheet
            // coordinates start at the printable area; the cast drops any fraction.
            _marginLeft = (int)l.MarginLeft;
            _marginTop = (int)l.MarginTop;
            // The style cache and the pending merges start empty for each export.
            _styles = new Hashtable();
            _mergeCells = new Hashtable();
            //
            _book = new C1XLBook();
            // A new book starts with one sheet, which is used unless an existing file is extended
            // below.
            _sheet = _book.Sheets[0];
            //
            if (_sheetName != null && _sheetName.Length > 0 &&
                _fileName != null && File.Exists(_fileName))
            {
                // Any failure while loading the existing file or adding the sheet is passed on to
                // the caller. The book is cleared first, so EndReport does not overwrite the file.
                try
                {
                    // Extending an existing workbook needs both a sheet name and an existing file.
                    // A sheet with the same name is replaced by a new, empty one, and the
                    // workbook's other sheets are kept and saved back in EndReport.
                    _book.Load(_fileName);
                    if (_book.Sheets.Contains(_sheetName))
                        _book.Sheets.Remove(_sheetName);
                    _sheet = _book.Sheets.Add();
                } catch { _book = null; _sheet = null; throw; }

            }
            if (_sheetName != null && _sheetName.Length > 0)
                _sheet.Name = _sheetName;
            // Makes the exported sheet the active one when the workbook is opened.
            _book.Sheets.SelectedIndex = _book.Sheets.IndexOf(_sheet);
            //
            CreateColumns();
         }

        /// <summary>
        /// Indicates whether filter renders paged or continuous output.
        /// </summary>
        /// <returns>True for page output (not-continuous).</returns>
        public override bool IsPaged()
        {
            return false;
        }

        /// <summary>
        /// Expects a bitmap surface for field rendering.
        /// </summary>
        /// <returns>False.</returns>
        public override bool UsesImages()
        {
            return false;
        }

        /// <summary>
        /// Renders a report field.
        /// </summary>
        /// <param name="field">The Field to render.</param>
        /// <param name="rc">The Rectangle to render field in.</param>
        /// <param name="text">The field text to render. May differ from <see cref="Field.Text"/> due to RTF conversion, for example.</param>
        /// <param name="img">The field image to render either in text of alone (or null to render in text).</param>
        public override void RenderField(Field field, Rectangle rc, string text, System.Drawing.Image img)
        {
            // Images are dropped when image export is off or the field hides its picture. The
            // field then falls through to its value.
            if (!this.Images || field.PictureScale == PictureScaleEnum.Hide)
                img = null;
            // Nothing is written when there is no image and both the passed text and the field's
            // own text are empty.
            if (img == null)
                if (text == null || text.Length == 0)
                    if (field.Text == null || field.Text.Length == 0)
                        return;
            // Text containing this marker string is skipped entirely, so such fields produce no
            // cell.
            if (text != null && text.IndexOf("#\x0008Pages\x0008#") > -1)
                return;
            //
            rc.X -= _marginLeft;
            rc.Y -= _marginTop;
            // GetNearestRow updates the shared _lastY and _lastRow as a side effect, so it must be
            // called once per rendered field.
            int idxRow = GetNearestRow(field, rc.Y);
            int idxCol = GetNearestColumn(field, rc.X);
            // Fields that map to the same cell never overwrite each other. The later field moves
            // down to the first empty row in that column, and _lastRow follows it, so the next
            // field within 40 units of _lastY lands on that row too.
            while (_sheet[idxRow, idxCol].Value != null)
            {
                idxRow++;
                _lastRow = idxRow;
            }
            // fields and subreport
            object o = null;
            string sRtf = null;
            if (img != null)
            {
                // A picture becomes a shape sized to the field rectangle and is stored as the cell
                // value.
                o = BuildPictureShape(img, field, rc.Size);
            }
            else
            {
                // The cell value comes from field.Value, not from the text argument; text is used
                // here only for the empty and marker checks.
                o = field.Value;
                // most of this section is for text rendering
                // convert newlines
                sRtf = o as string;
                if (sRtf != null && sRtf.IndexOf("\r\n") > -1)
                {
                    // Windows line breaks become single line feeds, which Excel uses for breaks
                    // inside a cell.
                    o = sRtf.Replace("\r\n", "\n");
                }
                if (field.RTF && sRtf != null)
                {
                    // RTF markup is reduced to plain text. sRtf keeps that text, so the multi-line
                    // check further down sees the converted result.
                    sRtf = RtfUtil.RtfToPlainText(sRtf);
                    o = sRtf.Replace("\r\n", "\n");
                }
                // A string becomes a number only when the field's format contains '0' or '#'. For
                // example, "1,234.50" with format "#,##0.00" parses to 1234.5 under an en-US
                // culture, so Excel applies the numeric format; text that fails to parse stays a
                // string.
                if (o is string && field.Format != null && field.Format.IndexOfAny(_numberChars) > -1)
                {
                    double d;
                    if (double.TryParse((string)o, NumberStyles.Any, CultureInfo.CurrentCulture, out d))
                        o = d;
                }
            }
            XLStyle style = GetStyle(field);
            if (o is DateTime)
            {
                // A date with no format gets the current culture's short date pattern.
                // field.Format is set only long enough for GetStyle to build or fetch a style
                // keyed by that pattern, and is then set to null.
                if (style.Format == null || style.Format.Length == 0)
                {
                    field.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                    style = GetStyle(field);
                    field.Format = null;
                }
            }
            // The style here is the cached instance shared by every field with the same key, so
            // later edits to it affect all of those cells.
            XLCell cell = _sheet[idxRow, idxCol];
            cell.Style = style;
            cell.Value = o;
            if (field.LinkValue != null && field.LinkValue.Length > 0)
            {
                cell.Hyperlink = field.LinkValue;
            }
            if (o is DateTime)
            {
                if (style.Format == null || style.Format.Length == 0)
                {
                    // A style whose format is still empty after the lookup above gets the short
                    // date pattern written into the shared cached style directly.
                    style.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                }
            }
            // Row height only grows, so each row ends up as tall as its tallest field.
            if (rc.Height > _sheet.Rows[idxRow].Height)
                _sheet.Rows[idxRow].Height = rc.Height;
            // A field more than COL_TOLERANCE wider than its column is queued for merging in
            // EndReport, keyed by row in Point.X and column in Point.Y. A later field at the same
            // cell replaces the earlier rectangle. Wrap is turned off on the shared style here.
            if (rc.Width > _sheet.Columns[idxCol].Width + COL_TOLERANCE)
            {
                style.WordWrap = false;
                _mergeCells[new Point(idxRow, idxCol)] = rc;
            }
            // Multi-line text turns wrap back on so its line feeds show, even if the merge branch
            // above just turned it off.
            if (sRtf != null && sRtf.IndexOf('\n') >= 0)
            {
                style.WordWrap = true;
            }

            // && binds tighter than ||, so this matches any page-header field, or a header field
            // of a report with no parent. Each match sets the frozen count to the rows up to and
            // including its own, so the last matching field decides.
            if (_freezePageHeader && (field.Section == SectionTypeEnum.PageHeader || field.ParentReport.ParentReport == null && field.Section == SectionTypeEnum.Header))
            {
                _sheet.Rows.Frozen = idxRow+1;
            }
        }

        /// <summary>
        /// Ends the export steam.
        /// </summary>
        public override void EndReport()
        {
            // After a failed StartReport or an earlier EndReport the book is null, so calling
            // again, as Dispose does, does nothing.
            if (_book == null)
                return;
            // Merges wait until every cell has been written, because MergeCell stops at any
            // neighbouring cell that already exists.
            foreach (Point pt in _mergeCells.Keys)
                MergeCell(pt.X, pt.Y, (Rectangle)_mergeCells[pt]);
            ReportInfo ri = _ownerReport.ReportInfo;
            // The workbook author falls back to a fixed name when the report gives none.
            _book.Author = string.IsNullOrEmpty(ri.Author) ? "VelteNor TalleRen" : ri.Author;
            // The file name takes precedence over the stream. With neither set, the book is built
            // but not saved.
            if (_fileName != null)
                _book.Save(_fileName, OpenXml ? FileFormat.OpenXml : FileFormat.Biff8);
            else if (_stream != null)
                _book.Save(_stream, OpenXml ? FileFormat.OpenXml : FileFormat.Biff8);

            // A null book marks the export as finished for the check at the top of this method.
            _book = null;
            _sheet = null;
            _styles = null;
        }

        /// <summary>
        /// Called to clean up the export situation whether <see cref="ExportFilter.EndReport"/> was called or not.
        /// </summary>
        public override void Dispose()
        {
            EndReport();
        }

        #endregion

        #region ** private fields

        private TalleRen _ownerReport;
        private C1XLBook _book;
        private XLSheet _sheet;
        private int _marginLeft, _marginTop;
        /// <summary>
        /// XLStyle instances keyed by GetStyleKey, so fields with identical formatting share one
        /// style object.
        /// </summary>
        private Hashtable _styles;

        private string _fileName;
        private string _sheetName;
        private bool _shading;
        private bool _images;
        private bool _freezePageHeader;
        private bool _openXml;
        /// <summary>
        /// Maps Point(row, column) to the field rectangle that needs merging across columns.
        /// </summary>
        private Hashtable _mergeCells;
        private Stream _stream;

        /// <summary>
        /// The last y coordinate and row index placed by GetNearestRow. RenderField also advances
        /// _lastRow when it skips occupied cells.
        /// </summary>
        private double _lastY;
        private int _lastRow;

        /// <summary>
        /// Distance in layout units below which two column edges count as one. It is also the extra
        /// width a field may have over its column before it is merged.
        /// </summary>
        internal const int COL_TOLERANCE = 100;

        #endregion

        #region ** private helpers

        private XLPictureShape BuildPictureShape(System.Drawing.Image img, Field field, Size cellSize)
        {
            // Defaults are top-left alignment with clipping; these also cover any PictureAlign
            // value without a case below.
            ContentAlignment align = ContentAlignment.TopLeft;
            ImageScaling scaling = ImageScaling.Clip;
            switch (field.PictureAlign)
            {
                case PictureAlignEnum.CenterBottom:
                    align = ContentAlignment.BottomCenter;
                    break;
                case PictureAlignEnum.CenterMiddle:
                    align = ContentAlignment.MiddleCenter;
                    break;
                case PictureAlignEnum.CenterTop:
                    align = ContentAlignment.TopCenter;
                    break;
                case PictureAlignEnum.LeftBottom:
                    align = ContentAlignment.BottomLeft;
                    break;
                case PictureAlignEnum.LeftMiddle:
                    align = ContentAlignment.MiddleLeft;
                    break;
                case PictureAlignEnum.RightBottom:
                    align = ContentAlignment.BottomRight;
                    break;
                case PictureAlignEnum.RightMiddle:
                    align = ContentAlignment.MiddleRight;
                    break;
                case PictureAlignEnum.RightTop:
                    align = ContentAlignment.TopRight;
                    break;
                // Stretch and Zoom change only the scaling and keep the top-left alignment.
                case PictureAlignEnum.Stretch:
                    scaling = ImageScaling.Stretch;
                    break;
                case PictureAlignEnum.Zoom:
                    scaling = ImageScaling.Scale;
                    break;
            }
            // PictureScale is applied after alignment, so Scale or Stretch here overrides the
            // scaling chosen from PictureAlign; other values keep it.
            switch (field.PictureScale)
            {
                case PictureScaleEnum.Scale:
                    scaling = ImageScaling.Scale;
                    break;
                case PictureScaleEnum.Stretch:
                    scaling = ImageScaling.Stretch;
                    break;
            }
            return new XLPictureShape(img, cellSize, align, scaling);
        }
        private void MergeCell(int row, int col, Rectangle rc)
        {
            // Starts from the first column's width and adds columns to the right while the total
            // is narrower than the field and the next cell does not exist. For example, widths
            // 500, 400 and 600 with a 1200-wide field give totals of 500, 900 and then 1500, so
            // three columns are merged.
            int w = _sheet.Columns[col].Width;
            int cnt = 1;
            for (int c = col + 1; c < _sheet.Columns.Count; c++)
            {
                if (w >= rc.Width || _sheet.GetCell(row, c) != null)
                    break;
                cnt++;
                w += _sheet.Columns[c].Width;
            }
            // A single column needs no merge. Merged cells get wrapping so the text can use the
            // full merged width.
            if (cnt > 1)
            {
                _sheet.MergedCells.Add(row, col, 1, cnt);
                _sheet[row, col].Style.WordWrap = true;
            }
        }
        private XLStyle GetStyle(Field field)
        {
            // On a cache miss, a new style is built from the field and stored under the key.
            string key = GetStyleKey(field);
            if (_styles.Contains(key))
                return (XLStyle)_styles[key];
            XLStyle style = new XLStyle(_book);
            //
            style.Font = (Font)field.Font;
            style.ForeColor = ColorUtil.ColorToWinColor(field.ForeColor);
            // With shading on, the field's own colour is used unless it is transparent or white.
            // Otherwise the section colour is used, but only for fields of the owner report itself
            // and only if that section is not white.
            if (this.Shading)
            {
                if (!ColorUtil.IsColorTransparent(field.BackColor) && !ColorUtil.IsColorWhite(field.BackColor))
                    style.BackColor = ColorUtil.ColorToWinColor(field.BackColor);
                else
                {
                    if (_ownerReport.Fields.Contains(field) && !ColorUtil.IsColorWhite(_ownerReport.Sections[field.Section].BackColor))
                        style.BackColor = ColorUtil.ColorToWinColor(_ownerReport.Sections[field.Section].BackColor);
                }
            }

            //
            switch (field.Align)
            {
                case FieldAlignEnum.LeftTop:
                    style.AlignHorz = XLAlignHorzEnum.Left;
                    style.AlignVert = XLAlignVertEnum.Top;
                    break;
                case FieldAlignEnum.LeftMiddle:
                    style.AlignHorz = XLAlignHorzEnum.Left;
                    style.AlignVert = XLAlignVertEnum.Center;
                    break;
                case FieldAlignEnum.LeftBottom:
                    style.AlignHorz = XLAlignHorzEnum.Left;
                    style.AlignVert = XLAlignVertEnum.Bottom;
                    break;
                case FieldAlignEnum.RightTop:
                    style.AlignHorz = XLAlignHorzEnum.Right;
                    style.AlignVert = XLAlignVertEnum.Top;
                    break;
                case FieldAlignEnum.RightMiddle:
                    style.AlignHorz = XLAlignHorzEnum.Right;
                    style.AlignVert = XLAlignVertEnum.Center;
                    break;
                case FieldAlignEnum.RightBottom:
                    style.AlignHorz = XLAlignHorzEnum.Right;
                    style.AlignVert = XLAlignVertEnum.Bottom;
                    break;
                case FieldAlignEnum.CenterTop:
                    style.AlignHorz = XLAlignHorzEnum.Center;
                    style.AlignVert = XLAlignVertEnum.Top;
                    break;
                case FieldAlignEnum.CenterMiddle:
                    style.AlignHorz = XLAlignHorzEnum.Center;
                    style.AlignVert = XLAlignVertEnum.Center;
                    break;
                case FieldAlignEnum.CenterBottom:
                    style.AlignHorz = XLAlignHorzEnum.Center;
                    style.AlignVert = XLAlignVertEnum.Bottom;
                    break;
                case FieldAlignEnum.JustTop:
                    style.AlignHorz = XLAlignHorzEnum.Justify;
                    style.AlignVert = XLAlignVertEnum.Top;
                    break;
                case FieldAlignEnum.JustMiddle:
                    style.AlignHorz = XLAlignHorzEnum.Justify;
                    style.AlignVert = XLAlignVertEnum.Center;
                    break;
                case FieldAlignEnum.JustBottom:
                    style.AlignHorz = XLAlignHorzEnum.Justify;
                    style.AlignVert = XLAlignVertEnum.Bottom;
                    break;
                // General keeps Excel's general horizontal alignment with top vertical alignment.
                // Values with no case keep the style's defaults.
                case FieldAlignEnum.General:
                    style.AlignHorz = XLAlignHorzEnum.General;
                    style.AlignVert = XLAlignVertEnum.Top;
                    break;
            }

            style.WordWrap = field.WordWrap;

            // Up maps to 90 degrees and Down to 180.
            switch (field.TextDirection)
            {
                case TextDirectionEnum.Normal:
                    style.Rotation = 0;
                    break;
                case TextDirectionEnum.Up:
                    style.Rotation = 90;
                    break;
                case TextDirectionEnum.Down:
                    style.Rotation = 180;
                    break;
            }
            // The value's runtime type guides the format translation; a null value passes no type.
            object value = field.Value;
            string fmt;
            if (value != null)
                fmt = this.TranslateFormat(field.Format, value.GetType());
            else
                fmt = this.TranslateFormat(field.Format, null);
            if (fmt != null && fmt.Length > 0)
            {
                style.Format = fmt;
            }
            // XLSX format doesn't care about the default font. 
            // CheckBox fields are stored in Wingdings, so use the report font instead
            if (field.CheckBox != CheckBoxEnum.NoCheckBox && style.Font.Name == "Wingdings")
                style.Font = (Font)_ownerReport.Font;

            // The style is cached only after all its properties are set.
            _styles[key] = style;
            return style;
        }
        private string GetStyleKey(Field field)
        {
            // The section colour is part of the key because GetStyle may fill the background from
            // it. A section index out of range keeps Transparent.
            Color back = Color.Transparent;
            int sec = (int)field.Section;
            if (sec > -1 && sec < _ownerReport.Sections.Count)
                back = ColorUtil.ColorToWinColor(_ownerReport.Sections[sec].BackColor);
            // Joins the text form of each field property that GetStyle reads, so fields that match
            // in all of them share one style.
            return string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};",
                field.Font, field.Format, field.BackColor, field.ForeColor, field.Align, field.TextDirection, field.WordWrap, field.CheckBox, back);
        }
        private string TranslateFormat(string fmt, Type dataType)
        {
            if (fmt == null || fmt.Length == 0)
                return fmt;
            // Named formats are matched by lower-case substring in this order. "Long Date"
            // therefore yields "D" before the plain "date" check, and "Long Time" yields "T"
            // before "time". For example, "Percent" becomes "0.00%" and "Standard Number" becomes
            // empty; any other text passes through unchanged.
            string fl = fmt.ToLower();
            if (fl.IndexOf("currency") > -1)
                fmt = "C";
            else if (fl.IndexOf("percent") > -1)
                fmt = "0.00%";
            else if (fl.IndexOf("long date") > -1)
                fmt = "D";
            else if (fl.IndexOf("date") > -1)
                fmt = "d";
            else if (fl.IndexOf("long time") > -1)
                fmt = "T";
            else if (fl.IndexOf("time") > -1)
                fmt = "t";
            else if (fl.IndexOf("number") > -1)
                fmt = string.Empty;
            // Converts the .NET format string into an Excel number format for the given type.
            return XLStyle.FormatDotNetToXL(fmt, dataType);
        }

        /// <summary>
        /// Digit placeholders; if a format contains either one, RenderField tries to parse string
        /// values as numbers.
        /// </summary>
        static char[] _numberChars = new char[] { '0', '#' };
        
        private void CreateColumns()
        {
            FieldCollection fields = _ownerReport.Fields;
            ArrayList columns = new ArrayList();
            // The boundary list is seeded with 0, so the first sheet column starts at the left
            // edge of the layout.
            columns.Add(0d);
            // add columns from layout
            double x = 0;
            // Each layout column repeats every field, shifted right by the layout width, so
            // multi-column layouts get boundaries for every copy.
            for (int i = 0; i < _ownerReport.Layout.Columns; i++)
            {
                foreach (Field field in fields)
                {
                    // add columns from subreport
                    if (field.Subreport != null)
                    {
                        // Subreport detail fields add their edges relative to the subreport
                        // field's left position.
                        foreach (Field fld in field.Subreport.Sections.Detail.Fields)
                        {
                            AddColumn(columns, x + field.Left + fld.Left);
                            AddColumn(columns, x + field.Left + fld.Left + fld.Width);
                        }
                    }
                    // add columns from layout
                    AddColumn(columns, x + field.Left);
                    AddColumn(columns, x + field.Left + field.Width);
                }
                x += _ownerReport.Layout.Width;
            }
            // create columns
            for (int i = 0; i < columns.Count - 1; i++)
            {
                // Each sheet column's width is the gap between consecutive boundaries, truncated
                // to int. For example, boundaries 0, 1440 and 2880 give two columns of 1440 each;
                // columns right of the last boundary keep their default width.
                double w = (double)columns[i + 1] - (double)columns[i];
                XLColumn col = _sheet.Columns[i];
                col.Width = (int)w;
            }
        }
        private void AddColumn(ArrayList al, double position)
        {
            // A position within COL_TOLERANCE of one already listed is dropped, so the first edge
            // seen wins. For example, with 1000 present, 1050 is ignored but 1100 is added; the
            // list is re-sorted after each addition.
            foreach (double d in al)
            {
                if (Math.Abs(d - position) < COL_TOLERANCE)
                    return;
            }
            al.Add(position);
            al.Sort();
        }
        private int GetNearestColumn(Field f, double x)
        {
            int idx = 0;
            double delta = 0, last = 0, resLast = 0;
            // Picks the column whose left edge, the sum of the widths before it, is nearest to x,
            // with the earlier column winning ties. For example, widths 1000 and 500 give edges 0
            // and 1000, so x = 900 maps to column 1.
            for (int i = 0; i < _sheet.Columns.Count; i++)
            {
                resLast += _sheet.Columns[i].Width;
                double d = Math.Abs(last - x);
                if (i == 0 || d < delta)
                {
                    delta = d;
                    idx = i;
                }
                last = resLast;
            }
            return idx;
        }
        private int GetNearestRow(Field f, double y)
        {
            // check if y closer to previous
            if (Math.Abs(y - _lastY) < 40)
                return _lastRow;
            
            // if field is above the previous one, restart from the top
            if (y < _lastY)
            {
                // Resetting means a field above the previous one is placed by walking the rows
                // again from the top.
                _lastY = 0;
                _lastRow = 0;
            }
            
            // A field less than two default row heights below the last one goes to the next row
            // without summing heights. For example, with _lastY at 1000, _lastRow at 3 and a
            // default height of 300, y = 1300 gives row 4.
            if (y < _lastY + (_sheet.DefaultRowHeight * 2))
            {
                _lastY = y;
                _lastRow++;
                return _lastRow;
            }

            // calculate nearest row
            double d = _lastY;
            // Farther down, row heights are added from the current row until the total is within
            // 40 of y, and each row added advances the index. A negative row height counts as the
            // default height.
            while (d < y - 40)
            {
                XLRow row = _sheet.Rows[_lastRow];
                d += row.Height >= 0 ? row.Height : _sheet.DefaultRowHeight;
                _lastRow++;
            }
            _lastY = y;
            return _lastRow;
        }
        #endregion
    }
}
