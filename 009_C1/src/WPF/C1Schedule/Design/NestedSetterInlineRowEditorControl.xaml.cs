/*
 * Code-behind for a user control that draws its whole layout from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.C1Schedule.Design
{
  /// <summary>
  /// Interaction logic for NestedSetterInlineRowEditorControl.xaml
  /// </summary>
  public partial class NestedSetterInlineRowEditorControl : UserControl
  {
    public NestedSetterInlineRowEditorControl() : base()
    {
      // Builds the XAML-defined content so named elements exist once construction ends.
      InitializeComponent();
    }
  }
}
