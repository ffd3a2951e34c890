/*
 * Extends the complex exporter options with a drawing canvas checkbox that follows the same
 * pagination rule as fixed positioning. While output is paginated, the box is forced on and
 * locked. The user's earlier choice is kept in m_useDrawingCanvas and restored when pagination is
 * turned off.
 */
using System.ComponentModel;

namespace C1.FenleVel.Export
{
  [Localization.EndUserLocalizeOptions]
  [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class RtfOptionsForm : ComplexExporterOptionsForm
	{
		private System.ComponentModel.IContainer components;

		protected System.Windows.Forms.CheckBox m_chkUseDrawingCanvas;
		// Drawing canvas choice kept for when pagination is turned off again.
		private bool m_useDrawingCanvas;


		[EditorBrowsable(EditorBrowsableState.Never)]
		public RtfOptionsForm()
		{
			InitializeComponent();

			Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(RtfOptionsForm));
		}

		/// <summary>
		/// Adds the drawing canvas rule: paginated output forces canvases on and locks the
		/// checkbox; unpaginated output unlocks it and restores the choice made before.
		/// </summary>
		protected override void ProcessPaginated()
		{
			// The base rules run first, so fixed positioning and the output range button are
			// settled before the canvas box is updated.
			base.ProcessPaginated();
			if (Paginated)
			{
				if (m_chkUseDrawingCanvas.Enabled)
					m_useDrawingCanvas = m_chkUseDrawingCanvas.Checked;
				m_chkUseDrawingCanvas.Enabled = false;
				m_chkUseDrawingCanvas.Checked = true;
			}
			else
			{
				if (!m_chkUseDrawingCanvas.Enabled)
					m_chkUseDrawingCanvas.Checked = m_useDrawingCanvas;
				m_chkUseDrawingCanvas.Enabled = true;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool UseDrawingCanvas
		{
			get
			{
				// As with FixedPositioning, paginated output always reports canvases on, and
				// writes made while paginated become true without touching the saved choice.
				return Paginated || m_chkUseDrawingCanvas.Checked;
			}
			set
			{
				if (Paginated)
					value = true;
				m_chkUseDrawingCanvas.Checked = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Places the canvas box at y=58, below fixed positioning at 35, and moves Open XML and the
		/// buttons up to fit the shorter 176-pixel form.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_chkUseDrawingCanvas = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_chkOpenXmlDocument
            // 
            this.m_chkOpenXmlDocument.Location = new System.Drawing.Point(12, 93);
            this.m_chkOpenXmlDocument.TabIndex = 3;
            // 
            // m_btnOk
            // 
            this.m_btnOk.Location = new System.Drawing.Point(245, 141);
            this.m_btnOk.TabIndex = 7;
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Location = new System.Drawing.Point(326, 141);
            this.m_btnCancel.TabIndex = 8;
            // 
            // m_btnDocumentInfo
            // 
            this.m_btnDocumentInfo.Location = new System.Drawing.Point(114, 141);
            this.m_btnDocumentInfo.TabIndex = 6;
            // 
            // m_chkPreview
            // 
            this.m_chkPreview.Location = new System.Drawing.Point(12, 117);
            this.m_chkPreview.TabIndex = 4;
            // 
            // m_btnOutputRange
            // 
            this.m_btnOutputRange.Location = new System.Drawing.Point(12, 141);
            this.m_btnOutputRange.TabIndex = 5;
            // 
            // m_chkUseDrawingCanvas
            // 
            this.m_chkUseDrawingCanvas.AutoSize = true;
            this.m_chkUseDrawingCanvas.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkUseDrawingCanvas.Location = new System.Drawing.Point(12, 58);
            this.m_chkUseDrawingCanvas.Name = "m_chkUseDrawingCanvas";
            this.m_chkUseDrawingCanvas.Size = new System.Drawing.Size(273, 18);
            this.m_chkUseDrawingCanvas.TabIndex = 2;
            this.m_chkUseDrawingCanvas.Text = "Create drawing canvases in the resulting document";
            this.m_chkUseDrawingCanvas.UseVisualStyleBackColor = true;
            // 
            // RtfOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(416, 176);
            this.Controls.Add(this.m_chkUseDrawingCanvas);
            this.Name = "RtfOptionsForm";
            this.Text = "Save as RTF";
            this.Controls.SetChildIndex(this.m_chkPreview, 0);
            this.Controls.SetChildIndex(this.m_btnOk, 0);
            this.Controls.SetChildIndex(this.m_btnOutputRange, 0);
            this.Controls.SetChildIndex(this.m_btnDocumentInfo, 0);
            this.Controls.SetChildIndex(this.m_btnCancel, 0);
            this.Controls.SetChildIndex(this.m_chkOpenXmlDocument, 0);
            this.Controls.SetChildIndex(this.m_chkUseDrawingCanvas, 0);
            this.Controls.SetChildIndex(this.m_chkFixedPositioning, 0);
            this.Controls.SetChildIndex(this.m_chkPaginated, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
