/*
 * Collects PDF export settings: compression, TrueType font embedding, form fields, owner and user
 * passwords with confirmation boxes, four permission checkboxes and viewer preferences. Most
 * settings have no backing fields: each property reads or writes its control directly, so a value
 * exists only as that control's state. The OK click handler checks the entries and closes the
 * dialog only if they pass. Viewer preferences are the exception: they are kept in a field and
 * edited through a separate dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using C1.FenleVel;
using C1.FenleVel.Localization;

namespace C1.FenleVel.Export
{
	[System.Reflection.Obfuscation(ApplyToMembers=true, Exclude=true)]
	[EndUserLocalizeOptions]
	public class PdfOptionsForm : ExportOptionsFormBase
	{
		protected CheckBox m_chkEmbedFonts;
		protected TextBox m_txtSecurityConfirmUserPassword;
		protected TextBox m_txtSecurityUserPassword;
		protected CheckBox m_chkSecurityAllowEditAnnotations;
		protected CheckBox m_chkSecurityAllowEditContent;
		protected CheckBox m_chkSecurityAllowCopyContent;
		protected CheckBox m_chkSecurityAllowPrint;
		protected CheckBox m_chkCompress;
		protected TextBox m_txtSecurityConfirmOwnerPassword;
		protected TextBox m_txtSecurityOwnerPassword;
		protected GroupBox m_SecurityGroupBox;
		protected GroupBox m_RestrictionsGroupBox;
		protected Label m_lblOwnerPwd;
		protected Label m_lblOwnerPwd2;
		protected Label m_lblUserPwd;
		protected Label m_lblUserPwd2;
		protected Label m_lblUserPwdHelp;
		private System.ComponentModel.IContainer components;
		protected Button m_btnViewerPreferences;
		/// <summary>
		/// Stays null until the ViewerPreferences setter runs or the viewer preferences dialog is
		/// first accepted. After that, the same instance is updated in place.
		/// </summary>
		private PdfViewerPreferences _viewerPreferences;
		protected CheckBox m_chkFormFields;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfOptionsForm()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// Runs after InitializeComponent so the controls it localizes already exist.
			StringsManager.LocalizeControl(typeof(Strings), this, typeof(PdfOptionsForm));
		}

		protected override void Init()
		{
			base.Init ();

			// A disabled checkbox still keeps its Checked value, and EmbedTrueTypeFonts still
			// returns it when the document is not a C1PrintDocument.
			m_chkEmbedFonts.Enabled = (Exporter.Document is C1PrintDocument);
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool UseCompression
		{
			get { return m_chkCompress.Checked; }
			set { m_chkCompress.Checked = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool EmbedTrueTypeFonts
		{
			get { return m_chkEmbedFonts.Checked; }
			set { m_chkEmbedFonts.Checked = value; }
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string SecurityOwnerPassword
		{
			get { return m_txtSecurityOwnerPassword.Text; }
			// Writing both boxes keeps a password set in code from failing the match check in
			// m_btnOk_Click.
			set { m_txtSecurityOwnerPassword.Text = value; m_txtSecurityConfirmOwnerPassword.Text = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string SecurityUserPassword
		{
			get { return m_txtSecurityUserPassword.Text; }
			set { m_txtSecurityUserPassword.Text = value; m_txtSecurityConfirmUserPassword.Text = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool SecurityAllowPrint
		{
			get { return m_chkSecurityAllowPrint.Checked; }
			set { m_chkSecurityAllowPrint.Checked = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool SecurityAllowCopyContent
		{
			get { return m_chkSecurityAllowCopyContent.Checked; }
			set { m_chkSecurityAllowCopyContent.Checked = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool SecurityAllowEditContent
		{
			get { return m_chkSecurityAllowEditContent.Checked; }
			set { m_chkSecurityAllowEditContent.Checked = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool SecurityAllowEditAnnotations
		{
			get { return m_chkSecurityAllowEditAnnotations.Checked; }
			set { m_chkSecurityAllowEditAnnotations.Checked = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool FormFields
		{
			get { return m_chkFormFields.Checked; }
			set { m_chkFormFields.Checked = value; }
		}
		
		/// <summary>
		/// Gets or sets PdfViewerPreferences settings.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PdfViewerPreferences ViewerPreferences
		{
			get { return _viewerPreferences; }
			set { _viewerPreferences = value; }
		}

		[Browsable(false)]
		public new PdfExporter Exporter 
		{
			// The cast throws InvalidCastException if the base exporter is not a PdfExporter.
			get { return (PdfExporter)base.Exporter; }
		}

		private void m_btnOk_Click(object sender, System.EventArgs e)
		{
			// On a mismatch the handler returns before DialogResult is set, so the dialog stays
			// open with focus on the first password box.
			if(m_txtSecurityConfirmOwnerPassword.Text != m_txtSecurityOwnerPassword.Text)
			{
				ActiveControl = m_txtSecurityOwnerPassword;
				MessageBox.Show(this, Strings.PdfOptionsForm.ErrorOwnerPwdMismatch, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			if(m_txtSecurityConfirmUserPassword.Text != m_txtSecurityUserPassword.Text)
			{
				ActiveControl = m_txtSecurityUserPassword;
				MessageBox.Show(this, Strings.PdfOptionsForm.ErrorUserPwdMismatch, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			// An empty owner password with any of the four permissions unchecked triggers a Yes/No
			// warning. Answering No keeps the dialog open and moves focus to the owner password
			// box.
			if(m_txtSecurityOwnerPassword.Text == null || m_txtSecurityOwnerPassword.Text.Length == 0)
			{
				if(!m_chkSecurityAllowCopyContent.Checked || !m_chkSecurityAllowEditAnnotations.Checked || !m_chkSecurityAllowEditContent.Checked || !m_chkSecurityAllowPrint.Checked)
				{
					if(MessageBox.Show(this, Strings.PdfOptionsForm.RestrictionsWarning, Strings.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
					{
						ActiveControl = m_txtSecurityOwnerPassword;
						return;
					}
				}				
			}
			// Only reached when both passwords match their confirmations and any warning was
			// accepted. Setting DialogResult here is what closes the form.
			DialogResult = DialogResult.OK;
		}

		private void m_btnViewerPreferences_Click(object sender, EventArgs e)
		{
			// The using block disposes the preferences dialog once it closes, whatever the user
			// chose.
			using (PdfViewerPreferencesForm frm = PdfViewerPreferencesForm.CreateForm(Exporter.PdfViewerPreferencesFormClass, typeof(PdfViewerPreferencesForm)))
			{
				if (_viewerPreferences != null)
				frm.SetViewerPreferences(_viewerPreferences);

				if (frm.ShowDialog() == DialogResult.OK)
				{
					// The first accept stores the newly built object. Later accepts copy into the
					// existing instance through AssignFrom, so any reference obtained earlier from
					// ViewerPreferences sees the change.
					if (_viewerPreferences == null)
						_viewerPreferences = frm.BuildViewerPreferences();
					else
						_viewerPreferences.AssignFrom(frm.BuildViewerPreferences());
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Setting m_btnOk.DialogResult to None stops the OK button from closing the form by
		/// itself, which leaves m_btnOk_Click to decide when it closes. All four password boxes are
		/// masked with '*' and limited to 32 characters.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_chkEmbedFonts = new System.Windows.Forms.CheckBox();
            this.m_SecurityGroupBox = new System.Windows.Forms.GroupBox();
            this.m_lblUserPwdHelp = new System.Windows.Forms.Label();
            this.m_txtSecurityConfirmUserPassword = new System.Windows.Forms.TextBox();
            this.m_txtSecurityUserPassword = new System.Windows.Forms.TextBox();
            this.m_lblUserPwd2 = new System.Windows.Forms.Label();
            this.m_lblUserPwd = new System.Windows.Forms.Label();
            this.m_RestrictionsGroupBox = new System.Windows.Forms.GroupBox();
            this.m_txtSecurityConfirmOwnerPassword = new System.Windows.Forms.TextBox();
            this.m_txtSecurityOwnerPassword = new System.Windows.Forms.TextBox();
            this.m_lblOwnerPwd2 = new System.Windows.Forms.Label();
            this.m_lblOwnerPwd = new System.Windows.Forms.Label();
            this.m_chkSecurityAllowEditAnnotations = new System.Windows.Forms.CheckBox();
            this.m_chkSecurityAllowEditContent = new System.Windows.Forms.CheckBox();
            this.m_chkSecurityAllowCopyContent = new System.Windows.Forms.CheckBox();
            this.m_chkSecurityAllowPrint = new System.Windows.Forms.CheckBox();
            this.m_chkCompress = new System.Windows.Forms.CheckBox();
            this.m_btnViewerPreferences = new System.Windows.Forms.Button();
            this.m_chkFormFields = new System.Windows.Forms.CheckBox();
            this.m_SecurityGroupBox.SuspendLayout();
            this.m_RestrictionsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_btnOk
            // 
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.None;
            this.m_btnOk.Location = new System.Drawing.Point(362, 227);
            this.m_btnOk.TabIndex = 9;
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Location = new System.Drawing.Point(443, 227);
            this.m_btnCancel.TabIndex = 10;
            // 
            // m_btnDocumentInfo
            // 
            this.m_btnDocumentInfo.Location = new System.Drawing.Point(7, 227);
            this.m_btnDocumentInfo.TabIndex = 6;
            // 
            // m_chkPreview
            // 
            this.m_chkPreview.Location = new System.Drawing.Point(12, 203);
            this.m_chkPreview.Size = new System.Drawing.Size(193, 18);
            this.m_chkPreview.TabIndex = 5;
            this.m_chkPreview.Text = "Preview in Adobe Acrobat Reader";
            // 
            // m_btnOutputRange
            // 
            this.m_btnOutputRange.Location = new System.Drawing.Point(109, 227);
            this.m_btnOutputRange.TabIndex = 7;
            // 
            // m_chkEmbedFonts
            // 
            this.m_chkEmbedFonts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkEmbedFonts.Location = new System.Drawing.Point(16, 32);
            this.m_chkEmbedFonts.Name = "m_chkEmbedFonts";
            this.m_chkEmbedFonts.Size = new System.Drawing.Size(232, 24);
            this.m_chkEmbedFonts.TabIndex = 1;
            this.m_chkEmbedFonts.Text = "Embed TrueType fonts";
            // 
            // m_SecurityGroupBox
            // 
            this.m_SecurityGroupBox.Controls.Add(this.m_lblUserPwdHelp);
            this.m_SecurityGroupBox.Controls.Add(this.m_txtSecurityConfirmUserPassword);
            this.m_SecurityGroupBox.Controls.Add(this.m_txtSecurityUserPassword);
            this.m_SecurityGroupBox.Controls.Add(this.m_lblUserPwd2);
            this.m_SecurityGroupBox.Controls.Add(this.m_lblUserPwd);
            this.m_SecurityGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_SecurityGroupBox.Location = new System.Drawing.Point(12, 85);
            this.m_SecurityGroupBox.Name = "m_SecurityGroupBox";
            this.m_SecurityGroupBox.Size = new System.Drawing.Size(248, 112);
            this.m_SecurityGroupBox.TabIndex = 3;
            this.m_SecurityGroupBox.TabStop = false;
            this.m_SecurityGroupBox.Text = " Document security: ";
            // 
            // m_lblUserPwdHelp
            // 
            this.m_lblUserPwdHelp.Location = new System.Drawing.Point(16, 72);
            this.m_lblUserPwdHelp.Name = "m_lblUserPwdHelp";
            this.m_lblUserPwdHelp.Size = new System.Drawing.Size(224, 32);
            this.m_lblUserPwdHelp.TabIndex = 0;
            this.m_lblUserPwdHelp.Text = "(Password is used to protect the document from viewing.)";
            // 
            // m_txtSecurityConfirmUserPassword
            // 
            this.m_txtSecurityConfirmUserPassword.Location = new System.Drawing.Point(136, 40);
            this.m_txtSecurityConfirmUserPassword.MaxLength = 32;
            this.m_txtSecurityConfirmUserPassword.Name = "m_txtSecurityConfirmUserPassword";
            this.m_txtSecurityConfirmUserPassword.PasswordChar = '*';
            this.m_txtSecurityConfirmUserPassword.Size = new System.Drawing.Size(100, 20);
            this.m_txtSecurityConfirmUserPassword.TabIndex = 1;
            // 
            // m_txtSecurityUserPassword
            // 
            this.m_txtSecurityUserPassword.Location = new System.Drawing.Point(136, 16);
            this.m_txtSecurityUserPassword.MaxLength = 32;
            this.m_txtSecurityUserPassword.Name = "m_txtSecurityUserPassword";
            this.m_txtSecurityUserPassword.PasswordChar = '*';
            this.m_txtSecurityUserPassword.Size = new System.Drawing.Size(100, 20);
            this.m_txtSecurityUserPassword.TabIndex = 0;
            // 
            // m_lblUserPwd2
            // 
            this.m_lblUserPwd2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_lblUserPwd2.Location = new System.Drawing.Point(16, 43);
            this.m_lblUserPwd2.Name = "m_lblUserPwd2";
            this.m_lblUserPwd2.Size = new System.Drawing.Size(120, 14);
            this.m_lblUserPwd2.TabIndex = 3;
            this.m_lblUserPwd2.Text = "Confirm user password:";
            this.m_lblUserPwd2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_lblUserPwd
            // 
            this.m_lblUserPwd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_lblUserPwd.Location = new System.Drawing.Point(16, 19);
            this.m_lblUserPwd.Name = "m_lblUserPwd";
            this.m_lblUserPwd.Size = new System.Drawing.Size(120, 14);
            this.m_lblUserPwd.TabIndex = 4;
            this.m_lblUserPwd.Text = "User password:";
            this.m_lblUserPwd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_RestrictionsGroupBox
            // 
            this.m_RestrictionsGroupBox.Controls.Add(this.m_txtSecurityConfirmOwnerPassword);
            this.m_RestrictionsGroupBox.Controls.Add(this.m_txtSecurityOwnerPassword);
            this.m_RestrictionsGroupBox.Controls.Add(this.m_lblOwnerPwd2);
            this.m_RestrictionsGroupBox.Controls.Add(this.m_lblOwnerPwd);
            this.m_RestrictionsGroupBox.Controls.Add(this.m_chkSecurityAllowEditAnnotations);
            this.m_RestrictionsGroupBox.Controls.Add(this.m_chkSecurityAllowEditContent);
            this.m_RestrictionsGroupBox.Controls.Add(this.m_chkSecurityAllowCopyContent);
            this.m_RestrictionsGroupBox.Controls.Add(this.m_chkSecurityAllowPrint);
            this.m_RestrictionsGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_RestrictionsGroupBox.Location = new System.Drawing.Point(264, 8);
            this.m_RestrictionsGroupBox.Name = "m_RestrictionsGroupBox";
            this.m_RestrictionsGroupBox.Size = new System.Drawing.Size(256, 189);
            this.m_RestrictionsGroupBox.TabIndex = 4;
            this.m_RestrictionsGroupBox.TabStop = false;
            this.m_RestrictionsGroupBox.Text = " Document restrictions: ";
            // 
            // m_txtSecurityConfirmOwnerPassword
            // 
            this.m_txtSecurityConfirmOwnerPassword.Location = new System.Drawing.Point(144, 40);
            this.m_txtSecurityConfirmOwnerPassword.MaxLength = 32;
            this.m_txtSecurityConfirmOwnerPassword.Name = "m_txtSecurityConfirmOwnerPassword";
            this.m_txtSecurityConfirmOwnerPassword.PasswordChar = '*';
            this.m_txtSecurityConfirmOwnerPassword.Size = new System.Drawing.Size(100, 20);
            this.m_txtSecurityConfirmOwnerPassword.TabIndex = 1;
            // 
            // m_txtSecurityOwnerPassword
            // 
            this.m_txtSecurityOwnerPassword.Location = new System.Drawing.Point(144, 16);
            this.m_txtSecurityOwnerPassword.MaxLength = 32;
            this.m_txtSecurityOwnerPassword.Name = "m_txtSecurityOwnerPassword";
            this.m_txtSecurityOwnerPassword.PasswordChar = '*';
            this.m_txtSecurityOwnerPassword.Size = new System.Drawing.Size(100, 20);
            this.m_txtSecurityOwnerPassword.TabIndex = 0;
            // 
            // m_lblOwnerPwd2
            // 
            this.m_lblOwnerPwd2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_lblOwnerPwd2.Location = new System.Drawing.Point(16, 43);
            this.m_lblOwnerPwd2.Name = "m_lblOwnerPwd2";
            this.m_lblOwnerPwd2.Size = new System.Drawing.Size(128, 14);
            this.m_lblOwnerPwd2.TabIndex = 2;
            this.m_lblOwnerPwd2.Text = "Confirm owner password:";
            this.m_lblOwnerPwd2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_lblOwnerPwd
            // 
            this.m_lblOwnerPwd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_lblOwnerPwd.Location = new System.Drawing.Point(16, 19);
            this.m_lblOwnerPwd.Name = "m_lblOwnerPwd";
            this.m_lblOwnerPwd.Size = new System.Drawing.Size(128, 14);
            this.m_lblOwnerPwd.TabIndex = 3;
            this.m_lblOwnerPwd.Text = "Owner password:";
            this.m_lblOwnerPwd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_chkSecurityAllowEditAnnotations
            // 
            this.m_chkSecurityAllowEditAnnotations.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkSecurityAllowEditAnnotations.Location = new System.Drawing.Point(19, 157);
            this.m_chkSecurityAllowEditAnnotations.Name = "m_chkSecurityAllowEditAnnotations";
            this.m_chkSecurityAllowEditAnnotations.Size = new System.Drawing.Size(216, 24);
            this.m_chkSecurityAllowEditAnnotations.TabIndex = 5;
            this.m_chkSecurityAllowEditAnnotations.Text = "Allow annotations editing";
            // 
            // m_chkSecurityAllowEditContent
            // 
            this.m_chkSecurityAllowEditContent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkSecurityAllowEditContent.Location = new System.Drawing.Point(19, 133);
            this.m_chkSecurityAllowEditContent.Name = "m_chkSecurityAllowEditContent";
            this.m_chkSecurityAllowEditContent.Size = new System.Drawing.Size(216, 24);
            this.m_chkSecurityAllowEditContent.TabIndex = 4;
            this.m_chkSecurityAllowEditContent.Text = "Allow content editing";
            // 
            // m_chkSecurityAllowCopyContent
            // 
            this.m_chkSecurityAllowCopyContent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkSecurityAllowCopyContent.Location = new System.Drawing.Point(19, 109);
            this.m_chkSecurityAllowCopyContent.Name = "m_chkSecurityAllowCopyContent";
            this.m_chkSecurityAllowCopyContent.Size = new System.Drawing.Size(216, 24);
            this.m_chkSecurityAllowCopyContent.TabIndex = 3;
            this.m_chkSecurityAllowCopyContent.Text = "Allow content copying or extraction";
            // 
            // m_chkSecurityAllowPrint
            // 
            this.m_chkSecurityAllowPrint.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkSecurityAllowPrint.Location = new System.Drawing.Point(19, 85);
            this.m_chkSecurityAllowPrint.Name = "m_chkSecurityAllowPrint";
            this.m_chkSecurityAllowPrint.Size = new System.Drawing.Size(216, 24);
            this.m_chkSecurityAllowPrint.TabIndex = 2;
            this.m_chkSecurityAllowPrint.Text = "Allow printing";
            // 
            // m_chkCompress
            // 
            this.m_chkCompress.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkCompress.Location = new System.Drawing.Point(16, 8);
            this.m_chkCompress.Name = "m_chkCompress";
            this.m_chkCompress.Size = new System.Drawing.Size(232, 24);
            this.m_chkCompress.TabIndex = 0;
            this.m_chkCompress.Text = "Use compression";
            // 
            // m_btnViewerPreferences
            // 
            this.m_btnViewerPreferences.Location = new System.Drawing.Point(211, 227);
            this.m_btnViewerPreferences.Name = "m_btnViewerPreferences";
            this.m_btnViewerPreferences.Size = new System.Drawing.Size(124, 23);
            this.m_btnViewerPreferences.TabIndex = 8;
            this.m_btnViewerPreferences.Text = "Viewer preferences...";
            this.m_btnViewerPreferences.UseVisualStyleBackColor = true;
            this.m_btnViewerPreferences.Click += new System.EventHandler(this.m_btnViewerPreferences_Click);
            // 
            // m_chkFormFields
            // 
            this.m_chkFormFields.Location = new System.Drawing.Point(16, 55);
            this.m_chkFormFields.Name = "m_chkFormFields";
            this.m_chkFormFields.Size = new System.Drawing.Size(232, 24);
            this.m_chkFormFields.TabIndex = 2;
            this.m_chkFormFields.Text = "Create form fields";
            this.m_chkFormFields.UseVisualStyleBackColor = true;
            // 
            // PdfOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(530, 260);
            this.Controls.Add(this.m_chkFormFields);
            this.Controls.Add(this.m_btnViewerPreferences);
            this.Controls.Add(this.m_chkEmbedFonts);
            this.Controls.Add(this.m_SecurityGroupBox);
            this.Controls.Add(this.m_RestrictionsGroupBox);
            this.Controls.Add(this.m_chkCompress);
            this.Name = "PdfOptionsForm";
            this.Text = "Save as PDF";
            this.Controls.SetChildIndex(this.m_btnOk, 0);
            this.Controls.SetChildIndex(this.m_btnOutputRange, 0);
            this.Controls.SetChildIndex(this.m_chkCompress, 0);
            this.Controls.SetChildIndex(this.m_RestrictionsGroupBox, 0);
            this.Controls.SetChildIndex(this.m_btnCancel, 0);
            this.Controls.SetChildIndex(this.m_chkPreview, 0);
            this.Controls.SetChildIndex(this.m_SecurityGroupBox, 0);
            this.Controls.SetChildIndex(this.m_btnDocumentInfo, 0);
            this.Controls.SetChildIndex(this.m_chkEmbedFonts, 0);
            this.Controls.SetChildIndex(this.m_btnViewerPreferences, 0);
            this.Controls.SetChildIndex(this.m_chkFormFields, 0);
            this.m_SecurityGroupBox.ResumeLayout(false);
            this.m_SecurityGroupBox.PerformLayout();
            this.m_RestrictionsGroupBox.ResumeLayout(false);
            this.m_RestrictionsGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
