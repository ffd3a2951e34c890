/*
 * Dialog for choosing which pages to output. SetOutputRange loads an OutputRange into one of three
 * mutually exclusive modes (all pages, a from–to range, or a typed page list) plus an
 * inverted-order check box. The OK handler validates the chosen mode, and BuildOutputRange turns
 * the controls back into a new OutputRange. Editing either page spinner selects the range mode and
 * editing the list text selects the list mode, so the checked radio button follows the last input.
 * The Allow properties only enable or disable groups of controls, and MaxPageNumber caps both
 * spinners.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using C1.FenleVel.Localization;

namespace C1.FenleVel.Forms
{
	[Localization.EndUserLocalizeOptions]
	[System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class OutputRangeForm : C1.FenleVel.Forms.BaseForm
	{
		private System.ComponentModel.IContainer components;
		protected RadioButton m_rbtnAll;
		protected RadioButton m_rbtnPageRange;
		protected RadioButton m_rbtnPageList;
		protected Label m_lblFrom;
		protected NumericUpDown m_numFromPageNumber;
		protected Label m_lblTo;
		protected NumericUpDown m_numToPageNumber;
		protected TextBox m_txtPageList;
		protected CheckBox m_chkInverted;
		protected Button m_btnOk;
		protected Button m_btnCancel;

		public OutputRangeForm()
		{
			this.InitializeComponent();
            // Localization runs after InitializeComponent because it works on the controls that
            // call creates.
            Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(OutputRangeForm));
		}

		public virtual void SetOutputRange(OutputRange range)
		{
			// The maximum is applied before the values, so a FromPage or ToPage above the old
			// maximum fits.
			this.m_numToPageNumber.Maximum = range.MaxPageNumber;
			this.m_numFromPageNumber.Maximum = range.MaxPageNumber;
			// NumericUpDown clamps its Value when Maximum drops below it, which raises
			// ValueChanged and checks the range button; the switch runs afterwards, so the button
			// matching range.Type is the one left checked.
			switch (range.Type)
			{
				case OutputRangeTypeEnum.All:
					this.m_rbtnAll.Checked = true;
					break;
				case OutputRangeTypeEnum.PageList:
					this.m_rbtnPageList.Checked = true;
					// Setting the text also raises TextChanged, whose handler checks the list
					// button again.
					this.m_txtPageList.Text = range.ToString();
					break;
				case OutputRangeTypeEnum.PageRange:
					this.m_rbtnPageRange.Checked = true;
					this.m_numFromPageNumber.Value = range.FromPage;
					this.m_numToPageNumber.Value = range.ToPage;
					break;
			}
			this.m_chkInverted.Checked = range.Inverted;
		}

		/// <summary>
		/// The checked radio button decides the kind of range; if none is checked the method
		/// returns null and the Inverted flag is not applied.
		/// </summary>
		public virtual OutputRange BuildOutputRange()
		{
			OutputRange range;
			if (this.m_rbtnAll.Checked)
			{
				range = new OutputRange();
			}
			else if (this.m_rbtnPageRange.Checked)
			{
				// The decimal spinner values are cast to int, so From 2 and To 5 build the range
				// from the integers 2 and 5.
				range = new OutputRange((int)this.m_numFromPageNumber.Value,
				  (int)this.m_numToPageNumber.Value);
			}
			else if (this.m_rbtnPageList.Checked)
			{
				range = new OutputRange(this.m_txtPageList.Text);
			}
			else
				return null;
			range.Inverted = this.m_chkInverted.Checked;
			return range;
		}

		/// <summary>
		/// customType, when non-null, takes precedence over defaultType; the created type must
		/// derive from OutputRangeForm or the cast throws InvalidCastException, and
		/// Activator.CreateInstance needs a public parameterless constructor.
		/// </summary>
		public static OutputRangeForm CreateForm(Type customType, Type defaultType)
		{
			if (customType != null)
				return (OutputRangeForm)Activator.CreateInstance(customType);

			return (OutputRangeForm)Activator.CreateInstance(defaultType);
		}

		public bool AllowAll
		{
			get
			{
				return this.m_rbtnAll.Enabled;
			}
			set
			{
				this.m_rbtnAll.Enabled = value;
			}
		}

		public bool AllowPageRange
		{
			get
			{
				return this.m_rbtnPageRange.Enabled;
			}
			set
			{
				// Disabling the range mode also disables its labels and spinners, so no value can
				// be entered for a mode that cannot be selected.
				this.m_rbtnPageRange.Enabled = value;
				this.m_lblFrom.Enabled = value;
				this.m_numFromPageNumber.Enabled = value;
				this.m_lblTo.Enabled = value;
				this.m_numToPageNumber.Enabled = value;
			}
		}

		public bool AllowPageList
		{
			get
			{
				return this.m_rbtnPageList.Enabled;
			}
			set
			{
				this.m_rbtnPageList.Enabled = value;
				this.m_txtPageList.Enabled = value;
			}
		}

		public bool AllowInverted
		{
			get
			{
				return this.m_chkInverted.Enabled;
			}
			set
			{
				this.m_chkInverted.Enabled = value;
			}
		}

		public int MaxPageNumber
		{
			get
			{
				// Read from the To spinner only; the setter keeps both spinners' maxima equal.
				return (int)this.m_numToPageNumber.Maximum;
			}
			set
			{
				this.m_numToPageNumber.Maximum = value;
				this.m_numFromPageNumber.Maximum = value;
			}
		}


		/// <summary>
		/// Attached to both page spinners' ValueChanged events, so changing either one selects the
		/// range mode.
		/// </summary>
		private void m_numFromPageNumber_ValueChanged(object sender, System.EventArgs e)
		{
			this.m_rbtnPageRange.Checked = true;
		}

		private void m_txtPagesList_TextChanged(object sender, System.EventArgs e)
		{
			this.m_rbtnPageList.Checked = true;
		}

		/// <summary>
		/// Only the range and list modes are checked, so All always passes. A range fails when From
		/// exceeds To (e.g. 7 to 3), and a list fails when OutputRange.ParseString returns null. On
		/// failure, focus moves to the offending control, an error box is shown and DialogResult
		/// stays unset, so the dialog remains open; on success DialogResult OK closes a modal
		/// dialog.
		/// </summary>
		private void m_btnOk_Click(object sender, EventArgs e)
		{
			if (m_rbtnPageRange.Checked)
			{
				if (m_numFromPageNumber.Value > m_numToPageNumber.Value)
				{
					ActiveControl = m_numFromPageNumber;
					MessageBox.Show(this, Strings.OutputRangeForm.InvalidPagesRange, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			else if (m_rbtnPageList.Checked)
			{
				if (OutputRange.ParseString(this.m_txtPageList.Text) == null)
				{
					this.ActiveControl = this.m_txtPageList;
					MessageBox.Show(this, Strings.OutputRangeForm.InvalidPagesList, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			this.DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_rbtnAll = new RadioButton();
            this.m_rbtnPageRange = new RadioButton();
            this.m_rbtnPageList = new RadioButton();
            this.m_lblFrom = new Label();
            this.m_numFromPageNumber = new NumericUpDown();
            this.m_lblTo = new Label();
            this.m_numToPageNumber = new NumericUpDown();
            this.m_txtPageList = new TextBox();
            this.m_chkInverted = new CheckBox();
            this.m_btnOk = new Button();
            this.m_btnCancel = new Button();
            this.m_numFromPageNumber.BeginInit();
            this.m_numToPageNumber.BeginInit();
            this.SuspendLayout();

            int idx = 0;
			#region m_rbtnAll
            this.m_rbtnAll.AutoSize = true;
            this.m_rbtnAll.Checked = true;
            this.m_rbtnAll.Location = new Point(12, 12);
            this.m_rbtnAll.Name = "m_rbtnAll";
            this.m_rbtnAll.Size = new Size(36, 17);
            this.m_rbtnAll.TabIndex = idx++;
            this.m_rbtnAll.TabStop = true;
            this.m_rbtnAll.Text = "All";
			#endregion

			#region m_rbtnPageRange
            // 
            // m_rbtnPageRange
            // 
            this.m_rbtnPageRange.AutoSize = true;
            this.m_rbtnPageRange.Location = new Point(12, 39);
            this.m_rbtnPageRange.Name = "m_rbtnPageRange";
            this.m_rbtnPageRange.Size = new Size(54, 17);
            this.m_rbtnPageRange.TabIndex = idx++;
            this.m_rbtnPageRange.Text = "Pages";
			#endregion

			#region m_rbtnPageList
            // 
            // m_rbtnPageList
            // 
            this.m_rbtnPageList.AutoSize = true;
            this.m_rbtnPageList.Location = new Point(12, 66);
            this.m_rbtnPageList.Name = "m_rbtnPageList";
            this.m_rbtnPageList.Size = new Size(70, 17);
            this.m_rbtnPageList.TabIndex = idx++;
            this.m_rbtnPageList.Text = "Pages list";
			#endregion

			#region m_lblFrom
            // 
            // m_lblFrom
            // 
            this.m_lblFrom.AutoSize = true;
            this.m_lblFrom.Location = new Point(90, 41);
            this.m_lblFrom.Name = "m_lblFrom";
            this.m_lblFrom.Size = new Size(29, 13);
            this.m_lblFrom.TabIndex = idx++;
            this.m_lblFrom.Text = "from";
			#endregion

			#region m_numFromPageNumber
            // 
            // m_numFromPageNumber
            // 
            this.m_numFromPageNumber.Location = new Point(120, 37);
            this.m_numFromPageNumber.Minimum = new decimal(new int[4] { 1, 0, 0, 0 });
            this.m_numFromPageNumber.Name = "m_numFromPageNumber";
            this.m_numFromPageNumber.Size = new Size(68, 20);
            this.m_numFromPageNumber.TabIndex = idx++;
            this.m_numFromPageNumber.Value = new decimal(new int[4] { 1, 0, 0, 0 });
            this.m_numFromPageNumber.ValueChanged += new EventHandler(m_numFromPageNumber_ValueChanged);
			#endregion

			#region m_lblTo
            // 
            // m_lblTo
            // 
            this.m_lblTo.AutoSize = true;
            this.m_lblTo.Location = new Point(194, 41);
            this.m_lblTo.Name = "m_lblTo";
            this.m_lblTo.Size = new Size(17, 13);
            this.m_lblTo.TabIndex = idx++;
            this.m_lblTo.Text = "to";
			#endregion

			#region m_numToPageNumber
            // 
            // m_numToPageNumber
            // 
            this.m_numToPageNumber.Location = new Point(212, 37);
            this.m_numToPageNumber.Minimum = new decimal(new int[4] { 1, 0, 0, 0 });
            this.m_numToPageNumber.Name = "m_numToPageNumber";
            this.m_numToPageNumber.Size = new Size(68, 20);
            this.m_numToPageNumber.TabIndex = idx++;
            this.m_numToPageNumber.Value = new decimal(new int[4] { 1, 0, 0, 0 });
            this.m_numToPageNumber.ValueChanged += new EventHandler(m_numFromPageNumber_ValueChanged);
			#endregion

			#region m_txtPageList
            // 
            // m_txtPageList
            // 
            this.m_txtPageList.Location = new Point(91, 64);
            this.m_txtPageList.Name = "m_txtPageList";
            this.m_txtPageList.Size = new Size(189, 20);
            this.m_txtPageList.TabIndex = idx++;
            this.m_txtPageList.TextChanged += new EventHandler(this.m_txtPagesList_TextChanged);
			#endregion

			#region m_chkInverted
            // 
            // m_chkInverted
            // 
            this.m_chkInverted.AutoSize = true;
            this.m_chkInverted.Location = new Point(12, 110);
            this.m_chkInverted.Name = "m_chkInverted";
            this.m_chkInverted.Size = new Size(97, 17);
            this.m_chkInverted.TabIndex = idx++;
            this.m_chkInverted.Text = "Inverted order";
			#endregion

			#region m_btnOk
            // 
            // m_btnOk
            // 
            this.m_btnOk.Location = new Point(124, 138);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new Size(75, 23);
            this.m_btnOk.TabIndex = idx++;
            this.m_btnOk.Text = "&OK";
            this.m_btnOk.Click += new EventHandler(m_btnOk_Click);
			#endregion

			#region m_btnCancel
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.DialogResult = DialogResult.Cancel;
            this.m_btnCancel.Location = new Point(205, 138);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new Size(75, 23);
            this.m_btnCancel.TabIndex = idx++;
            this.m_btnCancel.Text = "&Cancel";
			#endregion

            this.AcceptButton = this.m_btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new Size(292, 172);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_chkInverted);
            this.Controls.Add(this.m_txtPageList);
            this.Controls.Add(this.m_numToPageNumber);
            this.Controls.Add(this.m_lblTo);
            this.Controls.Add(this.m_numFromPageNumber);
            this.Controls.Add(this.m_lblFrom);
            this.Controls.Add(this.m_rbtnPageList);
            this.Controls.Add(this.m_rbtnPageRange);
            this.Controls.Add(this.m_rbtnAll);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OutputRangeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Pages";
            this.m_numFromPageNumber.EndInit();
            this.m_numToPageNumber.EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
