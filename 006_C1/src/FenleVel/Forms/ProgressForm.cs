using System;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;
using C1.FenleVel.Export;

namespace C1.FenleVel.Forms
{
	/// <summary>
	/// Shows the progress of an export or print job started with showProgress set. The job runs on
	/// the calling thread; the form follows its LongOperation events and, where the job allows it,
	/// lets the user cancel.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class ProgressForm : BaseForm
	{
		private Label m_lblCaption;
		private ProgressBar m_progressBar;
		private Button m_btnCancel;
		private bool _cancelRequested;

		public ProgressForm()
		{
			InitializeComponent();
			Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(ProgressForm));
		}

		#region Static jobs

		/// <summary>
		/// Exports the document of <paramref name="exporter"/> to a file, showing progress.
		/// </summary>
		public static void DoExport(Exporter exporter, string fileName)
		{
			Run(string.Format(Strings.ProgressForm.ExportToFile, Path.GetFileName(fileName)),
				delegate(LongOperationEventHandler h) { exporter.LongOperation += h; },
				delegate(LongOperationEventHandler h) { exporter.LongOperation -= h; },
				delegate { exporter.Export(fileName); });
		}

		/// <summary>
		/// Exports the document of <paramref name="exporter"/> to a stream, showing progress.
		/// </summary>
		public static void DoExport(Exporter exporter, Stream stream)
		{
			Run(Strings.ProgressForm.ExportToStream,
				delegate(LongOperationEventHandler h) { exporter.LongOperation += h; },
				delegate(LongOperationEventHandler h) { exporter.LongOperation -= h; },
				delegate { exporter.Export(stream); });
		}

		/// <summary>
		/// Prints the document of <paramref name="printManager"/>, showing progress.
		/// </summary>
		public static void DoPrint(C1PrintManager printManager, PrinterSettings printerSettings, PageSettings defaultPageSettings)
		{
			string printerName = printerSettings != null ? printerSettings.PrinterName : new PrinterSettings().PrinterName;
			Run(string.Format(Strings.ProgressForm.Printing, printerName),
				delegate(LongOperationEventHandler h) { printManager.LongOperation += h; },
				delegate(LongOperationEventHandler h) { printManager.LongOperation -= h; },
				delegate { printManager.Print(printerSettings, defaultPageSettings); });
		}

		private delegate void HandlerAction(LongOperationEventHandler handler);
		private delegate void Job();

		private static void Run(string caption, HandlerAction subscribe, HandlerAction unsubscribe, Job job)
		{
			// Without a user to see it (services, tests) the job simply runs.
			if (!C1PrintDocument.IsUserInteractive)
			{
				job();
				return;
			}

			using (ProgressForm form = new ProgressForm())
			{
				form.m_lblCaption.Text = caption;
				LongOperationEventHandler handler = new LongOperationEventHandler(form.OnLongOperation);
				subscribe(handler);
				try
				{
					form.Show();
					form.Update();
					job();
				}
				finally
				{
					unsubscribe(handler);
					form.Close();
				}
			}
		}

		#endregion

		#region Implementation

		private void OnLongOperation(object sender, LongOperationEventArgs e)
		{
			m_progressBar.Value = Math.Max(m_progressBar.Minimum, Math.Min(m_progressBar.Maximum, (int)Math.Round(e.Complete * m_progressBar.Maximum)));
			m_btnCancel.Enabled = e.CanCancel && !_cancelRequested;
			// The job runs on this thread: pending messages are handled here, so the form
			// repaints and a click on Cancel arrives between two steps.
			Application.DoEvents();
			if (_cancelRequested && e.CanCancel)
				e.Cancel = true;
		}

		private void m_btnCancel_Click(object sender, EventArgs e)
		{
			_cancelRequested = true;
			m_btnCancel.Enabled = false;
		}

		private void InitializeComponent()
		{
			this.m_lblCaption = new Label();
			this.m_progressBar = new ProgressBar();
			this.m_btnCancel = new Button();
			this.SuspendLayout();
			// 
			// m_lblCaption
			// 
			this.m_lblCaption.AutoEllipsis = true;
			this.m_lblCaption.Location = new Point(12, 9);
			this.m_lblCaption.Name = "m_lblCaption";
			this.m_lblCaption.Size = new Size(316, 18);
			this.m_lblCaption.TabIndex = 0;
			// 
			// m_progressBar
			// 
			this.m_progressBar.Location = new Point(12, 32);
			this.m_progressBar.Maximum = 100;
			this.m_progressBar.Name = "m_progressBar";
			this.m_progressBar.Size = new Size(316, 20);
			this.m_progressBar.TabIndex = 1;
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.Enabled = false;
			this.m_btnCancel.FlatStyle = FlatStyle.System;
			this.m_btnCancel.Location = new Point(253, 62);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Size = new Size(75, 23);
			this.m_btnCancel.TabIndex = 2;
			this.m_btnCancel.Text = "Cancel";
			this.m_btnCancel.Click += new EventHandler(this.m_btnCancel_Click);
			// 
			// ProgressForm
			// 
			this.ClientSize = new Size(340, 95);
			this.ControlBox = false;
			this.Controls.Add(this.m_lblCaption);
			this.Controls.Add(this.m_progressBar);
			this.Controls.Add(this.m_btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}

		#endregion
	}
}
