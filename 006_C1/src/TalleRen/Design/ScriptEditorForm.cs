/*
 * Edits a report script in a modal dialog. The text box holds the script, and the list shows the
 * field names from the report's data source. OK closes the dialog only when the text is blank,
 * there is no report, or the text parses as an expression or as a statement. Otherwise the dialog
 * shows the error and stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.TalleRen.Design
{
	/// <summary>
	/// Dialog that edits a script expression or statement of a report: a text box, the data
	/// fields of the report's data source (a double-click inserts one) and a syntax check when
	/// OK is pressed.
	/// </summary>
	internal class ScriptEditorForm : Form
	{
		TalleRen _report;
		TextBox _txtScript;
		ListBox _lstFields;
		Label _lblStatus;
		Button _btnOK;
		Button _btnCancel;

		internal ScriptEditorForm(TalleRen report)
		{
			_report = report;

			SuspendLayout();
			Text = "Script Editor";
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			ClientSize = new Size(560, 340);

			_txtScript = new TextBox();
			_txtScript.Multiline = true;
			_txtScript.AcceptsReturn = true;
			_txtScript.AcceptsTab = true;
			_txtScript.ScrollBars = ScrollBars.Both;
			_txtScript.WordWrap = false;
			_txtScript.Font = new Font(FontFamily.GenericMonospace, 9);
			_txtScript.Bounds = new Rectangle(8, 8, 384, 284);
			// Anchored on all four sides, the text box grows with the dialog. The field list
			// follows the right edge and grows only in height.
			_txtScript.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			_lstFields = new ListBox();
			_lstFields.Bounds = new Rectangle(400, 8, 152, 284);
			_lstFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			_lstFields.DoubleClick += new EventHandler(_lstFields_DoubleClick);
			// Without a report or data source, or when it returns no field list, the list stays
			// empty.
			if (report != null && report.DataSource != null)
			{
				string[] fields = report.DataSource.GetDBFieldList(true);
				if (fields != null)
					_lstFields.Items.AddRange(fields);
			}

			_lblStatus = new Label();
			_lblStatus.Bounds = new Rectangle(8, 304, 368, 28);
			_lblStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_lblStatus.ForeColor = Color.Red;

			_btnOK = new Button();
			_btnOK.Text = "OK";
			_btnOK.Bounds = new Rectangle(384, 304, 80, 26);
			_btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_btnOK.Click += new EventHandler(_btnOK_Click);

			_btnCancel = new Button();
			_btnCancel.Text = "Cancel";
			// Escape (through CancelButton) and the Cancel button close with Cancel. OK has no
			// DialogResult, so only its click handler can close the dialog.
			_btnCancel.DialogResult = DialogResult.Cancel;
			_btnCancel.Bounds = new Rectangle(472, 304, 80, 26);
			_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			Controls.Add(_txtScript);
			Controls.Add(_lstFields);
			Controls.Add(_lblStatus);
			Controls.Add(_btnOK);
			Controls.Add(_btnCancel);
			CancelButton = _btnCancel;
			ResumeLayout(false);
		}

		/// <summary>
		/// Gets or sets the script text.
		/// </summary>
		internal string Expression
		{
			get { return _txtScript.Text; }
			// Null becomes empty, so the getter never returns null and the OK handler can call
			// Trim.
			set { _txtScript.Text = value == null ? string.Empty : value; }
		}

		void _lstFields_DoubleClick(object sender, EventArgs e)
		{
			if (_lstFields.SelectedItem != null)
				_txtScript.SelectedText = _lstFields.SelectedItem.ToString();
		}

		// closes with OK when the text parses as an expression or as a statement
		void _btnOK_Click(object sender, EventArgs e)
		{
			string text = Expression;
			if (_report != null && text.Trim().Length > 0)
			{
				Exception err = _report.ParseExpression(text);
				// The statement parse runs only when the expression parse fails. When both fail,
				// the message shown is the expression's error.
				if (err != null && _report.ParseStatement(text) != null)
				{
					_lblStatus.Text = err.Message;
					return;
				}
			}
			// Setting DialogResult closes the modal dialog.
			DialogResult = DialogResult.OK;
		}
	}
}
