using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using C1.WPF.TalleRen.Design;

namespace C1.WPF.TalleRen
{
	/// <summary>
	/// A <see cref="DocumentViewer"/> that shows a report: the report named <see cref="ReportName"/> is
	/// loaded from the report definition file <see cref="FileName"/>, rendered, and shown as the
	/// viewer's document.
	/// </summary>
	public class C1DocumentViewer : DocumentViewer
	{
		/// <summary>Identifies the <see cref="FileName"/> dependency property.</summary>
		public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register(
			"FileName", typeof(string), typeof(C1DocumentViewer), new PropertyMetadata(null, OnReportChanged));

		/// <summary>Identifies the <see cref="ReportName"/> dependency property.</summary>
		public static readonly DependencyProperty ReportNameProperty = DependencyProperty.Register(
			"ReportName", typeof(string), typeof(C1DocumentViewer), new PropertyMetadata(null, OnReportChanged));

		private DesignerHelper _designerHelper;

		/// <summary>
		/// Gets or sets the name of the report definition file.
		/// </summary>
		[Category("TalleRen")]
		public string FileName
		{
			get { return (string)GetValue(FileNameProperty); }
			set { SetValue(FileNameProperty, value); }
		}

		/// <summary>
		/// Gets or sets the name of the report within <see cref="FileName"/>.
		/// </summary>
		[Category("TalleRen")]
		public string ReportName
		{
			get { return (string)GetValue(ReportNameProperty); }
			set { SetValue(ReportNameProperty, value); }
		}

		/// <summary>
		/// Gets the helper that the designer's "TalleRen" category editor uses to edit the report
		/// and show the about box.
		/// </summary>
		[Category("TalleRen")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DesignerHelper DesignerHelper
		{
			get
			{
				if (_designerHelper == null)
					_designerHelper = new DesignerHelper(this);
				return _designerHelper;
			}
		}

		private static void OnReportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((C1DocumentViewer)d).LoadReport();
		}

		/// <summary>
		/// Loads, renders and shows the report; with no file or no report name the viewer is empty.
		/// </summary>
		internal void LoadReport()
		{
			string fileName = FileName;
			string reportName = ReportName;
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(reportName) || !File.Exists(fileName))
			{
				Document = null;
				return;
			}
			C1.TalleRen.TalleRen report = new C1.TalleRen.TalleRen();
			report.Load(fileName, reportName);
			report.Render();
			Document = report.FixedDocumentSequence;
		}
	}
}
