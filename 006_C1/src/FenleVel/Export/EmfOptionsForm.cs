using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Reflection;

namespace C1.FenleVel.Export
{
    /// <summary>
    /// This class provides an opportunity to specify options necessary for export to EMF.
    /// </summary>
    [Localization.EndUserLocalizeOptions]
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class EmfOptionsForm : ExportOptionsFormBase
    {
        /// <summary>
        /// Holds designer-created components; it is disposed together with the form.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// The check box that specifies whether EmfPlus metafiles are converted to EmfOnly.
        /// </summary>
        protected CheckBox m_chkEmfPlusToEmfOnly;

        /// <summary>
        /// Creates an instance of the <see cref="EmfOptionsForm"/>'s class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EmfOptionsForm()
        {
            // The controls must exist before localization runs, because LocalizeControl works on
            // the controls already on the form.
            InitializeComponent();
            Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(EmfOptionsForm));
        }

        /// <summary>
        /// Specifies whether the <b>EmfFileOnly_MetafileOnly</b> types of metafiles should be auto-converted to <b>EmfOnly</b> .NET metafiles.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool EmfPlusToEmfOnly
        {
            get
            {
                // The option lives only in the check box state, so it reads the same before and
                // after the dialog is shown.
                return m_chkEmfPlusToEmfOnly.Checked;
            }
            set
            {
                m_chkEmfPlusToEmfOnly.Checked = value;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released when disposing; the base class then releases
            // the form itself.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions the inherited dialog buttons around the added check box and hides the document
        /// info button, which this dialog does not use.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_chkEmfPlusToEmfOnly = new CheckBox();
            this.SuspendLayout();
            // 
            // m_btnOk
            // 
            this.m_btnOk.Location = new Point(240, 16);
            this.m_btnOk.TabIndex = 2;
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Location = new Point(240, 48);
            this.m_btnCancel.TabIndex = 3;
            // 
            // m_btnDocumentInfo
            // 
            this.m_btnDocumentInfo.Location = new Point(114, 76);
            this.m_btnDocumentInfo.TabIndex = 5;
            this.m_btnDocumentInfo.Visible = false;
            // 
            // m_chkPreview
            // 
            this.m_chkPreview.Location = new Point(12, 43);
            this.m_chkPreview.TabIndex = 1;
            // 
            // m_btnOutputRange
            // 
            this.m_btnOutputRange.Location = new Point(12, 76);
            // 
            // m_chkEmfPlusToEmfOnly
            // 
            this.m_chkEmfPlusToEmfOnly.AutoSize = true;
            this.m_chkEmfPlusToEmfOnly.FlatStyle = FlatStyle.System;
            this.m_chkEmfPlusToEmfOnly.Location = new Point(12, 20);
            this.m_chkEmfPlusToEmfOnly.Name = "m_chkEmfPlusToEmfOnly";
            this.m_chkEmfPlusToEmfOnly.Size = new Size(213, 18);
            this.m_chkEmfPlusToEmfOnly.TabIndex = 0;
            this.m_chkEmfPlusToEmfOnly.Text = "Convert EmfPlus metafiles to EmfOnly";
            // 
            // EmfOptionsForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(330, 111);
            this.Controls.Add(this.m_chkEmfPlusToEmfOnly);
            this.Name = "EmfOptionsForm";
            this.Text = "Save as EMF";
            this.Controls.SetChildIndex(this.m_btnDocumentInfo, 0);
            this.Controls.SetChildIndex(this.m_btnOutputRange, 0);
            this.Controls.SetChildIndex(this.m_chkPreview, 0);
            this.Controls.SetChildIndex(this.m_chkEmfPlusToEmfOnly, 0);
            this.Controls.SetChildIndex(this.m_btnOk, 0);
            this.Controls.SetChildIndex(this.m_btnCancel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
