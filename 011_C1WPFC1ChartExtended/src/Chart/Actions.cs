using System;
using System.Windows;

namespace C1.WPF.C1Chart
{
    /// <summary>Turns a 3D view with the mouse.</summary>
    public class Rotate3DAction : DependencyObject
    {
    }

    /// <summary>Moves the view with the mouse.</summary>
    public class TranslateAction : DependencyObject
    {
    }

    /// <summary>Scales the view with the mouse.</summary>
    public class ScaleAction : DependencyObject
    {
    }

    /// <summary>Zooms into a rectangle drawn with the mouse.</summary>
    public class ZoomAction : DependencyObject
    {
    }
}
