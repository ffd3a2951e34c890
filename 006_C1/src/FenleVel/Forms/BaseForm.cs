using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace C1.FenleVel.Forms
{
    /// <summary>
    /// Base for all options forms
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class BaseForm: System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Initializes a new instance of <see cref="BaseForm"/> class.
        /// </summary>
		public BaseForm()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose(bool disposing)
		{
			// The component container is released only on an explicit Dispose. A finalizer call
			// passes false and leaves it alone.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Designer-generated layout with font-based autoscaling at a 6x13 base. Derived forms set
        /// their own size.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "BaseForm";
            this.ResumeLayout(false);
        }
    }
}
