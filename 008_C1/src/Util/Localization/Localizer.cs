/*
 * Looks up localized text for the current culture and rewrites Windows Forms controls in place
 * with it. The four static tables start null and are created together on the first call to any
 * lookup or localize method, then filled by StringTableLoader.LoadTables using
 * CultureInfo.CurrentCulture.Name as it is at that moment. GetDescription, GetCategory and
 * Translate read flat string tables. The control methods pick a per-class Hashtable from the class
 * table and pass it down through ApplyControlTranslations, which walks the control tree, menus,
 * tooltips, tool strips and other text holders. Every replacement goes through LookupTranslation,
 * so text without an entry is left as it was.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using System.Reflection;

namespace C1.Util.Localization
{
    internal class Localizer
    {
        /// <summary>
        /// Description strings keyed by type name, a dot, then member name; read by GetDescription.
        /// </summary>
        static Hashtable _nameTable;
        /// <summary>
        /// Category names mapped to localized names; read by GetCategory.
        /// </summary>
        static Hashtable _customAttributeTable;
        /// <summary>
        /// General strings read by Translate, which falls back to the key itself on a miss.
        /// </summary>
        static Hashtable _toolTipTable;
        /// <summary>
        /// Maps a control Name, or a base type name without its namespace, to a nested Hashtable
        /// from source text to translated text.
        /// </summary>
        static Hashtable _classTable;

        /// <summary>
        /// All four tables are assigned before loading, so every accessor's null check passes
        /// afterwards. This holds even when the loader adds nothing, as for an English culture, or
        /// throws partway through. Loading is therefore never retried.
        /// </summary>
        static void Initialize()
        {
            System.Globalization.CultureInfo currentCulture =
                System.Globalization.CultureInfo.CurrentCulture;

            _nameTable = new Hashtable();
            _customAttributeTable = new Hashtable();
            _toolTipTable = new Hashtable();
            _classTable = new Hashtable();

            C1.Util.Localization.StringTableLoader.LoadTables(_nameTable, _customAttributeTable, _toolTipTable, _classTable, currentCulture.Name);
        }
        /// <summary>
        /// Returns null when the key has no entry, which covers every key under cultures the loader
        /// does not fill.
        /// </summary>
        internal static string GetDescription(string fieldName)
        {
            if (_nameTable == null) Initialize();

            return (string)_nameTable[fieldName];
        }

        internal static string GetCategory(string fieldName)
        {
            if (_customAttributeTable == null) Initialize();

            return (string)_customAttributeTable[fieldName];
        }

        // other
        internal static string Translate(string key)
        {
            // Unlike the other getters, a miss returns the key itself, so a non-null key always
            // yields displayable text.
            if (_toolTipTable == null) Initialize();

            string retVal = (string)_toolTipTable[key];
            if (retVal == null) return key;
            else return retVal;
        }

        /// <summary>
        /// Search and localize attributes.
        /// </summary>
        internal static void LocalizeNamedControl(Control owner, IContainer components)
        {
            // Only the control's own Name is tried here; LocalizeControlHierarchy also tries the
            // names of its base types.
            if (_classTable == null) Initialize();

            if (_classTable != null && _classTable.Contains(owner.Name))
            {
                Hashtable hashtable = (Hashtable)_classTable[owner.Name];
                ApplyControlTranslations(owner, components, hashtable);
            }
        }

        /// <summary>
        /// Tries the owner's Name first and then each base type that is still a Control, applying
        /// every matching table in turn. Each match re-walks the whole subtree, and later matches
        /// see text that earlier ones already replaced.
        /// </summary>
        internal static void LocalizeControlHierarchy(Control owner, IContainer components, object[] tables)
        {
            if (_classTable == null) Initialize();

            if (_classTable != null)
            {
                Type type = owner.GetType();
                string text = owner.Name;
                // Example: a control named "mainForm" of a class derived from Form is tried as
                // "mainForm", then "Form", "ContainerControl", "ScrollableControl" and "Control".
                // The loop stops at Component. The owner's own runtime type name is never tried.
                while (true)
                {
                    if (_classTable.Contains(text))
                    {
                        Hashtable hashtable2 = (Hashtable)_classTable[text];
                        ApplyControlTranslations(owner, components, hashtable2);
                        // Extra objects outside the control tree, such as context menus, column
                        // header collections, file dialogs or string lists, are translated with
                        // the same table.
                        if (tables != null)
                        {
                            foreach (object p in tables)
                            {
                                GetTextFromControl(p, hashtable2);
                            }
                        }
                    }
                    type = type.BaseType;
                    if (!typeof(Control).IsAssignableFrom(type))
                    {
                        break;
                    }
                    // Strips only the namespace prefix; a nested type keeps its "Outer+Inner" form
                    // from FullName.
                    text = type.FullName.Replace(type.Namespace + ".", string.Empty);
                }
            }
        }

        internal static void LocalizeControl(Control owner, IContainer components)
        {
            LocalizeControlHierarchy(owner, components, null);
        }

        /// <summary>
        /// Replace control representation for each culture.
        /// </summary>
        internal static void ApplyControlTranslations(Control owner, IContainer components, Hashtable localizeTable)
        {
            // LocalizeString
            string tmpStr = LookupTranslation(owner.Text, localizeTable);
            // LookupTranslation returns null for empty text or a missing entry, so Text is only
            // overwritten on a hit. The same guard protects every assignment below.
            if (tmpStr != null) owner.Text = tmpStr;
            if (owner.ContextMenu != null)
            {
                TranslateMenuItems(owner.ContextMenu.MenuItems, localizeTable);
            }

            // A UserControl given no components has its ToolTips gathered from non-public instance
            // fields whose declared type is exactly ToolTip on its runtime type. Those ToolTips
            // are collected into a new Container.
            if (owner is UserControl && components == null)
            {
                FieldInfo[] fields = owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (FieldInfo field in fields)
                {
                    if (field.FieldType == typeof(ToolTip))
                    {
                        ToolTip toolTip = field.GetValue(owner) as ToolTip;

                        // The reassigned components is also what the recursion at the end passes
                        // to child controls. Their tooltips are therefore looked up through the
                        // same ToolTip objects.
                        if (components == null) components = new Container();
                        components.Add(toolTip);
                    }
                }
            }
            
            if (components != null)
            {
                foreach (IComponent c in components.Components)
                {
                    ToolTip toolTip = c as ToolTip;

					if (toolTip != null)
                    {
                        // The current tooltip text for this control is used as the lookup key.
                        tmpStr = toolTip.GetToolTip(owner);
                        tmpStr = LookupTranslation(tmpStr, localizeTable);
                        if (tmpStr != null) toolTip.SetToolTip(owner, tmpStr);
                    }
                }
            }

            if (owner is LinkLabel)
            {
                tmpStr = owner.Text;
                LinkLabel linkLabel = null;
                if (owner is LinkLabel)
                {
                    linkLabel = (LinkLabel)owner;
                }
                // Runs on the already translated text. Example: "Click <here> now" has '<' at 6
                // and '>' at 11. It becomes "Click here now" with LinkArea(6, 4) covering "here".
                // Every bracket is removed, but only the first pair sets the area.
                int startIdx = tmpStr.IndexOf('<');
                int endIdx = tmpStr.IndexOf('>');
                if (startIdx > (-1) && endIdx > (-1) && endIdx > startIdx)
                {
                    tmpStr = tmpStr.Replace("<", "");
                    tmpStr = tmpStr.Replace(">", "");
                    linkLabel.Text = tmpStr;
                    linkLabel.LinkArea = new LinkArea(startIdx, endIdx - startIdx - 1);
                }
                else
                {
                    // Without a bracket pair the whole text becomes the link, replacing any
                    // LinkArea set earlier.
                    linkLabel.LinkArea = new LinkArea(0, tmpStr.Length);
                }
            }

            if (owner is ToolBar)
            {
                foreach (ToolBarButton tb in ((ToolBar)owner).Buttons)
                {
                    tmpStr = LookupTranslation(tb.Text, localizeTable);
                    if (tmpStr != null) tb.Text = tmpStr;
                    tmpStr = LookupTranslation(tb.ToolTipText, localizeTable);
                    if (tmpStr != null) tb.ToolTipText = tmpStr;
                    if (tb.DropDownMenu != null && tb.DropDownMenu.MenuItems != null)
                    {
                        TranslateMenuItems(tb.DropDownMenu.MenuItems, localizeTable);
                    }
                }
            }

            if (owner is ToolStrip)
            {
                GetTextFromControl(((ToolStrip)owner).Items, localizeTable);
            }

            // StatusStrip is also a ToolStrip, so its items go through lookup a second time, now
            // keyed by any text already replaced.
            if (owner is StatusStrip)
            {
                GetTextFromControl(((StatusStrip)owner).Items, localizeTable);
            }

            if (owner is TabPage)
            {
                TabPage tabPage = (TabPage)owner;
                tmpStr = LookupTranslation(tabPage.ToolTipText, localizeTable);
                if (tmpStr != null) tabPage.ToolTipText = tmpStr;
            }

            Form form = owner as Form;
            if (form != null && form.Menu != null)
            {
                TranslateMenuItems(form.Menu.MenuItems, localizeTable);
            }

            DataGrid grid = owner as DataGrid;
            if (grid != null)
            {
                GetTextFromControl(grid.TableStyles, localizeTable);
            }
            // Children get the same table and components, so translation reaches every nested
            // control.
            foreach (Control c in owner.Controls)
            {
                ApplyControlTranslations(c, components, localizeTable);
            }
        }

        /// <summary>
        /// Recurses into submenus so nested items at any depth are translated.
        /// </summary>
        internal static void TranslateMenuItems(Menu.MenuItemCollection mi, Hashtable localizeTable)
        {
            string tmpStr;
            foreach (MenuItem item in mi)
            {
                tmpStr = LookupTranslation(item.Text, localizeTable);
                if (tmpStr != null) item.Text = tmpStr;
                if (item.MenuItems != null) TranslateMenuItems(item.MenuItems, localizeTable);
            }
        }
        /// <summary>
        /// Dispatches by runtime type to the typed overloads; anything not matched is ignored. The
        /// order matters because a more specific collection may also implement IList.
        /// </summary>
        private static void GetTextFromControl(object o, Hashtable localizeTable)
        {
            if (o is ContextMenu)
            {
                TranslateMenuItems(((ContextMenu)o).MenuItems, localizeTable);
                return;
            }
            if (o is ListView.ColumnHeaderCollection)
            {
                GetTextFromControl((ListView.ColumnHeaderCollection)o, localizeTable);
                return;
            }
            if (o is FileDialog)
            {
                GetTextFromControl((FileDialog)o, localizeTable);
                return;
            }
            if (o is IList)
            {
                GetTextFromControl((IList)o, localizeTable);
                return;
            }
        }

        private static void GetTextFromControl(ListView.ColumnHeaderCollection o, Hashtable localizeTable)
        {
            if (o != null)
            {
                string tmpStr;
                foreach (ColumnHeader c in o)
                {
                    tmpStr = LookupTranslation(c.Text, localizeTable);
                    if (tmpStr != null) c.Text = tmpStr;
                }
            }
        }

        private static void GetTextFromControl(FileDialog o, Hashtable localizeTable)
        {
            if (o != null)
            {
                string tmpStr = LookupTranslation(o.Title, localizeTable);
                if (tmpStr != null) o.Title = tmpStr;
                tmpStr = LookupTranslation(o.Filter, localizeTable);
                if (tmpStr != null) o.Filter = tmpStr;
            }
        }

        private static void GetTextFromControl(GridTableStylesCollection o, Hashtable localizeTable)
        {
            if (o != null)
            {
                foreach (DataGridTableStyle tableStyle in o)
                {
                    GetTextFromControl(tableStyle.GridColumnStyles, localizeTable);
                }
            }
        }

        private static void GetTextFromControl(GridColumnStylesCollection o, Hashtable localizeTable)
        {
            if (o != null)
            {
                string tmpStr;
                foreach (DataGridColumnStyle column in o)
                {
                    tmpStr = LookupTranslation(column.HeaderText, localizeTable);
                    if (tmpStr != null) column.HeaderText = tmpStr;
                }
            }
        }

        /// <summary>
        /// Each item's Text and ToolTipText are looked up separately. Drop-down items recurse into
        /// their children, and combo box items go through the IList overload.
        /// </summary>
        private static void GetTextFromControl(ToolStripItemCollection o, Hashtable localizeTable)
        {
            if (o != null)
            {
                string tmpStr;
                foreach (ToolStripItem item in o)
                {
                    tmpStr = LookupTranslation(item.Text, localizeTable);
                    if (tmpStr != null) item.Text = tmpStr;

                    tmpStr = LookupTranslation(item.ToolTipText, localizeTable);
                    if (tmpStr != null) item.ToolTipText = tmpStr;

                    if (item is ToolStripDropDownItem)
                    {
                        GetTextFromControl(((ToolStripDropDownItem)item).DropDownItems, localizeTable);
                    }
                    else if (item is ToolStripComboBox)
                    {
                        GetTextFromControl((IList)((ToolStripComboBox)item).Items, localizeTable);
                    }
                }
            }
        }

        /// <summary>
        /// The Hashtable indexer throws on a null key, so null and empty text return null without a
        /// lookup.
        /// </summary>
        internal static string LookupTranslation(string text, Hashtable table)
        {
            if (!string.IsNullOrEmpty(text))
            {
                return (string)table[text];
            }
            return null;
        }

        private static void GetTextFromControl(IList o, Hashtable localizeTable)
        {
            // Read-only lists are skipped. Only elements that are strings are replaced, each by
            // index, so the list keeps its order and count.
            if (o != null && !o.IsReadOnly)
            {
                for (int i = 0; i < o.Count; i++)
                {
                    string str = o[i] as string;
                    if (str != null)
                    {
                        str = LookupTranslation(str, localizeTable);
                        if (str != null)
                        {
                            o[i] = str;
                        }
                    }
                }
            }
        }
    }
}
