/*
 * Adds one context menu entry for the designer's primary selection. Its caption comes from
 * C1Localizer.GetString, so it falls back to the English text. Choosing it opens the about box of
 * the selected calendar, scheduler or time span picker.
 */
using System;
using System.Windows.Controls;
using Microsoft.Windows.Design.Interaction;

namespace C1.WPF.C1Schedule.Design
{
    internal class MenuActionsProvider : PrimarySelectionContextMenuProvider
    {
        MenuAction aboutMenuAction;
        public MenuActionsProvider()
        {
            aboutMenuAction = new MenuAction(C1.Util.Localization.C1Localizer.GetString("About VelteNor WPF Scheduler..."));
            aboutMenuAction.Execute += new EventHandler<MenuActionEventArgs>(aboutMenuAction_Execute);
            Items.Add(aboutMenuAction);
        }

        void aboutMenuAction_Execute(object sender, MenuActionEventArgs e)
        {
            // The selection is tested against the three types in turn, and only the first match is
            // used; any other type makes the click do nothing.
            object primary = e.Selection.PrimarySelection.GetCurrentValue();
            Type t = primary.GetType();
            if (typeof(C1CalendarBase).IsAssignableFrom(t))
            {
                ((C1CalendarBase)primary).ShowAboutBox();
            }
            else if (typeof(C1Scheduler).IsAssignableFrom(t))
            {
                ((C1Scheduler)primary).ShowAboutBox();
            }
            else if (typeof(C1TimeSpanPicker).IsAssignableFrom(t))
            {
                ((C1TimeSpanPicker)primary).ShowAboutBox();
            }
        }
    }
}
