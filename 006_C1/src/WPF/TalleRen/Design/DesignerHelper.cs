using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using C1.Util.Licensing;
using C1.Util.Localization;
using C1.TalleRen.Design;

namespace C1.WPF.TalleRen.Design
{
	/// <summary>
	/// Design-time services of a <see cref="C1DocumentViewer"/>: choosing the report definition file,
	/// listing its reports, opening it in the report designer and showing the about box.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DesignerHelper
	{
		private readonly C1DocumentViewer _viewer;

		internal DesignerHelper(C1DocumentViewer viewer)
		{
			_viewer = viewer;
		}

		/// <summary>
		/// Gets the names of the reports in a report definition file, or null when there is no such file.
		/// </summary>
		public static string[] GetReportList(string fileName)
		{
			if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
				return null;
			return C1.TalleRen.TalleRen.GetReportList(fileName);
		}

		/// <summary>
		/// Asks for a report definition file; returns its name, or null when the dialog is cancelled.
		/// </summary>
		public static string SelectFileName()
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = C1Localizer.GetString("XML Files (*.xml)|*.xml|All files (*.*)|*.*");
				return dlg.ShowDialog() == DialogResult.OK ? dlg.FileName : null;
			}
		}

		/// <summary>
		/// Opens the viewer's report definition file in the report designer application, and shows
		/// the report again when the designer closes.
		/// </summary>
		public void LaunchEditor()
		{
			string appPath = ReportEditor.GetEditorPath();
			string fileName = _viewer.FileName;
			if (appPath == null || string.IsNullOrEmpty(fileName))
				return;
			Process proc = Process.Start(new ProcessStartInfo(appPath, string.Format("-design:\"{0}\"", fileName)));
			if (proc == null)
				return;
			proc.EnableRaisingEvents = true;
			proc.Exited += delegate { _viewer.Dispatcher.BeginInvoke(new Action(_viewer.LoadReport)); };
		}

		/// <summary>
		/// Shows the about box of the report viewer.
		/// </summary>
		public void ShowAboutBox()
		{
			ProviderInfo.ShowAboutBox(_viewer);
		}

		/// <summary>
		/// The text of the designer's about link.
		/// </summary>
		public override string ToString()
		{
			return C1Localizer.GetString("About VelteNor Report for WPF...");
		}
	}
}
