/*
 * Translates strings and Windows Forms UI text through four hashtables that StringTables fills for
 * the current culture on first use. Descriptions, categories and general strings are read by key.
 * Form text is localized by picking a per-form table and walking the control tree, replacing each
 * Text, tooltip, menu item, toolbar button, tool strip item, tab tooltip and grid column header
 * whose current text is a key in that table. Text with no entry keeps its current value, so a
 * missing translation never blanks a control.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using System.Reflection;

namespace C1.Util.Localization
{
	/// <summary>
	/// C1Localizer holds resx file keys and its localized text.
	/// Its member variables and member functions are C1.Util.Localization specific.
	/// Plz do not make changes on the member variables and functions.
	/// </summary>
    internal class C1Localizer
	{
		/// <summary>
		/// Description, category, general-string and per-form tables. The form table maps a form or
		/// class name to that form's own text hashtable. All four stay null until the first lookup
		/// and are then kept for the life of the process.
		/// </summary>
		private static Hashtable _htDesc;
		private static Hashtable _htCat;
		private static Hashtable _htGetStr;
		private static Hashtable _htForms;

		/// <summary>
		/// Builds all four tables at once, so whichever getter runs first initializes every table.
		/// The culture name is read only here, so a later change of CurrentCulture does not reload
		/// the strings.
		/// </summary>
		private static void InitTables()
		{
			CultureInfo ci = CultureInfo.CurrentCulture;
			_htDesc = new Hashtable();
			_htCat = new Hashtable();
			_htGetStr = new Hashtable();
			_htForms = new Hashtable();
			StringTables.InitTables(_htDesc, _htCat, _htGetStr, _htForms, ci.Name);
		}

		/// <summary>
		/// Returns null, not the key, when there is no entry, and the attribute classes use that
		/// null to keep their untranslated text.
		/// </summary>
		internal static string GetStringDescription(string key)
		{
			if(_htDesc == null) InitTables();
			return (string)(_htDesc[key]);
 		}
	 
		internal static string GetStringCategory(string key)
		{
			if(_htCat == null) InitTables();
			return (string)(_htCat[key]);
		}
	 
		/// <summary>
		/// Unlike the description and category getters, this falls back to the key itself. Callers
		/// can therefore pass English text as the key and show it unchanged when there is no
		/// translation.
		/// </summary>
		internal static string GetString(string key)
		{
			if(_htGetStr == null) InitTables();
			string str = (string)_htGetStr[key];
			if(str == null) return key;
			return str;
		}

		internal static void LocalizeForm(Control frm, System.ComponentModel.IContainer components)
		{
			if(_htForms == null) InitTables();
			if(_htForms != null && _htForms.Contains(frm.Name))
			{
				Hashtable ht = (Hashtable)_htForms[frm.Name];
				LocalizeControl(frm, components, ht);
			}
		}

		/// <summary>
		/// Applies every matching table along the form's class chain. The first key is the form's
		/// Name, then each base type's name without its namespace: MyApp.Dialogs.BaseDlg gives
		/// BaseDlg. The walk stops at the first base type that is not a Control. Each matching
		/// table is also applied to the extra objects.
		/// </summary>
		internal static void LocalizeInheritedForm(Control frm, System.ComponentModel.IContainer components, object[] miscObjects)
		{
			if(_htForms == null) InitTables();
			if(_htForms != null)
			{
				Type type = frm.GetType();
				string k = frm.Name;
				while(true)
				{
					if(_htForms.Contains(k))
					{
						Hashtable ht = (Hashtable)_htForms[k];
						LocalizeControl(frm, components, ht);
						if(miscObjects != null)
							foreach(object obj in miscObjects)
								LocalizeMiscObject(obj, ht);

					}
					type = type.BaseType;
					if(! (typeof(Control)).IsAssignableFrom(type)) break;
					k = type.FullName.Replace(type.Namespace+".", string.Empty);
				}
			}
		}

		internal static void LocalizeInheritedForm(Control frm, System.ComponentModel.IContainer components)
		{
			LocalizeInheritedForm(frm, components, (object[])null);
		}


		internal static void LocalizeControl(Control ctl, System.ComponentModel.IContainer components, Hashtable ht)
		{
			// Text is replaced first because the LinkLabel step below parses the already
			// translated text. The same table and container are passed to every child control.
			string k = Lookup(ctl.Text, ht);
			if(k != null) ctl.Text = k;

			if (ctl.ContextMenu != null) 
			{
				LocalizeContextMenuItems(ctl.ContextMenu.MenuItems, ht);
			}

			// A UserControl with no container has its ToolTip instances found by reflection over
			// its private instance fields of exactly type ToolTip. These are gathered into a new
			// container, which is also handed down to child controls.
			if(ctl is UserControl && components == null)
			{
				FieldInfo[] fis = ctl.GetType().GetFields(BindingFlags.NonPublic|BindingFlags.Instance);
				foreach(FieldInfo fi in fis)
				{
					if(fi.FieldType == typeof(ToolTip))
					{
						ToolTip ttt = (fi.GetValue(ctl) as ToolTip);
						if(components == null) components = new System.ComponentModel.Container();
						components.Add(ttt);
					}
				}
			}
			if(components != null)
			{
				foreach(System.ComponentModel.IComponent comp in components.Components)
				{
					ToolTip ttt = comp as ToolTip;
					if(ttt != null)
					{
						string tttStr = ttt.GetToolTip(ctl);
						tttStr = Lookup(tttStr, ht);
						if(tttStr != null) ttt.SetToolTip(ctl, tttStr);
					}
				}
			}

			// Angle brackets mark the link. For "Click <here> now", iLeft is 6 and iRight is 11.
			// The brackets are stripped to give "Click here now", and the link covers 4 characters
			// from 6, the word "here". Without a bracket pair the whole text is the link.
			if(ctl is LinkLabel)
			{
				string str = ctl.Text;
				LinkLabel lnk = null;
				if(ctl is LinkLabel) lnk = (LinkLabel)ctl;
				int iLeft = str.IndexOf('<');
				int iRight = str.IndexOf('>');
				if(iLeft>-1 && iRight>-1 && iRight>iLeft)
				{
					str = str.Replace("<","");
					str = str.Replace(">","");
					lnk.Text = str;
					lnk.LinkArea = new LinkArea(iLeft, iRight-iLeft-1);
				}
				else
				{
					lnk.LinkArea = new LinkArea(0, str.Length);
				}
			}

			if(ctl is ToolBar)
			{
				foreach(ToolBarButton tbb in ((ToolBar)(ctl)).Buttons)
				{
					k = Lookup(tbb.Text, ht);
					if(k != null) tbb.Text = k;
					k = Lookup(tbb.ToolTipText, ht);
					if(k != null) tbb.ToolTipText = k;

					if(tbb.DropDownMenu!=null && tbb.DropDownMenu.MenuItems != null)
					{
						LocalizeContextMenuItems(tbb.DropDownMenu.MenuItems, ht);
					}
				}
			}

			if(ctl is ToolStrip) LocalizeToolStripItems( ((ToolStrip)(ctl)).Items, ht );

			if(ctl is StatusStrip) LocalizeToolStripItems( ((StatusStrip)(ctl)).Items, ht );

			if(ctl is TabPage)
			{
				TabPage tp = (TabPage)ctl;
				k = Lookup(tp.ToolTipText, ht);
				if(k != null) tp.ToolTipText = k;
 
			}

			Form frm = ctl as Form;
			if(frm != null && frm.Menu != null)
			{
				LocalizeContextMenuItems(frm.Menu.MenuItems, ht);
			}
 
			DataGrid dtg = ctl as DataGrid;
			if(dtg != null)
			{
				LocalizeDataGridTableStyles(dtg.TableStyles, ht);
			}

			foreach(Control c in ctl.Controls)
			{
				LocalizeControl(c, components, ht);
			}

		}

		internal static void LocalizeContextMenuItems(Menu.MenuItemCollection items, Hashtable ht)
		{
			foreach (MenuItem item in items) 
			{
				string k = Lookup(item.Text, ht);
				if(k != null) item.Text = k;

				if (item.MenuItems != null) 
				{
					LocalizeContextMenuItems(item.MenuItems, ht);
				}
			}
		}

		/// <summary>
		/// The IList test comes last because a ListView column header collection is also an IList
		/// and must reach its own method first.
		/// </summary>
		private static void LocalizeMiscObject(object obj, Hashtable ht)
		{
			if(obj is ContextMenu) LocalizeContextMenuItems(((ContextMenu)obj).MenuItems, ht);
			else if(obj is ListView.ColumnHeaderCollection) LocalizeListViewColumnHeaders((ListView.ColumnHeaderCollection)obj, ht);
			else if(obj is FileDialog) LocalizeFileDialog((FileDialog)obj, ht);
			else if(obj is IList) LocalizeStringIList((IList)obj, ht);
		}

		private static void LocalizeListViewColumnHeaders(ListView.ColumnHeaderCollection headers, Hashtable ht)
		{
			if(headers != null)
			{
				foreach(ColumnHeader col in headers)
				{
					string k = Lookup(col.Text, ht);
					if(k != null) col.Text = k;
				}
			}
		}

		private static void LocalizeFileDialog(FileDialog dialog, Hashtable ht)
		{
			if(dialog != null)
			{
				string k = Lookup(dialog.Title, ht);
				if(k != null) dialog.Title = k;
				k = Lookup(dialog.Filter, ht);
				if(k != null) dialog.Filter = k;
			}
		}

		private static void LocalizeDataGridTableStyles(GridTableStylesCollection styles, Hashtable ht)
		{
			if(styles != null)
			{
				foreach(DataGridTableStyle tableStyle in styles)
				{
					LocalizeDataGridColumnStyles(tableStyle.GridColumnStyles, ht);
				}
			}
		}
 
		private static void LocalizeDataGridColumnStyles(GridColumnStylesCollection styles, Hashtable ht)
		{
			if(styles != null)
			{
				foreach(DataGridColumnStyle columnStyle in styles)
				{
					string k = Lookup(columnStyle.HeaderText, ht);
					if(k != null) columnStyle.HeaderText = k;
				}
			}
		}
 
		private static void LocalizeToolStripItems(ToolStripItemCollection tsic, Hashtable ht)
		{
			if(tsic != null)
			{
				foreach(ToolStripItem tsi in tsic)
				{
					string k = Lookup(tsi.Text, ht);
					if(k != null) tsi.Text = k;
					k = Lookup(tsi.ToolTipText, ht);
					if(k != null) tsi.ToolTipText = k;

					if(tsi is ToolStripDropDownItem) LocalizeToolStripItems(((ToolStripDropDownItem)(tsi)).DropDownItems, ht);
                    else if (tsi is ToolStripComboBox)
                        LocalizeStringIList(((ToolStripComboBox)tsi).Items, ht);
                }
			}
		}

		/// <summary>
		/// Returns null for a null or empty key as well as for a missing entry. Every caller
		/// assigns only a non-null result, so either case leaves the property unchanged.
		/// </summary>
		internal static string Lookup(string key, Hashtable ht)
		{
			if (String.IsNullOrEmpty(key))
			{
				return null;
			}

			return (string)ht[key];
		}

		/// <summary>
		/// Only string items are translated, in place by index. Non-string items and read-only
		/// lists are left as they are.
		/// </summary>
		private static void LocalizeStringIList(IList list, Hashtable ht)
		{
			if(list != null && !list.IsReadOnly)
			{
				for(int i=0; i<list.Count; i++)
				{
					string str = list[i] as string;
					if(str != null)
					{
						str = Lookup(str, ht);
						if(str != null) list[i] = str;
					}
				}
			}
		}
	}	
}
