/*
 * Adds an About entry to the designer context menu for the primary selection; choosing it opens
 * the chart's about box.
 */
using System;
using System.Windows.Controls;
using Microsoft.Windows.Design.Interaction;
using C1.Util.Localization;

namespace C1.WPF.C1Chart.VisualStudio.Design
{
    internal class MenuActionsProvider : PrimarySelectionContextMenuProvider
    {
        private MenuAction aboutMenuAction;

        public MenuActionsProvider()
        {       
            // The English caption doubles as the key, and GetString returns it unchanged when no
            // localized entry exists.
            aboutMenuAction = new MenuAction(C1Localizer.GetString("About VelteNor WPF C1Chart..."));
            aboutMenuAction.Execute += new EventHandler<MenuActionEventArgs>(aboutMenuAction_Execute);
            Items.Add(aboutMenuAction);
        }

        private void aboutMenuAction_Execute(object sender, MenuActionEventArgs e)
        {
            object selected = e.Selection.PrimarySelection.GetCurrentValue();
            C1Chart grid = selected as C1Chart;
            // If the selected value is not a chart, the action does nothing.
            if (grid != null)
            {
                grid.ShowAboutBox();
            }
        }
    }
}
