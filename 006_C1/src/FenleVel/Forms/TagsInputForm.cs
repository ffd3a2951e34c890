using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace C1.FenleVel.Forms
{
	/// <summary>
	/// The default dialog that lets the user enter the values of the document tags shown in the
	/// dialog (<see cref="Tag.ShowInDialog"/>): one labelled input control per tag, built by the
	/// tag's input parameters.
	/// </summary>
	public class TagsInputForm : TagsInputFormBase
	{
		private const int c_Margin = 12;
		private const int c_Spacing = 6;
		private const int c_LabelHeight = 16;
		private const int c_ControlWidth = 268;

		private Panel m_pnlTags;
		private Button m_btnOk;
		private Button m_btnCancel;
		private readonly List<KeyValuePair<Tag, Control>> _inputs = new List<KeyValuePair<Tag, Control>>();

		/// <summary>
		/// Initializes a new instance of the <see cref="TagsInputForm"/> class.
		/// </summary>
		public TagsInputForm()
		{
			InitializeComponent();
			Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(TagsInputForm));
		}

		/// <summary>
		/// Shows the dialog; on OK, the entered values are checked and stored in the tags.
		/// </summary>
		public override bool EditTags(C1PrintDocument document)
		{
			_inputs.Clear();
			m_pnlTags.Controls.Clear();
			int y = c_Margin;
			foreach (Tag tag in document.Tags)
			{
				if (!tag.ShowInDialog)
					continue;
				TagInputParams inputParams = tag.GetInputParams();
				if (inputParams == null)
					continue;

				if (inputParams.IsShowLabel())
				{
					Label label = new Label();
					label.AutoSize = false;
					label.AutoEllipsis = true;
					label.Text = string.IsNullOrEmpty(tag.Description) ? tag.Name : tag.Description;
					label.SetBounds(c_Margin, y, c_ControlWidth, c_LabelHeight);
					m_pnlTags.Controls.Add(label);
					y += c_LabelHeight;
				}
				Control control = inputParams.CreateControl(tag, c_ControlWidth);
				inputParams.TagValueToControl(control, tag);
				control.Location = new Point(c_Margin, y);
				control.TabIndex = _inputs.Count;
				m_pnlTags.Controls.Add(control);
				y += control.Height + c_Spacing;
				_inputs.Add(new KeyValuePair<Tag, Control>(tag, control));
			}
			if (_inputs.Count == 0)
				return false;

			// The panel grows with the tags up to a limit, then scrolls.
			int panelHeight = Math.Min(y + c_Margin - c_Spacing, Screen.PrimaryScreen.WorkingArea.Height / 2);
			this.ClientSize = new Size(this.ClientSize.Width, panelHeight + m_btnOk.Height + 2 * c_Margin);
			this.StartPosition = FormStartPosition.CenterScreen;
			return ShowDialog() == DialogResult.OK;
		}

		private void m_btnOk_Click(object sender, EventArgs e)
		{
			// Every value is checked before any is stored, so a bad entry leaves all tags as they
			// were and keeps the dialog open on that control.
			foreach (KeyValuePair<Tag, Control> input in _inputs)
			{
				string errorMessage = null;
				if (!input.Key.GetInputParams().CheckValue(input.Value, input.Key, ref errorMessage))
				{
					if (!string.IsNullOrEmpty(errorMessage))
						MessageBox.Show(this, errorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					input.Value.Focus();
					return;
				}
			}
			foreach (KeyValuePair<Tag, Control> input in _inputs)
				input.Key.GetInputParams().ControlValueToTag(input.Value, input.Key);
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void InitializeComponent()
		{
			this.m_pnlTags = new Panel();
			this.m_btnOk = new Button();
			this.m_btnCancel = new Button();
			this.SuspendLayout();
			// 
			// m_pnlTags
			// 
			this.m_pnlTags.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.m_pnlTags.AutoScroll = true;
			this.m_pnlTags.Location = new Point(0, 0);
			this.m_pnlTags.Name = "m_pnlTags";
			this.m_pnlTags.Size = new Size(292, 230);
			this.m_pnlTags.TabIndex = 0;
			// 
			// m_btnOk
			// 
			this.m_btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.m_btnOk.FlatStyle = FlatStyle.System;
			this.m_btnOk.Location = new Point(124, 238);
			this.m_btnOk.Name = "m_btnOk";
			this.m_btnOk.Size = new Size(75, 23);
			this.m_btnOk.TabIndex = 1;
			this.m_btnOk.Text = "OK";
			this.m_btnOk.Click += new EventHandler(this.m_btnOk_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.m_btnCancel.DialogResult = DialogResult.Cancel;
			this.m_btnCancel.FlatStyle = FlatStyle.System;
			this.m_btnCancel.Location = new Point(205, 238);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Size = new Size(75, 23);
			this.m_btnCancel.TabIndex = 2;
			this.m_btnCancel.Text = "Cancel";
			// 
			// TagsInputForm
			// 
			this.AcceptButton = this.m_btnOk;
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new Size(292, 273);
			this.Controls.Add(this.m_pnlTags);
			this.Controls.Add(this.m_btnOk);
			this.Controls.Add(this.m_btnCancel);
			this.Name = "TagsInputForm";
			this.Text = "Tags";
			this.ResumeLayout(false);
		}
	}
}
