using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Globalization;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using C1.FenleVel;
using C1.FenleVel.DataBinding;
using C1.TalleRen;
using DataSet = System.Data.DataSet;

namespace C1.TalleRen
{
	/// <summary>
	/// Implements ITalleRenRecordset on top of IListSource.
	/// </summary>
	internal class RecordsetWrapper : ITalleRenRecordset, IListSource
	{
		internal RecordsetWrapper(string rs, object source, int maxRecords, int timeOut)
		{
			if (source is string)
			{
				// try to create datatable from connectionstring and recordsource
				string conn = source as string;
				DataTable dt = CreateDataTable(rs, conn, maxRecords, timeOut);

				// if failed, and the record source has '#' characters, try single quotes
				if (dt == null && rs.IndexOf('#') > -1)
				{
					// Runs only when the first attempt returned null. Every '#' in the record
					// source becomes a single quote and the attempt is retried once.
					rs = rs.Replace('#', '\'');
					dt = CreateDataTable(rs, conn, maxRecords, timeOut);
				}

				// throw error if failed
				if (dt == null)
				{
					// _exception holds the cause from the last failed attempt, or null if the
					// attempts only produced no table.
					throw new DataAccessException(FenleVel.TalleRenStrings.DataSourceError.ConnectionStringOrRecordSource, _exception);
				}

				// success, initialize from datatable
				if (SetDataSource(dt))
					return;
			}

			else if (source is IListSource)
			{
				// get the list from the IListSource
				IListSource ls = source as IListSource;

				// get IList from IListSource
				IList ll = ls.GetList();

				// if the list is ITypedList, try to bind using the recordsource name
				ITypedList tlist = ll as ITypedList;
				if (tlist != null)
				{
					BindingContext bctx = new BindingContext();
					// The record source is used as the data member path within the typed list. For
					// example, a table or relation name picks that list.
					CurrencyManager cm = bctx[tlist, rs] as CurrencyManager;

					// the recordsource could not be bound
					if (cm == null)
					{
						throw new DataAccessException(FenleVel.TalleRenStrings.DataSourceError.NoData);
					}

					// cm.List can still fail SetDataSource, which falls through to the final
					// throw.
					if (SetDataSource(cm.List))
						return;
				}
				else
				{
					throw new DataAccessException(FenleVel.TalleRenStrings.DataSourceError.ITypedListNotImplemented);
				}
			}

			throw new DataAccessException(FenleVel.TalleRenStrings.DataSourceError.CannotOpenDataSource);
		}

		private DataTable CreateDataTable(string rs, string conn, int maxRecords, int timeOut)
		{
			// create dataset
			DataSet dataSet = new DataSet();
			// Invariant culture keeps parsing and filter comparisons independent of the machine's
			// locale.
			dataSet.Locale = CultureInfo.InvariantCulture;
			// Constraints are off so that partial fills and XML data with broken keys still load.
			dataSet.EnforceConstraints = false;

			// connection is the name of an existing file
			if (conn != null
				&& conn.IndexOf('=') < 0
				&& File.Exists(conn))
			{
				// xml file, load, get table
				try
				{
					dataSet = DatabindingUtils.ReadXmlDataSet(conn);
					// Tables[rs] gives null when the XML has no table with that name, and the
					// constructor then throws.
					return dataSet.Tables[rs];
				}
				catch (Exception e)
				{
					// save the exception
					_exception = e;
					return null;
				}
			}
			else
			{
				try
				{
					// db connection, get data adapter
					OleDbDataAdapter dc = DataSource.CreateDataAdapter(rs, conn, timeOut);
					using (dc)
					{
						// fill or return empty dataset
						if (maxRecords > 0)
						{
							// The table is added under the record source name first so that the
							// paged Fill below targets it by that name.
							dataSet.Tables.Add(rs);
							dc.Fill(dataSet, 0, maxRecords, rs);
						}
						else
						{
							dc.Fill(dataSet);
						}
						// Keeping the limit here makes GetRecordCount cap the count too, not just
						// the fill.
						_maxRecords = maxRecords;
					}
				}
				catch (Exception x)
				{
					// create error
					string msg = FenleVel.TalleRenStrings.DataSourceError.ConnectionStringOrRecordSource;
					msg = string.Format("{0}\r\n\r\n{1}\r\nConnectionString:\r\n  {2}\r\nRecordSource:\r\n  {3}",
						x.Message, msg, conn, rs);
					_exception = new DataAccessException(msg, x);
					return null;
				}
				// A failed fill returns null above, so the table added for a paged fill is not
				// returned empty.
				if (dataSet.Tables.Count > 0)
					return dataSet.Tables[0];
			}

			// failed
			return null;
		}
		internal RecordsetWrapper(object data, int maxRecords)
		{
			// The result is ignored. If the data is unusable, the fields stay null and the
			// recordset reports zero records.
			SetDataSource(data);
			_maxRecords = maxRecords;
		}
		private bool SetDataSource(object data)
		{
			// convert DataTable to DataView OK
			if (data is DataTable)
			{
				// DataTable does not itself implement ITypedList and IBindingList, so it is
				// wrapped in a view.
				data = new DataView(data as DataTable);
			}

			// check that data supports typed lists and binding lists
			_typedList = data as ITypedList;
			_bindingList = data as IBindingList;
			if (_typedList == null || _bindingList == null)
			{
				return false;
			}

			// create property descriptors and array of field names
			_dataSource = data;
			_props = _typedList.GetItemProperties(null);
			_names = Array.CreateInstance(typeof(string), _props.Count) as string[];
            _types = Array.CreateInstance(typeof(Type), _props.Count) as Type[];
            for (int i = 0; i < _props.Count; i++)
			{
				_names[i] = _props[i].Name;
				_types[i] = _props[i].PropertyType;
			}

			//// done
			return true;
		}

