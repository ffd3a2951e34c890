using SWC = System.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using system = System;

namespace C1.WPF.C1Schedule
{
  /// <summary>
  /// Specifies command for selection functions.
  /// </summary>
  public enum SelectionCommand
  {
    /// <summary>
    /// Makes object selected.
    /// </summary>
    Select,
    /// <summary>
    /// Makes object unselected.
    /// </summary>
    Unselect,
    /// <summary>
    /// Toggles selection state of the object.
    /// </summary>
    Toggle,
    /// <summary>
    /// Extends selection according to specific selection keys.
    /// </summary>
    Extend,
  }
}
