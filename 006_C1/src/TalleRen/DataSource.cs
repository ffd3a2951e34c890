using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

using System.Globalization;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using C1.FenleVel;
using C1.TalleRen.Design;
using C1.FenleVel.Localization;
using System.Text.RegularExpressions;

namespace C1.TalleRen
{
	/// <summary>
	/// Represents the object the report uses to collect data.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("DA6B4F3C-B1B9-4c7a-9B27-15BD05EBE019")]
	[DefaultProperty("RecordSource")]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Editor(typeof(DataSourceEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public class DataSource
	{
		#region constructor
		internal DataSource(TalleRen r)
		{
			_ownerReport = r;
			_timeOut = CommandTimeOutDefaultValue;
		}

		#endregion

		#region private members
		private const int CommandTimeOutDefaultValue = -1;
		private string _conn;
		private string _rs;	// in fact, this is a DB command
		private string _filter;
		private int _maxRecords;
		private int _timeOut;
		internal TalleRen _ownerReport;

		// actual recordsource at run time (after parameters prompts)
		private string _rsParm;

		// cancel report due to invalid paramters
		private bool _cancel;

		// whether the recordset is created by the report or not
		private bool _clearWhenDone;

		// Data comes from the dataProdiver (.net object) if set.
		// Otherwish it comes from the parent report's datasource if available
		// other wise we try to get data with connection string and report source
		// sting.
		private object _dataObject;

		// The data source has changed (connection string or command)
		internal bool _sourceChanged;
		private ITalleRenRecordset _recordset;
		// list of non-binary fields in _conn/_rs
		private string[] _dsFieldsText;
		// list of binary fields in _conn/_rs
		private string[] _dsFieldsPics;
		#endregion

		private void GetDBFieldLists(ITalleRenRecordset recordset, out string[] text, out string[] pics)
		{
			List<string> p = new List<string>();
			List<string> t = new List<string>();
			string[] fields = recordset.GetFieldNames();
			Type[] types = recordset.GetFieldTypes();

			// Binary and image columns go to the picture list, list-typed columns are dropped,
			// everything else goes to the text list. The names and types arrays are assumed to be
			// the same length.
			for (int i = 0; i < types.Length; i++)
			{
				string field = Util.Misc.Bracket(fields[i]);
				if (types[i] == typeof(byte[]) || types[i] == typeof(System.Drawing.Image))
					p.Add(field);
				else if (!typeof(IList).IsAssignableFrom(types[i]))
					t.Add(field);
			}

			text = t.ToArray();
			pics = p.ToArray();

		}

		private void GetDBFieldLists(out string[] text, out string[] pics)
		{
			text = pics = null;
			var picsList = new ArrayList();
			var textList = new ArrayList();

			// Get fields list from Recordset object if there is.
			if (_recordset != null)
			{
				// An attached recordset wins over the connection string and command, so the
				// designer lists its fields even when those are also set.
				GetDBFieldLists(_recordset, out text, out pics);
				return;
			}

			// the input command may not be a column list (like "a,b,c"), but may be something like "sp_who".
			// The prompting of the desinger to users is misleading...
			string trs = GetRecordSource(false);

			// The connection string may name an assembly that supplies an external recordset; that
			// is tried before any database access.
			ITalleRenRecordset ers = GetExternalRecordSet(_conn, trs);
			if (ers != null)
			{
				GetDBFieldLists(ers, out text, out pics);
				return;
			}

			// TalleRen datasource (schema) file
			if (_conn!=null && _conn.IndexOf('=') < 0 && System.IO.File.Exists(_conn))
			{
				try
				{
					DataSet schemaSet = C1.FenleVel.DataBinding.DatabindingUtils.ReadXmlSchema(_conn);
					DataTable table = schemaSet.Tables[trs];

					foreach (DataColumn column in table.Columns)
					{
						string field = Util.Misc.Bracket(column.ColumnName);
						if (column.DataType == typeof(byte[]) || column.DataType == typeof(System.Drawing.Image))
							picsList.Add(field);
						else
							textList.Add(field);
					}

					text = (string[])textList.ToArray(typeof(string));
					pics = (string[])picsList.ToArray(typeof(string));

					table.Dispose();
					return;
				}
				catch
				{
				}
			}

			// DB data adpter
			if (trs.Length == 0 || _conn == null || _conn.Length == 0)
				return;

			bool schemaRetrieved = false;
			OleDbDataAdapter adapter = null;
			DataSet set = new DataSet();
			DataTable schemaTable = set.Tables.Add("Schema");

			// retrieve the schema by running the query...
			// In the scenario of OLEDB connection, we should still be able to handle parameters. 
			// e.g. "select * from Store where StoreID = @p1".
			try
			{
				adapter = CreateDataAdapter(trs, _conn);
				// Fill with start record 0 and max 1 pulls at most one row; only the columns of
				// the "Schema" table are read afterwards.
				adapter.Fill(set, 0, 1, "Schema");
				schemaRetrieved = true;
			}
			catch
			{
			}

			// Try escape the '#' characters.
			// http://social.msdn.microsoft.com/Forums/en-US/sqlmobile/thread/0246c938-cc44-4aeb-985a-4d253367c817/
			if (!schemaRetrieved || schemaTable.Columns.Count == 0)
			{
				if (trs.IndexOf('#') > -1)
				{
					if (adapter != null && adapter.SelectCommand != null)
					{
						string srs = trs.Replace('#', '\'');
						adapter.Dispose();

						adapter = CreateDataAdapter(srs, _conn);
						try
						{
							adapter.Fill(set, 0, 1, "Schema");
							schemaRetrieved = true;
						}
						catch
						{
						}
					}
				}
			}

			// Try column list.
			if (!schemaRetrieved || schemaTable.Columns.Count == 0)
			{
				// for SQLServer, stored procedure may not have the exec(ute) prefix, e.g. sp_who2
				if (adapter != null && adapter.SelectCommand != null
					&& adapter.SelectCommand.CommandType == CommandType.StoredProcedure
					&& trs.IndexOf('(') < 0)
				{
					trs = "select * from " + Util.Misc.Bracket(trs);

					adapter.Dispose();
					adapter = CreateDataAdapter(trs, _conn);
					try
					{
						adapter.Fill(set, 0, 1, "Schema");
						schemaRetrieved = true;
					}
					catch
					{
					}
				}
			}

			if (adapter != null)
			{
				adapter.Dispose(); 
				adapter = null;
			}

			// If every attempt failed, schemaTable has no columns and both lists come back empty
			// rather than null.
			foreach (DataColumn column in schemaTable.Columns)
			{
				string field = Util.Misc.Bracket(column.ColumnName);
				if (column.DataType == typeof(byte[]) || column.DataType == typeof(System.Drawing.Image))
					picsList.Add(field);
				else
					textList.Add(field);
			}

			text = (string[])textList.ToArray(typeof(string));
			pics = (string[])picsList.ToArray(typeof(string));

		}

		/// <summary>
		/// Set Recordset whether the datasource should own the Recordset or not.
		/// Losing either the reference or the Recordset is critical to infinity loop of Recordset enumeration.
		/// </summary>
		/// <param name="ds"></param>
		/// <param name="clearWhenDone"></param>
		private void SetRecordset(object ds, bool clearWhenDone)
		{
			// The ownership flag is stored before any check, so it is updated even when the object
			// is rejected and an exception is thrown.
			_clearWhenDone = clearWhenDone;

			if (ds is ITalleRenRecordset)
			{
				_recordset = (ITalleRenRecordset)ds;
				return;
			}

			// Objects that are not recordsets themselves are wrapped only when RecordsetWrapper
			// accepts them; the wrapper gets the current MaxRecords.
			object source = RecordsetWrapper.GetValidSource(ds);
			if (source != null)
			{
				_recordset = new RecordsetWrapper(source, _maxRecords);
				return;
			}
			
			if (ds == null)
			{
				_recordset = null;
				return;
			}

			// Any other non-null object is rejected, and the previous recordset stays in place.
			throw new Exception(string.Format(TalleRenStrings.DataSource.ObjectCannotUsed, ds));

		}

		// sort group leading by g, return null if no sorting expression found
		private string GetSortExpression(Group g)
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro == null)
				return null;
			string name = g.GroupBy;
			if (name==null || name.Length == 0 || g.Sort == SortEnum.NoSort)
				return null;
			string[] fields = ro.GetFieldNames();
			if (fields==null)
				return null;
			// first, check if there is field with the specified name
			int index = -1;
			// Field names are matched to the group expression case-insensitively; an exact match
			// always beats a substring match.
			for (int i = 0; i < fields.Length && index<0; i++)
				if (string.Compare(fields[i], name, true) == 0)
					index = i;
			if (index < 0)
			{
				// next, see if any fields is part of the specified group expression
				int firstPos = -1;
				name = name.ToLower(CultureInfo.CurrentCulture);
				// Otherwise the field that appears earliest in the expression as a whole word is
				// used. For "Year(OrderDate)" with fields Year and OrderDate, "year" matches at 0
				// but is followed by '(', which is not a letter or digit, so Year wins over
				// OrderDate at 5.
				for (int i = 0; i < fields.Length; i++)
				{
					// find out the earliest field
					string f = fields[i].ToLower(CultureInfo.CurrentCulture);
					int pos = name.IndexOf(f);
					if (pos >= 0)
					{
						// avoid the front or rear of substring is invalid.
						if (pos >0 && char.IsLetterOrDigit(name[pos-1]))
							continue;

						if (pos + f.Length < name.Length && char.IsLetterOrDigit(name[pos + f.Length]))
							continue;

						if (firstPos<0 || pos < firstPos)
						{
							firstPos = pos;
							index = i;
						}
					}
				}
			}
			if (index < 0)
				return null;

			string res = fields[index];
			res = Util.Misc.Bracket(res);

			if (g.Sort == SortEnum.Descending)
				res += " DESC";

			return res;
		}

		private string GetSortString()
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro == null)
				return null;
			string res = string.Empty;
			for (int i = 0; i < _ownerReport._groups.Count; i++)
			{
				Group g = (Group)_ownerReport._groups[i];
				string s = GetSortExpression(g);
				// A sort key already in the string (by substring test) is skipped, so two groups
				// on the same field do not repeat it. Groups keep their order in the report.
				if (s == null || s.Length == 0 || res.IndexOf(s) > -1)
					continue;
				
				if (res.Length > 0)
					res += ",";
				res += s;
			}
			return res;
		}

		private static OleDbDataAdapter CreateDataAdapter(string rs, string conn)
		{
			return CreateDataAdapter(rs, conn, CommandTimeOutDefaultValue);
		}

		private static OleDbDataAdapter CreateDataAdapterInternal(string rs, string conn, CommandType cmdType, int timeOut)
		{
			OleDbDataAdapter a = new OleDbDataAdapter(rs, conn);
			a.SelectCommand.CommandType = cmdType;
			if (timeOut >= 0)
				a.SelectCommand.CommandTimeout = timeOut;
			return a;
		}

		private static bool StartWithWord(string rsl, string word)
		{
			if (rsl.StartsWith(word))
			{
				// The word must end at whitespace or at the end of the text, so "selection" does
				// not count as "select".
				if (rsl.Length == word.Length || char.IsWhiteSpace(rsl, word.Length))
					return true;
			}
			return false;
		}

		/// <summary>
		/// If the input connection string points to ODBC data source.
		/// Try translate the that to OLEDB source.  Currently, this routine only supports 
		/// those data source defined by MSAccess driver to OLEDB provider for Access.
		/// </summary>
		/// <param name="connString"></param>
		/// <returns></returns>
		private static string TranslateConnectionString(string connString)
		{
			// Only ODBC connections (provider MSDASQL) are rewritten. The DSN is looked up first
			// under HKLM, then under HKCU; if neither has it, the string is returned unchanged.
			if (connString.ToLower().IndexOf("provider=msdasql") < 0)
				return connString;

			Match m = Regex.Match(connString, "Data Source=(?<ds>[^;]+)", RegexOptions.IgnoreCase);
			string dsn = m.Groups["ds"].Value;
			if (dsn == null || dsn.Length == 0)
				return connString;
			string keyName = @"software\odbc\odbc.ini\" + dsn;
			using (Microsoft.Win32.RegistryKey dsnkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName))
			{
				if (dsnkey != null)
					return TranslateConnectionString(connString, dsnkey);
			}

			using (Microsoft.Win32.RegistryKey dsnkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyName))
			{
				if (dsnkey != null)
					return TranslateConnectionString(connString, dsnkey);
			}
			return connString;
		}

		private static string TranslateConnectionString(string connString, Microsoft.Win32.RegistryKey key)
		{
			string driver = key.GetValue("driver") as string;
			// Jet drivers map to the Jet 4.0 provider only when the database file ends in ".mdb";
			// SQL Server drivers need both server and database, and then use integrated security.
			if (driver != null && driver.ToLower().IndexOf("odbcjt") > -1)
			{
				string dsn = key.GetValue("dbq") as string;
				if (dsn != null && dsn.ToLower().EndsWith(".mdb"))
					return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dsn + ";";
			}
			if (driver != null && driver.ToLower().IndexOf("sqlsrv") > -1)
			{
				string server = key.GetValue("server") as string;
				string database = key.GetValue("database") as string;
				if (server!=null && server.Length > 0 && database!=null && database.Length > 0)
				{
					string connFmt = "Provider=SQLOLEDB.1;Integrated Security=SSPI;Persist Security Info=False;Initial Catalog={0};Data Source={1}";
					return string.Format(connFmt, database, server);
				}
			}
			return connString;
		}

		internal void Open(bool quiet)
		{
			_cancel = false;
			_rsParm = null;
			// A subreport takes its data object and, for the same command and connection, its
			// already-resolved parameters from the owner report, so the user is not prompted
			// twice.
			DataSource ds = _ownerReport.IsSubreport() ? _ownerReport._ownerReport.DataSource : null;

			// Subrepport inherits the DataProvider object from the owner report (use that connect to get recordset).
			if (_dataObject == null && ds != null)
				_dataObject = ds._dataObject;

			object d = _dataObject;
			// Without a data object, the connection string itself is passed to the wrapper as the
			// source.
			if (d == null && _conn != null && _conn.Length > 0)
				d = _conn;
			if (d == null)
				return;

			// check our connection and recordsource
			if (_rs == null || _rs.Length == 0)
				return;
			if (ds != null && _rs == ds._rs && _conn == ds._conn)
				_rsParm = ds._rsParm;
			if (_rsParm == null || _rsParm.Length == 0)
			{
				ParamQuery pq = new ParamQuery(_rs);
				_rsParm = pq.PromptParameters(_ownerReport, quiet);
				// A null result from the prompt means the user cancelled; a blank result leaves
				// the report with no recordset but does not cancel it.
				if (_rsParm == null)
				{
					_cancel = true;
					return;
				}
				if (_rsParm.Trim().Length == 0)
					return;
			}

			// open recordset
			try
			{
				ITalleRenRecordset rso = GetExternalRecordSet(_conn, _rsParm);
				if (rso == null)
				{
					rso = new RecordsetWrapper(_rsParm, d, _maxRecords, _timeOut);
				}

				// The report owns a recordset it opened itself, so Close releases it; one set
				// through the Recordset property is kept.
				SetRecordset(rso, true);
			}
			catch (Exception ex)
			{
				// Errors while opening are reported and cancel the report rather than propagate.
				_ownerReport.FireReportError(ex, true);
				_cancel = true;
			}
		}

		internal void SortAndFilter(bool quiet)
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro == null)
				return;
			try
			{
				// Sorting is applied before filtering; both run only on a recordset that is
				// already open.
				string sort = GetSortString();
				if (sort != null && sort.Length > 0)
					ro.ApplySort(sort);
				if (_filter != null && _filter.Length > 0)
				{
					ParamQuery pq = new ParamQuery(_filter);
					string pf = pq.PromptParameters(_ownerReport, quiet);
					if (pf == null)
					{
						_cancel = true;
						return;
					}
					ro.ApplyFilter(pf);
				}
			}
			catch (Exception ex)
			{
				// In quiet mode the error is only reported; otherwise it is rethrown with its text
				// wrapped.
				_ownerReport.FireReportError(ex, !quiet);
				if (!quiet)
					throw new Exception(string.Format(TalleRenStrings.DataSource.DataSortingFilteringFailed, ex));
			}
		}

		internal bool Cancel()
		{
			return _cancel;
		}

		internal void Close()
		{
			// Only a recordset opened by the report is dropped; a caller-supplied one survives
			// Close.
			if (_clearWhenDone && Recordset != null)
				SetRecordset(null, false);
		}

		internal bool HasData()
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro == null)
				return false;

			// A recordset positioned both before the first and after the last row has no rows.
			if (ro.BOF() && ro.EOF())
				return false;

			return true;
		}

		//------------------------------------------------------------
		//---		EXTERNAL DATA SOURCE STUFF
		//
		// internal methods
		internal static ITalleRenRecordset GetExternalRecordSet(string conn, string rs)
		{
			Assembly a = GetExternalAssembly(conn);
			if (a == null)
				return null;
			// The text before the first ';' names the type and the rest is handed to it as Params,
			// e.g. "MyNs.Source;a=1" gives type "MyNs.Source" and params "a=1".
			int iParam = rs.IndexOf(';');
			string name, prms;
			if (iParam == -1)
			{
				name = rs;
				prms = null;
			}
			else
			{
				name = rs.Substring(0, iParam);
				prms = rs.Substring(iParam + 1);
			}
			Type t = a.GetType(name, false);
			if (t == null)
				return null;
			if (t.GetInterface("ITalleRenExternalRecordset") == null)
				return null;
			// A parameterless constructor, public or not, is required. Errors while constructing
			// or fetching yield null, and the caller then falls back to the normal data path.
			ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[0], null);
			if (ci == null)
				return null;

			try
			{
				ITalleRenExternalRecordset o = ci.Invoke(null) as ITalleRenExternalRecordset;
				if (o == null)
					return null;
				o.Params = prms;
				return o.GetRecordset();
			}
			catch
			{
			}
			return null;
		}

		internal static OleDbDataAdapter CreateDataAdapter(string rs, string conn, int timeOut)
		{
			conn = TranslateConnectionString(conn);

			string rsl = rs.ToLower(CultureInfo.CurrentCulture);
			// The command kind is guessed from the text: leading select or declare means plain
			// SQL; exec, execute or any '(' means stored procedure.
			if (StartWithWord(rsl, "select") || StartWithWord(rsl, "declare"))
				return CreateDataAdapterInternal(rs, conn, CommandType.Text, timeOut);
			// some select statements may come in with () and CREATE DATABASE starts with EXEC...
			if (StartWithWord(rsl, "exec") || StartWithWord(rsl, "execute") || rsl.IndexOf('(') > -1)
				return CreateDataAdapterInternal(rs, conn, CommandType.StoredProcedure, timeOut);

			string qtq = Util.Misc.Bracket(rs);
			// For Access databases a bare name is always treated as a table.
			if (conn.ToLower(CultureInfo.InvariantCulture).IndexOf(".mdb") > -1)
				return CreateDataAdapterInternal("select * from " + qtq, conn, CommandType.Text, timeOut);
			bool isTableOrView = false;
			try
			{
				// Otherwise the provider's table list is checked; if that fails or the name is not
				// found, the name is run as a stored procedure.
				OleDbConnection test = new OleDbConnection(conn);
				test.Open();
				DataTable tables = test.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
				foreach (DataRow row in tables.Rows)
				{
					string ft = Util.Misc.Bracket(row["TABLE_NAME"].ToString());
					if (string.Compare(ft, qtq, true, CultureInfo.InvariantCulture) == 0)
					{
						isTableOrView = true;
						break;
					}
				}
				tables.Dispose();
				test.Close();
				test.Dispose();
			}
			catch
			{
			}
			if (isTableOrView)
				return CreateDataAdapterInternal("select * from " + qtq, conn, CommandType.Text, timeOut);
			return CreateDataAdapterInternal(qtq, conn, CommandType.StoredProcedure, timeOut); // try anyway...
		}

		// overrides we really need
		/// <summary>
		/// Returns the record source when both the record source and the connection string are set.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current data source.</returns>
		public override string ToString()
		{
			if (_rs != null && _rs.Length > 0 && _conn != null && _conn.Length > 0)
				return _rs;
			return TalleRenStrings.None;
		}

		/// <summary>
		/// Gets the Recordsource with parameters resolved.
		/// </summary>
		/// <param name="prompt">Whether to prompt the user for parameters.</param>
		/// <returns>The SQL statement or stored procture with all parameters resolved.</returns>
		public string GetRecordSource(bool prompt)
		{
			bool quiet = !prompt;
			ParamQuery pq = new ParamQuery(_rs);
			return pq.PromptParameters(_ownerReport, quiet);
		}

		// used by designer ui
		/// <summary>
		/// Gets the list of field names of the current data source.
		/// </summary>
		/// <param name="textFields">True to return text fields list, false to return the field for picture loading.</param>
		/// <returns>An array with the sorted field names of the current datasource.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDBFieldList(bool textFields)
		{
			// The field lists are rebuilt and sorted only after the connection, command, recordset
			// or data object has changed; otherwise the cached arrays are returned.
			if (_sourceChanged)
			{
				GetDBFieldLists(out _dsFieldsText, out _dsFieldsPics);
				if (_dsFieldsText != null)
					Array.Sort(_dsFieldsText);
				if (_dsFieldsPics != null)
					Array.Sort(_dsFieldsPics);
				_sourceChanged = false;
			}
			if (!textFields)
				return _dsFieldsPics;
			return _dsFieldsText;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public DataTable GetCurrentSchema()
		{
			string rs = GetRecordSource(false);
			if (rs.Length>0 && _conn != null && _conn.Length > 0)
			{
				try
				{
					// A file connection (schema file) gives no OLE DB schema here.
					if (System.IO.File.Exists(_conn))
						return null;

					using (OleDbDataAdapter da = CreateDataAdapter(rs, _conn))
					{
						DataTable table = new DataTable();
						da.FillSchema(table, SchemaType.Mapped);
						return table;
					}
				}
				catch
				{
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the value of the field at the current recordset.
		/// </summary>
		/// <param name="fieldIndex">Index of the field</param>
		/// <returns>An <see cref="object"/> that represents the field at the specified location.</returns>
		/// <remarks>The value returned objects of any DB type which were mapped into native .NET supported types.
		/// If the recordset is not valid, method returns null.
		/// </remarks>
		public object GetFieldValue(int fieldIndex)
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro != null)
				return ro.GetFieldValue(fieldIndex);

			return null;
		}

		/// <summary>
		/// Determines whether the recordset points to the before first record.
		/// </summary>
		/// <returns>An <see cref="bool"/> to indicate whether the recordset points to the first record.</returns>
		public bool BOF()
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro == null)
				return true;
			return ro.BOF();
		}

		/// <summary>
		/// Determines whether the recordset points to the end the last record.
		/// </summary>
		/// <returns>An <see cref="bool"/> to indicate whether the recordset points to the last record.</returns>
		public bool EOF()
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro == null)
				return true;
			return ro.EOF();
		}

		/// <summary>
		/// Moves the recordset to the first record.
		/// </summary>
		public void MoveFirst()
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro != null)
				ro.MoveFirst();
		}

		/// <summary>
		/// Moves the recordset to the last record.
		/// </summary>
		public void MoveLast()
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro != null)
				ro.MoveLast();
		}

		/// <summary>
		/// Moves the recordset to the previous record.
		/// </summary>
		public void MovePrevious()
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro != null)
				ro.MovePrevious();
		}

		/// <summary>
		/// Moves the recordset to the next record.
		/// </summary>
		public void MoveNext()
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro != null)
				ro.MoveNext();
		}

		/// <summary>
		/// Gets the current posistion in the recordset.
		/// </summary>
		/// <returns>
		/// The bookmark integer index of the current recordset position.  
		/// Returns a negative number to indicate the no position or a bad recordset.
		/// </returns>
		public int GetBookmark()
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro == null)
				return -1;
			return ro.GetBookmark();
		}

		/// <summary>
		/// Sets the current posistion in the recordset.
		/// </summary>
		/// <param name="bkmk">The bookmark index to move to.</param>
		/// <remarks>
		/// this method will have no effect when the recordset is not valid.
		/// </remarks>
		public void SetBookmark(int bkmk)
		{
			ITalleRenRecordset ro = Recordset as ITalleRenRecordset;
			if (ro == null)
				return;
			ro.SetBookmark(bkmk);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Assembly GetExternalAssembly(string conn)
		{
			try
			{
				string path = conn;
				// Relative paths are resolved against the picture path. If no such file exists,
				// the string is tried as an assembly name, and any failure gives null.
				if (!System.IO.Path.IsPathRooted(path))
					path = Util.PictureHolder._path + path;
				path = path.Replace('/', '\\');
				if (System.IO.File.Exists(path))
					return Assembly.LoadFile(path);
				return Assembly.Load(new AssemblyName(conn));
			}
			catch
			{
			}
			return null;
		}

		#region public interface
		/// <summary>
		/// Gets or sets the OleDb connection string used to retrieve report data.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[C1Description(typeof(TalleRenStrings), "DataSource.ConnectionString", "Gets or sets the OleDb connection string used to retrieve report data.")]
		[Browsable(false)]
		public string ConnectionString
		{
			get
			{
				return _conn;
			}
			set
			{
				// Changing the source marks the field lists stale and releases any recordset the
				// report opened itself.
				if (_conn != value)
				{
					_conn = value;
					_sourceChanged = true;
					_ownerReport.IsDirty = true;
					Close();
				}
			}
		}

		/// <summary>
		/// Gets or sets the SQL statement or stored procedure to execute at the data source.
		/// </summary>
		[C1Description(typeof(TalleRenStrings), "DataSource.RecordSource", "Gets or sets the SQL statement or stored procedure to execute at the data source.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string RecordSource
		{
			get
			{
				return _rs;
			}
			set
			{
				if (_rs != value)
				{
					_rs = value;
					_sourceChanged = true;
					_ownerReport.IsDirty = true;
					Close();
				}
			}
		}

		/// <summary>
		/// Gets or sets the expression used to filter which data rows are included in the report.
		/// </summary>
		[C1Description(typeof(TalleRenStrings), "DataSource.Filter", "Gets or sets the expression used to filter which data rows are included in the report.")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Editor(typeof(ExpressionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				if (_filter != value)
				{
					_filter = value;
					_ownerReport.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum number of data rows to be included in the report (set to zero to include all rows).
		/// </summary>
		[C1Description(typeof(TalleRenStrings), "DataSource.MaxRecords", "Gets or sets the maximum number of data rows to be included in the report (set to zero to include all rows).")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MaxRecords
		{
			get
			{
				return _maxRecords;
			}
			set
			{
				if (_maxRecords != value)
				{
					_maxRecords = value;
					_ownerReport.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets ITalleRenRecordset to be used as data source.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object Recordset
		{
			get
			{
				return _recordset;
			}
			set
			{
				if (_recordset != value)
				{
					// The data source cannot be swapped while the report is busy.
					if (_ownerReport.IsBusy)
						throw new Exception(TalleRenStrings.DataSource.CannotChangeSataSource);
					SetRecordset(value, false);
					_sourceChanged = true;
					_ownerReport.IsDirty = true;
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(CommandTimeOutDefaultValue)]
		[C1Description(typeof(TalleRenStrings), "DataSource.CommandTimeOut", "Gets or sets the number of seconds to wait before the data connection times out (set to -1 to use the default value, usually 30s).")]
		public int CommandTimeOut
		{
			get
			{
				return _timeOut;
			}
			set
			{
				// Negative values leave the provider's own command timeout in place, because
				// CreateDataAdapterInternal sets CommandTimeout only when the value is zero or
				// more.
				_timeOut = value;
			}
		}
		#endregion

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public TalleRen ParentReport
		{
			get
			{
				return _ownerReport;
			}
		}


		[DefaultValue(null)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Browsable(false)]
		public object DataObject
		{
			get
			{
				return _dataObject;
			}
			set
			{
				if (_dataObject != value)
				{
					if (_ownerReport.IsBusy)
						throw new Exception(TalleRenStrings.DataSource.CannotChangeSataSource);
					_dataObject = value;
					_sourceChanged = true;
					_ownerReport.IsDirty = true;
				}
			}
		}
	}
}
