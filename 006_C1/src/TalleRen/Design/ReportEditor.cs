using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Globalization;
using System.Collections;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data;

namespace C1.TalleRen.Design
{
	/// <summary>
	/// Makes the "..." button visible to call the editor to the VS Designer.
	/// </summary>
	class ReportEditor : UITypeEditor
	{
		const string _regKey = @"Software\VelteNor\TalleRenDesigner.2";
		/// <summary>
		/// Set while the external designer runs; it also hides the "..." button so the designer
		/// cannot be opened twice.
		/// </summary>
		static bool _isBusy = false;

		[DllImport("User32", CharSet=CharSet.Auto)]
		static extern int MsgWaitForMultipleObjects(int nCount, IntPtr pHandles, short bWaitAll, int dwMilliseconds, int dwWakeMask);

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext ctx)
		{
			if (ctx != null && ctx.Instance != null && ctx.PropertyDescriptor != null && !_isBusy)
				return UITypeEditorEditStyle.Modal;

			return base.GetEditStyle (ctx);
		}

		public override object EditValue(ITypeDescriptorContext ctx, IServiceProvider provider, object value)
		{
            if (ctx == null || ctx.Instance == null)
				return value;

			TalleRen report = ctx.Instance as TalleRen;
			// A report with no Site is not hosted on a design surface, so there is no container to
			// read data schemas from.
			if (report == null || report.Site == null)
				return value;

			// Changing is always raised, but Changed only when the designer returns OK, so the
			// host records a change only after a successful round trip.
			ctx.OnComponentChanging();
			if (ShowReportEditor(report) == DialogResult.OK)
				ctx.OnComponentChanged();

			return value;
		}

		// Calls the editor with the specified report object
		internal static DialogResult ShowReportEditor(TalleRen report)
		{
			DialogResult ret = DialogResult.Cancel;

			// This method is not reentrant.
			if (_isBusy)
				return ret;

			// Fire up the Report Designer
			_isBusy = true;
			// Any exception is swallowed and reported as Cancel, and the busy flag is then cleared
			// so the editor can be opened again.
			try
			{
				ret = ShowReportEditorInternal(report);
			}
			catch 
			{

			}
			_isBusy = false;

			return ret;
		}

