/*
 * Code-behind for a user control whose content comes from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.C1Schedule.Design
{
  /// <summary>
  /// Interaction logic for NestedSetterEditorControl.xaml
  /// </summary>
  public partial class NestedSetterEditorControl : UserControl
  {
    public NestedSetterEditorControl() : base()
    {
      // Loads the matching XAML markup; without this call the control stays empty.
      InitializeComponent();
    }
  }
}
