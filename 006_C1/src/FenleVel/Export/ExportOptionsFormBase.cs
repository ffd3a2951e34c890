using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using C1.FenleVel.Forms;
using C1.FenleVel.Localization;

namespace C1.FenleVel.Export
{
    /// <summary>
    /// Base class for all export options forms.
    /// </summary>
    [EndUserLocalizeOptions]
    [System.Reflection.Obfuscation(Exclude=true, ApplyToMembers=true)]
    public class ExportOptionsFormBase : BaseForm
    {
		/// <summary>
		/// This is the form's own container, separate from the one in BaseForm, so each level
		/// disposes its own.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// Dialog's "OK" button.
        /// </summary>
        protected System.Windows.Forms.Button m_btnOk;

        /// <summary>
        /// Dialog's "Cancel" button.
        /// </summary>
        protected System.Windows.Forms.Button m_btnCancel;

        /// <summary>
        /// The button to pop up dialog the "Document info" 
        /// </summary>
        protected System.Windows.Forms.Button m_btnDocumentInfo;

        /// <summary>
        /// Checkbox that lets the user decide to preview the exported file.
        /// </summary>
        protected System.Windows.Forms.CheckBox m_chkPreview;

        /// <summary>
        /// The button to pop up dialog the "Output range".
        /// </summary>
        protected System.Windows.Forms.Button m_btnOutputRange;

        /// <summary>
        /// How many pages does the document have.
        /// </summary>
        int _maxPageNumber = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportOptionsFormBase"/> class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public ExportOptionsFormBase()
		{
			InitializeComponent();
            // Localization runs after InitializeComponent because it needs the controls to exist.
            StringsManager.LocalizeControl(typeof(Strings), this, typeof(ExportOptionsFormBase));
		}


        /// <summary>
        /// Init derived form.
        /// </summary>
        protected virtual void Init()
        {
            // "Document info..." button (disable if we have no required info).
            m_btnDocumentInfo.Enabled = CanSetDocumentInfo();

            // "Page range" button (disable if we have not enough pages).
            m_btnOutputRange.Enabled = CanSetOutputRange();

            // "Preview" checkbox (disable showing the capability).
            m_chkPreview.Enabled = CanPreview();
			// A disabled checkbox is also unchecked, so Preview always returns false when the
			// exporter cannot preview.
			if ( !m_chkPreview.Enabled )
				m_chkPreview.Checked = false;

        }


        /// <summary>
        /// Produces the export options form of the given default (or custom) type.
        /// </summary>
        public static ExportOptionsFormBase CreateForm(
            Exporter exporter,
            Type customType,
            Type defaultType)
        {
            // Both types are created with a public parameterless constructor. Either must derive
            // from ExportOptionsFormBase, or the cast throws InvalidCastException.
            ExportOptionsFormBase F;
            if (customType == null)
                F = (ExportOptionsFormBase)Activator.CreateInstance(defaultType);
            else
                F = (ExportOptionsFormBase)Activator.CreateInstance(customType);
            // The exporter must be assigned before Init, because Init reads Exporter and
            // ExportProvider to enable the controls.
            F._exporter = exporter;
            // Init also stores _maxPageNumber, which the Output range dialog reads later.
            F.Init();
            return F;
        }


        Exporter _exporter;
        /// <summary>
        /// INTERNAL: the reference to the Exporter object which creates the form.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Exporter Exporter
        {
            get { return _exporter; }
        }


        /// <summary>
        /// INTERNAL: the reference to the ExportProvider object which creates the Exporter.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ExportProvider ExportProvider
        {
            get 
            {
                if (_exporter != null)
                    return _exporter.ExportProvider;
                else
                    return null;
            }
        }


        /// <summary>
        /// INTERNAL: the reference to the document being exported.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Document
        {
            get
            {
                if (_exporter != null)
                    return _exporter.Document;
                else
                    return null;
            }
        }


        /// <summary>
        /// INTERNAL: whether to preview.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool Preview
        {
            get
            {
                return m_chkPreview.Checked;
            }
            set
            {
                m_chkPreview.Checked = value;
            }
        }


        DocumentInfo _documentInfo;
        /// <summary>
        /// INTERNAL: user-selected document info.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DocumentInfo DocumentInfo
        {
            get
            {
                return _documentInfo;
            }
            set
            {
                _documentInfo = value;
            }
        }


        OutputRange _range;
        /// <summary>
        /// INTERNAL: user-selected range of output range.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public OutputRange Range
        {
            get
            {
                return _range;
            }
            set
            {
                _range = value;
            }
        }


        /// <summary>
        /// Is triggered by a click to "Document info..." button.
        /// </summary>
        void m_btnDocumentInfo_Click(
            object sender, System.EventArgs e)
        {
            // The handler re-checks the condition, because ExportProvider below is dereferenced
            // and would be null without a provider.
            if (!CanSetDocumentInfo())
                return;
            using (DocumentInfoForm dlg =
                DocumentInfoForm.CreateForm(
                    Exporter.DocumentInfoFormClass,
                    typeof(DocumentInfoForm)))
            {
                // The dialog offers only the fields this provider supports.
                dlg.SupportedFields = ExportProvider.SupportedDocumentInfoFields;

                // Earlier choices are reloaded into the dialog, so reopening it does not lose what
                // the user entered.
                if (_documentInfo != null)
                    dlg.SetDocumentInfo(_documentInfo);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // An existing object is updated in place rather than replaced, so anyone
                    // already holding the DocumentInfo instance sees the new values.
                    if (_documentInfo == null)
                        _documentInfo = dlg.BuildDocumentInfo();
                    else
                        _documentInfo.AssignFrom(dlg.BuildDocumentInfo());
                }
            }
        }

