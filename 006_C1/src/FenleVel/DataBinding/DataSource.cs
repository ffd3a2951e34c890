using System;
using System.Data.Common;
using C1.FenleVel.Serialization;
using System.Xml.Serialization;
using C1.FenleVel.Design;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Defines a data source.
  /// </summary>
	[C1ClassSerialization(true)]
	public class DataSource : IOwnedCollectionItem
	{
		internal const bool c_DefTransaction = false;

		[C1ParentReference]
		private DataSourceCollection _owner;

		[System.ComponentModel.DefaultValue(false)]
		[XmlAttribute("Transaction")]
		private bool _transaction;

		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[XmlElement("ConnectionProperties")]
		private ConnectionProperties _connectionProperties;

    // Current active connection, can be null.
		private DbConnection _connection;

    /// <summary>
    /// Initializes a new instance of the <see cref="DataSource"/> class.
    /// </summary>
    public DataSource()
    {
      _connectionProperties = new ConnectionProperties();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataSource"/> class.
    /// </summary>
    /// <param name="dataProvider">Data provider.</param>
    /// <param name="connectString">Connection string.</param>
    public DataSource(DataProviderEnum dataProvider, string connectString)
      : this()
    {
      ConnectionProperties.DataProvider = dataProvider;
      ConnectionProperties.ConnectString = connectString;
    }

    /// <summary>
    /// Checks whether the ConnectionProperties property must be serialized.
    /// </summary>
    /// <returns>True if the ConnectionProperties property must be serialized.</returns>
		[System.Reflection.Obfuscation(Exclude=true)]
		private bool ShouldSerializeConnectionProperties()
		{
			// Serialization of the connection properties is decided by the properties object
			// itself, so it is skipped when it holds nothing worth writing.
			return _connectionProperties.ShouldSerialize();
		}

    /// <summary>
    /// Opens the connection to the data source.
    /// </summary>
    /// <returns>True if the connection was successfully opened, False overwise.</returns>
		internal bool Open()
		{
			// An already open connection is reused as is, so the transaction flag is only applied
			// when a new connection is opened.
			if (Connected)
				return true;

			// create appropriate connection
			_connection = _connectionProperties.CreateConnection();
			// A failed open leaves no half-open connection behind: it is disposed, the field is
			// reset to null, and the failure becomes a document warning instead of an exception.
			try
			{
				_connection.Open();
				// The transaction is started but not kept, so nothing here commits or rolls it
				// back; it ends when the connection is disposed.
				if (Transaction)
					_connection.BeginTransaction();
				return true;
			}
			catch (Exception ex)
			{
				_connection.Dispose();
				_connection = null;

				// add warning
				DataSchema.Owner.AddWarning(
					GenerateErrorEnum.DataBinding,
					null,
					string.Format(Strings.DataSource.Errors.OpenConnection,
						_connectionProperties.ConnectString,
						ex.Message));

				return false;
			}
		}

    /// <summary>
    /// Closes the connection to the data source.
    /// </summary>
		internal void Close()
		{
			// Calling this more than once is harmless, because the field is null after the first
			// call.
			if (_connection != null)
			{
				_connection.Dispose();
				_connection = null;
			}
		}

    /// <summary>
    /// Clears all temporary data stored for database access.
    /// </summary>
		internal void ClearTemporaryInfo()
		{
			Close();
		}

    /// <summary>
    /// Gets a value indicating whether the database connection is established.
    /// </summary>
		internal bool Connected
		{
			get
			{
				// A connection object that exists but is closed or broken counts as not connected,
				// so Open creates a new one.
				return _connection != null && _connection.State == System.Data.ConnectionState.Open;
			}
		}

    /// <summary>
    /// Gets the current established database connection, or null if no connection has been established.
    /// </summary>
		internal DbConnection Connection
		{
			get
			{
				return _connection;
			}
		}

    /// <summary>
    /// Assigns the settings of the source data source to this object.
    /// </summary>
    /// <param name="source">Source data source.</param>
		public void AssignFrom(DataSource source)
		{
			// The connection is not copied, so the target keeps its own connection state.
			_transaction = source._transaction;
			_connectionProperties.AssignFrom(source._connectionProperties);
		}

    /// <summary>
    /// Gets owner datasource collection.
    /// </summary>
		public DataSourceCollection Owner
		{
			get
			{
				return _owner;
			}
		}
		/// <summary>
		/// Gets the owner data schema.
		/// </summary>
		public C1DataSchema DataSchema
		{
			get
			{
				// This throws while the data source is not owned by any collection.
				return _owner.Owner;
      }
		}

    /// <summary>
    /// Gets the connection properties of the data source.
    /// </summary>
		public ConnectionProperties ConnectionProperties
		{
			get
			{
				return _connectionProperties;
			}
		}

    /// <summary>
    /// Gets or sets whether to open the connection within a transaction.
    /// </summary>
		public bool Transaction
		{
			get
			{
				return _transaction;
			}
			set
			{
				_transaction = value;
			}
		}

		#region IOwnedCollectionItem members
		object IOwnedCollectionItem.Owner
		{
			get
			{
				return _owner;
			}
			set
			{
				// The cast throws InvalidCastException if the collection assigns an owner of
				// another type.
				_owner = (DataSourceCollection)value;
			}
        }
        #endregion
    }
}
