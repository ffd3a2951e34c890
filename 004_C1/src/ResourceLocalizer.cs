/*
 * Serves localized text from four tables: descriptions, categories, plain strings, and per-control
 * translation maps. ResourceStrings.InitTables fills them for the current culture on the first
 * lookup of any kind. A control is localized by finding maps keyed by its name or its base type
 * names. Each map then rewrites the text of the control, its child controls, menus, tooltips,
 * toolbar and tool strip items, tab tooltips, grid headers and any extra objects passed in. Each
 * current text is the lookup key, and text without an entry is left as it is.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

internal class ResourceLocalizer
{
    /// <summary>
    /// These four are only ever assigned together in LoadCurrentCulture, so after the first load a
    /// later culture change is not reflected.
    /// </summary>
    static Hashtable descriptions;
    static Hashtable categories;
    static Hashtable strings;
    static Hashtable controls;

    private static void LoadCurrentCulture()
    {
        CultureInfo uiCulture = CultureInfo.CurrentCulture;
        descriptions = new Hashtable();
        categories = new Hashtable();
        strings = new Hashtable();
        controls = new Hashtable();
        ResourceStrings.InitTables(descriptions, categories, strings, controls, uiCulture.Name);
    }

    /// <summary>
    /// Returns null for a missing key, which lets the attributes fall back to their own text.
    /// </summary>
    internal static string GetDescription(string resKey)
    {
        if (descriptions == null)
            LoadCurrentCulture();

        return (string)descriptions[resKey];
    }
    internal static string GetCategory(string resKey)
    {
        if (categories == null)
            LoadCurrentCulture();

        return (string)categories[resKey];
    }
    internal static string GetLocalizedText(string resKey)
    {
        if (strings == null)
            LoadCurrentCulture();

        // A missing key returns the key itself, so "Cancel" with no entry stays "Cancel".
        string value = (string)strings[resKey];
        if (value == null)
            return resKey;

        return value;
    }

    /// <summary>
    /// Uses only the map keyed by the control's Name. There is no base-type walk and no extra
    /// items.
    /// </summary>
    internal static void LocalizeNamedControl(Control control, IContainer components)
    {
        if (controls == null)
            LoadCurrentCulture();

        if (controls != null)
        {
            if (controls.Contains(control.Name))
            {
                Hashtable ht = (Hashtable)controls[control.Name];
                LocalizeControlItems(control, components, ht);
            }
        }
    }
    /// <summary>
    /// The first key is the control's Name, then each base type's name without its namespace. The
    /// control's own type name is never used. A SettingsForm named "settings" tries "settings",
    /// "Form", "ContainerControl", "ScrollableControl" and "Control", then stops at Component.
    /// Every matching map is applied in turn, and a later map looks up texts already replaced by an
    /// earlier one.
    /// </summary>
    internal static void LocalizeControlTree(Control control, IContainer components, object[] items)
    {
        if (controls == null)
            LoadCurrentCulture();

        if (controls != null)
        {
            Type t = control.GetType();
            string typeName = control.Name;
            while (true)
            {
                if (controls.Contains(typeName))
                {
                    Hashtable ht = (Hashtable)controls[typeName];
                    LocalizeControlItems(control, components, ht);
                    if (items != null)
                    {
                        foreach (var item in items)
                            LocalizeObject(item, ht);
                    }
                }
                t = t.BaseType;
                if (!typeof(Control).IsAssignableFrom(t))
                    break;
                typeName = t.FullName.Replace(t.Namespace + ".", string.Empty);
            }
        }
    }

    internal static void LocalizeControl(Control control, IContainer components)
    {
        LocalizeControlTree(control, components, null);
    }
    /// <summary>
    /// Applies one map to the control and then recursively to its children, passing the same
    /// components container down.
    /// </summary>
    internal static void LocalizeControlItems(Control control, IContainer components, Hashtable ht)
    {
        string s = TranslateText(control.Text, ht);
        if (s != null)
            control.Text = s;

        if (control.ContextMenu != null)
            LocalizeMenuItems(control.ContextMenu.MenuItems, ht);

        // A UserControl with no container gets a new Container holding its private ToolTip fields,
        // so that their tooltip texts are translated too.
        if (control is UserControl && components == null)
        {
            foreach (FieldInfo fi in control.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (fi.FieldType == typeof(ToolTip))
                {
                    ToolTip toolTip = fi.GetValue(control) as ToolTip;
                    if (components == null)
                        components = new Container();
                    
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
                    s = toolTip.GetToolTip(control);
                    s = TranslateText(s, ht);
                    if (s != null)
                        toolTip.SetToolTip(control, s);
                }
            }
        }
        // Runs after the text was translated. A pair of angle brackets marks the link, and the
        // brackets are removed. "See <help> now" gives from = 4 and to = 9, text "See help now"
        // and LinkArea(4, 4), which covers "help". Without brackets the whole text is the link.
        if (control is LinkLabel)
        {
            s = control.Text;
            LinkLabel linkLabel = null;
            if (control is LinkLabel)
            {
                linkLabel = (LinkLabel)control;
            }
            int from = s.IndexOf('<');
            int to = s.IndexOf('>');
            if (from > -1 && to > -1 && to > from)
            {
                s = s.Replace("<", "");
                s = s.Replace(">", "");
                linkLabel.Text = s;
                linkLabel.LinkArea = new LinkArea(from, to - from - 1);
            }
            else
                linkLabel.LinkArea = new LinkArea(0, s.Length);
        }

        if (control is ToolBar)
        {
            foreach (ToolBarButton c in ((ToolBar)control).Buttons)
            {
                s = TranslateText(c.Text, ht);
                if (s != null)
                    c.Text = s;

                s = TranslateText(c.ToolTipText, ht);
                if (s != null)
                    c.ToolTipText = s;

                if (c.DropDownMenu != null && c.DropDownMenu.MenuItems != null)
                    LocalizeMenuItems(c.DropDownMenu.MenuItems, ht);
            }
        }
        if (control is ToolStrip)
        {
            LocalizeToolStripItems(((ToolStrip)control).Items, ht);
        }
        // StatusStrip derives from ToolStrip, so both branches run for it, and the second looks up
        // the already replaced texts.
        if (control is StatusStrip)
        {
            LocalizeToolStripItems(((StatusStrip)control).Items, ht);
        }

        if (control is TabPage)
        {
            TabPage tabPage = (TabPage)control;

            s = TranslateText(tabPage.ToolTipText, ht);
            if (s != null)
                tabPage.ToolTipText = s;
        }
        if (control is Form)
        {
            Form form = control as Form;
            if (form != null && form.Menu != null)
            {
                LocalizeMenuItems(form.Menu.MenuItems, ht);
            }
        }
        if (control is DataGrid)
        {
            DataGrid dg = control as DataGrid;
            if (dg != null)
            {
                LocalizeTableStyles(dg.TableStyles, ht);
            }
        }
        foreach (Control ctrl in control.Controls)
        {
            LocalizeControlItems(ctrl, components, ht);
        }
    }

    /// <summary>
    /// Recurses into submenus with the same map.
    /// </summary>
    internal static void LocalizeMenuItems(Menu.MenuItemCollection items, Hashtable ht)
    {
        foreach (MenuItem mi in items)
        {
            string s = TranslateText(mi.Text, ht);
            if (s != null)
                mi.Text = s;

            if (mi.MenuItems != null)
                LocalizeMenuItems(mi.MenuItems, ht);
        }
    }

    private static void LocalizeObject(object O, Hashtable ht)
    {
        // ColumnHeaderCollection also implements IList, so it is tested before the general list
        // branch. Objects of any other type are ignored.
        if (O is ContextMenu)
            LocalizeMenuItems(((ContextMenu)O).MenuItems, ht);
        else if (O is ListView.ColumnHeaderCollection)
            LocalizeColumns((ListView.ColumnHeaderCollection)O, ht);
        else if (O is FileDialog)
            LocalizeFileDialog((FileDialog)O, ht);
        else if (O is IList)
            LocalizeList((IList)O, ht);

    }
    private static void LocalizeColumns(ListView.ColumnHeaderCollection columns, Hashtable ht)
    {
        if (columns != null)
        {
            foreach (ColumnHeader ch in columns)
            {
                string s = TranslateText(ch.Text, ht);
                if (s != null)
                    ch.Text = s;
            }
        }
    }
    private static void LocalizeFileDialog(FileDialog dlg, Hashtable ht)
    {
        if (dlg != null)
        {
            string s = TranslateText(dlg.Title, ht);
            if (s != null)
                dlg.Title = s;

            s = TranslateText(dlg.Filter, ht);
            if (s != null)
                dlg.Filter = s;
        }
    }
    private static void LocalizeTableStyles(GridTableStylesCollection tableStyles, Hashtable ht)
    {
        if (tableStyles != null)
        {
            // Each table style's column headers are translated.
            foreach (DataGridTableStyle ts in tableStyles)
                LocalizeColumnStyles(ts.GridColumnStyles, ht);

        }
    }
    private static void LocalizeColumnStyles(GridColumnStylesCollection columnStyles, Hashtable ht)
    {
        if (columnStyles != null)
        {
            foreach (DataGridColumnStyle cs in columnStyles)
            {
                string s = TranslateText(cs.HeaderText, ht);
                if (s != null)
                    cs.HeaderText = s;
            }
        }
    }
    private static void LocalizeToolStripItems(ToolStripItemCollection items, Hashtable ht)
    {
        if (items != null)
        {
            foreach (ToolStripItem i in items)
            {
                string s = TranslateText(i.Text, ht);
                if (s != null)
                    i.Text = s;

                s = TranslateText(i.ToolTipText, ht);
                if (s != null)
                    i.ToolTipText = s;

                // Drop-down items recurse, and combo box items are translated as a list.
                if (i is ToolStripDropDownItem)
                    LocalizeToolStripItems(((ToolStripDropDownItem)i).DropDownItems, ht);
                else if (i is ToolStripComboBox)
                    LocalizeList(((ToolStripComboBox)i).Items, ht);

            }
        }
    }

    /// <summary>
    /// Null or empty text and text with no entry both give null, which callers read as "leave
    /// unchanged".
    /// </summary>
    internal static string TranslateText(string val, Hashtable ht)
    {
        if (!string.IsNullOrEmpty(val))
        {
            return (string)ht[val];
        }
        return null;
    }

    private static void LocalizeList(IList items, Hashtable ht)
    {
        // Read-only lists are skipped. Only string elements are replaced, in place by index.
        if (items != null && !items.IsReadOnly)
        {
            for (int iIndex = 0; iIndex < items.Count; iIndex++)
            {
                string s = items[iIndex] as string;
                if (s != null)
                {
                    s = TranslateText(s, ht);
                    if (s != null)
                        items[iIndex] = s;
                }
            }
        }
    }
}
