#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace C1.FenleVel.Forms
{
  /// <summary>
  /// Implements the persistent storage of the tags and lets create, save and load the tags.
  /// </summary>
  public class TagsInputFormBase : BaseForm
  {
    /// <summary>
    /// Initializes the <see cref="TagsInputFormBase"/>.
    /// </summary>
    public TagsInputFormBase()
    {
      InitializeComponent();
    }

    #region Component Designer generated code

    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // TagsInputFormBase
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(292, 273);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "TagsInputFormBase";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "TagsInputFormBase";
      this.ResumeLayout(false);

    }

    #endregion

    /// <summary>
    /// Show the dialog to edit the tags.
    /// </summary>
    /// <param name="document"><see cref="C1PrintDocument"/> object to edit tags.</param>
    /// <returns><see langword="true"/> if tags were edited successfully; <see langword="false"/> otherwise.</returns>
    public virtual bool EditTags(C1PrintDocument document)
    {
      return false;
    }

    #region Static

    /// <summary>
    /// Uses the document's dialog type if it is set, else TagsInputForm; a custom type must derive
    /// from TagsInputFormBase and have a parameterless constructor.
    /// </summary>
    public static bool DoEditTags(C1PrintDocument document)
    {
      TagsInputFormBase dialog = null;
      bool result;

      try
      {
        if (document.TagsInputDialogClass == null)
          dialog = new TagsInputForm();
        else
          dialog = (TagsInputFormBase)Activator.CreateInstance(document.TagsInputDialogClass);

        result = dialog.EditTags(document);
      }
      finally
      {
        // The dialog is disposed even if construction or EditTags throws.
        if (dialog!=null)
          dialog.Dispose();
      }

      return result;
    }

    #endregion

    /// <summary>
    /// Releases all resources used by this <see cref="TagsInputFormBase"/>.
    /// </summary>
    /// <param name="disposing">Indicates whether to dispose of the object.</param>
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
  }
}
