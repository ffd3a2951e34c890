/*
 * Holds the options shared by exporters that offer a pagination choice: preserving pagination,
 * fixed positioning and Open XML output. The pagination rules all pass through ProcessPaginated,
 * which Init, the Paginated setter and the pagination checkbox's CheckedChanged handler call.
 * While output is paginated, fixed positioning is locked on. When pagination is turned off, the
 * stored choice is restored.
 */
using System;
using System.ComponentModel;

namespace C1.FenleVel.Export
{
  [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
  [Localization.EndUserLocalizeOptions]
	public class ComplexExporterOptionsForm : ExportOptionsFormBase
	{
		private System.ComponentModel.IContainer components;
		// Fixed positioning choice kept for when pagination is turned off again.
		private bool m_fixedPositioning;
		protected System.Windows.Forms.CheckBox m_chkPaginated;
		protected System.Windows.Forms.CheckBox m_chkFixedPositioning;
		protected System.Windows.Forms.CheckBox m_chkOpenXmlDocument;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ComplexExporterOptionsForm()
		{
			InitializeComponent();
			Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(ComplexExporterOptionsForm));
		}

		/// <summary>
		/// The Enabled state records which mode last ran, so repeated calls in the same mode leave
		/// the stored choice alone. For example, setting Checked in Init fires CheckedChanged, and
		/// then Init calls this again.
		/// </summary>
		protected virtual void ProcessPaginated()
		{
			if (Paginated)
			{
				if (m_chkFixedPositioning.Enabled)
					m_fixedPositioning = m_chkFixedPositioning.Checked;
				m_chkFixedPositioning.Enabled = false;
				m_chkFixedPositioning.Checked = true;
				m_btnOutputRange.Enabled = true;
			}
			else
			{
				// Restores only when leaving the locked state. Example: the user unchecks fixed
				// positioning, pagination locks it checked, and unpaginating puts it back
				// unchecked.
				if (!m_chkFixedPositioning.Enabled)
					m_chkFixedPositioning.Checked = m_fixedPositioning;
				m_chkFixedPositioning.Enabled = true;
				m_btnOutputRange.Enabled = false;
			}

		}

		protected override void Init()
		{
			base.Init();
			// Without the choice to turn pagination off, the pagination box is locked checked
			// before the dependent controls are synced.
			if (!AllowNotPaginated)
			{
				m_chkPaginated.Enabled = false;
				m_chkPaginated.Checked = true;
			}
			ProcessPaginated();
		}

		/// <summary>
		/// Turning pagination off is possible only when Utils.IsC1PrintDocument accepts the current
		/// Document.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AllowNotPaginated
		{
			get
			{
				return Utils.IsC1PrintDocument(Document);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool Paginated
		{
			get
			{
				// Reports true whenever pagination cannot be turned off, whatever the checkbox
				// shows.
				if (!AllowNotPaginated)
					return true;
				return m_chkPaginated.Checked;
			}
			set
			{
				if (!AllowNotPaginated)
					value = true;
				m_chkPaginated.Checked = value;
				ProcessPaginated();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool FixedPositioning
		{
			get
			{
				// Paginated output always counts as fixed positioning.
				return Paginated || m_chkFixedPositioning.Checked;
			}
			set
			{
				// Writes made while paginated are coerced to true and leave the choice saved in
				// m_fixedPositioning unchanged, so unpaginating brings back the earlier choice.
				if (Paginated)
					value = true;
				m_chkFixedPositioning.Checked = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool OpenXmlDocument
		{
			get
			{
				return m_chkOpenXmlDocument.Checked;
			}
			set
			{
				m_chkOpenXmlDocument.Checked = value;
			}
		}

		private void m_chkPaginated_CheckedChanged(object sender, EventArgs e)
		{
			ProcessPaginated();
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.m_chkPaginated = new System.Windows.Forms.CheckBox();
            this.m_chkFixedPositioning = new System.Windows.Forms.CheckBox();
            this.m_chkOpenXmlDocument = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_btnOk
            // 
            this.m_btnOk.Location = new System.Drawing.Point(248, 238);
            this.m_btnOk.TabIndex = 6;
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Location = new System.Drawing.Point(329, 238);
            this.m_btnCancel.TabIndex = 7;
            // 
            // m_btnDocumentInfo
            // 
            this.m_btnDocumentInfo.Location = new System.Drawing.Point(114, 238);
            this.m_btnDocumentInfo.TabIndex = 5;
            // 
            // m_chkPreview
            // 
            this.m_chkPreview.Location = new System.Drawing.Point(12, 214);
            // 
            // m_btnOutputRange
            // 
            this.m_btnOutputRange.Location = new System.Drawing.Point(12, 238);
            // 
            // m_chkPaginated
            // 
            this.m_chkPaginated.AutoSize = true;
            this.m_chkPaginated.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkPaginated.Location = new System.Drawing.Point(12, 12);
            this.m_chkPaginated.Name = "m_chkPaginated";
            this.m_chkPaginated.Size = new System.Drawing.Size(260, 18);
            this.m_chkPaginated.TabIndex = 0;
            this.m_chkPaginated.Text = "Preserve the pagination of the original document";
            this.m_chkPaginated.UseVisualStyleBackColor = true;
            this.m_chkPaginated.CheckedChanged += new System.EventHandler(this.m_chkPaginated_CheckedChanged);
            // 
            // m_chkFixedPositioning
            // 
            this.m_chkFixedPositioning.AutoSize = true;
            this.m_chkFixedPositioning.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkFixedPositioning.Location = new System.Drawing.Point(12, 35);
            this.m_chkFixedPositioning.Name = "m_chkFixedPositioning";
            this.m_chkFixedPositioning.Size = new System.Drawing.Size(110, 18);
            this.m_chkFixedPositioning.TabIndex = 1;
            this.m_chkFixedPositioning.Text = "Fixed positioning";
            this.m_chkFixedPositioning.UseVisualStyleBackColor = true;
            // 
            // m_chkOpenXmlDocument
            // 
            this.m_chkOpenXmlDocument.AutoSize = true;
            this.m_chkOpenXmlDocument.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkOpenXmlDocument.Location = new System.Drawing.Point(12, 190);
            this.m_chkOpenXmlDocument.Name = "m_chkOpenXmlDocument";
            this.m_chkOpenXmlDocument.Size = new System.Drawing.Size(133, 18);
            this.m_chkOpenXmlDocument.TabIndex = 2;
            this.m_chkOpenXmlDocument.Text = "Open XML document";
            this.m_chkOpenXmlDocument.UseVisualStyleBackColor = true;
            // 
            // ComplexExporterOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(416, 273);
            this.Controls.Add(this.m_chkOpenXmlDocument);
            this.Controls.Add(this.m_chkPaginated);
            this.Controls.Add(this.m_chkFixedPositioning);
            this.Name = "ComplexExporterOptionsForm";
            this.Text = "ComplexExporterOptionsForm";
            this.Controls.SetChildIndex(this.m_btnOk, 0);
            this.Controls.SetChildIndex(this.m_btnCancel, 0);
            this.Controls.SetChildIndex(this.m_btnDocumentInfo, 0);
            this.Controls.SetChildIndex(this.m_btnOutputRange, 0);
            this.Controls.SetChildIndex(this.m_chkFixedPositioning, 0);
            this.Controls.SetChildIndex(this.m_chkPreview, 0);
            this.Controls.SetChildIndex(this.m_chkPaginated, 0);
            this.Controls.SetChildIndex(this.m_chkOpenXmlDocument, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
