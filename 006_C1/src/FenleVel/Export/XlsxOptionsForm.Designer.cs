namespace C1.FenleVel.Export
{
    partial class XlsxOptionsForm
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
            this.m_grpDocContentType.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numFontScaling)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numTolerance)).BeginInit();
            this.SuspendLayout();
            // 
            // XlsxOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(383, 336);
            this.Name = "XlsxOptionsForm";
            this.Text = "Save as XLSX";
            this.m_grpDocContentType.ResumeLayout(false);
            this.m_grpDocContentType.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numFontScaling)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numTolerance)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion
	}
}
