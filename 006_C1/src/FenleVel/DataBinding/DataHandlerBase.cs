/*
 * Provides the shared cursor logic for data bindings. A derived handler supplies raw record
 * enumeration and field reads through the Internal* members, and each public IDataHandler call is
 * routed to one of three sources. When the binding defines sorting or grouping,
 * BeginDataEnumeration first reads all records into _sortedData (record ids ordered by a tree of
 * sort keys) or into _groupedData (groups in order of first appearance), and navigation then walks
 * that list by _currentPos; otherwise calls go straight to the derived enumerator. Grouped data
 * adds an inner cursor, _currentGroupPos, which the Group* methods move over the records of the
 * current group. Positions are saved and restored as DataHandlerPosition objects, and expressions
 * are evaluated by the document's script engine with the owning binding as context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using C1.FenleVel.Scripting;

namespace C1.FenleVel.DataBinding
{
    /// <summary>
    /// Represents position in data source. Can be used to save and restore position using
    /// <see cref="IDataHandler.GetPosition"/> and <see cref="IDataHandler.SetPosition"/> methods.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DataHandlerPosition
    {
        /// <summary>
        /// Index into the sorted list or the group list; -1 means before the first entry.
        /// </summary>
        internal int CurrentPos;
        /// <summary>
        /// Index of the record within the current group during group enumeration.
        /// </summary>
        internal int CurrentGroupPos;
        /// <summary>
        /// Counts MoveNext calls since enumeration start or First, and is exposed as RowNumber.
        /// </summary>
        internal int RowNumber;
        /// <summary>
        /// Not set by the base class; DataHandlerTalleRenBase stores its row cursor here.
        /// </summary>
        internal int Record;
    }

    /// <summary>
    /// Represents position in data source. Can be used to save and restore position using
    /// <see cref="IDataHandler.GetPosition"/> and <see cref="IDataHandler.SetPosition"/> methods.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DataHandlerTalleRenPosition : DataHandlerPosition
    {
        /// <summary>
        /// Grouping values of the last returned row and the combined grouping values of all
        /// ancestors; FillPositionObject stores the references, so the array and list themselves
        /// are shared, not copied.
        /// </summary>
        internal object[] PriorGroupValues;
        internal List<object> PriorParentGroupsValues;
    }

    /// <summary>
    /// Represents dynamically defined data binding. Generates dataset that represents
    /// tables using table definitions.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    abstract class DataHandlerBase<TRecordId> : IDataHandler, IScriptContext
    {
        /// <summary>
        /// Node of the sort tree: a SortedNode holds one distinct key of a non-final sort
        /// expression, and a SortedItem holds the final key together with a record id.
        /// </summary>
        public abstract class SortedItemBase
        {
            public object Value;
        }

        public class SortedNode : SortedItemBase
        {
            /// <summary>
            /// Entries for the next sort expression, ordered by that expression's direction.
            /// </summary>
            public SortedItemList Children;

            public SortedNode(object value, SortDirectionEnum sortDirection)
            {
                Value = value;
                Children = new SortedItemList(sortDirection);
            }
        }

        public class SortedItem : SortedItemBase
        {
            public TRecordId RecordId;

            public SortedItem(object value, TRecordId recordId)
            {
                Value = value;
                RecordId = recordId;
            }
        }

        /// <summary>
        /// List kept ordered by Value in SortDirection, because inserts take their index from
        /// FindObjectIndex.
        /// </summary>
        public class SortedItemList : List<SortedItemBase>
        {
            public SortDirectionEnum SortDirection;

            public SortedItemList(SortDirectionEnum sortDirection)
            {
                SortDirection = sortDirection;
            }

            /// <summary>
            /// Binary search that returns true with the index of an equal value, or false with the
            /// index where the value would be inserted to keep the order; an empty list gives false
            /// and 0.
            /// </summary>
            public bool FindObjectIndex(object value, out int index)
            {
                if (Count == 0)
                {
                    index = 0;
                    return false;
                }
                int from = 0;
                int to = Count - 1;
                do
                {
                    // The midpoint is computed as an offset from from, so from plus to is never
                    // summed and cannot overflow.
                    index = (to - from) / 2 + from;
                    int r = Utils.CompareObjects(this[index].Value, value);
                    // Negating the comparison lets the same search serve descending lists.
                    if (SortDirection == SortDirectionEnum.Descending)
                        r = -r;
                    if (r == 0)
                        return true;
                    if (r < 0)
                        from = index + 1;
                    else
                        to = index - 1;
                } while (from <= to);
                // Not found, so from is the insertion point. Example: ascending values 1, 3, 5 and
                // value 4: index 1 sets from to 2, index 2 sets to to 1, the loop ends and index
                // is 2, between 3 and 5.
                index = from;
                return false;
            }

            /// <summary>
            /// Appends record ids depth-first in list order, which flattens the tree into the final
            /// sort order. The first element decides the kind for the whole list, since SortData
            /// puts only nodes or only items at one depth. The list must not be empty; this holds
            /// for children because every node gets a child as soon as it is created.
            /// </summary>
            public void AddObjects(List<TRecordId> list)
            {
                if (this[0] is SortedItem)
                    foreach (SortedItem item in this)
                        list.Add(item.RecordId);
                else
                    foreach (SortedNode item in this)
                        item.Children.AddObjects(list);
            }
        }

        /// <summary>
        /// Records that share one set of grouping values, in the order they were added.
        /// </summary>
        public class Group
        {
            public object[] Values;
            public List<TRecordId> Records = new List<TRecordId>();

            public Group(object[] values)
            {
                Values = values;
            }

            public bool IsValuesEqual(object[] values)
            {
                return Utils.IsListsEqual(Values, values);
            }
        }

        public class GroupList : List<Group>
        {
            /// <summary>
            /// Linear search by value equality; returns null when no group matches.
            /// </summary>
            public Group FindByValues(object[] values)
            {
                foreach (Group group in this)
                {
                    if (group.IsValuesEqual(values))
                        return group;
                }
                return null;
            }
        }

        private C1DataBinding _owner;
        /// <summary>
        /// True between BeginDataEnumeration and EndDataEnumeration; makes a repeated Begin call do
        /// nothing.
        /// </summary>
        private bool _dataEnumerationStarted;

        /// <summary>
        /// Record ids in sort order. Null when navigation goes straight to the derived handler, and
        /// also after grouping has consumed the list.
        /// </summary>
        private List<TRecordId> _sortedData;
        /// <summary>
        /// Groups built by GroupData; when this is not null, _currentPos indexes groups instead of
        /// records.
        /// </summary>
        private GroupList _groupedData;
        private int _currentPos;
        private int _currentGroupPos;
        private int _rowNumber;

        protected abstract void InternalFirst();
        protected abstract void InternalBeginDataEnumeration();
        protected abstract void InternalEndDataEnumeration();
        protected abstract bool InternalMoveNext();
        protected abstract TRecordId InternalGetCurrentRecordId();
        protected abstract object InternalGetValue(string fieldName, TRecordId recordId);
        public abstract IDataHandler CreateGroupDataHandler(C1DataBinding owner);

        public DataHandlerBase(C1DataBinding owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Fills values[i] with the i-th grouping expression. An expression that fails to evaluate
        /// adds a warning and yields null in its slot.
        /// </summary>
        private void CalcGroupingExpressions(object[] values)
        {
            for (int i = 0; i < Owner.Grouping.Expressions.Count; i++)
            {
                DependenciesEnum dependencies;
                if (!Document.ScriptEngine.Calculate(Owner.Grouping.Expressions[i].Text, Owner, out values[i], out dependencies))
                {
                    Owner.Owner.GetDocument().AddWarning(GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(), string.Format(Strings.DataHandlerBase.Errors.InvalidGroupingExpression, Owner.Grouping.Expressions[i].Text));
                    values[i] = null;
                }
            }
        }

        private void CalcSortingExpressions(object[] values)
        {
            for (int i = 0; i < Owner.Sorting.Expressions.Count; i++)
            {
                DependenciesEnum dependencies;
                if (!Document.ScriptEngine.Calculate(Owner.Sorting.Expressions[i].Expression.Text, Owner, out values[i], out dependencies))
                {
                    Owner.Owner.GetDocument().AddWarning(GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(), string.Format(Strings.DataHandlerBase.Errors.InvalidSortingExpression, Owner.Sorting.Expressions[i].Expression.Text));
                    values[i] = null;
                }
            }
        }

        /// <summary>
        /// Looks ahead with MoveNext and then restores the saved position, so the cursor and
        /// RowNumber end up unchanged.
        /// </summary>
        protected virtual bool InternalIsOnLastRecord()
        {
            DataHandlerPosition pos = GetPosition();
            try
            {
                return !MoveNext();
            }
            finally
            {
                SetPosition(pos);
            }
        }

        /// <summary>
        /// Derived handlers override this together with FillPositionObject and InternalSetPosition
        /// to save extra state.
        /// </summary>
        protected virtual DataHandlerPosition CreatePositionObject()
        {
            return new DataHandlerPosition();
        }

        protected virtual void FillPositionObject(DataHandlerPosition position)
        {
            position.CurrentPos = _currentPos;
            position.CurrentGroupPos = _currentGroupPos;
            position.RowNumber = _rowNumber;
        }

        protected virtual void InternalSetPosition(DataHandlerPosition position)
        {
            _currentPos = position.CurrentPos;
            _currentGroupPos = position.CurrentGroupPos;
            _rowNumber = position.RowNumber;
        }

        /// <summary>
        /// Filters are combined with AND, so the first one that is false rejects the record. A
        /// number counts as true unless it is zero, so 2 passes and 0 fails. An expression that
        /// cannot be evaluated, or that gives neither a bool nor a number, adds a warning and makes
        /// the record pass without checking the remaining filters.
        /// </summary>
        protected bool MeetFilters(ExpressionCollection filters)
        {
            if (filters == null || filters.Count == 0)
                return true;
            foreach (Expression expression in filters)
            {
                object value;
                DependenciesEnum dependencies;
                if (!Document.ScriptEngine.Calculate(expression.Text, Owner, out value, out dependencies))
                {
                    Owner.Owner.GetDocument().AddWarning(GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(), string.Format(Strings.DataHandlerBase.Errors.InvalidFilterExpression, expression.Text));
                    return true;
                }
                if (Utils.IsNumber(value))
                    value = Utils.AsNumber(value) == 0 ? false : true;
                if (!(value is bool))
                {
                    Owner.Owner.GetDocument().AddWarning(GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(), string.Format(Strings.DataHandlerBase.Errors.FilterExpressionReturnsNotBool, expression.Text));
                    return true;
                }
                if (!(bool)value)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads every record once and files it into a tree with one level per sort expression. For
        /// each key but the last, the record descends into the node with an equal value, which is
        /// created at its ordered spot if missing; the last key becomes a leaf with the record id.
        /// Example, ascending keys Country then City: (US, Boston), (DE, Berlin), (US, Austin) give
        /// DE{Berlin}, US{Austin, Boston}, flattened to ids in that order.
        /// </summary>
        protected void SortData()
        {
            SortedItemList list = new SortedItemList(Owner.Sorting.Expressions[0].Direction);

            object[] values = new object[Owner.Sorting.Expressions.Count];
            // Index of the final key; with a single sort expression it is 0, the loop below does
            // nothing and records go straight into the top list.
            int last = values.Length - 1;

            InternalBeginDataEnumeration();
            try
            {
                while (InternalMoveNext())
                {
                    CalcSortingExpressions(values);
                    int index;
                    SortedItemList nested = list;
                    for (int i = 0; i < last; i++)
                    {
                        if (nested.FindObjectIndex(values[i], out index))
                            nested = ((SortedNode)nested[index]).Children;
                        else
                        {
                            SortedNode node = new SortedNode(values[i], Owner.Sorting.Expressions[i + 1].Direction);
                            nested.Insert(index, node);
                            nested = node.Children;
                        }
                    }
                    // The found flag is ignored: a record whose final key equals existing ones is
                    // inserted among them.
                    nested.FindObjectIndex(values[last], out index);
                    nested.Insert(index, new SortedItem(values[last], InternalGetCurrentRecordId()));
                }
            }
            finally
            {
                InternalEndDataEnumeration();
            }

            _sortedData = new List<TRecordId>();
            // AddObjects reads this[0], so an empty source is skipped and leaves an empty list.
            if (list.Count > 0)
                list.AddObjects(_sortedData);
        }

        /// <summary>
        /// Groups are created in order of first appearance and keep their records in enumeration
        /// order, so with sorting the records inside each group stay sorted. Equal grouping values
        /// need not be adjacent, since FindByValues searches all groups for each record.
        /// </summary>
        protected void GroupData()
        {
            GroupList list = new GroupList();

            if (_sortedData != null)
            {
                // Moves _currentPos through the sorted ids; GetValue reads
                // _sortedData[_currentPos], so field reads made through GetValue during this loop
                // see the current record.
                _currentPos = 0;
                while (_currentPos < _sortedData.Count)
                {
                    object[] values = new object[Owner.Grouping.Expressions.Count];
                    CalcGroupingExpressions(values);
                    Group group = list.FindByValues(values);
                    if (group == null)
                    {
                        group = new Group(values);
                        list.Add(group);
                    }
                    group.Records.Add(_sortedData[_currentPos]);
                    _currentPos++;
                }
            }
            else
            {
                InternalBeginDataEnumeration();
                try
                {
                    while (InternalMoveNext())
                    {
                        object[] values = new object[Owner.Grouping.Expressions.Count];
                        CalcGroupingExpressions(values);
                        Group group = list.FindByValues(values);
                        if (group == null)
                        {
                            group = new Group(values);
                            list.Add(group);
                        }
                        group.Records.Add(InternalGetCurrentRecordId());
                    }
                }
                finally
                {
                    InternalEndDataEnumeration();
                }
            }

            _groupedData = list;
        }

        /// <summary>
        /// With grouping, the sorted list only feeds GroupData and is then dropped, so navigation
        /// and GetValue use the groups alone.
        /// </summary>
        protected virtual void InternalPrepareDataEnumeration()
        {
            if (Owner.Grouping.Defined)
            {
                if (Owner.Sorting.Defined)
                    SortData();
                GroupData();
                _sortedData = null;
            }
            else
            {
                if (Owner.Sorting.Defined)
                    SortData();
            }
        }

        /// <summary>
        /// Reads from the derived enumerator's current record; used when neither a sorted nor a
        /// grouped list exists.
        /// </summary>
        protected virtual object InternalGetValue(string fieldName)
        {
            return InternalGetValue(fieldName, InternalGetCurrentRecordId());
        }

        protected virtual void InternalGetFields(FieldCollection fields)
        {
        }

        /// <summary>
        /// -1 so that the first GroupMoveNext lands on the first record of the group.
        /// </summary>
        protected virtual void InternalGroupFirst()
        {
            _currentGroupPos = -1;
        }

        protected virtual void InternalBeginGroupEnumeration()
        {
            _currentGroupPos = -1;
        }

        protected virtual void InternalEndGroupEnumeration()
        {
        }

        /// <summary>
        /// Pre-increments, so the first call after GroupFirst or BeginGroupEnumeration selects
        /// index 0; _currentPos picks the group.
        /// </summary>
        protected virtual bool InternalGroupMoveNext()
        {
            return (++_currentGroupPos < _groupedData[_currentPos].Records.Count);
        }

        protected virtual TRecordId InternalGroupGetCurrentRecordId()
        {
            return _groupedData[_currentPos].Records[_currentGroupPos];
        }

        protected virtual object InternalGroupGetValue(string fieldName)
        {
            return InternalGroupGetValue(fieldName, _groupedData[_currentPos].Records[_currentGroupPos]);
        }

        protected virtual object InternalGroupGetValue(string fieldName, TRecordId recordId)
        {
            return InternalGetValue(fieldName, recordId);
        }

        /// <summary>
        /// For built lists the answer comes from their counts: with 3 groups, positions 2 and above
        /// are the last. Otherwise the derived enumerator is probed by looking ahead.
        /// </summary>
        public bool IsOnLastRecord()
        {
            if (_groupedData != null)
                return _currentPos >= _groupedData.Count - 1;
            if (_sortedData != null)
                return _currentPos >= _sortedData.Count - 1;
            else
                return InternalIsOnLastRecord();
        }

        /// <summary>
        /// Starting at -1 makes the first MoveNext select entry 0. The derived enumerator is only
        /// started when no list was built, because building a list already reads it to the end.
        /// </summary>
        public void BeginDataEnumeration()
        {
            if (_dataEnumerationStarted)
                return;
            _dataEnumerationStarted = true;
            InternalPrepareDataEnumeration();
            if (_sortedData != null || _groupedData != null)
                _currentPos = -1;
            else
                InternalBeginDataEnumeration();
            _rowNumber = 0;
        }

        public void First()
        {
            if (_groupedData != null)
                _currentPos = -1;
            else if (_sortedData != null)
                _currentPos = -1;
            else
                InternalFirst();
            _rowNumber = 0;
        }

        /// <summary>
        /// Drops whichever list was built, so the next BeginDataEnumeration rebuilds it from
        /// current data.
        /// </summary>
        public void EndDataEnumeration()
        {
            if (_sortedData != null)
                _sortedData = null;
            else if (_groupedData != null)
                _groupedData = null;
            else
                InternalEndDataEnumeration();
            _dataEnumerationStarted = false;
        }

        /// <summary>
        /// _rowNumber grows on every call, including the final call that returns false.
        /// </summary>
        public bool MoveNext()
        {
            bool result;
            if (_groupedData != null)
                result = (++_currentPos < _groupedData.Count);
            else if (_sortedData != null)
                result = (++_currentPos < _sortedData.Count);
            else
                result = InternalMoveNext();
            _rowNumber++;
            return result;
        }

        /// <summary>
        /// The sorted list is checked first; it is null whenever grouped data exists. For grouped
        /// data the record is the group's record at _currentGroupPos, clamped into range: -1 before
        /// group enumeration reads the first record, and with 3 records a position of 3 after
        /// GroupMoveNext ran past the end reads record 2.
        /// </summary>
        public object GetValue(string fieldName)
        {
            if (_sortedData != null)
                return InternalGetValue(fieldName, _sortedData[_currentPos]);
            if (_groupedData != null)
            {
                int pos = _currentGroupPos;
                if (pos < 0)
                    pos = 0;
                else if (pos >= _groupedData[_currentPos].Records.Count)
                    pos = _groupedData[_currentPos].Records.Count - 1;
                return InternalGetValue(fieldName, _groupedData[_currentPos].Records[pos]);
            }            
            return InternalGetValue(fieldName);
        }

        /// <summary>
        /// Clears first, so derived handlers only add fields.
        /// </summary>
        public void GetFields(FieldCollection fields)
        {
            fields.Clear();
            InternalGetFields(fields);
        }

        /// <summary>
        /// Saves current dataset position.
        /// </summary>
        /// <returns>Current data handler position.</returns>
        public DataHandlerPosition GetPosition()
        {
            DataHandlerPosition position = CreatePositionObject();
            FillPositionObject(position);
            return position;
        }

        /// <summary>
        /// Restores saved dataset position.
        /// </summary>
        /// <param name="position">Saved dataset position.</param>
        public void SetPosition(DataHandlerPosition position)
        {
            InternalSetPosition(position);
        }

        public void BeginGroupEnumeration()
        {
            InternalBeginGroupEnumeration();
        }

        public void EndGroupEnumeration()
        {
            InternalEndGroupEnumeration();
        }

        public void GroupFirst()
        {
            InternalGroupFirst();
        }

        public bool GroupMoveNext()
        {
            return InternalGroupMoveNext();
        }

        public TRecordId GroupGetCurrentRecordId()
        {
            return InternalGroupGetCurrentRecordId();
        }

        public object GroupGetValue(string fieldName)
        {
            return InternalGroupGetValue(fieldName);
        }

        public object GroupGetValue(string fieldName, TRecordId recordId)
        {
            return InternalGroupGetValue(fieldName, recordId);
        }

        /// <summary>
        /// Disposes resources used by data handler.
        /// </summary>
        public virtual void Dispose()
        {
            // Only releases the built lists; the derived enumerator's own state is not touched
            // here.
            _groupedData = null;
            _sortedData = null;
        }

        /// <summary>
        /// Gets parent data binding object.
        /// </summary>
        public C1DataBinding Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Gets value indicating that we are between <see cref="BeginDataEnumeration"/>
        /// and <see cref="EndDataEnumeration"/> calls.
        /// </summary>
        public bool DataEnumerationStarted
        {
            get { return _dataEnumerationStarted; }
        }

        /// <summary>
        /// Gets document the data binding belongs to.
        /// </summary>
        public C1PrintDocument Document
        {
            get { return _owner.Document; }
        }

        C1PrintDocument IScriptContext.Document
        {
            get { return Document; }
        }

        /// <summary>
        /// The IScriptContext members give scripts this binding as the active data binding and
        /// supply no page or hyperlink.
        /// </summary>
        bool IScriptContext.SubstituteDependedValues
        {
            get { return false; }
        }

        C1Page IScriptContext.Page
        {
            get { return null; }
        }

        C1DataBinding IScriptContext.GetActiveDataBinding()
        {
            return _owner;
        }

        C1Hyperlink IScriptContext.Hyperlink
        {
            get { return null; }
        }

        /// <summary>
        /// Gets position of the current record. If the object is grouped will be returned
        /// record number of the first record in the current group.
        /// </summary>
        public int RowNumber
        {
            get { return _rowNumber; }
        }
    }
}
