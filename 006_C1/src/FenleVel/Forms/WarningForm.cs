/*
 * Shows a modal warning once per user and remembers a ticked "don't show again" box by storing "1"
 * as the default value of a key under HKEY_CURRENT_USER. IsWarningDisabled reads that same value
 * without showing anything.
 */
using C1.FenleVel.Localization;
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;


namespace C1.FenleVel.Forms
{
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	[EndUserLocalizeOptions]
	public partial class WarningForm : BaseForm
	{
		private const string c_DisableValue = "1";

		public WarningForm()
		{
			this.InitializeComponent();
			StringsManager.LocalizeControl(typeof(Strings), this, typeof(WarningForm));
		}

		public static void ShowWarning(string warningText, string warningDisableRegistryKey)
		{
			// Nothing is shown or stored in a non-interactive session.
			if (!C1PrintDocument.IsUserInteractive)
				return;
			RegistryKey disableKey;
			try
			{
				disableKey = Registry.CurrentUser.CreateSubKey(warningDisableRegistryKey);
				// CreateSubKey opens or creates the key. Any registry exception returns without
				// showing the dialog.
				if ((disableKey.GetValue(String.Empty, null) as string) == c_DisableValue)
					return;
			}
			catch { return; }
			using (WarningForm frmWarning = new WarningForm())
			{
				frmWarning.m_lblWarningText.Text = warningText;
				frmWarning.ShowDialog();
				// The choice is read only after the modal dialog closes, and only a ticked box
				// writes the value.
				if (frmWarning.m_chkDisableWarning.Checked)
					disableKey.SetValue(String.Empty, c_DisableValue);
			}
		}

		public static bool IsWarningDisabled(string warningDisableRegistryKey)
		{
			try
			{
				RegistryKey disableKey = Registry.CurrentUser.OpenSubKey(warningDisableRegistryKey);
				if (disableKey == null)
					return false;
				return (disableKey.GetValue(String.Empty, null) as string) == c_DisableValue;
			}
			catch
			{
				// A registry read failure counts as disabled.
				return true;
			}
		}
	}
}
