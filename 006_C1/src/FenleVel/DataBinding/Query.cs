using System;
using System.Xml.Serialization;
using System.Reflection;
using System.Xml;
using System.Data.Common;
using System.Data;
using C1.FenleVel.Serialization;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Defines a data query.
  /// </summary>
  [C1ClassSerialization(true)]
  public class Query : ICollectionOwner
  {
    internal const CommandTypeEnum c_DefCommandType = CommandTypeEnum.Text;
	internal const int c_DefTimeout = 0;

	[XmlAttribute("DataSource")]
	[C1Reference]
	private DataSource _dataSource;

	[XmlAttribute("CommandType")]
	[System.ComponentModel.DefaultValue(CommandTypeEnum.Text)]
	private CommandTypeEnum _commandType;

	[XmlAttribute("CommandText")]
	private string _commandText;
	
	[System.ComponentModel.DefaultValue(0)]
	[XmlAttribute("Timeout")]
	private int _timeout;

	[XmlElement("Parameters")]
	[C1TypeSerialization(C1TypeSerializationEnum.Content)]
	private QueryParameterCollection _parameters;

    /// <summary>
    /// Initializes a new instance of the <see cref="Query"/> class.
    /// </summary>
    public Query()
    {
      _parameters = new QueryParameterCollection(this);
    }

    internal bool ShouldSerialize()
    {
      // This is true when any setting differs from its default; the default timeout is 0.
      return (_dataSource != null) ||
        (_commandType != CommandTypeEnum.Text) ||
        (!string.IsNullOrEmpty(_commandText)) ||
        (_timeout != 0) ||
        (_parameters.Count > 0);
    }

		// create an instance of the DbCommand object
		internal DbCommand CreateCommand()
		{
			// This throws when no data source is assigned. A failed open returns null, and the
			// warning was already recorded by Open.
			if (!_dataSource.Open())
				return null;

			DbCommand res = _dataSource.Connection.CreateCommand();
			// Any other command type keeps the command's default type
			// and gets no CommandText.
			switch (_commandType)
			{
				case CommandTypeEnum.StoredProcedure:
          res.CommandType = System.Data.CommandType.StoredProcedure;
					res.CommandText = CommandText;
					break;
				case CommandTypeEnum.Text:
          res.CommandType = System.Data.CommandType.Text;
					res.CommandText = CommandText;
					break;
				case CommandTypeEnum.TableDirect:
          res.CommandType = System.Data.CommandType.TableDirect;
					res.CommandText = CommandText;
					break;
			}

      // assign parameters added with AddWithValue (.NET 2.0 feature),
      // it is callted indirectly to be compatible with previous framework versions
      if (_parameters.Count > 0)
      {
        // AddWithValue is found by reflection on the provider's parameter collection. If a
        // provider lacks it, all parameters are silently dropped.
        MethodInfo mi = res.Parameters.GetType().GetMethod("AddWithValue", new Type[] { typeof(string), typeof(object) });
        if (mi != null)
        {
          foreach (QueryParameter p in _parameters)
          {
            mi.Invoke(res.Parameters, new object[] { p.Name, p.Value });
          }
        }
      }

			// Zero is passed through, and for common ADO.NET providers it means wait without
			// limit.
			if (Timeout >= 0)
				res.CommandTimeout = Timeout;
			return res;
		}

		// Load a Dataset from the underlying XML file
		internal System.Data.DataSet LoadDataSet(C1PrintDocument doc)
		{
			// Only XML file sources load here. Any other provider gives null without a warning.
			if (_dataSource.ConnectionProperties.DataProvider != DataProviderEnum.XmlFile)
				return null;

			// load XML
			try
			{
				return DatabindingUtils.ReadXmlDataSet(_dataSource.ConnectionProperties.ConnectString);
			}
			catch (Exception ex)
			{
				// add warning
				doc.AddWarning(
					GenerateErrorEnum.DataBinding,
					null,
					string.Format(Strings.Query.Errors.LoadXmlFile,
						_dataSource.ConnectionProperties.ConnectString,
						ex.Message));
				return null;
			}
		}

		// Load a Datatable from the underlying XML file, it's used only for field initialization
		internal DataTable LoadDataTable(C1PrintDocument doc, out System.Data.DataSet ds)
		{

			ds = LoadDataSet(doc);
			if (ds == null)
				return null;
			// CommandText is used as the table name; an empty name finds no table.
			DataTable tb = ds.Tables[CommandText];

			if (tb == null)
			{
				// add warning
				doc.AddWarning(
					GenerateErrorEnum.DataBinding,
					null,
					string.Format(Strings.Query.Errors.DataTableNotExistsInXmlFile,
						CommandText, _dataSource.ConnectionProperties.ConnectString));
			}

			return tb;
		}

		//Load a datatable from the underlying XML file, it's used only during data binding
		internal DataTable LoadDataTable(C1PrintDocument doc)
		{
			// The data set is not disposed here, because the returned table still belongs to it.
			System.Data.DataSet ds;
			return LoadDataTable(doc, out ds);
		}

    /// <summary>
    /// Gets all fields in the query.
    /// </summary>
    /// <param name="fields">Field collection.</param>
    /// <param name="doc">Owner document.</param>
    internal void GetFields(FieldCollection fields, C1PrintDocument doc)
    {
      if (_dataSource.ConnectionProperties.DataProvider == DataProviderEnum.XmlFile)
      {
        System.Data.DataSet ds;
        DataTable tb = LoadDataTable(doc, out ds);
        try
        {
          // Only the column names matter, so the data set is disposed once they have been read.
          if (tb != null)
            for (int i = 0; i < tb.Columns.Count; i++)
              fields.Add(new Field(tb.Columns[i].ColumnName));
        }
        finally
        {
          if (ds != null)
            ds.Dispose();
        }
        return;
      }

      DbCommand cmd = CreateCommand();
      if (cmd == null)
        return;

      try
      {
        // Field names are taken by running the full query, not a schema-only read.
        using (DbDataReader reader = cmd.ExecuteReader())
        {
          for (int i = 0; i < reader.FieldCount; i++)
            fields.Add(new Field(reader.GetName(i)));
        }
      }
      catch (Exception ex)
      {
        // add warning
        doc.AddWarning(
          GenerateErrorEnum.DataBinding,
          null,
          string.Format(Strings.Query.Errors.GetFields, ex.Message));
      }
      finally
      {
        cmd.Dispose();
      }
    }

    /// <summary>
    /// Assigns the settings of the source query to this object.
    /// </summary>
    /// <param name="source">Source query.</param>
    public void AssignFrom(Query source)
    {
      // The data source is shared by reference, not copied, while the parameters are copied.
      _dataSource = source._dataSource;
      _commandType = source._commandType;
      _commandText = source._commandText;
      _timeout = source._timeout;
      _parameters.AssignFrom(source._parameters);
    }

    /// <summary>
    /// Gets or sets underlying data source.
    /// </summary>
    public DataSource DataSource
    {
      get
      {
        return _dataSource;
      }
      set
      {
        _dataSource = value;
      }
    }

    /// <summary>
    /// Gets or sets query command type.
    /// </summary>
    /// <remarks>
    /// For XmlDataSource it is supposed to have the same meaning as for other data sources
    /// with exception for <see cref="CommandTypeEnum.TableDirect"/>. Considering that
    /// XmlDataSource is "flat" (without tables), we are not able to specify relations and hence
    /// we do not support <see cref="CommandTypeEnum.TableDirect"/> query type.
    /// In this case <see cref="CommandText"/> contains table name in the same way as
    /// in case of <see cref="CommandTypeEnum.TableDirect"/>. For <see cref="CommandTypeEnum.Text"/>
    /// and <see cref="CommandTypeEnum.StoredProcedure"/> the query can use one of the syntaxes:
    /// <code>
    /// TableName1, TableName2, ...
    /// TableName1 DataRelationName TableName2...
    /// TableName1 ToParentDataRelationName TableName2 ToChildDataRelationName TableName3
    /// </code>
    /// </remarks>
    public CommandTypeEnum CommandType
    {
                get
        {
            return _commandType;
        }
        set
        {
            _commandType = value;
        }
    }

    /// <summary>
    /// Gets or sets command text.
    /// </summary>
    public string CommandText
    {
      get
      {
        if (_commandText != null)
          return _commandText;
        else
          return string.Empty;
      }
      set
      {
        _commandText = value;
      }
    }

    /// <summary>
    /// Gets or sets command timeout.
    /// </summary>
    public int Timeout
    {
      get
      {
        return _timeout;
      }
      set
      {
        // A negative value keeps the provider's default timeout (see CreateCommand).
        _timeout = value;
      }
    }

    /// <summary>
    /// Gets query parameters.
    /// </summary>
    public QueryParameterCollection Parameters
    {
      get
      {
        return _parameters;
      }
    }

    /// <summary>
    /// The collection change callbacks are required by ICollectionOwner and do nothing here.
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
  }
}
