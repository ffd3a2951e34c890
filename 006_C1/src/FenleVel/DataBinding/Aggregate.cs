/*
 * Computes named aggregate values (sum, average, count, min, max, distinct count, first, last,
 * variances and standard deviations) over the records of a data binding, and keeps them in a
 * collection owned by a data schema. Reading Value runs CalculateValue once. That method picks a
 * document-wide or group-wide pass over the binding's data handler and evaluates the expression
 * text through the document's script engine for each record. Each result goes into a fresh
 * AggFuncBase accumulator from GetFunc. The result stays cached until ResetValue or
 * ClearTemporaryInfo clears the flag. A pass either restores the handler position it saved or ends
 * the enumeration it began, so it can run in the middle of another enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;

namespace C1.FenleVel.DataBinding
{
    #region Aggregate

    /// <summary>
    /// A named aggregate definition plus its lazily computed, cached result.
    /// </summary>
    [C1ClassSerialization(true)]
    public class Aggregate : NamedCollectionItem
    {
        /// <summary>
        /// These defaults match the DefaultValue attributes on the fields below, so a value equal
        /// to its default is left out when serialized.
        /// </summary>
        internal const AggregateFuncEnum c_DefFunc = AggregateFuncEnum.Sum;
        internal const bool c_DefIgnoreNullValues = true;
        internal const RunningEnum c_DefRunning = RunningEnum.Document;

        /// <summary>
        /// Shared placeholder returned by AggregateCollection's name indexer when no aggregate has
        /// the requested name; its Value is always null and it is never calculated.
        /// </summary>
        private static Aggregate s_EmptyAggregate = new Aggregate();

        #region private * members

        [System.ComponentModel.DefaultValue(AggregateFuncEnum.Sum)]
        [System.Xml.Serialization.XmlAttribute("Func")]
        private AggregateFuncEnum _func;
        [System.Xml.Serialization.XmlAttribute("IgnoreNullValues")]
        [System.ComponentModel.DefaultValue(true)]
        private bool _ignoreNullValues = true;
        [System.Xml.Serialization.XmlElement("Expression")]
        [C1TypeSerialization(C1TypeSerializationEnum.None)]
        private Expression _expression;
        /// <summary>
        /// Stored as a reference to a binding defined elsewhere in the document, not as a nested
        /// copy.
        /// </summary>
        [C1Reference]
        [System.Xml.Serialization.XmlAttribute("DataBinding")]
        private C1DataBinding _dataBinding;
        [System.Xml.Serialization.XmlAttribute("Running")]
        [System.ComponentModel.DefaultValue(RunningEnum.Document)]
        private RunningEnum _running;

        /// <summary>
        /// Cache flag for _value; Value recalculates only while this is false, so anything that
        /// changes the data must clear it through ResetValue or ClearTemporaryInfo.
        /// </summary>
        private bool _valueCalculated;
        private object _value;

        #endregion

        #region internal * members
        /// <summary>
        /// Creates the expression up front so ExpressionText can be read and set without a null
        /// check; it also builds the shared EmptyAggregate.
        /// </summary>
        internal Aggregate()
        {
            _expression = new Expression();
        }
        #endregion

        #region C1Aggregate interfaces
        public Aggregate(string name)
            : this()
        {
            this.Name = name;
        }

        /// <summary>
        /// Assigns its arguments through the public properties after the name has been validated by
        /// the chained constructor.
        /// </summary>
        public Aggregate(string name, string expressionText, C1DataBinding dataBinding, RunningEnum running, AggregateFuncEnum func)
            : this(name)
        {
            this.ExpressionText = expressionText;
            this.DataBinding = dataBinding;
            this.Running = running;
            this.Func = func;
        }

        [System.Reflection.Obfuscation(Exclude=true)]
        private bool ShouldSerializeExpression()
        {
            return _expression.Text.Length > 0;
        }

        /// <summary>
        /// Null or empty names are rejected before the base class stores them, so every aggregate
        /// in a collection has a usable name for lookup.
        /// </summary>
        protected override void SetName(string newName)
        {
            if (newName == null || newName.Length == 0)
                throw new ArgumentException();
            base.SetName(newName);
        }

        #endregion


        #region routines to calc Aggregate's value
        /// <summary>
        /// Evaluates the expression against the binding's current record. If the script engine
        /// fails, it adds a warning to the document and returns null. That null then counts as a
        /// null value, so its effect depends on IgnoreNullValues.
        /// </summary>
        private object CalculateAggregateExpressionValue()
        {
            object value;
            DependenciesEnum d;
            if (!DataBinding.Document.ScriptEngine.Calculate(this.ExpressionText, this.DataBinding, out value, out d))
            {
                DataBinding.Owner.GetDocument().AddWarning(
                    GenerateErrorEnum.DataBinding,
                    DataBinding.Owner.GetDocumentLocation(),
                    String.Format(Strings.Aggregate.Errors.InvalidAggregateExpression, this.ExpressionText));
                return null;
            }
            return value;
        }

        /// <summary>
        /// Aggregates only the records of the current group. If an enumeration is already running,
        /// it saves the handler position and rewinds to the group's first record. Otherwise it
        /// starts one, moves to the first record and opens its group.
        /// </summary>
        private object CalculateGroupAggregate()
        {
            IDataHandler dh = DataBinding.DataHandler;
            DataHandlerPosition pos = null ;
            if (dh.DataEnumerationStarted)
            {
                pos = dh.GetPosition();
                dh.GroupFirst();
            }
            else
            {
                dh.BeginDataEnumeration();
                dh.MoveNext();
                dh.BeginGroupEnumeration();
            }
            try
            {
                AggFuncBase f = AggFuncBase.GetFunc(_func);
                f.Reset();
                // Each GroupMoveNext step makes the next record of the group current, so the
                // expression evaluation below sees that record.
                while (dh.GroupMoveNext())
                {
                    object o = CalculateAggregateExpressionValue();
                    f.Iterate(o, this.IgnoreNullValues);
                }
                return f.GetValue();
            }
            finally
            {
                // A saved position means the enumeration belongs to the caller and is put back as
                // it was. Otherwise the group and data enumerations opened above are closed in
                // reverse order.
                if (pos != null)
                {
                    dh.SetPosition(pos);
                }
                else
                {
                    dh.EndGroupEnumeration();
                    dh.EndDataEnumeration();
                }
            }
        }

        /// <summary>
        /// Aggregates every record of the binding. A running enumeration is saved and rewound with
        /// First, and a new one is started if none is running, so the MoveNext loop always covers
        /// the data from its start.
        /// </summary>
        private object CalculateDocumentAggregate()
        {
            IDataHandler dh = DataBinding.DataHandler;
            DataHandlerPosition pos = null;
            if (dh.DataEnumerationStarted)
            {
                pos = dh.GetPosition();
                dh.First();
            }
            else
            {
                dh.BeginDataEnumeration();
            }
            try
            {
                AggFuncBase f = AggFuncBase.GetFunc(_func);
                f.Reset();
                // With grouping, each MoveNext lands on a group and the inner loop visits that
                // group's records. Without grouping, each MoveNext is one record.
                if (DataBinding.Grouping.Defined)
                {
                    while (dh.MoveNext())
                    {
                        dh.BeginGroupEnumeration();
                        while (dh.GroupMoveNext())
                        {
                            object o = CalculateAggregateExpressionValue();
                            f.Iterate(o, this.IgnoreNullValues);
                        }
                        dh.EndGroupEnumeration();
                    }
                }
                else
                {
                    while (dh.MoveNext())
                    {
                        object o = CalculateAggregateExpressionValue();
                        f.Iterate(o, this.IgnoreNullValues);
                    }
                }
                return f.GetValue();
            }
            finally
            {
                if (pos != null)
                {
                    dh.SetPosition(pos);
                }
                else
                {
                    dh.EndDataEnumeration();
                }
            }
        }
        /// <summary>
        /// Document running always covers all records. Group running covers the current group only
        /// when the binding defines grouping, and otherwise falls back to the whole document. Any
        /// other Running value stores null, but it still marks the value as calculated.
        /// </summary>
        private void CalculateValue()
        {
            object value = null;
            switch (this.Running)
            {
                case RunningEnum.Document:
                    value = CalculateDocumentAggregate();
                    break;
                case RunningEnum.Group:
                    if (DataBinding.Grouping.Defined)
                        value = CalculateGroupAggregate();
                    else
                        value = CalculateDocumentAggregate();
                    break;
            }
            _value = value;
            _valueCalculated = true;
        }
        #endregion


        #region for internal use
        internal static Aggregate EmptyAggregate
        {
            get { return s_EmptyAggregate; }
        }

        /// <summary>
        /// Drops both the cached result and the flag, so the next read of Value recomputes.
        /// </summary>
        internal void ClearTemporaryInfo()
        {
            _value = null;
            _valueCalculated = false;
        }

        /// <summary>
        /// Only clears the flag; the stale _value is kept until the next read of Value overwrites
        /// it.
        /// </summary>
        internal void ResetValue()
        {
            _valueCalculated = false;
        }
        #endregion

        #region AggFunctions' classes
        /// <summary>
        /// Accumulator protocol: Reset once, Iterate once per evaluated record, then GetValue.
        /// GetFunc returns a new instance each time, so separate calculations never share state.
        /// </summary>
        internal abstract class AggFuncBase
        {
            public static AggFuncBase GetFunc(AggregateFuncEnum func)
            {
                switch (func)
                {
                    case AggregateFuncEnum.Sum: return new AggSum();
                    case AggregateFuncEnum.Average: return new AggAverage();
                    case AggregateFuncEnum.Count: return new AggCount();
                    case AggregateFuncEnum.Min: return new AggMin();
                    case AggregateFuncEnum.Max: return new AggMax();
                    case AggregateFuncEnum.CountDistinct: return new AggCountDistinct();
                    case AggregateFuncEnum.First: return new AggFirst();
                    case AggregateFuncEnum.Last: return new AggLast();
                    case AggregateFuncEnum.Var: return new AggVar();
                    case AggregateFuncEnum.VarP: return new AggVarP();
                    case AggregateFuncEnum.StDev: return new AggStDev();
                    case AggregateFuncEnum.StDevP: return new AggStDevP();
                }
                // Reached for any enum value not listed above.
                throw new ArgumentOutOfRangeException("func");
            }

            public abstract void Reset();
            public abstract object GetValue();
            public abstract void Iterate(object value, bool ignoreNullValues);
        }
        /// <summary>
        /// Adds only values that pass Utils.IsNumber and ignores the null flag. With no numeric
        /// values the result is a boxed 0.0 double.
        /// </summary>
        internal class AggSum : AggFuncBase
        {
            private double _value;

            public override void Reset()
            {
                _value = 0.0;
            }

            public override object GetValue()
            {
                return _value;
            }

            public override void Iterate(object value, bool ignoreNullValues)
            {
                if (Utils.IsNumber(value))
                    _value += Utils.AsNumber(value);
            }

        }
        /// <summary>
        /// Counts every value, numeric or not. Nulls are counted only when ignoreNullValues is
        /// false. The result is a boxed int.
        /// </summary>
        internal class AggCount : AggFuncBase
        {
            private int _value;

            public override void Reset()
            {
                _value = 0;
            }

            public override object GetValue()
            {
                return _value;
            }

            public override void Iterate(object value, bool ignoreNullValues)
            {
                if (!(ignoreNullValues && DatabindingUtils.IsNull(value)))
                    _value++;
            }

        }
        /// <summary>
        /// Only values that pass Utils.IsNumber are summed and counted. For example, 2 and 4 give 6
        /// / 2 = 3.0. With nothing counted, the result is 0.0 rather than a division by zero.
        /// </summary>
        internal class AggAverage : AggFuncBase
        {
            private double _value;
            private int _count;


            public override void Reset()
            {
                _value = 0.0;
                _count = 0;
            }

            public override object GetValue()
            {
                return _count == 0 ? 0.0 : _value / (double)_count;
            }

            public override void Iterate(object value, bool ignoreNullValues)
            {
                if (!ignoreNullValues || !DatabindingUtils.IsNull(value))
                    if (Utils.IsNumber(value))
                    {
                        _count++;
                        _value += Utils.AsNumber(value);
                    }
            }

        }
        /// <summary>
        /// The first accepted value seeds the minimum, and later values replace it when
        /// Utils.CompareObjects ranks them lower. The values need not be numbers. With no values
        /// the result is null.
        /// </summary>
        internal class AggMin : AggFuncBase
        {
            private object _value;

            public override void Reset()
            {
                _value = null;
            }

            public override object GetValue()
            {
                return _value;
            }

            public override void Iterate(object value, bool ignoreNullValues)
            {
                if (ignoreNullValues)
                    if (DatabindingUtils.IsNull(value))
                        return;
                if (_value == null)
                {
                    _value = value;
                }
                else
                {
                    if (Utils.CompareObjects(value, _value) < 0)
                        _value = value;
                }
            }

        }
        /// <summary>
        /// Mirrors AggMin, with Utils.CompareObjects keeping the value ranked highest; returns null
        /// when no value was accepted.
        /// </summary>
        private class AggMax : AggFuncBase
        {
            private object _value;

            public override void Reset()
            {
                _value = null;
            }

            public override object GetValue()
            {
                return _value;
            }

            public override void Iterate(object value, bool ignoreNullValues)
            {
                if (ignoreNullValues)
                    if (DatabindingUtils.IsNull(value))
                        return;
                if (_value == null)
                {
                    _value = value;
                }
                else
                {
                    if (Utils.CompareObjects(value, _value) > 0)
                        _value = value;
                }
            }
        }
        /// <summary>
        /// Counts distinct values using the hashtable's key equality, with null counted at most
        /// once and only when nulls are not ignored. For example, 1, 1, 2 and null with nulls kept
        /// gives 3.
        /// </summary>
        internal class AggCountDistinct : AggFuncBase
        {
            private Hashtable _processedValues;
            private int _count;
            private bool _nullProcessed;

            public override void Reset()
            {
                _processedValues = new Hashtable();
                _count = 0;
            }

            public override object GetValue()
            {
                return _count;
            }

            public override void Iterate(object value, bool ignoreNullValues)
            {
                if (ignoreNullValues && DatabindingUtils.IsNull(value))
                    return;
                if (DatabindingUtils.IsNull(value))
                {
                    if (_nullProcessed)
                    {
                        return;
                    }
                    _nullProcessed = true;
                    _count++;
                    return;
                }

                if (_processedValues.ContainsKey(value))
                {
                    return;
                }
                _processedValues.Add(value, null);
                _count++;
            }

        }
        /// <summary>
        /// A separate _hasValue flag lets a null that is accepted first, with nulls not ignored,
        /// stay as the result instead of being replaced by a later value.
        /// </summary>
        internal class AggFirst : AggFuncBase
        {
            private bool _hasValue;
            private object _value;

            public override void Reset()
            {
                _hasValue = false;
                _value = null;
            }

            public override object GetValue()
            {
                return _value;
            }

            public override void Iterate(object value, bool ignoreNullValues)
            {
                if (_hasValue)
                    return;
                if (ignoreNullValues && DatabindingUtils.IsNull(value))
                    return;
                _hasValue = true;
                _value = value;
            }

        }
        /// <summary>
        /// Keeps overwriting, so the result is the last accepted value, or null when there was
        /// none.
        /// </summary>
        internal class AggLast : AggFuncBase
        {
            private object _value;

            public override void Reset()
            {
                _value = null;
            }

            public override object GetValue()
            {
                return _value;
            }

            public override void Iterate(object value, bool ignoreNullValues)
            {
                if (ignoreNullValues && DatabindingUtils.IsNull(value))
                    return;
                _value = value;
            }

        }
        /// <summary>
        /// Collects the numbers and leaves the final formula to subclasses, which receive the mean,
        /// the sum of squared deviations and the count. Nulls are skipped or counted as 0.0
        /// depending on the flag, and non-numeric values are dropped. With no values collected the
        /// result is null.
        /// </summary>
        internal abstract class AggVarStDevBase : AggFuncBase
        {

            private List<double> _values;

            public override void Reset()
            {
                _values = new List<double>();
            }

            protected abstract object GetValue(double average, double sumSquares, int valuesCount);

            public override object GetValue()
            {
                if (_values.Count <= 0)
                {
                    return null;
                }
                // Two passes are needed because every deviation is measured from the finished
                // mean. For example, 2, 4 and 6 give mean 4 and sumSquares 4 + 0 + 4 = 8.
                double average = 0.0;
                foreach (double d in _values)
                    average += d;
                average /= _values.Count;

                double sumSquares = 0.0;
                foreach (double d in _values)
                    sumSquares += (d - average) * (d - average);
                return GetValue(average, sumSquares, _values.Count);
            }

            public override void Iterate(object value, bool ignoreNullValues)
            {
                if (DatabindingUtils.IsNull(value))
                {
                    if (ignoreNullValues)
                        return;
                    _values.Add(0.0);
                }
                else
                {
                    if (Utils.IsNumber(value))
                        _values.Add(Utils.AsNumber(value));
                }
            }
        }
        /// <summary>
        /// Sample variance divides by count minus one and is null for fewer than two values. For 2,
        /// 4 and 6 it gives 8 / 2 = 4.
        /// </summary>
        internal class AggVar : AggVarStDevBase
        {
            protected override object GetValue(double average, double sumSquares, int valuesCount)
            {
                if (valuesCount < 2)
                {
                    return null;
                }
                return sumSquares / (valuesCount - 1);
            }
        }
        /// <summary>
        /// Population variance divides by the count. For 2, 4 and 6 it gives 8 / 3, about 2.667. A
        /// single value gives 0.
        /// </summary>
        internal class AggVarP : AggVarStDevBase
        {
            protected override object GetValue(double average, double sumSquares, int valuesCount)
            {
                return sumSquares / valuesCount;
            }
        }
        /// <summary>
        /// Square root of the sample variance. For 2, 4 and 6 it gives sqrt(4) = 2. It is null for
        /// fewer than two values.
        /// </summary>
        internal class AggStDev : AggVarStDevBase
        {
            protected override object GetValue(double average, double sumSquares, int valuesCount)
            {
                if (valuesCount < 2)
                {
                    return null;
                }
                return System.Math.Sqrt(sumSquares / (valuesCount - 1));
            }
        }
        /// <summary>
        /// Square root of the population variance. For 2, 4 and 6 it gives sqrt(8 / 3), about
        /// 1.633.
        /// </summary>
        internal class AggStDevP : AggVarStDevBase
        {
            protected override object GetValue(double average, double sumSquares, int valuesCount)
            {
                return System.Math.Sqrt(sumSquares / valuesCount);
            }
        }
        #endregion

        #region public properties

        /// <summary>
        /// Copies the settings only when the source is an Aggregate; otherwise nothing changes. The
        /// expression's contents are copied into this instance's own Expression, while the data
        /// binding reference is shared. The cached result is not copied.
        /// </summary>
        public override void AssignFrom(NamedCollectionItem source)
        {
            Aggregate aggregate = source as Aggregate;
            if (aggregate != null)
            {
                _func = aggregate._func;
                _ignoreNullValues = aggregate._ignoreNullValues;
                _expression.AssignFrom(aggregate._expression);
                _dataBinding = aggregate._dataBinding;
                _running = aggregate._running;
            }
        }

        public AggregateCollection Owner
        {
            get { return (AggregateCollection)base.Owner; }
        }

        public AggregateFuncEnum Func
        {
            get { return _func; }
            set { _func = value; }
        }

        public bool IgnoreNullValues
        {
            get { return _ignoreNullValues; }
            set { _ignoreNullValues = value; }
        }

        public Expression Expression
        {
            get { return _expression; }
        }

        public string ExpressionText
        {
            get { return _expression.Text; }
            set { _expression.Text = value; }
        }

        public C1DataBinding DataBinding
        {
            get { return _dataBinding; }
            set { _dataBinding = value; }
        }

        public RunningEnum Running
        {
            get { return _running; }
            set { _running = value; }
        }

        /// <summary>
        /// Computes on first read and returns the cached result afterwards. Reading it on
        /// EmptyAggregate gives null without touching any data binding.
        /// </summary>
        public object Value
        {
            get
            {
                if (this == EmptyAggregate)
                    return null;
                if (!_valueCalculated)
                    CalculateValue();
                return _value;
            }
        }
        #endregion
    }
    #endregion

    #region AggregateCollection

    public class AggregateCollection : NamedCollection
    {
        public AggregateCollection(C1DataSchema owner)
            : base(owner)
        {
        }
        
        /// <summary>
        /// Clears the cached results of all contained aggregates so they recompute on their next
        /// read.
        /// </summary>
        internal void ClearTemporaryInfo()
        {
            foreach (Aggregate a in this)
                a.ClearTemporaryInfo();
        }

        public int Add(Aggregate aggregate)
        {
            return AddInt(aggregate);
        }

        public C1DataSchema Owner
        {
            get
            {
                return (C1DataSchema)base.Owner;
            }
        }

        public Aggregate this[int index]
        {
            get
            {
                return (Aggregate)GetByIndex(index);
            }
        }

        /// <summary>
        /// An unknown name returns the shared EmptyAggregate instead of null or an exception, so
        /// callers can read Value directly and get null.
        /// </summary>
        public Aggregate this[string name]
        {
            get
            {
                int i = IndexOfName(name);
                if (i != -1)
                    return this[i];
                else
                    return Aggregate.EmptyAggregate;
            }
        }
    }
    #endregion
}
