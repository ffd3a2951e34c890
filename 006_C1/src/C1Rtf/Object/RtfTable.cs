/*
 * Models an RTF table as rows of cells and converts between RTF's per-row cell edges and a regular
 * column grid. After the rows are read, AfterRead takes the distinct right cell edges of all rows
 * as the columns, pads short rows, splits cells spanning several edges into merged cells, links
 * vertical merges and decides which widths stay fixed. Before writing, table borders are copied to
 * rows that have none of their own. A table inside a cell is read by NestedRead and written by
 * NestedWrite with the nested-table control words; other tables go through the row collection.
 */
using System;
using System.Xml;
using System.Collections;

namespace C1.C1Rtf.Object
{
  internal class RtfTable : RtfBorderObject, IDocumentContent, IContent
  {
    private RtfRowCollection _rows;
    private bool _cellsFitPage, _contentMerge;
    private int _lastHeaderRow;
    private int _columnCount;

    /// <summary>
    /// Builds a rows × cols grid, e.g. (2, 3) gives two rows of three cells, and sets ColumnCount
    /// to cols.
    /// </summary>
    public RtfTable(int rows, int cols)
    {
      for (int i=0; i<rows; i++) _rows.Add(new RtfRow(Rows, cols));
      _columnCount = cols;
    }
    internal RtfTable(RtfObject owner) : base(owner)
    {
    }
    public bool IsCellsFitPage
    {
      get { return _cellsFitPage; }
      set { _cellsFitPage = value; }
    }
    public bool IsContentMerge
    {
      get { return _contentMerge; }
      set { _contentMerge = value; }
    }
    public int LastHeaderRow
    {
      get { return _lastHeaderRow; }
      set { _lastHeaderRow = value; }
    }
    public int ColumnCount
    {
      get 
      { 
        return _columnCount; 
      }
      internal set { _columnCount = value; }
    }
    public RtfRowCollection Rows
    {
      get { return _rows; }
    }
    public RtfCell this[int row, int col]
    {
      get { return _rows[row].Cells[col]; }
    }
    /// <summary>
    /// 1 plus GetCountOwners for RtfTable, so a table with no table owner is level 1.
    /// </summary>
    internal int NestedLevel
    {
      get { return 1 + GetCountOwners(typeof(RtfTable)); }
    }
    /// <summary>
    /// The rows parse the RTF first; AfterRead then builds the column grid from their cell edges.
    /// </summary>
    internal override void Read(RtfReader reader)
    {
      _rows.Read(reader);
      AfterRead();
    }
    internal override void Write(RtfWriter writer)
    {
      // A table with a cell owner is nested and is written inline in that cell's content.
      if (CellOwner != null) 
        NestedWrite(writer);
      else 
        _rows.Write(writer);
    }
    internal override void Read(XmlReader reader)
    {
    }
    internal override void Write(XmlWriter writer)
    {
    }
    public override bool IsEmpty
    {
      get { return _rows == null || _rows.Count == 0; }
    }

    #region RtfObject

    internal override void Reset()
    {
      base.Reset();
      _rows			= new RtfRowCollection(this);
      _cellsFitPage	= false;
      _lastHeaderRow = -1;
    }
    /// <summary>
    /// Only row borders of width 0 take the table's border: top for the first row, left and right
    /// for every row, bottom for the last row. A one-row table therefore gets all four. The rows
    /// then prepare themselves.
    /// </summary>
    internal override void BeforeWrite(C1RtfDocument document)
    {
      for (int i=0; i<_rows.Count; i++)
      {
        RtfRow row = _rows[i];
        if (i == 0 && row.TopBorderWidth == 0)
        {
          row.TopBorderColor = TopBorderColor;
          row.TopBorderStyle = TopBorderStyle;
          row.TopBorderWidth = TopBorderWidth;
        }
        if (row.LeftBorderWidth == 0)
        {
          row.LeftBorderColor = LeftBorderColor;
          row.LeftBorderStyle = LeftBorderStyle;
          row.LeftBorderWidth = LeftBorderWidth;
        }
        if (row.RightBorderWidth == 0)
        {
          row.RightBorderColor = RightBorderColor;
          row.RightBorderStyle = RightBorderStyle;
          row.RightBorderWidth = RightBorderWidth;
        }
        if (i == _rows.Count-1 && row.BottomBorderWidth == 0)
        {
          row.BottomBorderColor = BottomBorderColor;
          row.BottomBorderStyle = BottomBorderStyle;
          row.BottomBorderWidth = BottomBorderWidth;
        }
      }
      _rows.BeforeWrite(document);
    }
    #endregion

