using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using C1.FenleVel.Serialization;
using C1.FenleVel.DataBinding;
using C1.FenleVel;
using C1.TalleRen;

namespace C1.FenleVel.DataBinding
{
    #region ** ConnectionProperties

	/// <summary>
	/// The <see cref="ConnectionProperties"/> type contains properties required for connecting to a data source.
	/// </summary>
	[C1ClassSerialization(true)]
	public class ConnectionProperties
	{
        internal const DataProviderEnum c_DefDataProvider = DataProviderEnum.SQL;
        internal const bool c_DefIntegratedSecurity = true;

        #region ** constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionProperties"/> class.
		/// </summary>
		public ConnectionProperties()
		{
		}
		#endregion	// ** constructors

		#region ** fields

        [System.ComponentModel.DefaultValue(DataProviderEnum.SQL)]
		[XmlAttribute("DataProvider")]
		private DataProviderEnum _dataProvider;

        [XmlAttribute("ConnectString")]
		private string _connectString;

        [XmlAttribute("IntegratedSecurity")]
        [System.ComponentModel.DefaultValue(true)]
        private bool _integratedSecurity = true;
        #endregion	// ** fields
        
		#region ** internal

        internal bool ShouldSerialize()
        {
            // This is true only when some value differs from its default. A null or empty
            // connection string counts as default.
            return _dataProvider != c_DefDataProvider || !string.IsNullOrEmpty(_connectString) || _integratedSecurity != c_DefIntegratedSecurity;
        }

