/*
 * Translates designer strings and Windows Forms interfaces through four static lookup tables keyed
 * by English text. StringTables.InitTables fills all four together on the first call to any
 * lookup, and they are kept for the rest of the process. GetStringDescription and
 * GetStringCategory return null on a miss so the attribute classes can fall back to their own
 * text, while GetString returns the key itself. The form methods take a per-form table by name and
 * walk controls, menus, tool strips, tooltips and extra objects. Each text that Lookup finds in
 * that table is replaced, and the others are left unchanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace C1.Util.Localization
{
    /// <summary>
    /// This class supports the localization of VelteNor design-time 
    /// interface strings.  This feature is available only for Forms Edition Studio products.
    /// </summary>
    /// <remarks>
    /// To localize a VelteNor assembly, simply compile your language-specific 
    /// file into your project.  The compiled file will automatically replace the
    /// English strings compiled into the original VelteNor assembly.
    /// 
    /// To avoid locking the VelteNor .dll while Visual Studio is running, please
    /// compile your localization files as a sattelite assembly.  Instructions are
    /// included with the language source files.
    /// 
    /// Note that the design-time localization depends on the culture specified
    /// in the Visual Studio environment's options, not the localization setup
    /// of the developer's computer.
    /// </remarks>
    internal class C1Localizer
    {
        /// <summary>
        /// Description translations, keyed by the key given to C1DescriptionAttribute; null until
        /// InitTables runs.
        /// </summary>
        private static Hashtable _htDesc;
        /// <summary>
        /// Category translations, keyed by the English category name.
        /// </summary>
        private static Hashtable _htCat;
        /// <summary>
        /// Translations served by GetString, keyed by the English text.
        /// </summary>
        private static Hashtable _htGetStr;
        /// <summary>
        /// Maps a form or type name to a Hashtable of that form's English-to-translated texts; the
        /// form methods cast each value to Hashtable.
        /// </summary>
        private static Hashtable _htForms;

        private static void InitTables()
        {
            // The culture is read only here. The tables are never reset, so a later change of
            // CurrentCulture does not change any result.
            CultureInfo ci = CultureInfo.CurrentCulture;
            _htDesc = new Hashtable();
            _htCat = new Hashtable();
            _htGetStr = new Hashtable();
            _htForms = new Hashtable();
            StringTables.InitTables(_htDesc, _htCat, _htGetStr, _htForms, ci.Name);
        }

        internal static string GetStringDescription(string key)
        {
            // All four tables are created together, so checking only the table in use is enough to
            // trigger initialization. A missing key yields null from the Hashtable indexer.
            if (_htDesc == null) InitTables();
            return (string)_htDesc[key];
        }

        internal static string GetStringCategory(string key)
        {
            if (_htCat == null) InitTables();
            return (string)_htCat[key];
        }

        internal static string GetString(string key)
        {
            if (_htGetStr == null) InitTables();
            string value = (string)_htGetStr[key];
            // Unlike the other lookups, a miss returns the key, so an untranslated string shows
            // its English text.
            if (value == null) return key;

            return value;
        }

        internal static void LocalizeForm(Control frm, IContainer components)
        {
            if (_htForms == null) InitTables();
            // A form whose Name has no entry in the forms table is left unchanged.
            if (_htForms != null && _htForms.Contains(frm.Name))
            {
                Hashtable ht = (Hashtable)_htForms[frm.Name];
                LocalizeControl(frm, components, ht);
            }
        }

        /// <summary>
        /// Applies every table found along the inheritance chain. The first is named after the
        /// instance's Name, then one per base type down to Control, so texts set in a base form and
        /// in the derived form are each translated. Each object in miscObjects is passed to
        /// LocalizeMiscObject with every matching table.
        /// </summary>
        internal static void LocalizeInheritedForm(Control frm, IContainer components, object[] miscObjects)
        {
            if (_htForms == null) InitTables();
            if (_htForms != null)
            {
                // loop through inheritance until we hit a System.Windows.Control
                Type ctlType = frm.GetType();
                string name = frm.Name;
                while (true)
                {
                    if (_htForms.Contains(name))
                    {
                        Hashtable ht = (Hashtable)_htForms[name];
                        LocalizeControl(frm, components, ht);
                        if (miscObjects != null)
                        {
                            foreach (object obj in miscObjects)
                            {
                                LocalizeMiscObject(obj, ht);
                            }
                        }
                    }
                    ctlType = ctlType.BaseType;
                    // The walk ends once the base type is not a Control, so Control is the last
                    // type looked up.
                    if (!typeof(Control).IsAssignableFrom(ctlType))
                    {
                        break;
                    }
                    // Base types are keyed by type name without namespace; for example,
                    // A.B.BaseForm is looked up as BaseForm.
                    name = ctlType.FullName.Replace(ctlType.Namespace + ".", string.Empty);
                }
            }
        }

        internal static void LocalizeInheritedForm(Control frm, IContainer components)
        {
            LocalizeInheritedForm(frm, components, null);
        }

        /// <summary>
        /// Translates the control's own text, then the parts of the kinds it recognises, and
        /// finally recurses into child controls with the same table and container, so one call
        /// covers the whole tree.
        /// </summary>
        internal static void LocalizeControl(Control ctl, IContainer components, Hashtable ht)
        {
            string getValue = Lookup(ctl.Text, ht);
            if (getValue != null) ctl.Text = getValue;
            if (ctl.ContextMenu != null) LocalizeContextMenuItems(ctl.ContextMenu.MenuItems, ht);
            // With no container given, a UserControl's ToolTip fields are gathered by reflection
            // into a new Container so that the tooltip step can translate them. That container is
            // also passed on to the child controls.
            if (ctl is UserControl && components == null)
            {
                // find ToolTip component in UserControl (it's not included in the components from InitializeComponent method)
                foreach (FieldInfo fld in ctl.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    if (fld.FieldType == typeof(ToolTip))
                    {
                        ToolTip tt = fld.GetValue(ctl) as ToolTip;
                        if (components == null) components = new Container();
                        components.Add(tt);
                    }
                }
            }
            // Each ToolTip is asked for the text it shows for this control, and that text is
            // replaced when the table has it.
            if (components != null)
                foreach (IComponent comp in components.Components)
                {
                    ToolTip tt = comp as ToolTip;
                    if (tt != null)
                    {
                        getValue = tt.GetToolTip(ctl);
                        getValue = Lookup(getValue, ht);
                        if (getValue != null)
                            tt.SetToolTip(ctl, getValue);
                    }
                }
            // The text read here is the already translated one, so a translation can carry its own
            // link markup. For "Click <here> for details", '<' is at 6 and '>' is at 11; removing
            // the brackets gives "Click here for details" and LinkArea(6, 4), which covers "here".
            if (ctl is LinkLabel)
            {
                // handle link labels in a special way - get the link data and put it to the LinkLabel object
                // the part of string between the first '<' and the first '>' becomes the link, e.g. "Click <here> for details"
                getValue = ctl.Text;
                LinkLabel ll = null;
                if (ctl is LinkLabel)
                    ll = (LinkLabel)ctl;
                int lsn = getValue.IndexOf('<');
                int len = getValue.IndexOf('>');
                if (lsn > -1 && len > -1 && len > lsn)
                {
                    getValue = getValue.Replace("<", "");
                    getValue = getValue.Replace(">", "");
                    ll.Text = getValue;
                    ll.LinkArea = new LinkArea(lsn, (len - lsn - 1));
                }
                else
                {
                    // if no link label settings found, generate Link Area for whole text
                    ll.LinkArea = new LinkArea(0, getValue.Length);
                }
            }
            // Toolbar buttons are not child controls, so their text, tooltip and drop-down menu
            // are translated here rather than by the recursion.
            if (ctl is ToolBar)
            {
                foreach (ToolBarButton btn in ((ToolBar)ctl).Buttons)
                {
                    getValue = Lookup(btn.Text, ht);
                    if (getValue != null) btn.Text = getValue;
                    getValue = Lookup(btn.ToolTipText, ht);
                    if (getValue != null) btn.ToolTipText = getValue;
                    if (btn.DropDownMenu != null && btn.DropDownMenu.MenuItems != null) LocalizeContextMenuItems(btn.DropDownMenu.MenuItems, ht);
                }
            }
            if (ctl is ToolStrip)
            {
                LocalizeToolStripItems(((ToolStrip)ctl).Items, ht);
            }
            if (ctl is StatusStrip)
            {
                LocalizeToolStripItems(((StatusStrip)ctl).Items, ht);
            }
            if (ctl is TabPage)
            {
                TabPage tbpg = (TabPage)ctl;
                getValue = Lookup(tbpg.ToolTipText, ht);
                if (getValue != null) tbpg.ToolTipText = getValue;
            }
            // A form's main menu is walked recursively, like the context menus.
            Form frm = ctl as Form;
            if ((frm != null) && (frm.Menu != null))
            {
                LocalizeContextMenuItems(frm.Menu.MenuItems, ht);
            }
            // For a DataGrid, only the column header texts of each table style are translated.
            DataGrid dg = ctl as DataGrid;
            if (dg != null)
            {
                LocalizeDataGridTableStyles(dg.TableStyles, ht);
            }
            //
            // recurse if applicable
            //
            foreach (Control child in ctl.Controls)
            {
                LocalizeControl(child, components, ht);
            }
        }

        /// <summary>
        /// Translates each item and then its submenu, depth first, using one table for every level.
        /// </summary>
        internal static void LocalizeContextMenuItems(Menu.MenuItemCollection items, Hashtable ht)
        {
            foreach (MenuItem mi in items)
            {
                string getValue = Lookup(mi.Text, ht);
                if (getValue != null) mi.Text = getValue;
                //
                // recurse if applicable
                //
                if (mi.MenuItems != null)
                {
                    LocalizeContextMenuItems(mi.MenuItems, ht);
                }
            }
        }

        /// <summary>
        /// The type checks run in order and the first match wins, so an IList that is also one of
        /// the earlier types is handled as that type. Objects of any other type are ignored.
        /// </summary>
        private static void LocalizeMiscObject(object obj, Hashtable ht)
        {
            if (obj is ContextMenu)
            {
                LocalizeContextMenuItems(((ContextMenu)obj).MenuItems, ht);
            }
            else if (obj is ListView.ColumnHeaderCollection)
            {
                LocalizeListViewColumnHeaders((ListView.ColumnHeaderCollection)obj, ht);
            }
            else if (obj is FileDialog)
            {
                LocalizeFileDialog((FileDialog)obj, ht);
            }
            else if (obj is IList)
            {
                LocalizeStringIList((IList)obj, ht);
            }
        }

        private static void LocalizeListViewColumnHeaders(ListView.ColumnHeaderCollection headers, Hashtable ht)
        {
            if (headers != null)
                foreach (ColumnHeader header in headers)
                {
                    string getValue = Lookup(header.Text, ht);
                    if (getValue != null) header.Text = getValue;
                }
        }

        /// <summary>
        /// The title and the whole Filter string are each looked up as a single key, so a
        /// translated filter must keep the description|pattern form that FileDialog requires.
        /// </summary>
        private static void LocalizeFileDialog(FileDialog dialog, Hashtable ht)
        {
            if (dialog != null)
            {
                string getValue = Lookup(dialog.Title, ht);
                if (getValue != null) dialog.Title = getValue;
                getValue = Lookup(dialog.Filter, ht);
                if (getValue != null) dialog.Filter = getValue;
            }
        }

        private static void LocalizeDataGridTableStyles(GridTableStylesCollection styles, Hashtable ht)
        {
            if (styles != null)
                foreach (DataGridTableStyle style in styles)
                    LocalizeDataGridColumnStyles(style.GridColumnStyles, ht);
        }

        private static void LocalizeDataGridColumnStyles(GridColumnStylesCollection styles, Hashtable ht)
        {
            if (styles != null)
                foreach (DataGridColumnStyle style in styles)
                {
                    string getValue = Lookup(style.HeaderText, ht);
                    if (getValue != null) style.HeaderText = getValue;
                }
        }

        /// <summary>
        /// Translates each item's text and tooltip, then descends into drop-down items and into the
        /// string items of combo boxes.
        /// </summary>
        private static void LocalizeToolStripItems(ToolStripItemCollection tsic, Hashtable ht)
        {
            if (tsic != null)
            {
                foreach (ToolStripItem tsi in tsic)
                {
                    string getValue = Lookup(tsi.Text, ht);
                    if (getValue != null) tsi.Text = getValue;
                    getValue = Lookup(tsi.ToolTipText, ht);
                    if (getValue != null) tsi.ToolTipText = getValue;
                    if (tsi is ToolStripDropDownItem)
                    {
                        LocalizeToolStripItems(((ToolStripDropDownItem)tsi).DropDownItems, ht);
                    }
                    else if (tsi is ToolStripComboBox)
                    {
                        LocalizeStringIList(((ToolStripComboBox)tsi).Items, ht);
                    }
                }
            }
        }

        /// <summary>
        /// A null or empty text returns null, so empty captions are never changed, and a missing
        /// key also gives null; callers assign only non-null results. The value is cast to string,
        /// so the tables must hold strings.
        /// </summary>
        internal static string Lookup(string key, Hashtable ht)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            return (string)ht[key];
        }

        /// <summary>
        /// Replaces string entries in place by index and skips non-string entries. Read-only lists
        /// are left untouched because assigning to them would throw.
        /// </summary>
        private static void LocalizeStringIList(IList list, Hashtable ht)
        {
            if (list != null && !list.IsReadOnly)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    string s = list[i] as string;
                    if (s != null)
                    {
                        s = Lookup(s, ht);
                        if (s != null)
                        {
                            list[i] = s;
                        }
                    }
                }
            }
        }

    }

}