		//--------------------------------------------------------------------------
		#region ** privates

		private int _cursor;
        private int _maxRecords;
		private string[] _names;
		private Type[] _types;
		private object _dataSource;
		private ITypedList _typedList;
		private IBindingList _bindingList;
		private PropertyDescriptorCollection _props;
		private Exception _exception;

		private int GetRecordCount()
		{
			// got data?
			if (_bindingList == null)
			{
				return 0;
			}

			// got limit on record count?
			if (_maxRecords > 0)
			{
				// For example, a limit of 50 over 120 rows gives 50. A limit of 0 or less means no
				// cap.
				return Math.Min(_maxRecords, _bindingList.Count);
			}

			// just return the data counts
			return _bindingList.Count;
		}
        #endregion

        #region ** static helpers

        /// <summary>
        /// Returns null when the data cannot be used as a typed, bindable list.
        /// </summary>
        internal static object GetValidSource(object data)
        {
            if (data is DataView || data is ITalleRenRecordset)
            {
                return data;
            }
            if (data is DataTable)
            {
                return new DataView(data as DataTable);
            }
            if (data is ITypedList && data is IBindingList)
            {
                return data;
            }
            var ls = data as IListSource;
            if (ls != null)
            {
                data = ls.GetList();
                if (data is ITypedList && data is IBindingList)
                {
                    return data;
                }
            }
            return null;
        }
        #endregion

        #region ITalleRenRecordset Members

        public string[] GetFieldNames()
        {
            return _names;
        }

        public Type[] GetFieldTypes()
        {
            return _types;
        }

		public object GetFieldValue(int fieldIndex)
		{
			// eof?
			if (this.EOF()) 
			{
				// Null here also stands for DBNull, so callers cannot tell a missing row from a
				// null field.
				return null;
			}

			// get object and its field value
			object obj = _bindingList[_cursor];
			object val = _props[fieldIndex].GetValue(obj);

			// return null or value
			return (val == DBNull.Value) ? null : val;
		}

		public void ApplySort(string sort)
		{
			// got data?
			if (_dataSource == null || sort == null || sort.Length == 0)
			{
				return;
			}

			// ADO.NET DataView class
			var dataView = _dataSource as DataView;
			if (dataView != null)
			{
				dataView.Sort = sort;
				return;
			}

			// ADO.NET DataTable class
			var table = _dataSource as DataTable;
			if (table != null)
			{
				table.DefaultView.Sort = sort;
				return;
			}

			// late-bound LateBindingIC1DataView
			IC1DataView iDataView = LateBindingIC1DataView.GetDataView(_dataSource);
			if (iDataView != null)
			{
				iDataView.Sort = sort;
				return;
			}

			// try generic IBindingList approach
			if (_bindingList.SupportsSorting)
			{
				// parse sort string (just take the first name/dir pair)
				string sortName = sort;
				// Only the first key is used. For example, "Price DESC, Name" sorts by "price",
				// descending.
				int iSortName = sortName.IndexOf(',');
				if (iSortName > -1)
				{
					sortName = sortName.Substring(0, iSortName);
				}

				// look for desc
				sortName = sortName.Trim().ToLower(CultureInfo.CurrentCulture);
				ListSortDirection sortDir = ListSortDirection.Ascending;
				if (sortName.EndsWith(" desc"))
				{
					iSortName = sortName.IndexOf(" desc");
					sortName = sortName.Substring(0, iSortName);
					sortDir = ListSortDirection.Descending;
				}

				// look for matching descriptor
				foreach (PropertyDescriptor pd in _props)
				{
					// The name was lowered above, so the match must ignore case.
					if (string.Compare(pd.Name, sortName, true, CultureInfo.CurrentCulture) == 0)
					{
						_bindingList.ApplySort(pd, sortDir);
						break;
					}
				}
			}
		}
		public void ApplyFilter(string filter)
		{
			// got data?
			if (_dataSource == null || filter == null || filter.Length == 0)
			{
				return;
			}

			// use DataView filter...
			var dataView = _dataSource as DataView;
			if (dataView != null)
			{
				dataView.RowFilter = filter;
				return;
			}

			// use DataTable's default filter
			var table = _dataSource as DataTable;
			if (table != null)
			{
				table.DefaultView.RowFilter = filter;
				return;
			}

			// try late-bound C1DataView
			IC1DataView iDataView = LateBindingIC1DataView.GetDataView(_dataSource);
			if (iDataView != null)
			{
				iDataView.RowFilter = filter;
				return;
			}
		}
		public bool BOF()
		{
			return _cursor == 0;
		}
		public bool EOF()
		{
			// On an empty source, BOF and EOF are both true at position 0.
			return _cursor < 0 || _cursor >= GetRecordCount();
		}
		public void MoveFirst()
		{
			_cursor = 0;
		}
		public void MoveLast()
		{
			// On an empty source, this leaves the cursor at -1.
			_cursor = GetRecordCount() - 1;
		}
		public void MovePrevious()
		{
			if (_cursor > 0)
			{
				_cursor--;
			}
		}
		public void MoveNext()
		{
			// The cursor can stop one past the last record, which is the EOF position.
			if (_cursor < GetRecordCount())
			{
				_cursor++;
			}
		}
		public int GetBookmark()
		{
			return _cursor;
		}
		public void SetBookmark(int bkmk)
		{
			_cursor = bkmk;
		}
		#endregion

		//--------------------------------------------------------------------------
		#region IListSource Members

		bool IListSource.ContainsListCollection
		{
			get
			{
				return false;
			}
		}
		IList IListSource.GetList()
		{
			// Null until a data source has been set successfully.
			return _bindingList;
		}

		#endregion
	}
}