		/// <summary>
		/// Creates a <see cref="System.Data.Common.DbConnection"/> object.
		/// </summary>
		/// <returns>The new <see cref="System.Data.Common.DbConnection"/> object.</returns>
		internal System.Data.Common.DbConnection CreateConnection()
		{
			// Providers without a case here, such as XmlFile, give null. The caller must handle
			// that.
			switch (_dataProvider)
			{
				case DataProviderEnum.ODBC:
				{
					return new System.Data.Odbc.OdbcConnection( ConnectString );
				}

				case DataProviderEnum.OLEDB:
				{
					return new System.Data.OleDb.OleDbConnection( ConnectString );
				}

				case DataProviderEnum.Oracle:
				{
					return new System.Data.OracleClient.OracleConnection( ConnectString );
				}
				case DataProviderEnum.SQL:
				{
                    System.Data.SqlClient.SqlConnectionStringBuilder csb = new System.Data.SqlClient.SqlConnectionStringBuilder(ConnectString);
                    csb.IntegratedSecurity = _integratedSecurity;
					return new System.Data.SqlClient.SqlConnection(csb.ConnectionString);
				}
				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Creates a <see cref="System.Data.Common.DbDataAdapter"/> object.
		/// </summary>
		/// <param name="command"></param>
		/// <returns>The new <see cref="System.Data.Common.DbDataAdapter"/> object.</returns>
		internal System.Data.Common.DbDataAdapter CreateDataAdapter( System.Data.Common.DbCommand command )
		{
			// The command must come from the same provider as _dataProvider. Otherwise the cast
			// throws InvalidCastException.
			switch (_dataProvider)
			{
				case DataProviderEnum.ODBC:
				{
					return new System.Data.Odbc.OdbcDataAdapter( (System.Data.Odbc.OdbcCommand)command );
				}

				case DataProviderEnum.OLEDB:
				{
					return new System.Data.OleDb.OleDbDataAdapter( (System.Data.OleDb.OleDbCommand)command );
				}

				case DataProviderEnum.Oracle:
				{
					return new System.Data.OracleClient.OracleDataAdapter( (System.Data.OracleClient.OracleCommand)command );
				}

				case DataProviderEnum.SQL:
				{
					return new System.Data.SqlClient.SqlDataAdapter((System.Data.SqlClient.SqlCommand)command );
				}

				default:
				{
					return null;
				}
			}
		}

		#endregion	// ** internal
		
        #region ** public

		/// <summary>
		/// Assigns property values from another <see cref="ConnectionProperties"/> object.
		/// </summary>
		/// <param name="source">Specifies source <see cref="ConnectionProperties"/> object.</param>
		public void AssignFrom(ConnectionProperties source)
		{
			_dataProvider = source._dataProvider;
			_connectString = source._connectString;
            _integratedSecurity = source._integratedSecurity;
		}

		/// <summary>
		/// Gets or sets the type of data provider.
		/// </summary>
		public DataProviderEnum DataProvider
		{
			get
			{
				return _dataProvider;
			}
			set
			{
				_dataProvider = value;
			}
		}

		/// <summary>
		/// Gets or sets the connection string.
		/// </summary>
		public string ConnectString
		{
			get
			{
				// A null connection string reads as empty, so the connection constructors never
				// receive null.
				return (_connectString != null ? _connectString : string.Empty);
			}
			set
			{
				_connectString = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the security for connection string is integrated.
		/// </summary>		
		public bool IntegratedSecurity
		{
			get
			{
				return _integratedSecurity;
			}
			set
			{
				_integratedSecurity = value;
			}
		}

		#endregion	// ** public

	}

    #endregion ** ConnectionProperties

	#region ** DataHandler classes

	#region ** DataHandlerIEnumerableBase

	/// <summary>
	/// The <see cref="DataHandlerIEnumerableBase"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal abstract class DataHandlerIEnumerableBase : DataHandlerBase<object>
	{
        #region ** ctor

		/// <summary>
		/// Initializes a new instance of the <b>DataHandlerIEnumerableBase</b> type.
		/// </summary>
		public DataHandlerIEnumerableBase( C1DataBinding owner )
			: base( owner )
		{
		}

		#endregion //ctor

        #region ** fields
		private bool _propertiesResolved;
		private PropertyDescriptorCollection _properties;
        #endregion //fields

		#region ** methods

		//resolve properties
		private void ResolveProperties()
		{
			// The flag is set before the lookup, so a source without ITypedList is also cached, as
			// null, and reflection is used from then on.
			if ( _propertiesResolved )
				return;
			_propertiesResolved = true;
			ITypedList typedList = GetITypedList();
			if ( typedList != null )
				_properties = typedList.GetItemProperties( null );
		}

		//get field value for object for current record
		protected override object InternalGetValue( string fieldName, object recordId )
		{
			if ( recordId == null )
				return null;
			ResolveProperties();
			if ( _properties == null )
			{
				// Without ITypedList each record is read by reflection on its own runtime type. A
				// missing or write-only property gives null.
				PropertyInfo pi = recordId.GetType().GetProperty( fieldName, BindingFlags.Instance | BindingFlags.Public );
				return ( pi != null && pi.CanRead ) ? pi.GetValue( recordId, null ) : null;
			}
			// The descriptors come from the collection's item properties. A name not among them
			// gives null.
			PropertyDescriptor pd = _properties[fieldName];
			return ( pd != null ) ? pd.GetValue( recordId ) : null;
		}

		//retrieve fields from the first record
		protected override void InternalGetFields( FieldCollection fields )
		{
			// Typed-list properties take precedence. Otherwise the public readable properties of
			// the first object define the field list, and an empty source gives no fields.
			ResolveProperties();
			if ( _properties != null )
			{
				foreach ( PropertyDescriptor pd in _properties )
				{
					fields.Add( new Field( pd.Name ) );
				}
				return;
			}
			object obj = GetFirstObject();
			if ( obj == null )
				return;
            PropertyInfo[] pis = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
			foreach ( PropertyInfo pi in pis )
			{
				if ( pi.CanRead )
					fields.Add( new Field( pi.Name ) );
			}
		}
		#endregion //methods

        #region ** abstract

        //retrieve the first object from the collection
        //return null if the list is empty
        protected abstract object GetFirstObject();

		//get ITypedList interface implemented by data collection object
        protected abstract ITypedList GetITypedList();
        #endregion //abstract
    }
	#endregion DataHandlerIEnumerableBase

	#region ** DataHandlerBindingSource

	/// <summary>
	/// The <b>DataHandlerBindingSource</b> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class DataHandlerBindingSource : DataHandlerIEnumerableBase
	{
        #region ** ctor

		/// <summary>
		/// Initializes a new instance of the <b>DataHandlerBindingSource</b> type.
		/// </summary>
		public DataHandlerBindingSource( C1DataBinding owner )
			: base( owner )
		{
		}
        #endregion //ctor
		
        #region ** fields
		private int _rowIndex;
        #endregion //fields

		#region ** properties

		private int RowIndex
		{
			get
			{
				return _rowIndex;
			}
			set
			{
				// The BindingSource Position is moved together with the index, because
				// InternalGetCurrentRecordId reads BindingSource.Current rather than indexing.
				_rowIndex = value;
				( (System.Windows.Forms.BindingSource)Owner.CalculatedDataSource ).Position = _rowIndex;
			}
		}

		#endregion //properties

        #region ** overrides

        /// <summary>
        /// No sample object is provided, so fields for a BindingSource come only from its
        /// ITypedList item properties.
        /// </summary>
        protected override object GetFirstObject()
		{
			return null;
		}
		
        //get ITypedList interface implemented by data collection object
		protected override System.ComponentModel.ITypedList GetITypedList()
		{
			return (ITypedList)Owner.CalculatedDataSource;
		}

		protected override void FillPositionObject( DataHandlerPosition position )
		{
			base.FillPositionObject( position );
			position.Record = RowIndex;
		}

		protected override void InternalSetPosition( DataHandlerPosition position )
		{
			// The index is restored before the base call so the BindingSource is already
			// positioned when the base logic runs.
			RowIndex = position.Record;
			base.InternalSetPosition( position );
		}

		protected override void InternalBeginDataEnumeration()
		{
			RowIndex = -1;
		}

		protected override void InternalFirst()
		{
			RowIndex = -1;
		}

		protected override void InternalEndDataEnumeration()
		{
			RowIndex = -1;
		}

		protected override bool InternalMoveNext()
		{
			// The index and Position advance before the filters run, so the filters see the
			// candidate row as current. The loop stops at Count.
			while ( ( RowIndex = RowIndex + 1 ) < ( (System.Windows.Forms.BindingSource)Owner.CalculatedDataSource ).Count )
			{
				if ( MeetFilters( Owner.Filters ) )
				{
					return true;
				}
			}
			return false;
		}

		protected override object InternalGetCurrentRecordId()
		{
			return ( (System.Windows.Forms.BindingSource)Owner.CalculatedDataSource ).Current;
		}

		public override IDataHandler CreateGroupDataHandler( C1DataBinding owner )
		{
			return new DataHandlerBindingSourceNestedGroup( owner, this );
		}
		#endregion //overrides
	}
	#endregion DataHandlerBindingSource

	#region ** DataHandlerNestedGroup

	/// <summary>
	/// The <see cref="DataHandlerNestedGroup{TRecordId}"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal abstract class DataHandlerNestedGroup<TRecordId> : DataHandlerBase<TRecordId>
	{
        #region ** ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="DataHandlerNestedGroup{TRecordId}"/> type.
		/// </summary>
		public DataHandlerNestedGroup( C1DataBinding owner, DataHandlerBase<TRecordId> parentDataHandler )
			: base( owner )
		{
			_parentDataHandler = parentDataHandler;
		}
		#endregion ctor

		#region ** fields
		private DataHandlerBase<TRecordId> _parentDataHandler;
		#endregion fields

        #region ** overrides
		protected override DataHandlerPosition CreatePositionObject()
		{
			// A nested group keeps no position of its own. It borrows the parent's, which is why
			// FillPositionObject adds nothing.
			return _parentDataHandler.GetPosition();
		}

		protected override void FillPositionObject( DataHandlerPosition position )
		{
		}

		protected override void InternalSetPosition( DataHandlerPosition position )
		{
			// Navigation, values and fields are all forwarded to the parent's group methods, so
			// the group walks the parent's data.
			_parentDataHandler.SetPosition( position );
		}

		protected override void InternalBeginDataEnumeration()
		{
			_parentDataHandler.BeginGroupEnumeration();
		}

		protected override void InternalEndDataEnumeration()
		{
			_parentDataHandler.EndGroupEnumeration();
		}

		protected override void InternalFirst()
		{
			_parentDataHandler.GroupFirst();
		}

		protected override bool InternalMoveNext()
		{
			return _parentDataHandler.GroupMoveNext();
		}

		protected override TRecordId InternalGetCurrentRecordId()
		{
			return _parentDataHandler.GroupGetCurrentRecordId();
		}

		protected override object InternalGetValue( string fieldName, TRecordId recordId )
		{
			return _parentDataHandler.GroupGetValue( fieldName, recordId );
		}

		protected override object InternalGetValue( string fieldName )
		{
			return _parentDataHandler.GroupGetValue( fieldName );
		}

		protected override void InternalGetFields( FieldCollection fields )
		{
			_parentDataHandler.GetFields( fields );
		}
		#endregion //overrides

        #region ** public
		public DataHandlerBase<TRecordId> ParentDataHandler
		{
			get
			{
				return _parentDataHandler;
			}
		}
		#endregion public
	}
	#endregion DataHandlerNestedGroup

	#region ** DataHandlerBindingSourceNestedGroup

	/// <summary>
	/// The <see cref="DataHandlerBindingSourceNestedGroup"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class DataHandlerBindingSourceNestedGroup : DataHandlerNestedGroup<object>
	{
        #region ** ctor

		/// <summary>
		/// Initializes a new instance of the DataHandlerBindingSourceNestedGroup type.
		/// </summary>
		public DataHandlerBindingSourceNestedGroup( C1DataBinding owner, DataHandlerBase<object> parentDataHandler )
			: base( owner, parentDataHandler )
		{
		}
		#endregion ctor

        #region ** overrides
        public override IDataHandler CreateGroupDataHandler( C1DataBinding owner )
        {
            return new DataHandlerBindingSourceNestedGroup( owner, this );
        }
        #endregion //overrides
	}
	#endregion DataHandlerBindingSourceNestedGroup

	#region ** DataHandlerIListBase

	/// <summary>
	/// The <see cref="DataHandlerIListBase"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal abstract class DataHandlerIListBase : DataHandlerIEnumerableBase
	{
        #region ** ctor

		/// <summary>
		/// Initializes a new instance of the <b>DataHandlerIListBase</b> type.
		/// </summary>
		public DataHandlerIListBase( C1DataBinding owner )
			: base( owner )
		{
		}
		#endregion ctor

        #region ** fields
		private int _rowIndex;
        #endregion fields

        protected override object GetFirstObject()
		{
			IList list = List;
			// An empty or null list gives no sample object.
			if ( list != null && list.Count > 0 )
			{
				return list[0];
			}
			return null;
		}

		protected override ITypedList GetITypedList()
		{
			return List as ITypedList;
		}

        #region ** overrides
		protected override void FillPositionObject( DataHandlerPosition position )
		{
			base.FillPositionObject( position );
			position.Record = _rowIndex;
		}

		protected override void InternalSetPosition( DataHandlerPosition position )
		{
			_rowIndex = position.Record;
			base.InternalSetPosition( position );
		}

		protected override void InternalBeginDataEnumeration()
		{
			_rowIndex = -1;
		}

		protected override void InternalEndDataEnumeration()
		{
			_rowIndex = -1;
		}

		protected override void InternalFirst()
		{
			_rowIndex = -1;
		}

		protected override bool InternalMoveNext()
		{
			// The index is advanced before filtering so the filters see the candidate row through
			// InternalGetCurrentRecordId.
			while ( ( _rowIndex = _rowIndex + 1 ) < List.Count )
			{
				if ( MeetFilters( Owner.Filters ) )
				{
					return true;
				}
			}
			return false;
		}

		protected override object InternalGetCurrentRecordId()
		{
			return List[_rowIndex];
		}
		#endregion //overrides
        
        #region ** abstract
        protected abstract IList List { get; }
		#endregion

	}
	#endregion DataHandlerIListBase

	#region ** DataHandlerIListSource

	/// <summary>
	/// The <see cref="DataHandlerIListSource"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class DataHandlerIListSource : DataHandlerIListBase
	{
        #region ** ctor
		/// <summary>
		/// Initializes a new instance of the DataHandlerIListSource type.
		/// </summary>
		public DataHandlerIListSource( C1DataBinding owner )
			: base( owner )
		{
		}
		#endregion ctor

        #region ** fields
		private bool _listResolved;
		private IList _list;
        #endregion fields

        #region ** properties
		protected override IList List
		{
			get
			{
				if ( !_listResolved )
				{
					_listResolved = true;
					// GetList is called at most once. The result, even null, is kept until Dispose
					// clears it.
					_list = ( (IListSource)Owner.CalculatedDataSource ).GetList();
				}
				return _list;
			}
		}
        #endregion properties

        #region ** methods
        public override void Dispose()
        {
            base.Dispose();
            _list = null;
        }

        public override IDataHandler CreateGroupDataHandler( C1DataBinding owner )
        {
            return new DataHandlerIListSourceNestedGroup( owner, this );
        }
        #endregion methods
	}
	#endregion DataHandlerIListSource

	#region ** DataHandlerIListSourceNestedGroup

	/// <summary>
	/// The <see cref="DataHandlerIListSourceNestedGroup"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class DataHandlerIListSourceNestedGroup : DataHandlerNestedGroup<object>
	{
        #region ** ctor

		/// <summary>
		/// Initializes a new instance of the DataHandlerIListSourceNestedGroup type.
		/// </summary>
		public DataHandlerIListSourceNestedGroup( C1DataBinding owner, DataHandlerBase<object> parentDataHandler )
			: base( owner, parentDataHandler )
		{
		}
		#endregion ctor

        #region ** overrides
        public override IDataHandler CreateGroupDataHandler( C1DataBinding owner )
        {
            return new DataHandlerIListSourceNestedGroup( owner, this );
        }
        #endregion overrides
	}
	#endregion DataHandlerIListSourceNestedGroup

	#region ** DataHandlerIList

	/// <summary>
	/// The <see cref="DataHandlerIList"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class DataHandlerIList : DataHandlerIListBase
	{
        #region ** ctor

		/// <summary>
		/// Initializes a new instance of the <b>DataHandlerIList</b> type.
		/// </summary>
		public DataHandlerIList( C1DataBinding owner )
			: base( owner )
		{
		}
		#endregion ctor

        #region ** overrides
        protected override IList List
		{
			get
			{
				return (IList)Owner.CalculatedDataSource;
			}
		}
		#endregion //overrides

        #region ** methods
		public override IDataHandler CreateGroupDataHandler( C1DataBinding owner )
		{
			return new DataHandlerIListNestedGroup( owner, this );
		}
		#endregion methods
	}
	#endregion DataHandlerIList

	#region ** DataHandlerIListNestedGroup

	/// <summary>
	/// The <see cref="DataHandlerIListNestedGroup"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class DataHandlerIListNestedGroup : DataHandlerNestedGroup<object>
	{
        #region ** ctor

		/// <summary>
		/// Initializes a new instance of the DataHandlerIListNestedGroup type.
		/// </summary>
		public DataHandlerIListNestedGroup( C1DataBinding owner, DataHandlerBase<object> parentDataHandler )
			: base( owner, parentDataHandler )
		{
		}
		#endregion ctor

        #region ** overrides
        public override IDataHandler CreateGroupDataHandler( C1DataBinding owner )
        {
            return new DataHandlerIListNestedGroup( owner, this );
        }
        #endregion overrides
	}
	#endregion DataHandlerIListNestedGroup

	#region ** DataHandlerIEnumerable

	/// <summary>
	/// The <see cref="DataHandlerIEnumerable"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class DataHandlerIEnumerable : DataHandlerIEnumerableBase
	{
        #region ** ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="DataHandlerIEnumerable"/> type.
		/// </summary>
		public DataHandlerIEnumerable( C1DataBinding owner )
			: base( owner )
		{
		}
		#endregion ctor

        #region ** fields
		private IEnumerator _enumerator;
		private int _rowIndex;
        #endregion fields

		#region ** overrides

		protected override object GetFirstObject()
		{
			// The source is walked with its own enumerator, separate from the enumeration state.
			// Null elements are skipped so field names come from a real object.
			foreach ( object obj in (IEnumerable)Owner.CalculatedDataSource )
			{
				if ( obj != null )
					return obj;
			}
			return null;
		}

        //get ITypedList interface implemented by data collection object
        protected override System.ComponentModel.ITypedList GetITypedList()
        {
            return Owner.CalculatedDataSource as ITypedList;
        }
		protected override void FillPositionObject( DataHandlerPosition position )
		{
			base.FillPositionObject( position );
			position.Record = _rowIndex;
		}

		protected override void InternalSetPosition( DataHandlerPosition position )
		{
			// Unlike the list handlers, the base call runs before the index is restored and the
			// enumerator replayed.
			base.InternalSetPosition( position );
			_rowIndex = position.Record;
			if ( _enumerator != null )
			{
				_enumerator = ( (IEnumerable)Owner.CalculatedDataSource ).GetEnumerator();
				// The enumerator cannot seek, so the position is replayed on a new one from the start:
				// _rowIndex + 1 calls to MoveNext. For example, record 2 takes 3 calls.
				for ( int i = -1; i < _rowIndex; i++ )
					_enumerator.MoveNext();
			}
		}

		protected override void InternalBeginDataEnumeration()
		{
            _enumerator = ( (IEnumerable)Owner.CalculatedDataSource ).GetEnumerator();
            // The enumerator is created fresh for each enumeration, and _rowIndex -1 means before
            // the first element.
            _rowIndex = -1;
		}

		protected override void InternalFirst()
		{
			_enumerator = ( (IEnumerable)Owner.CalculatedDataSource ).GetEnumerator();
			_rowIndex = -1;
		}

		protected override void InternalEndDataEnumeration()
		{
			_enumerator = null;
			_rowIndex = -1;
		}

		protected override bool InternalMoveNext()
		{
			while ( _enumerator.MoveNext() )
			{
				// Every element advances the counter, including elements the filters reject. This
				// keeps _rowIndex a true element index, which the replay in InternalSetPosition
				// depends on.
				_rowIndex++;
				if ( MeetFilters( Owner.Filters ) )
				{
					return true;
				}
			}
			return false;
		}

		protected override object InternalGetCurrentRecordId()
		{
			return _enumerator.Current;
		}
		#endregion //overrides

        public override IDataHandler CreateGroupDataHandler( C1DataBinding owner )
        {
            return new DataHandlerIEnumerableNestedGroup( owner, this );
        }
    }
	#endregion DataHandlerIEnumerable

	#region ** DataHandlerIEnumerableNestedGroup

	/// <summary>
	/// The <see cref="DataHandlerIEnumerableNestedGroup"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class DataHandlerIEnumerableNestedGroup : DataHandlerNestedGroup<object>
	{
        #region ** ctor
		/// <summary>
		/// Initializes a new instance of the DataHandlerIEnumerableNestedGroup type.
		/// </summary>
		public DataHandlerIEnumerableNestedGroup( C1DataBinding owner, DataHandlerBase<object> parentDataHandler )
			: base( owner, parentDataHandler )
		{
		}
		#endregion ctor

        #region ** overrides
        public override IDataHandler CreateGroupDataHandler( C1DataBinding owner )
        {
            return new DataHandlerIEnumerableNestedGroup( owner, this );
        }
        #endregion overrides
	}
	#endregion DataHandlerIEnumerableNestedGroup

	#region ** DataHandlerDataSetBase

	/// <summary>
	/// The <see cref="DataHandlerDataSetBase{TRecordId}"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal abstract class DataHandlerDataSetBase<TRecordId> : DataHandlerBase<TRecordId>, IDBDataHandler, C1.FenleVel.Scripting.IScriptContext
	{
        #region ** ctor

		/// <summary>
		/// Initializes a new instance of the <b>DataHandlerDataSetBase</b> type.
		/// </summary>
		public DataHandlerDataSetBase( C1DataBinding owner )
			: base( owner )
		{
		}
		#endregion //ctor

        #region ** fields
		private TRecordId _scriptRecordId;
        #endregion //fields

		#region ** internals
        #region ** IDBDataHandler Members

        /// <summary>
        /// This is called back by the script engine during Calculate and uses the record stored
        /// just before that call.
        /// </summary>
        object IDBDataHandler.GetFieldValue(string fieldName)
        {
            return InternalGetValue(fieldName, _scriptRecordId);
        }


        DataSet IDBDataHandler.DataSet
        {
            get { return (DataSet)Owner.CalculatedDataSource; }
        }

        #endregion
        #endregion internals

        #region ** overrides
        protected override void InternalGetFields( FieldCollection fields )
		{
			( (DataSet)Owner.CalculatedDataSource ).GetFields( fields );
		}

		/// <summary>
		/// Resolution order: an undeclared name is read as a raw column. A declared field reads its
		/// DataField column if one is set, otherwise its expression is evaluated. A field with
		/// neither gives null.
		/// </summary>
		protected override object InternalGetValue( string fieldName, TRecordId recordId )
		{
			DataSet ds = (DataSet)Owner.CalculatedDataSource;
			DataSetField field = ds.Fields[fieldName];
			if ( field == null )
			{
				return GetFieldValue( fieldName, recordId );
			}
			if ( field.DataField.Length > 0 )
			{
				return GetFieldValue( field.DataField, recordId );
			}
			if ( field.ExpressionText.Length > 0 )
			{
				// The record is stored so that script callbacks through
				// IDBDataHandler.GetFieldValue read from the record being evaluated.
				_scriptRecordId = recordId;
				object result;
				C1.FenleVel.Scripting.DependenciesEnum deps;

				// A failing expression adds a document warning and yields null for this value
				// rather than throwing.
				if ( !Document.ScriptEngine.Calculate( field.ExpressionText, this, out result, out deps ) )
				{
					Owner.Owner.GetDocument().AddWarning( GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(),
						string.Format( Strings.DataHandlerDataSetBase.Errors.InvalidExpression, field.Name, field.ExpressionText ) );
					return null;
				}
				return result;
			}
			return null;
		}
        #endregion //overrides

        #region ** abstract
        protected abstract object GetFieldValue( string fieldName, TRecordId recordId );		
        #endregion abstract

	}
	#endregion DataHandlerDataSetBase

	#region ** DataHandlerDataSet

	/// <summary>
	/// The <see cref="DataHandlerDataSet"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class DataHandlerDataSet : DataHandlerDataSetBase<DataRowView>
	{
        #region ** ctor

		/// <summary>
		/// Initializes a new instance of the DataHandlerDataSet type.
		/// </summary>
		public DataHandlerDataSet( C1DataBinding owner )
			: base( owner )
		{
		}
        #endregion //ctor

		#region ** fields
		private DataTable _dataTable;
		private int _rowIndex;
		#endregion fields

        #region ** overrides
        protected override void FillPositionObject( DataHandlerPosition position )
		{
			base.FillPositionObject( position );
			position.Record = _rowIndex;
		}

		protected override void InternalSetPosition( DataHandlerPosition position )
		{
			_rowIndex = position.Record;
			base.InternalSetPosition( position );
		}

		protected override object GetFieldValue( string fieldName, DataRowView recordId )
		{
			return DatabindingUtils.GetFieldValue( recordId, fieldName );
		}

		protected override void InternalBeginDataEnumeration()
		{
			DataSet ds = (DataSet)Owner.CalculatedDataSource;
			// The table is loaded once and reused by later enumerations until Dispose. Changes to
			// the query or to MaxRecords after the first load are therefore not seen.
			if ( _dataTable == null )
			{
				if ( ds.Query.DataSource == null )
				{
					Owner.Owner.GetDocument().AddWarning( GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(), Strings.DataHandlerDataSetSimple.Errors.DataSourceNotDefined );
					return;
				}

                // XmlFile sources load through the query itself rather than an adapter, so
                // MaxRecords is not applied on this path.
                if (ds.Query.DataSource.ConnectionProperties.DataProvider == DataProviderEnum.XmlFile)
                {
                    _dataTable = ds.Query.LoadDataTable(Owner.Owner.GetDocument());
                    if (_dataTable == null)
                        return;
                }
                else
                {
					System.Data.Common.DbCommand command = ds.Query.CreateCommand();
					if ( command == null )
						return;
					System.Data.Common.DbDataAdapter adapter = ds.Query.DataSource.ConnectionProperties.CreateDataAdapter( command );
					try
					{
						_dataTable = new DataTable();
						// MaxRecords > 0 fills at most that many rows, starting at row 0. For
						// example, 50 loads rows 0..49. Any negative value, including the default
						// -1, loads every row. Zero skips Fill entirely and leaves an empty table.
						if ( ds.MaxRecords > 0 )
                        {
							adapter.Fill( 0, ds.MaxRecords, new DataTable[] { _dataTable } );
						}
                        else if ( ds.MaxRecords != 0 )
                        {
                            adapter.Fill(_dataTable);
						}
					}
					catch ( Exception e )
					{
						// The half-filled table is dropped so the next enumeration retries the
						// load instead of reading partial data.
						if ( _dataTable != null )
						{
							_dataTable.Dispose();
							_dataTable = null;
						}
						adapter.Dispose();
						command.Dispose();
						Owner.Owner.GetDocument().AddWarning( GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(),
							string.Format( Strings.DataHandlerDataSet.Errors.FillDataTable, ds.Query.CommandText, e.Message ) );
						return;
					}
				}
			}
			// RowFilter is reapplied to the cached table's view at every enumeration start, so a
			// new filter takes effect without reloading.
			_dataTable.DefaultView.RowFilter = ds.RowFilter;
			_rowIndex = -1;
		}

		protected override void InternalEndDataEnumeration()
		{
			_rowIndex = -1;
		}

		protected override void InternalFirst()
		{
			_rowIndex = -1;
		}

		protected override bool InternalMoveNext()
		{
            // The loop also ends when no table was loaded (no data source, no command, or a failed
            // fill), so such a binding yields no records. Rows are indexed through DefaultView, so
            // RowFilter and view order apply.
            while (_dataTable != null && (_rowIndex = _rowIndex + 1) < _dataTable.DefaultView.Count)
			{
				// A row must pass both the dataset's own filters and the binding's filters. The
				// dataset filters are checked first.
				if ( MeetFilters( ( (DataSet)Owner.CalculatedDataSource ).Filters ) && MeetFilters( Owner.Filters ) )
				{
					return true;
				}
			}
			return false;
		}

		protected override DataRowView InternalGetCurrentRecordId()
		{
			return _dataTable.DefaultView[_rowIndex];
		}

		public override void Dispose()
		{
			base.Dispose();
			if ( _dataTable != null )
			{
				_dataTable.Dispose();
				_dataTable = null;
			}
		}
        #endregion //overrides

		#region ** IDataHandler members
        public override IDataHandler CreateGroupDataHandler( C1DataBinding owner )
        {
            return new DataHandlerDataSetNestedGroup( owner, this );
        }
        #endregion methods
	}
	#endregion DataHandlerDataSet

	#region ** DataHandlerDataSetNestedGroup

	/// <summary>
	/// The <see cref="DataHandlerDataSetNestedGroup"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class DataHandlerDataSetNestedGroup : DataHandlerNestedGroup<DataRowView>
	{
        #region ** ctor
		/// <summary>
		/// Initializes a new instance of the DataHandlerDataSetNestedGroup type.
		/// </summary>
		public DataHandlerDataSetNestedGroup( C1DataBinding owner, DataHandlerBase<DataRowView> parentDataHandler )
			: base( owner, parentDataHandler )
		{
		}
		#endregion ctor

        #region ** overrides
        public override IDataHandler CreateGroupDataHandler( C1DataBinding owner )
        {
            return new DataHandlerDataSetNestedGroup( owner, this );
        }
        #endregion overrides
	}
	#endregion DataHandlerDataSetNestedGroup

	#region ** DataHandlerDataSetSimple

	/// <summary>
	/// The <see cref="DataHandlerDataSetSimple"/> object fills <see cref="FieldCollection"/> by fields from data source.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class DataHandlerDataSetSimple : DataHandlerDataSetBase<object>
	{
        #region ** ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="DataHandlerDataSetSimple"/> type.
		/// </summary>
		public DataHandlerDataSetSimple( C1DataBinding owner )
			: base( owner )
		{
		}
		#endregion ctor

		#region ** fields
		private System.Data.Common.DbDataReader _dataReader;
		private System.Data.Common.DbCommand _command;
		private long _recordId;
		private int _rowIndex;
		#endregion fields

        #region ** Document members
        /// <summary>
        /// A data reader is forward-only, so this handler keeps no positions: it creates none,
        /// restores none, and cannot rewind to the first record.
        /// </summary>
        protected override bool InternalIsOnLastRecord()
        {
            return false;
        }

        protected override DataHandlerPosition CreatePositionObject()
        {
            return null;
        }

        protected override void FillPositionObject(DataHandlerPosition position)
        {
        }

        protected override void InternalSetPosition(DataHandlerPosition position)
        {
        }

        protected override void InternalFirst()
        {
        }
        #endregion

        #region ** methods
        protected override object GetFieldValue(string fieldName, object recordId)
		{
			return DatabindingUtils.GetFieldValue( _dataReader, fieldName );
		}

		protected override void InternalBeginDataEnumeration()
		{
			DataSet dataset = (DataSet)Owner.CalculatedDataSource;
			if ( dataset.Query.DataSource == null )
			{
				Owner.Owner.GetDocument().AddWarning( GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(), Strings.DataHandlerDataSetSimple.Errors.DataSourceNotDefined );
				return;
			}

			System.Data.Common.DbCommand command = dataset.Query.CreateCommand();
			if ( command == null )
				return;
			try
			{
				// If execution fails the reader stays null, and InternalMoveNext then returns
				// false at once.
				_dataReader = command.ExecuteReader();
				_command = command;
			}
			catch ( Exception e )
			{
				_dataReader = null;
				command.Dispose();
				Owner.Owner.GetDocument().AddWarning( GenerateErrorEnum.DataBinding, Owner.Owner.GetDocumentLocation(),
					string.Format( Strings.DataHandlerDataSetSimple.Errors.ExecuteCommand, dataset.Query.CommandText, e.Message ) );
			}
			_recordId = -1;
			// The counter starts at 0 here, unlike the -1 in the other handlers, because it counts
			// rows consumed rather than indexing a row.
			_rowIndex = 0;
		}

		protected override void InternalEndDataEnumeration()
		{
			if ( _dataReader != null )
			{
				// The reader and its command are released at the end of each enumeration, so the
				// next enumeration executes the command again.
				_dataReader.Dispose();
				_dataReader = null;
				_command.Dispose();
				_command = null;
			}
		}

		protected override bool InternalMoveNext()
		{
			if ( _dataReader == null )
				return false;
			int maxRecords = ( (DataSet)Owner.CalculatedDataSource ).MaxRecords;
			// Here _rowIndex counts rows read from the reader, including rows the filters
			// rejected. For example, with maxRecords = 3, once three rows have been read every
			// later call returns false. Zero yields nothing, and a negative value means no limit.
			if ( maxRecords >= 0 && _rowIndex >= maxRecords )
				return false;
			while ( _dataReader.Read() )
			{
				// This row has already been read past but is not counted, so the limit is checked
				// again before it is accepted.
				if ( maxRecords >= 0 && _rowIndex >= maxRecords )
					return false;
				_rowIndex++;
				// A row must pass both the dataset filters and the binding filters. A rejected row
				// still counts toward maxRecords.
				if ( MeetFilters( ( (DataSet)Owner.CalculatedDataSource ).Filters ) && MeetFilters( Owner.Filters ) )
				{
					return true;
				}
			}
			return false;
		}

		protected override void InternalPrepareDataEnumeration()
		{
		}

		protected override object InternalGetCurrentRecordId()
		{
			return _recordId;
		}

		protected override object InternalGetValue(string fieldName, object recordId)
		{
			return base.InternalGetValue(fieldName, recordId);
		}

		protected override void InternalGetFields( FieldCollection fields )
		{
			( (DataSet)Owner.CalculatedDataSource ).GetFields( fields );
		}
		#endregion methods

		#region ** overrides
        /// <summary>
        /// Nested groups need repositioning, which a forward-only reader cannot do, so no group
        /// handler is offered.
        /// </summary>
        public override IDataHandler CreateGroupDataHandler( C1DataBinding owner )
        {
            return null;
        }
        #endregion overrides
	}
	#endregion DataHandlerDataSetSimple

	#endregion DataHandler classes

	#region ** DataSchema classes

	#region ** DataSet

	/// <summary>
	/// The <see cref="DataSet"/> type describes a dataset.
	/// </summary>
	[C1ClassSerialization( true )]
	public class DataSet : ICollectionOwner, IOwnedCollectionItem
	{
        /// <summary>
        /// -1 means no record limit. See how the handlers treat values below and above zero.
        /// </summary>
        internal const int c_DefMaxRecords = -1;

        #region ** Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DataSet"/> class.
		/// </summary>
		public DataSet()
		{
			// The children are created up front so Query, Fields and Filters are never null.
			_query = new Query();
			_fields = new DataSetFieldCollection( this );
			_filters = new ExpressionCollection( this );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataSet"/> class.
		/// </summary>
		/// <param name="ds">Specifies data source.</param>
		/// <param name="sql">Specifies SQL query.</param>
		public DataSet( DataSource ds, string sql )
			: this()
		{
			// Text command: sql is sent as is.
			Query.DataSource = ds;
			Query.CommandType = CommandTypeEnum.Text;
			Query.CommandText = sql;
		}
		#endregion	// ** Constructors

        #region ** Fields

		[C1ParentReference]
		private DataSetCollection _owner;

		[C1TypeSerialization( C1TypeSerializationEnum.Content )]
		[XmlElement( "Query" )]
		private Query _query;

		[XmlElement( "Fields" )]
		[C1TypeSerialization( C1TypeSerializationEnum.Content )]
		private DataSetFieldCollection _fields;

		[XmlElement( "Filters" )]
		[C1TypeSerialization( C1TypeSerializationEnum.Content )]
		private ExpressionCollection _filters;

		[XmlAttribute( "RowFilter" )]
		private string _rowFilter;

		[XmlAttribute( "MaxRecords" )]
		[System.ComponentModel.DefaultValue(c_DefMaxRecords)]
		private int _maxRecords = c_DefMaxRecords;
		#endregion	// ** Fields


		#region ** internals

		[System.Reflection.Obfuscation( Exclude = true )]
		private bool ShouldSerializeQuery()
		{
			return _query.ShouldSerialize();
		}

		internal void ClearTemporaryInfo()
		{
		}

		//get fields collection for the dataset
		//the collection will be filled in depending on type of query
		internal void GetFields( FieldCollection fields )
		{
			// Fields declared on the dataset replace the ones the query would report. The query is
			// asked only when none are declared.
			if ( _fields.Count == 0 )
			{
				_query.GetFields( fields, Owner.Owner.Owner );
				return;
			}
			foreach ( DataSetField field in _fields )
			{
				fields.Add( new Field( field.Name ) );
			}
		}
		#endregion	// ** internals

		#region ** public

		/// <summary>
		/// Assigns property values from another <see cref="DataSet"/> object.
		/// </summary>
		/// <param name="source">Specifies source <see cref="DataSet"/> object.</param>
		public void AssignFrom( DataSet source )
		{
			// The values are copied into this dataset's existing query, fields and filters, which
			// keep their own instances and owners.
			_rowFilter = source._rowFilter;
			_maxRecords = source._maxRecords;
			_query.AssignFrom( source.Query );
			_fields.AssignFrom( source.Fields );
			_filters.AssignFrom( source.Filters );
		}

        /// <summary>
        /// Gets owner <see cref="DataSetCollection"/>.
        /// </summary>
        public DataSetCollection Owner
        {
            get
            {
                return _owner;
            }
        }

        /// <summary>
        /// Gets data query for the dataset.
        /// </summary>
        public Query Query
        {
            get
            {
                return _query;
            }
        }

        /// <summary>
        /// Gets collection of fields.
        /// </summary>
        public DataSetFieldCollection Fields
        {
            get
            {
                return _fields;
            }
        }

        /// <summary>
        /// Gets collection of filter expressions.
        /// </summary>
        public ExpressionCollection Filters
        {
            get
            {
                return _filters;
            }
        }

        /// <summary>
        /// Gets or sets expression to filter rows on query result
        /// </summary>
        public string RowFilter
        {
            get
            {
                return ( _rowFilter != null ) ? _rowFilter : string.Empty;
            }
            set
            {
                _rowFilter = value;
            }
        }

		/// <summary>
		/// Gets or sets the maximum number of records to be retrieved.
		/// </summary>
		[System.ComponentModel.DefaultValue( c_DefMaxRecords )]
		public int MaxRecords
		{
			get
			{
				return _maxRecords;
			}
			set
			{
				_maxRecords = value;
			}
		}
		#endregion	// ** public

		#region ** ICollectionOwner Members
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
            throw new Exception("The method or operation is not implemented.");
        }
		#endregion

        #region ** IOwnedCollectionItem Members
        object IOwnedCollectionItem.Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = (DataSetCollection)value;
            }
        }
        #endregion
	}
	#endregion DataSet

    #region ** DataSetCollection

    /// <summary>
    /// The <see cref="DataSetCollection"/> type represents a collection of the <see cref="DataSet"/> objects.
    /// </summary>
    public class DataSetCollection : OwnedCollection
    {
		#region ** Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="DataSetCollection"/> type.
		/// </summary>
		/// <param name="dataSchema">Specifies owner of the collection.</param>
		public DataSetCollection(C1DataSchema dataSchema) : base(dataSchema)
		{
		}
		#endregion	// ** Constructors

		#region ** Methods

        /// <summary>
        /// Adds new <see cref="DataSet"/> item to the collection.
        /// </summary>
        /// <param name="item"><see cref="DataSet"/> object to add.</param>
        /// <returns>The new item index.</returns>
        public int Add(DataSet item)
        {
            return AddInt(item);
        }
		#endregion	// ** methods

		#region ** Properties

		/// <summary>
		/// Gets owner <see cref="C1DataSchema"/> object.
		/// </summary>
		public C1DataSchema Owner
		{
			get
			{
				return (C1DataSchema)base.Owner;
			}
		}

		/// <summary>
		/// Gets or sets an item by its index.
		/// </summary>
		public DataSet this[int index]
		{
			get
			{
				return (DataSet)GetByIndex( index );
			}
			set
			{
				SetByIndex( index, value );
			}
		}
		#endregion	// ** Properties
	}
	#endregion DataSetCollection

	#region ** DataSetField

	/// <summary>
	/// The <see cref="DataSetField"/> type describes the data field.
	/// </summary>
	[C1ClassSerialization(true)]
	public class DataSetField : NamedCollectionItem
	{
		#region ** Constructors

		/// <summary>
		/// Initializes a new instance of the <b>DataSetField</b> type.
		/// </summary>
		public DataSetField()
		{
			_expression = new Expression();
		}

		/// <summary>
		/// Initializes a new instance of the <b>DataSetField</b> type.
		/// </summary>
		/// <param name="name">Specifies name of the field.</param>
		public DataSetField(string name) : this()
		{
			Name = name;
		}

		/// <summary>
		/// Initializes a new instance of the <b>DataSetField</b> type.
		/// </summary>
		/// <param name="name">Specifies field name.</param>
		/// <param name="dataField">Specifies data field.</param>
		public DataSetField(string name, string dataField) : this(name)
		{
			_dataField = dataField;
		}
		#endregion	// ** Constructors

		#region ** Fields

		[XmlAttribute("DataField")]
		private string _dataField;

		[XmlElement("Expression")]
		private Expression _expression;
		#endregion	// ** Fields

		#region ** internals

		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeExpression()
		{
			// The expression is written only when it has text.
			return _expression.Text.Length > 0;
		}
		#endregion	// ** internals

		#region ** protected
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void SetName(string newName)
		{
			// A field must have a non-empty name. A null or empty name throws ArgumentException.
			if (newName == null || newName.Length == 0)
			{
                throw new System.ArgumentException();
			}
			base.SetName (newName);
		}
		#endregion	// ** protected

		#region ** public

		/// <summary>
		/// Assigns properties from another <b>DataSetField</b> object.
		/// </summary>
		/// <param name="source"><see cref="DataSetField"/> object.</param>
		public override void AssignFrom(NamedCollectionItem source)
		{
			DataSetField field = source as DataSetField;
			// A source of another type is ignored. Only the data field and expression are copied
			// here.
			if (field != null)
			{
				_dataField = field._dataField;
				_expression.AssignFrom(field.Expression);
			}
		}

		/// <summary>
		/// Gets an <see cref="Expression"/> to calculate the value of the field.
		/// </summary>
		public Expression Expression
		{
			get
			{
				return _expression;
			}
		}

		/// <summary>
		/// Gets or sets the name of the data field.
		/// </summary>
		public string DataField
		{
			get
			{
				// A null data field reads as empty, which InternalGetValue treats as "not set".
				return _dataField != null ? _dataField : string.Empty;
			}
			set
			{
				_dataField = value;
			}
		}

		/// <summary>
		/// Gets or sets a text of the expression.
		/// </summary>
		public string ExpressionText
		{
			get
			{
				return _expression.Text;
			}
			set
			{
				_expression.Text = value;
			}
		}
		#endregion	// ** public
	}
	#endregion DataSetField

	#region ** DataSetFieldCollection

	/// <summary>
	/// The <see cref="DataSetFieldCollection"/> type represents a collection of the <see cref="DataSetField"/> objects.
	/// </summary>
	public class DataSetFieldCollection : NamedCollection
	{
		#region ** Constructors
		/// <summary>
		/// Initializes a new instance of the <b>DataSetFieldCollection</b> type.
		/// </summary>
		/// <param name="owner">Specifies owner of the collection.</param>
		public DataSetFieldCollection(DataSet owner) : base(owner)
		{
		}
		#endregion	// ** Constructors

		#region ** methods

		/// <summary>
		/// Adds new <see cref="DataSetField"/> item to the collection.
		/// </summary>
		/// <param name="field"><see cref="DataSetField"/> object to add.</param>
		/// <returns>The new item index.</returns>
		public int Add(DataSetField field)
		{
			return AddInt( field );
		}
		#endregion	// ** methods

		#region ** Properties

		/// <summary>
		/// Gets owner <see cref="DataSet"/> object.
		/// </summary>
		public DataSet Owner
		{
			get
			{
				return (DataSet)base.Owner;
			}
		}

		/// <summary>
		/// Gets DataSetField object by its index.
		/// </summary>
		public DataSetField this[int index]
		{
			get
			{
				return (DataSetField)GetByIndex( index );
			}
		}

		/// <summary>
		/// Gets DataSetField object by its name.
		/// </summary>
		public DataSetField this[string name]
		{
			get
			{
				int index = IndexOfName( name );
				// IndexOfName returns -1 when the name is not found, so unknown names give null
				// rather than throwing.
				if ( index != -1 )
					return this[index];
				return null;
			}
		}
		#endregion	// ** Properties
	}
	#endregion DataSetFieldCollection

	#endregion DataSchema classes
}
