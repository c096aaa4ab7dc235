using System.Windows.Controls;

namespace Cardinal.Windows;

// A setting that is on or off. A click says what it is now.
public sealed class Choice : CheckBox
{
}
