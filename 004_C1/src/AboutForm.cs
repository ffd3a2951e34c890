using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// The about box of a licensed type: product and version, and with <c>showText</c> the reminder
/// that the product is not licensed or that its license has expired.
/// </summary>
internal class AboutForm : Form
{
    internal AboutForm(Type type, LicenseResult result)
        : this(type, result, false)
    {
    }

    internal AboutForm(Type type, LicenseResult result, bool showText)
    {
        AssemblyName name = type.Assembly.GetName();
        Text = "About " + name.Name;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MinimizeBox = MaximizeBox = ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(360, 140);

        string text = name.Name + "\nVersion " + name.Version;
        if (showText && result != null && !result.IsLicensed)
            text += result.IsExpired
                ? "\n\nThe license of this product has expired."
                : "\n\nThis product is not licensed.";
        Label label = new Label();
        label.Text = text;
        label.SetBounds(12, 12, 336, 84);
        Button ok = new Button();
        ok.Text = "OK";
        ok.DialogResult = DialogResult.OK;
        ok.SetBounds(273, 105, 75, 23);
        Controls.Add(label);
        Controls.Add(ok);
        AcceptButton = CancelButton = ok;
    }
}
