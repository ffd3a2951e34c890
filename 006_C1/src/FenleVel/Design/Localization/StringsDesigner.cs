/*
 * Builds a three-column grid (key, default text, translation) from the string table found by
 * reflection. Each row's Tag holds a ResourceStringValueStateEnum state, and an edited row turns
 * bold. _modified records edits that have not been saved. Open reads a .resx file into the
 * translation column, and Save writes the non-empty translations back out. Opening another file
 * and closing the form both ask before unsaved edits are discarded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using C1.FenleVel.Localization;

namespace C1.FenleVel.Design.Localization
{
	/// <summary>
	/// The strings designer opened by the Localize smart tag: lists every string of the
	/// component's string table (<see cref="C1.FenleVel.Strings"/>) with its default text, lets
	/// the user enter translations for a culture and saves them as a .resx file. Added to the
	/// application project in the folder named by StringsManager (C1LocalizedResources) as an
	/// embedded resource, the file is what StringsManager reads at run time.
	/// </summary>
	internal class StringsDesigner : Form
	{
		#region Static

		/// <summary>
		/// Opens the strings designer for the component of <paramref name="designer"/>.
		/// </summary>
		public static void DoOpenDesigner(ComponentDesigner designer)
		{
			// The using block disposes the form once the modal dialog returns.
			using (StringsDesigner form = new StringsDesigner(typeof(C1.FenleVel.Strings)))
			{
				IUIService ui = null;
				// The dialog is shown through the host's IUIService when the component is sited;
				// otherwise a plain ShowDialog is used.
				if (designer != null && designer.Component != null && designer.Component.Site != null)
					ui = designer.Component.Site.GetService(typeof(IUIService)) as IUIService;
				if (ui != null)
					ui.ShowDialog(form);
				else
					form.ShowDialog();
			}
		}

		/// <summary>
		/// Collects the strings of a string table: the public static string properties of its
		/// nested classes, keyed as StringsManager looks them up ("Class.Nested.Property"), with
		/// their default texts.
		/// </summary>
		internal static SortedDictionary<string, string> CollectStrings(Type stringsType)
		{
			SortedDictionary<string, string> result = new SortedDictionary<string, string>(StringComparer.Ordinal);
			// The old flag is kept so the finally block can restore it even if a property getter
			// throws.
			bool skip = StringsManager.SkipUserResources;
			// The defaults are read without the user's own resources.
			StringsManager.SkipUserResources = true;
			try
			{
				// The root type's own name is not part of any key. For example,
				// Strings.DictionaryItem.Errors.NameCantBeNullOrEmpty becomes the key
				// "DictionaryItem.Errors.NameCantBeNullOrEmpty".
				CollectStrings(stringsType, string.Empty, result);
			}
			finally
			{
				StringsManager.SkipUserResources = skip;
			}
			return result;
		}

		private static void CollectStrings(Type type, string prefix, SortedDictionary<string, string> result)
		{
			foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
			{
				// Only readable, non-indexed string properties pass, because GetValue(null, null)
				// supplies no index arguments.
				if (pi.PropertyType != typeof(string) || !pi.CanRead || pi.GetIndexParameters().Length != 0)
					continue;
				// The indexer assignment overwrites a repeated key instead of throwing.
				result[prefix + pi.Name] = (string)pi.GetValue(null, null);
			}
			// Non-public nested classes are walked too, and each level appends its name and a dot
			// to the prefix.
			foreach (Type nested in type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
				CollectStrings(nested, prefix + nested.Name + ".", result);
		}

		#endregion

		#region Fields

		private readonly Type _stringsType;
		private ComboBox m_cmbCulture;
		private Label m_lblCulture;
		private DataGridView m_grid;
		private Button m_btnOpen;
		private Button m_btnSave;
		private Button m_btnClose;
		private bool _modified;

		#endregion

		public StringsDesigner(Type stringsType)
		{
			_stringsType = stringsType;
			InitializeComponent();

			// The invariant culture has an empty name and is skipped, since a file name needs a
			// culture suffix.
			foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.NeutralCultures | CultureTypes.SpecificCultures))
				if (ci.Name.Length > 0)
					m_cmbCulture.Items.Add(ci.Name);
			m_cmbCulture.Sorted = true;
			m_cmbCulture.SelectedItem = CultureInfo.CurrentUICulture.Name.Length > 0 ? CultureInfo.CurrentUICulture.Name : "en";

			foreach (KeyValuePair<string, string> kv in CollectStrings(stringsType))
			{
				// Cell 0 holds the key, cell 1 the default text and cell 2 the translation, which
				// starts empty.
				int i = m_grid.Rows.Add(kv.Key, kv.Value, string.Empty);
				// Every row starts as None; the CellValueChanged handler ORs Changed into this
				// value.
				m_grid.Rows[i].Tag = ResourceStringValueStateEnum.None;
			}
		}

		#region Implementation

		private string ResourceFileName(string culture)
		{
			// For an assembly named Asm and the culture "de", this gives "Asm.de.resx"; LoadFile
			// reverses this form.
			return _stringsType.Assembly.GetName().Name + "." + culture + ".resx";
		}

		/// <summary>
		/// Reads the translations of a .resx file into the grid; names not in the string table
		/// are ignored. The culture is taken from the file name.
		/// </summary>
		private void LoadFile(string fileName)
		{
			// Non-string resources are dropped, and a repeated key keeps its last value.
			Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.Ordinal);
			using (ResXResourceReader reader = new ResXResourceReader(fileName))
			{
				foreach (DictionaryEntry de in reader)
				{
					string s = de.Value as string;
					if (s != null)
						values[(string)de.Key] = s;
				}
			}
			foreach (DataGridViewRow row in m_grid.Rows)
			{
				string value;
				bool found = values.TryGetValue((string)row.Cells[0].Value, out value);
				row.Cells[2].Value = found ? value : string.Empty;
				// Tag and font are set after the value, because setting Cells[2].Value raises
				// CellValueChanged, which marks the row Changed and bold. Keys absent from the
				// file become New.
				row.Tag = found ? ResourceStringValueStateEnum.None : ResourceStringValueStateEnum.New;
				row.DefaultCellStyle.Font = null;
			}

			// The culture is read back from the file name: "Asm.fr-FR.resx" gives "fr-FR". It is
			// selected only if the combo box lists it.
			string name = Path.GetFileNameWithoutExtension(fileName);
			string prefix = _stringsType.Assembly.GetName().Name + ".";
			if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				string culture = name.Substring(prefix.Length);
				if (m_cmbCulture.Items.Contains(culture))
					m_cmbCulture.SelectedItem = culture;
			}
			// This clears the flag that the CellValueChanged handler set while the file was being
			// loaded.
			_modified = false;
		}

		/// <summary>
		/// Writes the entered translations (empty ones are left out, so the default applies).
		/// </summary>
		private void SaveFile(string fileName)
		{
			using (ResXResourceWriter writer = new ResXResourceWriter(fileName))
			{
				foreach (DataGridViewRow row in m_grid.Rows)
				{
					string value = row.Cells[2].Value as string;
					// Empty translations are not written, so those keys keep their defaults.
					if (!string.IsNullOrEmpty(value))
						writer.AddResource((string)row.Cells[0].Value, value);
				}
				writer.Generate();
			}
			foreach (DataGridViewRow row in m_grid.Rows)
			{
				row.Tag = ResourceStringValueStateEnum.None;
				row.DefaultCellStyle.Font = null;
			}
			_modified = false;
		}

		private bool ConfirmDiscard()
		{
			// Short-circuit: the question is asked only when there are unsaved edits.
			return !_modified || MessageBox.Show(this, DesignLocalizationStrings.Localizer.UnsavedChanges, Text,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		private void m_grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// Only the translation column counts; a RowIndex of -1 is a header.
			if (e.RowIndex < 0 || e.ColumnIndex != 2)
				return;
			DataGridViewRow row = m_grid.Rows[e.RowIndex];
			// The OR keeps the New flag of a row that was missing from the loaded file.
			row.Tag = (ResourceStringValueStateEnum)row.Tag | ResourceStringValueStateEnum.Changed;
			// Changed rows are shown in bold until saved.
			row.DefaultCellStyle.Font = new Font(m_grid.Font, FontStyle.Bold);
			_modified = true;
		}

		private void m_btnOpen_Click(object sender, EventArgs e)
		{
			if (!ConfirmDiscard())
				return;
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = DesignLocalizationStrings.Localizer.FileFilter;
				dlg.FileName = ResourceFileName((string)m_cmbCulture.SelectedItem);
				if (dlg.ShowDialog(this) == DialogResult.OK)
					LoadFile(dlg.FileName);
			}
		}

		private void m_btnSave_Click(object sender, EventArgs e)
		{
			// EndEdit commits a cell still being edited, so its text reaches the grid before
			// saving.
			m_grid.EndEdit();
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Filter = DesignLocalizationStrings.Localizer.FileFilter;
				// The title shows the hint naming the project folder the file should go into.
				dlg.Title = string.Format(DesignLocalizationStrings.Localizer.SaveHint, StringsManager.c_LocalizeFolderName);
				dlg.FileName = ResourceFileName((string)m_cmbCulture.SelectedItem);
				if (dlg.ShowDialog(this) == DialogResult.OK)
					SaveFile(dlg.FileName);
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// A pending edit is committed first, so it sets _modified before ConfirmDiscard checks
			// it.
			m_grid.EndEdit();
			if (!ConfirmDiscard())
				e.Cancel = true;
			base.OnFormClosing(e);
		}

		private void InitializeComponent()
		{
			this.m_lblCulture = new Label();
			this.m_cmbCulture = new ComboBox();
			this.m_grid = new DataGridView();
			this.m_btnOpen = new Button();
			this.m_btnSave = new Button();
			this.m_btnClose = new Button();
			((ISupportInitialize)(this.m_grid)).BeginInit();
			this.SuspendLayout();
			// 
			// m_lblCulture
			// 
			this.m_lblCulture.AutoSize = true;
			this.m_lblCulture.Location = new Point(12, 15);
			this.m_lblCulture.Name = "m_lblCulture";
			this.m_lblCulture.Text = DesignLocalizationStrings.Localizer.Culture;
			// 
			// m_cmbCulture
			// 
			this.m_cmbCulture.DropDownStyle = ComboBoxStyle.DropDownList;
			this.m_cmbCulture.Location = new Point(80, 12);
			this.m_cmbCulture.Name = "m_cmbCulture";
			this.m_cmbCulture.Size = new Size(150, 21);
			this.m_cmbCulture.TabIndex = 0;
			// 
			// m_grid
			// 
			this.m_grid.AllowUserToAddRows = false;
			this.m_grid.AllowUserToDeleteRows = false;
			this.m_grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.m_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.m_grid.Columns.Add("Name", DesignLocalizationStrings.Localizer.Name);
			this.m_grid.Columns.Add("Default", DesignLocalizationStrings.Localizer.DefaultValue);
			this.m_grid.Columns.Add("Value", DesignLocalizationStrings.Localizer.Value);
			this.m_grid.Columns[0].ReadOnly = true;
			this.m_grid.Columns[1].ReadOnly = true;
			this.m_grid.Location = new Point(12, 42);
			this.m_grid.Name = "m_grid";
			this.m_grid.RowHeadersVisible = false;
			this.m_grid.Size = new Size(660, 360);
			this.m_grid.TabIndex = 1;
			this.m_grid.CellValueChanged += new DataGridViewCellEventHandler(this.m_grid_CellValueChanged);
			// 
			// m_btnOpen
			// 
			this.m_btnOpen.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.m_btnOpen.Location = new Point(12, 412);
			this.m_btnOpen.Name = "m_btnOpen";
			this.m_btnOpen.Size = new Size(90, 23);
			this.m_btnOpen.TabIndex = 2;
			this.m_btnOpen.Text = DesignLocalizationStrings.Localizer.Open;
			this.m_btnOpen.Click += new EventHandler(this.m_btnOpen_Click);
			// 
			// m_btnSave
			// 
			this.m_btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.m_btnSave.Location = new Point(108, 412);
			this.m_btnSave.Name = "m_btnSave";
			this.m_btnSave.Size = new Size(90, 23);
			this.m_btnSave.TabIndex = 3;
			this.m_btnSave.Text = DesignLocalizationStrings.Localizer.Save;
			this.m_btnSave.Click += new EventHandler(this.m_btnSave_Click);
			// 
			// m_btnClose
			// 
			this.m_btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.m_btnClose.DialogResult = DialogResult.Cancel;
			this.m_btnClose.Location = new Point(582, 412);
			this.m_btnClose.Name = "m_btnClose";
			this.m_btnClose.Size = new Size(90, 23);
			this.m_btnClose.TabIndex = 4;
			this.m_btnClose.Text = DesignLocalizationStrings.Localizer.Close;
			// 
			// StringsDesigner
			// 
			this.CancelButton = this.m_btnClose;
			this.ClientSize = new Size(684, 447);
			this.Controls.Add(this.m_lblCulture);
			this.Controls.Add(this.m_cmbCulture);
			this.Controls.Add(this.m_grid);
			this.Controls.Add(this.m_btnOpen);
			this.Controls.Add(this.m_btnSave);
			this.Controls.Add(this.m_btnClose);
			this.MinimizeBox = false;
			this.Name = "StringsDesigner";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = DesignLocalizationStrings.Localizer.FormCaption;
			((ISupportInitialize)(this.m_grid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