        /// <summary>
        /// Is triggered by a click to "Output range..." button.
        /// </summary>
        void m_btnOutputRange_Click(
            object sender, System.EventArgs e)
        {
            // Returns early when there is no exporter, no pages, or no range type the provider
            // supports.
            if (!CanSetOutputRange())
                return;
            using (OutputRangeForm dlg =
                OutputRangeForm.CreateForm(Exporter.RangeFormClass, typeof(OutputRangeForm)))
            {
                // Set up current range (if it is acceptable, this just makes it 'active'):
                if (_range != null)
                    dlg.SetOutputRange(_range);

                // Allowed range types:
                dlg.AllowAll = ExportProvider.CanExportRange(OutputRangeTypeEnum.All);
                // Each range type is offered only if the provider can export it.
                dlg.AllowPageList = ExportProvider.CanExportRange(OutputRangeTypeEnum.PageList);
                dlg.AllowPageRange = ExportProvider.CanExportRange(OutputRangeTypeEnum.PageRange);
                // The value was captured by CanSetOutputRange during Init. It stays at -1 if that
                // method returned before computing it.
                dlg.MaxPageNumber = this._maxPageNumber;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // A new range replaces the old one. Cancel keeps the previous _range,
                    // including null.
                    _range = dlg.BuildOutputRange();
                }
            }
        }

        /// <summary>
        /// If it is allowed to preview the exported file.
        /// </summary>
        /// <returns></returns>
        bool CanPreview()
        {
            if (Exporter == null)
                return false;
            return Exporter.CanPreview;
        }

        /// <summary>
        /// If it is placed with "meaningful" doc info fields into provider.
        /// </summary>
        /// <returns></returns>
        bool CanSetDocumentInfo()
        {
            // Without a provider, document info cannot be offered.
            if (ExportProvider == null)
                return false;
            // A provider that supports no fields gets a disabled button rather than an empty
            // dialog.
            if (ExportProvider.SupportedDocumentInfoFields == DocumentInfoFields.None)
                return false;
            return true;
        }

        /// <summary>
        /// Examines whether document is not too small to define some partial ranges.
        /// </summary>
        bool CanSetOutputRange()
        {
            if (Exporter == null)
                return false;
            // Caches the page count as a side effect. The Output range dialog uses this cached
            // value instead of computing it again.
            _maxPageNumber = ExportUtil.GetMaxPageNumber(Exporter.Document);
            // Zero or a negative count means there are no pages to pick from.
            if (_maxPageNumber <= 0)
                return false;
            // If the provider supports none of the three range types, the dialog would have
            // nothing to offer.
            if (!ExportProvider.CanExportRange(OutputRangeTypeEnum.All) &&
                !ExportProvider.CanExportRange(OutputRangeTypeEnum.PageList) &&
                !ExportProvider.CanExportRange(OutputRangeTypeEnum.PageRange))
                return false;
            return true;
        }





        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.m_btnOk = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnDocumentInfo = new System.Windows.Forms.Button();
            this.m_chkPreview = new System.Windows.Forms.CheckBox();
            this.m_btnOutputRange = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_btnOk
            // 
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnOk.Location = new System.Drawing.Point(124, 238);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new System.Drawing.Size(75, 23);
            this.m_btnOk.TabIndex = 0;
            this.m_btnOk.Text = "&OK";
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnCancel.Location = new System.Drawing.Point(205, 238);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
            this.m_btnCancel.TabIndex = 1;
            this.m_btnCancel.Text = "&Cancel";
            // 
            // m_btnDocumentInfo
            // 
            this.m_btnDocumentInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnDocumentInfo.Location = new System.Drawing.Point(12, 238);
            this.m_btnDocumentInfo.Name = "m_btnDocumentInfo";
            this.m_btnDocumentInfo.Size = new System.Drawing.Size(96, 23);
            this.m_btnDocumentInfo.TabIndex = 2;
            this.m_btnDocumentInfo.Text = "Document info...";
            this.m_btnDocumentInfo.Click += new System.EventHandler(this.m_btnDocumentInfo_Click);
            // 
            // m_chkPreview
            // 
            this.m_chkPreview.AutoSize = true;
            this.m_chkPreview.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkPreview.Location = new System.Drawing.Point(12, 215);
            this.m_chkPreview.Name = "m_chkPreview";
            this.m_chkPreview.Size = new System.Drawing.Size(70, 18);
            this.m_chkPreview.TabIndex = 3;
            this.m_chkPreview.Text = "Preview";
            // 
            // m_btnOutputRange
            // 
            this.m_btnOutputRange.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnOutputRange.Location = new System.Drawing.Point(12, 12);
            this.m_btnOutputRange.Name = "m_btnOutputRange";
            this.m_btnOutputRange.Size = new System.Drawing.Size(96, 23);
            this.m_btnOutputRange.TabIndex = 4;
            this.m_btnOutputRange.Text = "Output range...";
            this.m_btnOutputRange.Click += new System.EventHandler(this.m_btnOutputRange_Click);
            // 
            // ExportOptionsFormBase
            // 
            this.AcceptButton = this.m_btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.m_btnOutputRange);
            this.Controls.Add(this.m_chkPreview);
            this.Controls.Add(this.m_btnDocumentInfo);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportOptionsFormBase";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ExportOptionsFormBase";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
