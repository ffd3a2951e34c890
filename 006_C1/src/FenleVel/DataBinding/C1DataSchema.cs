/*
 * Holds the data sources, data sets and aggregates of a print document. Each collection is created
 * with the schema as its owner. ClearTemporaryInfo fans out to every data source, every data set
 * and the aggregate collection, so cached per-run state is dropped across all three. The
 * ICollectionOwner callbacks do nothing, so adding, removing or replacing items triggers no
 * reaction from the schema.
 */
using C1.FenleVel.Serialization;

namespace C1.FenleVel.DataBinding
{
	#region DataSchema
	[C1ClassSerialization(true)]
	public class C1DataSchema : ICollectionOwner
	{
		#region * fields
        [C1ParentReference]
        private C1PrintDocument _owner;
		[System.Xml.Serialization.XmlElement("DataSources")]
		[C1TypeSerialization(C1TypeSerializationEnum.Content)]
		[C1CollectionSerialization(false, true)]
		private DataSourceCollection _dataSources;
		[System.Xml.Serialization.XmlElement("DataSets")]
		[C1TypeSerialization(C1TypeSerializationEnum.Content)]
		[C1CollectionSerialization(false, true)]
		private DataSetCollection _dataSets;
		[System.Xml.Serialization.XmlElement("Aggregates")]
		[C1TypeSerialization(C1TypeSerializationEnum.Content)]
		[C1CollectionSerialization(false, false)]
		private AggregateCollection _aggregates;
		#endregion
        #region private *
        /// <summary>
        /// Creates all three collections here so no later code needs to check them for null; the
        /// internal constructor chains to it and then records the document.
        /// </summary>
        private C1DataSchema()
        {
            this._dataSources = new DataSourceCollection(this);
            this._dataSets = new DataSetCollection(this);
            this._aggregates = new AggregateCollection(this);
        }
        #endregion

        #region internal *
        internal C1DataSchema(C1PrintDocument owner) : this()
        {
            _owner = owner;
        }

        /// <summary>
        /// The schema counts as worth serializing only when it has at least one data set or data
        /// source.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return (this._dataSets.Count > 0) ||
                   (this._dataSources.Count > 0);
        }

        internal void ClearTemporaryInfo()
        {
            foreach(DataSource ds in _dataSources)
                ds.ClearTemporaryInfo();
            foreach (DataSet ds in _dataSets)
                ds.ClearTemporaryInfo();
            _aggregates.ClearTemporaryInfo();
        }
        #endregion

        /// <summary>
        /// Clears all schema's collections.
        /// </summary>
        public void Clear()
        {
            _dataSources.Clear();
            _dataSets.Clear();
            _aggregates.Clear();
        }

        public C1PrintDocument Owner
        {
            get
            {
                return _owner;
            }
        }

        public DataSourceCollection DataSources
        {
            get
            {
                return _dataSources;
            }
        }

        public DataSetCollection DataSets
        {
            get
            {
                return _dataSets;
            }
        }

        public AggregateCollection Aggregates
        {
            get
            {
                return _aggregates;
            }
        }

        #region ICollectionOwner Members

        /// <summary>
        /// Empty handlers: the schema is notified of collection changes but keeps no state that
        /// depends on them.
        /// </summary>
        void ICollectionOwner.OnClear(object sender)
        {
        }
        void ICollectionOwner.OnClearComplete(object sender)
        {
        }
        void ICollectionOwner.OnInsert(object sender, int index, object item)
        {
        }
        void ICollectionOwner.OnInsertComplete(object sender, int index, object item)
        {
        }
        void ICollectionOwner.OnRemove(object sender, int index, object item)
        {
        }
        void ICollectionOwner.OnRemoveComplete(object sender, int index, object item)
        {
        }
        void ICollectionOwner.OnSet(object sender, int index, object oldValue, object newValue)
        {
        }
        void ICollectionOwner.OnSetComplete(object sender, int index, object oldValue, object newValue)
        {
        }
        #endregion
    }
	#endregion

}
