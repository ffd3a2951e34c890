/*
 * Adds two designer context menu commands, edit report and about, for a selected C1DocumentViewer.
 * Both labels are translated once at construction through C1Localizer.GetString, which returns the
 * English text when no translation exists. Each command reads the current value of the primary
 * selection and calls into the viewer's DesignerHelper. When that value is not a C1DocumentViewer,
 * the command does nothing.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Automation;
using System.Windows.Automation.Peers;

using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Model;

using C1.WPF;
using C1.WPF.TalleRen;
using C1.WPF.TalleRen.VisualStudio.Design;
using C1.Util.Localization;

namespace C1.WPF.TalleRen.VisualStudio.Design
{
    class C1CustomContextMenuProvider : PrimarySelectionContextMenuProvider
    {
        MenuAction _editReport;
        MenuAction _showAboutBox;

        public C1CustomContextMenuProvider()
            : base()
        {
            _editReport = new MenuAction(C1Localizer.GetString("Edit report..."));
            _editReport.ImageUri = new Uri("pack://application:,,,/C1.WPF.TalleRen.VisualStudio.Design;component/Images/LaunchEditor.png", UriKind.Absolute);
            _editReport.Checkable = false;
            _editReport.Execute += new EventHandler<MenuActionEventArgs>(_editReport_Execute);

            _showAboutBox = new MenuAction(C1Localizer.GetString("About VelteNor Report for WPF..."));
            _showAboutBox.ImageUri = new Uri("pack://application:,,,/C1.WPF.TalleRen.VisualStudio.Design;component/Images/About.png", UriKind.Absolute);
            _showAboutBox.Checkable = false;
            _showAboutBox.Execute += new EventHandler<MenuActionEventArgs>(_showAboutBox_Execute);

            // Both actions sit in one group with HasDropDown false, so they show as top-level menu
            // entries rather than under a submenu.
            MenuGroup mg = new MenuGroup("TalleRenGroup");
            mg.HasDropDown = false;
            mg.Items.Add(_editReport);
            mg.Items.Add(_showAboutBox);
            this.Items.Add(mg);
            this.UpdateItemStatus += new EventHandler<MenuActionEventArgs>(C1CustomContextMenuProvider_UpdateItemStatus);
        }

        /// <summary>
        /// Returns null instead of throwing when the primary selection or its value cannot be read,
        /// and also when the value is not a C1DocumentViewer.
        /// </summary>
        private C1DocumentViewer _getViewer(MenuActionEventArgs e)
        {
            try
            {
                ModelItem mi = e.Selection.PrimarySelection;
                return mi.GetCurrentValue() as C1DocumentViewer;
            }
            catch
            {
                return null;
            }
        }

        private void _editReport_Execute(object sender, MenuActionEventArgs e)
        {
            C1DocumentViewer vwr = _getViewer(e);
            if (vwr != null)
                vwr.DesignerHelper.LaunchEditor();
        }

        private void _showAboutBox_Execute(object sender, MenuActionEventArgs e)
        {
            ModelItem mi = e.Selection.PrimarySelection;
            C1DocumentViewer vwr = mi.GetCurrentValue() as C1DocumentViewer;
            if (vwr != null)
            {
                vwr.DesignerHelper.ShowAboutBox();
            }
        }

        /// <summary>
        /// Runs on each menu status refresh and resets both commands to enabled and unchecked
        /// whatever the selection is.
        /// </summary>
        private void C1CustomContextMenuProvider_UpdateItemStatus(object sender, MenuActionEventArgs e)
        {
            _editReport.Checked = false;
            _editReport.Enabled = true;

            _showAboutBox.Checked = false;
            _showAboutBox.Enabled = true;
        }
    }
}
