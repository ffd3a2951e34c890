/*
 * Code-behind for the XAML resources that hold the TalleRen category editor template shown in the
 * Properties window. Its handlers translate label captions when the labels load. They also let the
 * user pick a report file and write its path into the template's file name box, and they pass
 * label clicks to a DesignerHelper that the clicked label carries. The click handlers act only
 * when the TalleRenCategoryEditorTemplate resource is present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;

using C1.WPF;
using C1.Util.Localization;

namespace C1.WPF.TalleRen.VisualStudio.Design
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class EditorResources
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EditorResources()
        {
            InitializeComponent();
        }

        #region Event Handlers

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void LabelLoaded(object sender, RoutedEventArgs e)
        {
            Label lbl = sender as Label;
            if (lbl == null)
                return;
            // Matches on the label's Name, so renaming a label in the XAML ends its translation.
            // Labels with any other name keep their XAML content.
            switch (lbl.Name)
            {
                case "lblEditReport":
                    lbl.Content = C1Localizer.GetString("Edit report...");
                    break;
                case "lblFileName":
                    lbl.Content = C1Localizer.GetString("FileName:");
                    break;
                case "lblReportName":
                    lbl.Content = C1Localizer.GetString("ReportName:");
                    break;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void btnSelect_Click(Object sender, RoutedEventArgs e)
        {
            // open dialog to let user select project report (*.xml) file
            string fileName = C1.WPF.TalleRen.Design.DesignerHelper.SelectFileName();
            if (string.IsNullOrEmpty(fileName))
                return;

            DataTemplate tmpl = base["TalleRenCategoryEditorTemplate"] as DataTemplate;
            if (tmpl != null)
            {
                Button btn = (Button)sender;
                FrameworkElement pnl = (FrameworkElement)btn.Parent;
                // The text box is found by name from the button's parent panel, so the button and
                // txtFileName must share that panel's name scope. UpdateSource pushes the chosen
                // path into the bound property at once rather than waiting for the default update
                // on lost focus.
                TextBox tb = pnl.FindName("txtFileName") as TextBox;
                tb.SetValue(TextBox.TextProperty, fileName);
                tb.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ShowAboutBox(Object sender, MouseButtonEventArgs e)
        {
            DataTemplate tmpl = base["TalleRenCategoryEditorTemplate"] as DataTemplate;
            if (tmpl != null)
            {
                Label lbl = (Label)sender;
                // This handler reads the helper from the label's Content, while LaunchEditor below
                // reads it from Tag. The template must set each label that way.
                C1.WPF.TalleRen.Design.DesignerHelper helper = lbl.Content as C1.WPF.TalleRen.Design.DesignerHelper;
                if (helper != null)
                {
                    helper.ShowAboutBox();
                }
            }
            // The click is marked handled even when no helper was found, so it does not bubble to
            // further handlers up the element tree.
            e.Handled = true;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void LaunchEditor(Object sender, MouseButtonEventArgs e)
        {
            DataTemplate tmpl = base["TalleRenCategoryEditorTemplate"] as DataTemplate;
            if (tmpl != null)
            {
                Label lbl = (Label)sender;
                C1.WPF.TalleRen.Design.DesignerHelper helper = lbl.Tag as C1.WPF.TalleRen.Design.DesignerHelper;
                if (helper != null)
                {
                    helper.LaunchEditor();
                }
            }
            e.Handled = true;
        }
        #endregion
    }
}
