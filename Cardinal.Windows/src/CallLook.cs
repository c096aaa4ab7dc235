/*
 * Defines an attached double property that any DependencyObject can carry, read and written
 * through the paired static methods.
 */
using System.Windows;

namespace Cardinal.Windows;

public static class CallLook
{
    public static double GetSize(DependencyObject o) => (double)o.GetValue(SizeProperty);
    public static void SetSize(DependencyObject o, double size) => o.SetValue(SizeProperty, size);

    /// <summary>
    /// Elements with no value set read the default of 56.
    /// </summary>
    public static readonly DependencyProperty SizeProperty = DependencyProperty.RegisterAttached(
        "Size", typeof(double), typeof(CallLook),
        new FrameworkPropertyMetadata(56d));
}
