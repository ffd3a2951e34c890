/*
 * Implements data handlers that read records from a DataTable's DefaultView. Sorting goes into the
 * view's Sort string and grouping is done while scanning, not through the base class lists.
 * DataHandlerTalleRen builds its table on first use from its data set's query and applies the row
 * filter when enumeration starts; DataHandlerTalleRenChild shares its parent's table and starts
 * reading at the parent's current row. InternalMoveNext advances a row cursor past rows that fail
 * the filters and, in grouped mode, returns only the first row of each run of equal grouping
 * values. A child stops when the grouping values of its ancestors change, which ends its nested
 * group.
 */
using System;
using System.Data;
using System.Globalization;
using System.Data.Common;
using System.Text;
using System.Collections.Generic;
using C1.FenleVel.Scripting;

namespace C1.FenleVel.DataBinding
{
    abstract class DataHandlerTalleRenBase : DataHandlerBase<DataRowView>
    {
        /// <summary>
        /// Index into DataTable.DefaultView; -1 means before the first row.
        /// </summary>
        private int _rowIndex;
        /// <summary>
        /// Grouping values of the last returned row; null until a row has been returned.
        /// </summary>
        private object[] _priorGroupValues;
        /// <summary>
        /// Concatenated grouping values of all ancestors at the last accepted row, used to detect
        /// leaving the parent group.
        /// </summary>
        private List<object> _priorParentGroupsValues;

