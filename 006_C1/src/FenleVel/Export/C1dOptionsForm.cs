/*
 * Adds an "Embed TrueType fonts" check box to the shared export options dialog and exposes its
 * checked and enabled states as properties. The base constructor creates the inherited buttons
 * first; this form then moves them into a smaller layout and localizes everything.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using C1.FenleVel.Forms;
using C1.FenleVel.Localization;

namespace C1.FenleVel.Export
{
    /// <summary>
    /// Options form used for export into specialized C1D format.
    /// </summary>
    [EndUserLocalizeOptions]
    [System.Reflection.Obfuscation(Exclude=true, ApplyToMembers=true)]
    public class C1dOptionsForm : ExportOptionsFormBase
    {
		private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// Check box controlling embedding fonts into the exported file.
        /// </summary>
        protected System.Windows.Forms.CheckBox m_chkEmbedFonts;


        /// <summary>
        /// Initializes a new instance of <see cref="C1dOptionsForm"/> class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1dOptionsForm()
		{
			// Must run before localization so the check box exists to be localized, and after the
			// base constructor so the inherited controls can be moved.
			InitializeComponent();
            StringsManager.LocalizeControl(typeof(Strings), this, typeof(C1dOptionsForm));
		}


        /// <summary>
        /// Indicates whether to embed TrueType fonts into the exported file.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool EmbedTrueTypeFonts
        {
            get
            {
                // No backing field: the value is whatever the check box shows.
                return m_chkEmbedFonts.Checked;
            }
            set
            {
                m_chkEmbedFonts.Checked = value;
            }
        }

        /// <summary>
        /// INTERNAL: indicates whether it is permitted to toggle embedding options.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool EmbedTrueTypeFontsEnabled
        {
            get
            {
                // Disabling only blocks user toggling; the Checked value still reaches
                // EmbedTrueTypeFonts.
                return m_chkEmbedFonts.Enabled;
            }
            set
            {
                m_chkEmbedFonts.Enabled = value;
            }
        }


        /// <summary>
		/// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// The Output range button is hidden here; Document info takes the same spot at (12, 69).
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.m_chkEmbedFonts = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_btnOk
            // 
            this.m_btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnOk.Location = new System.Drawing.Point(243, 37);
            this.m_btnOk.TabIndex = 2;
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCancel.Location = new System.Drawing.Point(243, 69);
            this.m_btnCancel.TabIndex = 3;
            // 
            // m_btnDocumentInfo
            // 
            this.m_btnDocumentInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnDocumentInfo.Location = new System.Drawing.Point(12, 69);
            this.m_btnDocumentInfo.TabIndex = 5;
            // 
            // m_chkPreview
            // 
            this.m_chkPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_chkPreview.Location = new System.Drawing.Point(12, 40);
            this.m_chkPreview.TabIndex = 1;
            // 
            // m_btnOutputRange
            // 
            this.m_btnOutputRange.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnOutputRange.Location = new System.Drawing.Point(12, 69);
            this.m_btnOutputRange.Visible = false;
            // 
            // m_chkEmbedFonts
            // 
            this.m_chkEmbedFonts.AutoSize = true;
            this.m_chkEmbedFonts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkEmbedFonts.Location = new System.Drawing.Point(12, 12);
            this.m_chkEmbedFonts.Name = "m_chkEmbedFonts";
            this.m_chkEmbedFonts.Size = new System.Drawing.Size(140, 18);
            this.m_chkEmbedFonts.TabIndex = 0;
            this.m_chkEmbedFonts.Text = "Embed TrueType fonts";
            // 
            // C1dOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(330, 104);
            this.Controls.Add(this.m_chkEmbedFonts);
            this.Name = "C1dOptionsForm";
            this.Text = "Save as C1D";
            this.Controls.SetChildIndex(this.m_btnDocumentInfo, 0);
            this.Controls.SetChildIndex(this.m_btnOutputRange, 0);
            this.Controls.SetChildIndex(this.m_btnOk, 0);
            this.Controls.SetChildIndex(this.m_btnCancel, 0);
            this.Controls.SetChildIndex(this.m_chkPreview, 0);
            this.Controls.SetChildIndex(this.m_chkEmbedFonts, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