    internal void AfterRead()
    {
      ArrayList coords = new ArrayList();
      // Edges closer than 0.25 count as one column edge, and the first value found is kept; 100.1
      // and 100.3 give a single edge at 100.1.
      float accuracy = .25f;
      {
        int rows = _rows.Count;
        int cols = 0;
        for (int r=0; r<rows; r++)
        {
          int cells = _rows[r].Cells.Count;
          cols = Math.Max(cols, cells);
          for (int c=0; c<cells; c++)
          {
            RtfCell cell = _rows[r].Cells[c];
            // A first merged cell that no merged cell follows ends at its own edge.
            if (cell.ReadMerge != RtfMergeCellEnum.HorizontalFirst || c == cells-1
              || _rows[r].Cells[c+1].ReadMerge != RtfMergeCellEnum.HorizontalPrevious)
            {
              bool found = false;
              foreach (float pos in coords)
                if (Math.Abs(pos - cell.RightInternal) < accuracy)
                {
                  found = true;
                  break;
                }
              if (!found) coords.Add(cell.RightInternal);
            }
          }
        }
        // The edges from left to right, whichever rows bring them. If rows have more cells than
        // there are distinct edges, the last edge is repeated so every column index has a position.
        coords.Sort();
        _columnCount = cols = Math.Max(cols, coords.Count);
        while (coords.Count < cols) coords.Add(coords[coords.Count-1]);
        for (int r=0; r<rows; r++)
        {
          RtfRow row = _rows[r];
          for (int c=0; c<cols; c++)
          {
            // A row that ends before the table's last edge (rows of tables written one after
            // the other are one table in RTF) gets empty cells up to the edges it lacks.
            if (c >= row.Cells.Count)
            {
              RtfCell pad = new RtfCell(row.Cells);
              pad.RightInternal = (float)coords[c];
              row.Cells.Add(pad);
            }
            RtfCell cell = row.Cells[c];
            RtfMergeCellEnum merge = cell.ReadMerge;
            if (cell.IsVisible)
            {
              // The cell spans from column c to the first edge matching its own right edge. With
              // edges 100, 200, 300 and a cell at c = 0 ending at 300, c1 is 2: two empty cells
              // are inserted after it and it is merged over 3 columns.
              int c1 = c;
              while (Math.Abs(((float) coords[c1]) - cell.RightInternal) >= accuracy)
              {
                C1RtfDocument.RtfTest(c1 < cols);
                c1++;
              }
              for (int c2=c; c2<c1; c2++) row.Cells.Insert(c+1, new RtfCell(row.Cells));
              int nc = c1 - c + 1;
              cell.SetMerged(1, nc);
              // The width, less the cell spacing between the spanned columns, is shared evenly.
              // Width 300 with spacing 10 over 3 columns gives (300 - 20) / 3 ≈ 93.3 for each.
              if (nc > 1)
              {
                float space = row.LeftCellSpacing + row.RightCellSpacing;
                float avg = (cell.WidthInternal - space*(nc-1))/nc;
                for (int c2=0; c2<nc; c2++)
                  row.Cells[c+c2].WidthInternal = avg;
              }
            }
            // merge was read before SetMerged above. The nearest visible cell above in the same
            // column starts the merge and is extended over this row: with row 0 visible, row 1
            // hidden and row 2 here, r1 is 2 and row 0 spans 3 rows. RtfTest checks that both span
            // the same columns.
            if (merge == RtfMergeCellEnum.VerticalPrevious)
            {
              int r1 = 1;
              while (!_rows[r-r1].Cells[c].IsVisible)
              {
                C1RtfDocument.RtfTest(r1 < r);
                r1++;
              }
              RtfCell c1 = _rows[r-r1].Cells[c];
              C1RtfDocument.RtfTest(cell.MergedColumns == c1.MergedColumns);
              c1.SetMerged(r1 + 1, c1.MergedColumns);
            }
          }
          // minAVG is the largest number of other cells in the row that share one cell's width
          // within 0.25.
          int minAVG = 0;
          for (int c=0; c<cols; c++)
          {
            RtfCell c1 = row.Cells[c];
            float w1 = c1.WidthInternal;
            int avg = 0;
            for (int c2=0; c2<cols; c2++)
              if (c2 != c && Math.Abs(w1 - row.Cells[c2].WidthInternal) < accuracy) avg++;
            minAVG = Math.Max(avg, minAVG);
          }
          for (int c=0; c<cols; c++)
          {
            RtfCell c1 = row.Cells[c];
            float w = c1.WidthInternal;
            int avg = 0;
            int fixw = 0;
            for (int c2=0; c2<cols; c2++)
            {
              if (c2 != c)
              {
                if (row.Cells[c2].IsFixedWidth)
                  fixw++;
                else if (Math.Abs(w - row.Cells[c2].WidthInternal) < accuracy)
                  avg++;
              }
            }
            // A width is kept as an explicit Width only when at most half the columns share it,
            // not every other cell is fixed, and it is unique or less common than the row's most
            // common width. Widths 50, 50, 50, 80 give minAVG 2: the 80 cell gets Width, while the
            // 50 cells, each with avg 2, do not.
            if (avg <= cols/2 && fixw != cols-1 && (avg == 0 || avg < minAVG))
              c1.Width = w;
          }
        }
      }
    }
    /// <summary>
    /// Reads the rows of a nested table until the stream leaves it. Each row is cell contents ended
    /// by \nestcell, followed by the row definition in \nesttableprops.
    /// </summary>
    internal void NestedRead(RtfReader reader)
    {
      int depth = reader.Depth;
      do
      {
        RtfRow row = new RtfRow(_rows);
        bool stop = true;
        int nonesttablesDepth = Int32.MaxValue;
        while (stop)
        {
          // Skips \nestrow words, groups and spaces, and everything inside a \nonesttables group
          // (the {\nonesttables\par} that NestedWrite emits). The first element that is not
          // skipped ends that group skip.
          if (reader.Name == "nestrow" || reader.Depth >= nonesttablesDepth || reader.IsGroupOrSpace) 
            if (reader.Read())
              continue;
            else
              return;
          else if (reader.Name == "nonesttables")
          {
            nonesttablesDepth = reader.Depth;
            if (reader.Read())
              continue;
            else
              return;
          }
          // The position is saved so the reader can rewind when this content turns out to belong
          // to the enclosing cell.
          int position = reader.Position;
          nonesttablesDepth = Int32.MaxValue;
          RtfCell cell = new RtfCell(row.Cells);
          cell.ReadContent(reader);
          if (reader.ElementType == RtfElementType.NameAttribute)
            switch (reader.Name)
            {
              case "row": // means end of contents for the next row
              case "trowd":
                stop = false;
                break;
              // Repeated \nesttableprops and \trowd words are skipped, and Repeat hands the word
              // after them back to the reader for row.Read.
              case "nesttableprops":
                do
                  reader.Read();
                while (reader.Name == "nesttableprops" || reader.Name == "trowd");
                reader.Repeat();
                stop = false;
                break;
              case "nestcell":
                row.Cells.Add(cell);
                reader.Read();
                break;
              case "cell": // contents of the nested cell in parend cell
                reader.SetPosition(position);
                return;
              default:
                // Any other word ends the table only when it lies shallower than where reading
                // started.
                if (reader.Depth < depth)
                  return;
                break;
            }
        }
        // CompleteCells is taken before row.Read, and the row is added only when it is above 0.
        int complete = row.CompleteCells;
        row.Read(reader);
        if (complete > 0)
          _rows.Add(row);
        // Another row follows only when the next element is a space, a closed group, \trowd or
        // \nestrow; otherwise Repeat leaves that element for the caller.
        if (!reader.Read()) 
          return;
      } while (reader.IsSpace || reader.IsClosedGroup || reader.Name == "trowd" || reader.Name == "nestrow");
      reader.Repeat();
    }
    /// <summary>
    /// Writes each row as its cells' contents, then the row definition in a specific group led by
    /// \nesttableprops, then {\nonesttables\par}.
    /// </summary>
    private void NestedWrite(RtfWriter writer)
    {
      for (int i=0; i<_rows.Count; i++)
      {
        RtfRow row = _rows[i];
        int c=0;
        while (c < row.Cells.Count)
        {
          RtfCell cell = row.Cells[c];
          cell.WriteContent(writer);
          // Steps by the column span, taken from the merged cell when this one is hidden. For
          // cells A spanning 2, hidden B, then C, the contents of A and C are written.
          if (!cell.IsVisible)
            cell = cell.MergedCell;
          c += Math.Max(cell.MergedColumns, 1);
        }
        writer.WriteStartSpecificGroup();
        writer.WriteName("nesttableprops");
        row.Write(writer);
        writer.WriteEndGroup();
        writer.WriteStartGroup();
        writer.WriteName("nonesttables");
        writer.WriteName("par");
        writer.WriteEndGroup();
      }
      // After the owner's last content, \pard\intbl starts a paragraph inside the enclosing cell.
      // \itap is written only for a cell depth above 1, since 1 is RTF's default nesting level.
      RtfInnerContent cont = this.Owner as RtfInnerContent;
      if (cont != null && cont.GetNext(this) == null)
      {
        writer.WriteName("pard");
        writer.WriteName("intbl");
        int depth = Owner.GetCountOwners(typeof(RtfCell));
        if (depth > 1) writer.WriteNumber("itap", depth);
        writer.WriteSpace();
      }
    }
  }
}