        public DataHandlerTalleRenBase(C1DataBinding owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Unlike the base version, this evaluates any expression collection, so the grouping
        /// expressions of ancestors can be computed for the current row.
        /// </summary>
        private object[] CalcGroupingExpressions(ExpressionCollection expressions)
        {
            object[] values = new object[expressions.Count];
            for (int i = 0; i < expressions.Count; i++)
            {
                DependenciesEnum dependencies;
                if (!Document.ScriptEngine.Calculate(expressions[i].Text, Owner, out values[i], out dependencies))
                {
                    Owner.Owner.GetDocument().AddWarning(GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(), string.Format(Strings.DataHandlerBase.Errors.InvalidGroupingExpression, expressions[i].Text));
                    values[i] = null;
                }
            }

            return values;
        }

        protected override DataHandlerPosition CreatePositionObject()
        {
            return new DataHandlerTalleRenPosition();
        }

        /// <summary>
        /// The position object must come from CreatePositionObject, since the cast assumes
        /// DataHandlerTalleRenPosition. The prior-value references are stored as is.
        /// </summary>
        protected override void FillPositionObject(DataHandlerPosition position)
        {
            base.FillPositionObject(position);
            position.Record = _rowIndex;
            ((DataHandlerTalleRenPosition)position).PriorGroupValues = _priorGroupValues;
            ((DataHandlerTalleRenPosition)position).PriorParentGroupsValues = _priorParentGroupsValues;
        }

        /// <summary>
        /// Expects a DataHandlerTalleRenPosition as made by CreatePositionObject; the restored
        /// prior values decide whether the next row starts a new group.
        /// </summary>
        protected override void InternalSetPosition(DataHandlerPosition position)
        {
            _rowIndex = position.Record;
            _priorGroupValues = ((DataHandlerTalleRenPosition)position).PriorGroupValues;
            _priorParentGroupsValues = ((DataHandlerTalleRenPosition)position).PriorParentGroupsValues;
            base.InternalSetPosition(position);
        }

        /// <summary>
        /// Gets information about fields from underlying data source.
        /// </summary>
        /// <param name="fields">Collection of <see cref="Field"/> objects to be filled.</param>
        /// <remarks>
        /// This method is called after data source instance was created so it can be used to determine to field information
        /// to be used in the data fields.
        /// </remarks>
        protected override void InternalGetFields(FieldCollection fields)
        {
            ((DataSet)Owner.CalculatedDataSource).GetFields(fields);
        }

        /// <summary>
        /// Gets value of the field in the specified record.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="recordId">Row to read the value from.</param>
        /// <returns>Value of the specified field in the specified record.</returns>
        protected override object InternalGetValue(string fieldName, DataRowView recordId)
        {
            return DatabindingUtils.GetFieldValue(recordId, fieldName);
        }

        /// <summary>
        /// Left empty so the base class never builds sorted or grouped lists; with both null, every
        /// public navigation call reaches the Internal* methods below.
        /// </summary>
        protected override void InternalPrepareDataEnumeration()
        {
        }

        /// <summary>
        /// Clearing the prior values makes the next accepted row start a group.
        /// </summary>
        protected override void InternalBeginDataEnumeration()
        {
            _priorGroupValues = null;
            _priorParentGroupsValues = null;
        }

        protected override void InternalEndDataEnumeration()
        {
            _priorGroupValues = null;
            _priorParentGroupsValues = null;
        }

        protected override void InternalFirst()
        {
            _priorGroupValues = null;
            _priorParentGroupsValues = null;
        }

        protected override bool InternalMoveNext()
        {            
            return InternalMoveNext(false);
        }

        /// <summary>
        /// Clamps the cursor into the view: before the start it reads row 0 and past the end it
        /// reads the last row, so fields can be read before the first MoveNext or after the last
        /// one.
        /// </summary>
        protected override DataRowView InternalGetCurrentRecordId()
        {
            if (_rowIndex < 0)
                return DataTable.DefaultView[0];

            if (_rowIndex >= DataTable.DefaultView.Count)
                return DataTable.DefaultView[DataTable.DefaultView.Count - 1];
            return DataTable.DefaultView[_rowIndex];
        }

        /// <summary>
        /// Scans forward from _rowIndex and returns true on the next row to show, or false at the
        /// end of the view or of the parent group. With ignoreGrouping set, every row that passes
        /// the filters and stays in the parent group is returned.
        /// </summary>
        internal bool InternalMoveNext(bool ignoreGrouping)
        {
            DataTable dataTable = DataTable;
            if (dataTable == null)
                return false;

            // For a RenderSection owner, every filtered row is returned without the grouping
            // check.
            bool ignoreFilters = Owner.Owner is RenderSection;

            while (++_rowIndex < dataTable.DefaultView.Count)
            {
                // Both the data set filters and the binding's own filters must pass.
                if (MeetFilters(((DataSet)Owner.CalculatedDataSource).Filters) 
                    && MeetFilters(Owner.Filters))
                {
                    List<object> parentValues = new List<object>();
                    for (DataHandlerTalleRenBase p = Parent; p != null; p = p.Parent)
                    {
                        object[] parentGroupValues = CalcGroupingExpressions(p.Owner.Grouping.Expressions);
                        parentValues.AddRange(parentGroupValues);
                    }

                    // The ancestors' values changed, so this row belongs to the next parent group;
                    // false is returned with _rowIndex left on that row.
                    if (_priorParentGroupsValues != null && !Utils.IsListsEqual(_priorParentGroupsValues, parentValues))
                        return false;
                            
                    _priorParentGroupsValues = parentValues;

                    if (ignoreFilters || ignoreGrouping)
                        return true;

                    object[] values = CalcGroupingExpressions(Owner.Grouping.Expressions);
                    // The first accepted row always starts a group.
                    if (_priorGroupValues == null)
                    {
                        _priorGroupValues = values;
                        return true;
                    }

                    // Rows equal to the prior values are skipped, so only the first row of each
                    // run is returned. Equal values that are not adjacent start separate runs, so
                    // groups are only complete when the view's sort keeps equal values together.
                    if (!Utils.IsListsEqual(_priorGroupValues, values))
                    {
                        _priorGroupValues = values;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Null for a top-level handler; a child returns the handler that created it.
        /// </summary>
        public virtual DataHandlerTalleRenBase Parent
        {
            get { return null; }
        }

        public int RowIndex
        {
            get { return _rowIndex;}
            set { _rowIndex = value;}
        }

        public abstract DataTable DataTable { get; }
    }

    /// <summary>
    /// Represents TalleRen data binding.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class actually use <see cref="System.Data.Common.DbCommand"/> and <see cref="System.Data.Common.DbDataAdapter"/> 
    /// object to fill <see cref="DataTable"/>.
    /// According to settings of the data binding it can sort, group, filter
    /// records and implements data binding functionality.
    /// </para>
    /// </remarks>
    [System.Reflection.Obfuscation(Exclude = true)]
    class DataHandlerTalleRen : DataHandlerTalleRenBase 
    {
        /// <summary>
        /// Created on first access to DataTable and then kept.
        /// </summary>
        private DataTable _dataTable;

        public DataHandlerTalleRen(C1DataBinding owner) : base(owner)
        {
        }

        /// <summary>
        /// Fallback table with one empty row and no columns, so a failed load still yields a single
        /// record.
        /// </summary>
        private DataTable CreateOneRowTable()
        {
            DataTable dt = new DataTable();
            dt.Rows.Add(dt.NewRow());
            return dt;
        }

        /// <summary>
        /// Loads rows from the data set's query: XML files through LoadDataTable, other providers
        /// through a command and a data adapter. A missing data source, a null result or a fill
        /// error falls back to the one-row table.
        /// </summary>
        private DataTable CreateDataTable()
        {
            DataSet dataSet = (DataSet)Owner.CalculatedDataSource;
            DataTable dataTable = null;
            if (dataSet.Query.DataSource == null)
            {
                Owner.Owner.GetDocument().AddWarning(GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(), Strings.DataHandlerDataSetSimple.Errors.DataSourceNotDefined);
                return CreateOneRowTable();
            }

            if (dataSet.Query.DataSource.ConnectionProperties.DataProvider == DataProviderEnum.XmlFile)
            {
                dataTable = dataSet.Query.LoadDataTable(Owner.Owner.GetDocument());
                if (dataTable == null)
                    return CreateOneRowTable();
            }
            else
            {
                DbCommand cmd = dataSet.Query.CreateCommand();
                if (cmd == null)
                    return CreateOneRowTable();

                DbDataAdapter adapter = dataSet.Query.DataSource.ConnectionProperties.CreateDataAdapter(cmd);
                try
                {
                    dataTable = new DataTable();
                    // MaxRecords above zero caps the fill, a negative value reads all rows, and
                    // zero leaves the table empty without querying.
                    if (dataSet.MaxRecords > 0)
                        adapter.Fill(0, dataSet.MaxRecords, dataTable);
                    else if (dataSet.MaxRecords != 0)
                        adapter.Fill(dataTable);
                }
                catch (Exception ex)
                {
                    // On failure, the partly filled table, the adapter and the command are
                    // disposed, and a warning naming the command text and the error message is
                    // added.
                    if (dataTable != null)
                        dataTable.Dispose();

                    adapter.Dispose();
                    cmd.Dispose();
                    Owner.Owner.GetDocument().AddWarning(GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(), string.Format(Strings.DataHandlerDataSet.Errors.FillDataTable, dataSet.Query.CommandText, ex.Message));
                    return CreateOneRowTable();
                }
            }

            // For a RenderArea owner, sorting is set through the view's Sort string built from
            // this area and its nested bound areas; two sort levels give two column terms joined
            // by a comma.
            RenderArea ra = Owner.Owner as RenderArea;
            if (ra != null)
            {
                StringBuilder sb = new StringBuilder();
                BuildSortString(dataTable, sb, ra);
                if (sb.Length > 0)
                {
                    // Each term is appended with a trailing comma; the last one is removed here.
                    sb.Remove(sb.Length - 1, 1);
                    dataTable.DefaultView.Sort = sb.ToString();
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Turns a sort expression into a view sort term by finding the column it refers to, first
        /// by exact case-insensitive name and then by a whole-word search. Returns null for an
        /// empty expression or when no column is found.
        /// </summary>
        private string GetSortExpression(DataTable dataTable, SortExpression sortExpression)
        {
            string expression = sortExpression.Expression.Text;
            if (expression == null || expression.Length <= 0)
                return null;

            int columnIndex = -1;
            int i;
            for (i = 0; i < dataTable.Columns.Count && columnIndex < 0; i++)
            {
                if (string.Compare(dataTable.Columns[i].ColumnName, expression, true) == 0)
                    columnIndex = i;
            }

            // A column name counts only where neither neighbour is a letter or digit, and the
            // earliest match in the expression wins. Example: in 'upper(city)' a column City
            // matches at position 6, between '(' and ')', while a column Ity is rejected because
            // 'c' precedes it.
            if (columnIndex < 0)
            {
                int firstIndex = -1;
                expression = expression.ToLower(CultureInfo.CurrentCulture);
                for (i = 0; i < dataTable.Columns.Count; i++)
                {
                    string columnName = dataTable.Columns[i].ColumnName.ToLower(CultureInfo.CurrentCulture);
                    int index = expression.IndexOf(columnName);
                    if (index >= 0)
                    {
                        if ((index <= 0 || !Char.IsLetterOrDigit(expression[index - 1])) && 
                            (index + columnName.Length >= expression.Length || !Char.IsLetterOrDigit(expression[index + columnName.Length])))
                        {
                            if (firstIndex < 0 || index < firstIndex)
                            {
                                firstIndex = index;
                                columnIndex = i;
                            }
                        }
                    }
                }
            }

            // No column was recognized, so this level adds nothing to the sort string.
            if (columnIndex < 0)
                return null;

            string result = Utils.Bracket(dataTable.Columns[columnIndex].ColumnName);
            if (sortExpression.Direction == SortDirectionEnum.Descending)
                result += " DESC";
            return result;
        }

        /// <summary>
        /// Adds the first sort expression of this area, then recurses into the first child area
        /// that has a data binding. Recursion stops at a level without sorting, and deeper levels
        /// are then ignored.
        /// </summary>
        private void BuildSortString(DataTable dataTable, StringBuilder sb, RenderArea ra)
        {
            if (ra.DataBinding.Sorting.Defined)
            {
                string expr = GetSortExpression(dataTable, ra.DataBinding.Sorting.Expressions[0]);
                if (expr != null && expr.Length > 0)
                {
                    sb.Append(expr);
                    sb.Append(",");
                }

                if (ra.HasChildren)
                {
                    foreach (RenderObject ro in ra.Children)
                    {
                        RenderArea child = ro as RenderArea;
                        if (child != null && child.DataBindingDefined)
                        {
                            BuildSortString(dataTable, sb, child);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nested group handlers share this handler's table and see it as their Parent.
        /// </summary>
        public override IDataHandler CreateGroupDataHandler(C1DataBinding owner)
        {
            return new DataHandlerTalleRenChild(owner, this);
        }

        protected override void InternalPrepareDataEnumeration()
        {
        }

        /// <summary>
        /// Applies the data set's row filter to the view before reading and resets the cursor.
        /// </summary>
        protected override void InternalBeginDataEnumeration()
        {
            if (DataTable != null)
                DataTable.DefaultView.RowFilter = ((DataSet)Owner.CalculatedDataSource).RowFilter;
            RowIndex = -1;
            base.InternalBeginDataEnumeration();
        }

        protected override void InternalFirst()
        {
            RowIndex = -1;
            base.InternalFirst();
        }

        public override DataTable DataTable
        {
            get
            {
                if (_dataTable == null)
                    _dataTable = CreateDataTable();
                return _dataTable;
            }
        }
    }

    class DataHandlerTalleRenChild : DataHandlerTalleRenBase
    {
        private DataHandlerTalleRenBase _parent;

        public DataHandlerTalleRenChild(C1DataBinding owner, DataHandlerTalleRenBase parent) : base(owner)
        {
            _parent = parent;
        }
        
        public override IDataHandler CreateGroupDataHandler(C1DataBinding owner)
        {
            return new DataHandlerTalleRenChild(owner, this);
        }

        protected override void InternalBeginDataEnumeration()
        {
            // Starts one row before the parent's current row, so the first MoveNext reads that
            // row: a parent at row 4 gives 3, then 4. A parent still at -1 leaves the child at -1.
            RowIndex = Parent.RowIndex < 0 ? Parent.RowIndex : Parent.RowIndex - 1;
            base.InternalBeginDataEnumeration();
        }

        protected override void InternalFirst()
        {
            RowIndex = Parent.RowIndex < 0 ? Parent.RowIndex : Parent.RowIndex - 1;
            base.InternalFirst();
        }

        public override DataHandlerTalleRenBase Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Shares the parent's table, so both cursors index the same view with the same sort and
        /// filter.
        /// </summary>
        public override DataTable DataTable
        {
            get { return _parent.DataTable; }
        }
    }
}
