using System.Windows.Controls;

namespace Cardinal.Windows;

// A list that only shows its items through their template: nothing is picked in it, and each row's
// own buttons do the work.
public sealed class PlainItems : ItemsControl
{
}
