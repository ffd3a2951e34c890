namespace C1.FenleVel.Export
{
    partial class XlsOptionsForm
	{
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_grpDocContentType = new System.Windows.Forms.GroupBox();
            this.m_rbtnContentTable = new System.Windows.Forms.RadioButton();
            this.m_rbtnContentText = new System.Windows.Forms.RadioButton();
            this.m_rbtnContentAuto = new System.Windows.Forms.RadioButton();
            this.m_lblFontsSizeDelta = new System.Windows.Forms.Label();
            this.m_numFontScaling = new System.Windows.Forms.NumericUpDown();
            this.m_numTolerance = new System.Windows.Forms.NumericUpDown();
            this.m_lblTolerance = new System.Windows.Forms.Label();
            this.m_chkPagePerSheet = new System.Windows.Forms.CheckBox();
            this.m_grpDocContentType.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numFontScaling)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numTolerance)).BeginInit();
            this.SuspendLayout();
            // 
            // m_chkOpenXmlDocument
            // 
            this.m_chkOpenXmlDocument.Location = new System.Drawing.Point( 12, 253 );
            this.m_chkOpenXmlDocument.TabIndex = 8;
            // 
            // m_btnOk
            // 
            this.m_btnOk.Location = new System.Drawing.Point(216, 301);
            this.m_btnOk.TabIndex = 12;
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Location = new System.Drawing.Point(297, 301);
            this.m_btnCancel.TabIndex = 13;
            // 
            // m_btnDocumentInfo
            // 
            this.m_btnDocumentInfo.Location = new System.Drawing.Point(12, 301);
            this.m_btnDocumentInfo.TabIndex = 10;
            this.m_btnDocumentInfo.Visible = false;
            // 
            // m_chkPreview
            // 
            this.m_chkPreview.Location = new System.Drawing.Point(12, 277);
            this.m_chkPreview.TabIndex = 9;
            // 
            // m_btnOutputRange
            // 
            this.m_btnOutputRange.Location = new System.Drawing.Point(114, 301);
            this.m_btnOutputRange.TabIndex = 11;
            // 
            // m_grpDocContentType
            // 
            this.m_grpDocContentType.Controls.Add( this.m_rbtnContentTable );
            this.m_grpDocContentType.Controls.Add( this.m_rbtnContentText );
            this.m_grpDocContentType.Controls.Add( this.m_rbtnContentAuto );
            this.m_grpDocContentType.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_grpDocContentType.Location = new System.Drawing.Point( 12, 59 );
            this.m_grpDocContentType.Name = "m_grpDocContentType";
            this.m_grpDocContentType.Size = new System.Drawing.Size( 360, 96 );
            this.m_grpDocContentType.TabIndex = 2;
            this.m_grpDocContentType.TabStop = false;
            this.m_grpDocContentType.Text = " Type of document content: ";
            // 
            // m_rbtnContentTable
            // 
            this.m_rbtnContentTable.AutoSize = true;
            this.m_rbtnContentTable.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_rbtnContentTable.Location = new System.Drawing.Point( 6, 67 );
            this.m_rbtnContentTable.Name = "m_rbtnContentTable";
            this.m_rbtnContentTable.Size = new System.Drawing.Size( 187, 18 );
            this.m_rbtnContentTable.TabIndex = 2;
            this.m_rbtnContentTable.Text = "Table (document is mostly tables)";
            // 
            // m_rbtnContentText
            // 
            this.m_rbtnContentText.AutoSize = true;
            this.m_rbtnContentText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_rbtnContentText.Location = new System.Drawing.Point( 6, 43 );
            this.m_rbtnContentText.Name = "m_rbtnContentText";
            this.m_rbtnContentText.Size = new System.Drawing.Size( 170, 18 );
            this.m_rbtnContentText.TabIndex = 1;
            this.m_rbtnContentText.Text = "Text (document is mostly text)";
            // 
            // m_rbtnContentAuto
            // 
            this.m_rbtnContentAuto.AutoSize = true;
            this.m_rbtnContentAuto.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_rbtnContentAuto.Location = new System.Drawing.Point( 6, 19 );
            this.m_rbtnContentAuto.Name = "m_rbtnContentAuto";
            this.m_rbtnContentAuto.Size = new System.Drawing.Size( 113, 18 );
            this.m_rbtnContentAuto.TabIndex = 0;
            this.m_rbtnContentAuto.Text = "Auto (autodetect)";
            // 
            // m_lblFontsSizeDelta
            // 
            this.m_lblFontsSizeDelta.AutoSize = true;
            this.m_lblFontsSizeDelta.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_lblFontsSizeDelta.Location = new System.Drawing.Point( 69, 189 );
            this.m_lblFontsSizeDelta.Name = "m_lblFontsSizeDelta";
            this.m_lblFontsSizeDelta.Size = new System.Drawing.Size( 145, 13 );
            this.m_lblFontsSizeDelta.TabIndex = 5;
            this.m_lblFontsSizeDelta.Text = "Change fonts size by (points):";
            this.m_lblFontsSizeDelta.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_numFontScaling
            // 
            this.m_numFontScaling.DecimalPlaces = 1;
            this.m_numFontScaling.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.m_numFontScaling.Location = new System.Drawing.Point( 227, 187 );
            this.m_numFontScaling.Maximum = new decimal(new int[] {
            25,
            0,
            0,
            65536});
            this.m_numFontScaling.Minimum = new decimal(new int[] {
            35,
            0,
            0,
            -2147418112});
            this.m_numFontScaling.Name = "m_numFontScaling";
            this.m_numFontScaling.Size = new System.Drawing.Size( 64, 20 );
            this.m_numFontScaling.TabIndex = 6;
            this.m_numFontScaling.Value = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            // 
            // m_numTolerance
            // 
            this.m_numTolerance.Location = new System.Drawing.Point( 227, 161 );
            this.m_numTolerance.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.m_numTolerance.Name = "m_numTolerance";
            this.m_numTolerance.Size = new System.Drawing.Size( 64, 20 );
            this.m_numTolerance.TabIndex = 4;
            // 
            // m_lblTolerance
            // 
            this.m_lblTolerance.AutoSize = true;
            this.m_lblTolerance.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_lblTolerance.Location = new System.Drawing.Point( 14, 163 );
            this.m_lblTolerance.Name = "m_lblTolerance";
            this.m_lblTolerance.Size = new System.Drawing.Size( 200, 13 );
            this.m_lblTolerance.TabIndex = 3;
            this.m_lblTolerance.Text = "Tolerance detecting text bounds (points):";
            this.m_lblTolerance.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_chkPagePerSheet
            // 
            this.m_chkPagePerSheet.AutoSize = true;
            this.m_chkPagePerSheet.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkPagePerSheet.Location = new System.Drawing.Point( 12, 229 );
            this.m_chkPagePerSheet.Name = "m_chkPagePerSheet";
            this.m_chkPagePerSheet.Size = new System.Drawing.Size( 126, 18 );
            this.m_chkPagePerSheet.TabIndex = 7;
            this.m_chkPagePerSheet.Text = "One page per sheet";
            // 
            // XlsOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 383, 336 );
            this.Controls.Add( this.m_chkPagePerSheet );
            this.Controls.Add( this.m_lblTolerance );
            this.Controls.Add( this.m_numTolerance );
            this.Controls.Add( this.m_numFontScaling );
            this.Controls.Add( this.m_lblFontsSizeDelta );
            this.Controls.Add( this.m_grpDocContentType );
            this.Name = "XlsOptionsForm";
            this.Text = "Save as XLS";
            this.Controls.SetChildIndex( this.m_chkOpenXmlDocument, 0 );
            this.Controls.SetChildIndex( this.m_chkFixedPositioning, 0 );
            this.Controls.SetChildIndex( this.m_chkPaginated, 0 );
            this.Controls.SetChildIndex( this.m_btnOutputRange, 0 );
            this.Controls.SetChildIndex( this.m_btnOk, 0 );
            this.Controls.SetChildIndex( this.m_chkPreview, 0 );
            this.Controls.SetChildIndex( this.m_btnCancel, 0 );
            this.Controls.SetChildIndex( this.m_grpDocContentType, 0 );
            this.Controls.SetChildIndex( this.m_lblFontsSizeDelta, 0 );
            this.Controls.SetChildIndex( this.m_numFontScaling, 0 );
            this.Controls.SetChildIndex( this.m_numTolerance, 0 );
            this.Controls.SetChildIndex( this.m_lblTolerance, 0 );
            this.Controls.SetChildIndex( this.m_btnDocumentInfo, 0 );
            this.Controls.SetChildIndex( this.m_chkPagePerSheet, 0 );
            this.m_grpDocContentType.ResumeLayout( false );
            this.m_grpDocContentType.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numFontScaling)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numTolerance)).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();

		}
        #endregion

        protected System.Windows.Forms.GroupBox m_grpDocContentType;
        protected System.Windows.Forms.RadioButton m_rbtnContentAuto;
        protected System.Windows.Forms.RadioButton m_rbtnContentText;
        protected System.Windows.Forms.RadioButton m_rbtnContentTable;
        protected System.Windows.Forms.Label m_lblFontsSizeDelta;
        protected System.Windows.Forms.NumericUpDown m_numFontScaling;
        protected System.Windows.Forms.Label m_lblTolerance;
        protected System.Windows.Forms.NumericUpDown m_numTolerance;
        protected System.Windows.Forms.CheckBox m_chkPagePerSheet;
	}
}
