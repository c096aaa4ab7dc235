using System.Windows;
using System.Windows.Controls;

namespace Cardinal.Windows;

/// Every shortcut in one small window. Read-only: the shortcuts are fixed constants, not a
/// settings surface.
public sealed class ShortcutsWindow : Window
{
	/// One statement per shortcut, as Windows writes a chord (Ctrl+) and a list of alternatives
	/// joined with a comma.
	public static readonly (string Keys, string Action)[] All =
	[
		("Ctrl+F, Ctrl+K", "Find a chat"),
		("Ctrl+N", "New chat"),
		("Ctrl+,", "Settings"),
		("Alt+Up, Alt+Down", "Previous or next chat"),
		("Esc", "Close Details, or go back"),
		("F6", "Move between the panes"),
		("Ctrl+plus, Ctrl+minus, Ctrl+0", "Text size in conversations"),
		("Shift+F10, the menu key", "A message's actions"),
		("Ctrl+Shift+M", "Mute or unmute a call"),
		("Ctrl+Shift+O", "Camera on or off"),
		("Ctrl+Shift+H", "End a call"),
		("Ctrl+Shift+C", "Copy to your devices"),
	];

	public ShortcutsWindow()
	{
		Title = "Keyboard shortcuts";
		Width = 420;
		// Sizes to the real text at the real DPI; height is allowed to grow if the theme's
		// type is bigger than the default assumption.
		SizeToContent = SizeToContent.Height;
		ResizeMode = ResizeMode.NoResize;
		WindowStartupLocation = WindowStartupLocation.CenterOwner;

		var grid = new Grid { Margin = new Thickness(20) };
		// The keys column is as wide as its longest entry, and the action column takes the
		// remaining width.
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		grid.ColumnDefinitions.Add(new ColumnDefinition());

		// Row numbers match indices in All, so the list order is the display order.
		for (var row = 0; row < All.Length; row++)
		{
			grid.RowDefinitions.Add(new RowDefinition());
			var keys = new TextBlock
			{
				Text = All[row].Keys,
				FontWeight = FontWeights.SemiBold,
				Margin = new Thickness(0, 3, 16, 3),
			};
			var action = new TextBlock
			{
				Text = All[row].Action,
				Margin = new Thickness(0, 3, 0, 3),
			};
			Grid.SetRow(keys, row);
			Grid.SetRow(action, row);
			Grid.SetColumn(action, 1);
			grid.Children.Add(keys);
			grid.Children.Add(action);
		}

		var close = new Button
		{
			Content = "Close",
			IsCancel = true,
			IsDefault = true,
			MinWidth = 90,
			HorizontalAlignment = HorizontalAlignment.Right,
			Margin = new Thickness(0, 12, 0, 0),
		};
		close.Click += (_, _) => Close();
		// The button gets one extra row after the last shortcut, at index All.Length, and spans
		// both columns.
		grid.RowDefinitions.Add(new RowDefinition());
		Grid.SetRow(close, All.Length);
		Grid.SetColumnSpan(close, 2);
		grid.Children.Add(close);

		Content = grid;
	}
}
