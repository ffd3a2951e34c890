namespace C1.FenleVel.Export
{
	partial class PdfViewerPreferencesForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.m_lblCaption = new System.Windows.Forms.Label();
			this.m_gbxPageLayout = new System.Windows.Forms.GroupBox();
			this.m_rbPageLayoutTwoColumnRight = new System.Windows.Forms.RadioButton();
			this.m_rbPageLayoutTwoColumnLeft = new System.Windows.Forms.RadioButton();
			this.m_rbPageLayoutOneColumn = new System.Windows.Forms.RadioButton();
			this.m_rbPageLayoutSinglePage = new System.Windows.Forms.RadioButton();
			this.m_rbPageLayoutDefault = new System.Windows.Forms.RadioButton();
			this.m_gbxPageMode = new System.Windows.Forms.GroupBox();
			this.m_rbPageModeFullScreen = new System.Windows.Forms.RadioButton();
			this.m_rbPageModeUseThumbs = new System.Windows.Forms.RadioButton();
			this.m_rbPageModeUseOutlines = new System.Windows.Forms.RadioButton();
			this.m_rbPageModeUseNone = new System.Windows.Forms.RadioButton();
			this.m_rbPageModeAutomatic = new System.Windows.Forms.RadioButton();
			this.m_chkHideToolbar = new System.Windows.Forms.CheckBox();
			this.m_chkHideMenubar = new System.Windows.Forms.CheckBox();
			this.m_chkFitWindow = new System.Windows.Forms.CheckBox();
			this.m_chkCenterWindow = new System.Windows.Forms.CheckBox();
			this.m_btnOk = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_gbxPageLayout.SuspendLayout();
			this.m_gbxPageMode.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_lblCaption
			// 
			this.m_lblCaption.AutoSize = true;
			this.m_lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.m_lblCaption.Location = new System.Drawing.Point(12, 9);
			this.m_lblCaption.Name = "m_lblCaption";
			this.m_lblCaption.Size = new System.Drawing.Size(355, 17);
			this.m_lblCaption.TabIndex = 0;
			this.m_lblCaption.Text = "Viewer preferences to be used when displaying the PDF document.";
			this.m_lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_lblCaption.UseCompatibleTextRendering = true;
			// 
			// m_gbxPageLayout
			// 
			this.m_gbxPageLayout.Controls.Add(this.m_rbPageLayoutTwoColumnRight);
			this.m_gbxPageLayout.Controls.Add(this.m_rbPageLayoutTwoColumnLeft);
			this.m_gbxPageLayout.Controls.Add(this.m_rbPageLayoutOneColumn);
			this.m_gbxPageLayout.Controls.Add(this.m_rbPageLayoutSinglePage);
			this.m_gbxPageLayout.Controls.Add(this.m_rbPageLayoutDefault);
			this.m_gbxPageLayout.Location = new System.Drawing.Point(12, 37);
			this.m_gbxPageLayout.Name = "m_gbxPageLayout";
			this.m_gbxPageLayout.Size = new System.Drawing.Size(295, 135);
			this.m_gbxPageLayout.TabIndex = 1;
			this.m_gbxPageLayout.TabStop = false;
			this.m_gbxPageLayout.Text = " Page layout: ";
			// 
			// m_rbPageLayoutTwoColumnRight
			// 
			this.m_rbPageLayoutTwoColumnRight.AutoSize = true;
			this.m_rbPageLayoutTwoColumnRight.Location = new System.Drawing.Point(6, 111);
			this.m_rbPageLayoutTwoColumnRight.Name = "m_rbPageLayoutTwoColumnRight";
			this.m_rbPageLayoutTwoColumnRight.Size = new System.Drawing.Size(250, 17);
			this.m_rbPageLayoutTwoColumnRight.TabIndex = 4;
			this.m_rbPageLayoutTwoColumnRight.TabStop = true;
			this.m_rbPageLayoutTwoColumnRight.Text = "Two columns, odd-numbered pages on the right";
			this.m_rbPageLayoutTwoColumnRight.UseVisualStyleBackColor = true;
			// 
			// m_rbPageLayoutTwoColumnLeft
			// 
			this.m_rbPageLayoutTwoColumnLeft.AutoSize = true;
			this.m_rbPageLayoutTwoColumnLeft.Location = new System.Drawing.Point(6, 88);
			this.m_rbPageLayoutTwoColumnLeft.Name = "m_rbPageLayoutTwoColumnLeft";
			this.m_rbPageLayoutTwoColumnLeft.Size = new System.Drawing.Size(244, 17);
			this.m_rbPageLayoutTwoColumnLeft.TabIndex = 3;
			this.m_rbPageLayoutTwoColumnLeft.TabStop = true;
			this.m_rbPageLayoutTwoColumnLeft.Text = "Two columns, odd-numbered pages on the left";
			this.m_rbPageLayoutTwoColumnLeft.UseVisualStyleBackColor = true;
			// 
			// m_rbPageLayoutOneColumn
			// 
			this.m_rbPageLayoutOneColumn.AutoSize = true;
			this.m_rbPageLayoutOneColumn.Location = new System.Drawing.Point(6, 65);
			this.m_rbPageLayoutOneColumn.Name = "m_rbPageLayoutOneColumn";
			this.m_rbPageLayoutOneColumn.Size = new System.Drawing.Size(82, 17);
			this.m_rbPageLayoutOneColumn.TabIndex = 2;
			this.m_rbPageLayoutOneColumn.TabStop = true;
			this.m_rbPageLayoutOneColumn.Text = "One column";
			this.m_rbPageLayoutOneColumn.UseVisualStyleBackColor = true;
			// 
			// m_rbPageLayoutSinglePage
			// 
			this.m_rbPageLayoutSinglePage.AutoSize = true;
			this.m_rbPageLayoutSinglePage.Location = new System.Drawing.Point(6, 42);
			this.m_rbPageLayoutSinglePage.Name = "m_rbPageLayoutSinglePage";
			this.m_rbPageLayoutSinglePage.Size = new System.Drawing.Size(81, 17);
			this.m_rbPageLayoutSinglePage.TabIndex = 1;
			this.m_rbPageLayoutSinglePage.TabStop = true;
			this.m_rbPageLayoutSinglePage.Text = "Single page";
			this.m_rbPageLayoutSinglePage.UseVisualStyleBackColor = true;
			// 
			// m_rbPageLayoutDefault
			// 
			this.m_rbPageLayoutDefault.AutoSize = true;
			this.m_rbPageLayoutDefault.Location = new System.Drawing.Point(6, 19);
			this.m_rbPageLayoutDefault.Name = "m_rbPageLayoutDefault";
			this.m_rbPageLayoutDefault.Size = new System.Drawing.Size(59, 17);
			this.m_rbPageLayoutDefault.TabIndex = 0;
			this.m_rbPageLayoutDefault.TabStop = true;
			this.m_rbPageLayoutDefault.Text = "Default";
			this.m_rbPageLayoutDefault.UseVisualStyleBackColor = true;
			// 
			// m_gbxPageMode
			// 
			this.m_gbxPageMode.Controls.Add(this.m_rbPageModeFullScreen);
			this.m_gbxPageMode.Controls.Add(this.m_rbPageModeUseThumbs);
			this.m_gbxPageMode.Controls.Add(this.m_rbPageModeUseOutlines);
			this.m_gbxPageMode.Controls.Add(this.m_rbPageModeUseNone);
			this.m_gbxPageMode.Controls.Add(this.m_rbPageModeAutomatic);
			this.m_gbxPageMode.Location = new System.Drawing.Point(314, 37);
			this.m_gbxPageMode.Name = "m_gbxPageMode";
			this.m_gbxPageMode.Size = new System.Drawing.Size(295, 135);
			this.m_gbxPageMode.TabIndex = 2;
			this.m_gbxPageMode.TabStop = false;
			this.m_gbxPageMode.Text = " Page mode: ";
			// 
			// m_rbPageModeFullScreen
			// 
			this.m_rbPageModeFullScreen.AutoSize = true;
			this.m_rbPageModeFullScreen.Location = new System.Drawing.Point(6, 111);
			this.m_rbPageModeFullScreen.Name = "m_rbPageModeFullScreen";
			this.m_rbPageModeFullScreen.Size = new System.Drawing.Size(76, 17);
			this.m_rbPageModeFullScreen.TabIndex = 4;
			this.m_rbPageModeFullScreen.TabStop = true;
			this.m_rbPageModeFullScreen.Text = "Full screen";
			this.m_rbPageModeFullScreen.UseVisualStyleBackColor = true;
			// 
			// m_rbPageModeUseThumbs
			// 
			this.m_rbPageModeUseThumbs.AutoSize = true;
			this.m_rbPageModeUseThumbs.Location = new System.Drawing.Point(6, 88);
			this.m_rbPageModeUseThumbs.Name = "m_rbPageModeUseThumbs";
			this.m_rbPageModeUseThumbs.Size = new System.Drawing.Size(142, 17);
			this.m_rbPageModeUseThumbs.TabIndex = 3;
			this.m_rbPageModeUseThumbs.TabStop = true;
			this.m_rbPageModeUseThumbs.Text = "Thumbnail images visible";
			this.m_rbPageModeUseThumbs.UseVisualStyleBackColor = true;
			// 
			// m_rbPageModeUseOutlines
			// 
			this.m_rbPageModeUseOutlines.AutoSize = true;
			this.m_rbPageModeUseOutlines.Location = new System.Drawing.Point(6, 65);
			this.m_rbPageModeUseOutlines.Name = "m_rbPageModeUseOutlines";
			this.m_rbPageModeUseOutlines.Size = new System.Drawing.Size(140, 17);
			this.m_rbPageModeUseOutlines.TabIndex = 2;
			this.m_rbPageModeUseOutlines.TabStop = true;
			this.m_rbPageModeUseOutlines.Text = "Document outline visible";
			this.m_rbPageModeUseOutlines.UseVisualStyleBackColor = true;
			// 
			// m_rbPageModeUseNone
			// 
			this.m_rbPageModeUseNone.AutoSize = true;
			this.m_rbPageModeUseNone.Location = new System.Drawing.Point(6, 42);
			this.m_rbPageModeUseNone.Name = "m_rbPageModeUseNone";
			this.m_rbPageModeUseNone.Size = new System.Drawing.Size(263, 17);
			this.m_rbPageModeUseNone.TabIndex = 1;
			this.m_rbPageModeUseNone.TabStop = true;
			this.m_rbPageModeUseNone.Text = "Document outline and thumbnail images not visible";
			this.m_rbPageModeUseNone.UseVisualStyleBackColor = true;
			// 
			// m_rbPageModeAutomatic
			// 
			this.m_rbPageModeAutomatic.AutoSize = true;
			this.m_rbPageModeAutomatic.Location = new System.Drawing.Point(6, 19);
			this.m_rbPageModeAutomatic.Name = "m_rbPageModeAutomatic";
			this.m_rbPageModeAutomatic.Size = new System.Drawing.Size(193, 17);
			this.m_rbPageModeAutomatic.TabIndex = 0;
			this.m_rbPageModeAutomatic.TabStop = true;
			this.m_rbPageModeAutomatic.Text = "Document outline visible if available";
			this.m_rbPageModeAutomatic.UseVisualStyleBackColor = true;
			// 
			// m_chkHideToolbar
			// 
			this.m_chkHideToolbar.AutoSize = true;
			this.m_chkHideToolbar.Location = new System.Drawing.Point(12, 178);
			this.m_chkHideToolbar.Name = "m_chkHideToolbar";
			this.m_chkHideToolbar.Size = new System.Drawing.Size(83, 17);
			this.m_chkHideToolbar.TabIndex = 3;
			this.m_chkHideToolbar.Text = "Hide toolbar";
			this.m_chkHideToolbar.UseVisualStyleBackColor = true;
			// 
			// m_chkHideMenubar
			// 
			this.m_chkHideMenubar.AutoSize = true;
			this.m_chkHideMenubar.Location = new System.Drawing.Point(127, 178);
			this.m_chkHideMenubar.Name = "m_chkHideMenubar";
			this.m_chkHideMenubar.Size = new System.Drawing.Size(92, 17);
			this.m_chkHideMenubar.TabIndex = 4;
			this.m_chkHideMenubar.Text = "Hide menubar";
			this.m_chkHideMenubar.UseVisualStyleBackColor = true;
			// 
			// m_chkFitWindow
			// 
			this.m_chkFitWindow.AutoSize = true;
			this.m_chkFitWindow.Location = new System.Drawing.Point(242, 178);
			this.m_chkFitWindow.Name = "m_chkFitWindow";
			this.m_chkFitWindow.Size = new System.Drawing.Size(76, 17);
			this.m_chkFitWindow.TabIndex = 5;
			this.m_chkFitWindow.Text = "Fit window";
			this.m_chkFitWindow.UseVisualStyleBackColor = true;
			// 
			// m_chkCenterWindow
			// 
			this.m_chkCenterWindow.AutoSize = true;
			this.m_chkCenterWindow.Location = new System.Drawing.Point(357, 178);
			this.m_chkCenterWindow.Name = "m_chkCenterWindow";
			this.m_chkCenterWindow.Size = new System.Drawing.Size(96, 17);
			this.m_chkCenterWindow.TabIndex = 6;
			this.m_chkCenterWindow.Text = "Center window";
			this.m_chkCenterWindow.UseVisualStyleBackColor = true;
			// 
			// m_btnOk
			// 
			this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_btnOk.Location = new System.Drawing.Point(453, 201);
			this.m_btnOk.Name = "m_btnOk";
			this.m_btnOk.Size = new System.Drawing.Size(75, 23);
			this.m_btnOk.TabIndex = 7;
			this.m_btnOk.Text = "OK";
			this.m_btnOk.UseVisualStyleBackColor = true;
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(534, 201);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
			this.m_btnCancel.TabIndex = 8;
			this.m_btnCancel.Text = "Cancel";
			this.m_btnCancel.UseVisualStyleBackColor = true;
			// 
			// PdfViewerPreferencesForm
			// 
			this.AcceptButton = this.m_btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(621, 233);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOk);
			this.Controls.Add(this.m_chkCenterWindow);
			this.Controls.Add(this.m_chkFitWindow);
			this.Controls.Add(this.m_chkHideMenubar);
			this.Controls.Add(this.m_chkHideToolbar);
			this.Controls.Add(this.m_gbxPageMode);
			this.Controls.Add(this.m_gbxPageLayout);
			this.Controls.Add(this.m_lblCaption);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PdfViewerPreferencesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Viewer preferences";
			this.m_gbxPageLayout.ResumeLayout(false);
			this.m_gbxPageLayout.PerformLayout();
			this.m_gbxPageMode.ResumeLayout(false);
			this.m_gbxPageMode.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		protected System.Windows.Forms.GroupBox m_gbxPageLayout;
		private System.Windows.Forms.RadioButton m_rbPageLayoutTwoColumnRight;
		private System.Windows.Forms.RadioButton m_rbPageLayoutTwoColumnLeft;
		private System.Windows.Forms.RadioButton m_rbPageLayoutOneColumn;
		private System.Windows.Forms.RadioButton m_rbPageLayoutSinglePage;
		private System.Windows.Forms.RadioButton m_rbPageLayoutDefault;
		private System.Windows.Forms.RadioButton m_rbPageModeFullScreen;
		private System.Windows.Forms.RadioButton m_rbPageModeUseThumbs;
		private System.Windows.Forms.RadioButton m_rbPageModeUseOutlines;
		private System.Windows.Forms.RadioButton m_rbPageModeUseNone;
		private System.Windows.Forms.RadioButton m_rbPageModeAutomatic;
		protected System.Windows.Forms.Label m_lblCaption;
		protected System.Windows.Forms.GroupBox m_gbxPageMode;
		protected System.Windows.Forms.CheckBox m_chkHideToolbar;
		protected System.Windows.Forms.CheckBox m_chkHideMenubar;
		protected System.Windows.Forms.CheckBox m_chkFitWindow;
		protected System.Windows.Forms.CheckBox m_chkCenterWindow;
		protected System.Windows.Forms.Button m_btnOk;
		protected System.Windows.Forms.Button m_btnCancel;
	}
}