		// Gets the path to the TalleRenDesigner.exe app, based on what the registry says, or what is here in the current folder
		static internal string GetEditorPath()
		{
			// Look in registry first
			string sAppPath = null;
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_regKey))
			{
				if (key != null)
					sAppPath = (string)key.GetValue("ApplicationPath");
			}
			if (sAppPath == null || sAppPath.Length == 0 || !File.Exists(sAppPath))
			{
				// use current path
				string codeBase = Assembly.GetExecutingAssembly().CodeBase;
				// CodeBase is a URI; once it goes through GetDirectoryName it begins with
				// "file:\", and the six characters are stripped to get a local folder.
				codeBase = Path.GetDirectoryName(codeBase);
				if (codeBase.StartsWith(@"file:\"))
					sAppPath = codeBase.Substring(6) + @"\TalleRenDesigner.2.exe";
			}

			if (sAppPath == null || sAppPath.Length == 0 || !File.Exists(sAppPath))
				return null;

			// make sure we have a current version
			FileVersionInfo info = FileVersionInfo.GetVersionInfo(sAppPath);
			// This is an ordinal string comparison, not a numeric version check, so each part is
			// compared character by character.
			if (string.Compare(info.FileVersion, "1.1.20032.81", true, CultureInfo.InvariantCulture) < 0)
				return null;

			return sAppPath;
		}

		static DialogResult ShowReportEditorInternal(TalleRen report)
		{
			string sAppPath = GetEditorPath();
			if (sAppPath == null)
				return DialogResult.Cancel;

			// The designer locates reports by name, so an unnamed report is given a default name
			// before it is saved.
			if (report.ReportName == null || report.ReportName.Length == 0)
				report.ReportName = "New Report";

			// save to a temp file
			string fileName = Path.GetTempFileName();
			report.Save(fileName, true);

			// serialize data schema of all datasource components
			Hashtable schema = GetDataSchema(report.Site);
			string schemaFile = null;
			if (schema != null && schema.Count > 0)
			{
				schemaFile = Path.GetTempFileName();
				FileStream fileStream = new FileStream(schemaFile, FileMode.Create);
				BinaryFormatter serializer = new BinaryFormatter();
				serializer.Serialize(fileStream, schema);
				fileStream.Close();
			}
			// Fire up the Report Designer
			ProcessStartInfo startInfo = new ProcessStartInfo(sAppPath, string.Format("-design:\"{0}\" -schema:\"{1}\"", fileName, schemaFile));
			Process proc = Process.Start(startInfo);
			while (!proc.HasExited)
			{
				// Waiting 5 ms for input and then pumping messages keeps the IDE responsive while
				// the blocking wait for the designer process runs.
				MsgWaitForMultipleObjects(1, IntPtr.Zero, 0, 5, 255);
				Application.DoEvents();
			}
			if (schemaFile != null && File.Exists(schemaFile))
				File.Delete(schemaFile);
			// If the designer deleted the temp file, nothing is loaded and the result is Cancel.
			if (!File.Exists(fileName))
				return DialogResult.Cancel;

			// load results (this fires the OnReportChanged notification)
			try
			{
                // On a load error the user is told, the temp file is kept and the result is
                // Cancel.
                LoadReport(report, fileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show("The report could not be loaded from \"" + fileName + "\".\n" + ex.Message,
					"Report Designer", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return DialogResult.Cancel;
			}

			// delete temp file
			File.Delete(fileName);

			// lets auto bind the datasource without making people remember what to do
			bool found = false;
			// ConnectionString is compared with component site names to rebind DataObject; when
			// nothing matches, the binding is cleared.
			string dataConString = report.DataSource.ConnectionString;
			if (dataConString != null && dataConString.Length > 0)
			{
				foreach (IComponent component in report.Site.Container.Components)
				{
					if (component.Site.Name == dataConString)
					{
						report.DataSource.DataObject = component;
						found = true;
						break;
					}
				}
				if (!found)
					report.DataSource.DataObject = null;
			}

			return DialogResult.OK;
		}

		static void LoadReport(TalleRen report, string fName)
		{
			string[] rpts = report.GetReportInfo(fName);
			if (rpts == null || rpts.Length == 0)
				return;

			// A file with several reports may also hold subreports; any report that appears as a
			// subreport of another is removed from the candidates, which leaves the parent.
			if (rpts.Length == 1)
			{
				report.Load(fName, rpts[0]);
				return;
			}

			// find which report this rpt belongs to
			ArrayList al = new ArrayList(rpts);
			if (al.Contains(report.ReportName))
			{
				report.Load(fName, report.ReportName);
				return;
			}

			// find parent of reports
			TalleRen rpt = new TalleRen();
			foreach (string str in rpts)
			{
				rpt.Load(fName, str);
				foreach (Field fld in rpt.Fields)
				{
					if (fld.Subreport != null && al.Contains(fld.Subreport.ReportName))
						al.Remove(fld.Subreport.ReportName);
				}
			}
			if (al.Count == 1)
			{
				report.Load(fName, (string)al[0]);
				return;
			}

			// Otherwise load the first report
			report.Load(fName, (string)al[0]);
		}

		static Hashtable GetDataSchema(ISite site)
		{
			Hashtable schemaObjects = new Hashtable();
			System.Windows.Forms.BindingContext bc = new System.Windows.Forms.BindingContext();

			foreach (IComponent comp in site.Container.Components)
			{
				// One DataSet is built per IListSource component, named after the component, with
				// one table per child list and columns from the property types.
				if (comp is IListSource)
				{
					IListSource source = (IListSource)comp;
					ITypedList typedList = source.GetList() as ITypedList;

					if (typedList != null)
					{
						string compName = comp.Site.Name;		// data source name
						DataSet compSchema = new DataSet(compName);

						PropertyDescriptorCollection propertyDescriptors = typedList.GetItemProperties(null);
						foreach (PropertyDescriptor obj in propertyDescriptors)
						{
							CurrencyManager currencyManager = bc[typedList, obj.Name] as CurrencyManager;
							if (currencyManager != null)
							{
								ITypedList adap = currencyManager.List as ITypedList;
								if (adap != null)
								{
									DataTable schemaTable = compSchema.Tables.Add(adap.GetListName(null));
									PropertyDescriptorCollection properties = adap.GetItemProperties(null);
									foreach (PropertyDescriptor d in properties)
									{
										schemaTable.Columns.Add(d.Name, d.PropertyType);
									}
								}
							}
						}
						// Components that yield no tables are not added, so an empty table means
						// the schema file is skipped.
						if (compSchema.Tables.Count > 0)
							schemaObjects.Add(compName, compSchema);
					}
				}
			}
			return schemaObjects;
		}

	}
}
