using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Cardinal.Core;

namespace Cardinal.Windows;

public partial class MainWindow : Window
{
	// ----------------------------------------------------- Shortcuts
	/// Ctrl+F/K search the list, Ctrl+N starts a new chat, Ctrl+, opens the settings, Alt+Up/Down
	/// move between chats, Ctrl+Plus/Minus/0 size a chat, Ctrl+Shift+M/O/H drive a call, Escape
	/// closes the about popover or goes back, F6 cycles the panes and F1 lists the shortcuts.
	/// Not while an editing page is shown.
	void OnShortcut(object sender, KeyEventArgs e)
	{
		// Exact equality, so Ctrl+Shift+F does not count as Ctrl+F.
		bool ctrl = Keyboard.Modifiers == ModifierKeys.Control;
		bool cs = Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift);
		// Alt combinations arrive as Key.System with the real key in SystemKey. Without this,
		// Alt+Up/Down would never match.
		Key key = e.Key == Key.System ? e.SystemKey : e.Key;
		// Returning here leaves e unhandled, so the editing page keeps every key.
		if (model.Page is Page.Setup)
			return;
		switch (key)
		{
			case Key.F or Key.K when ctrl: // Ctrl+F / Ctrl+K: search
				if (model.Page is Page.Settings or Page.Files or Page.Call)
					model.Show(Page.Nobody);
				ShowContent(false);
				Search.Focus();
				Search.SelectAll();
				break;
			case Key.N when ctrl: // new chat: Ctrl+N
				if (onePane)
					ShowContent(false);
				// Loaded priority runs after pending layout and render work, so the pane change
				// above takes effect first.
				Dispatcher.BeginInvoke(new Action(() => OnNewChat(NewChat, e)),
					System.Windows.Threading.DispatcherPriority.Loaded);
				break;
			case Key.OemComma when ctrl:
				OpenSettings(null);
				break;
			case Key.Up or Key.Down when Keyboard.Modifiers == ModifierKeys.Alt: // next/previous chat
				NextChat(key == Key.Down ? 1 : -1);
				break;
			case Key.OemPlus or Key.Add when ctrl && model.Page == Page.Chat:
				ChatSize(1);
				break;
			case Key.OemMinus or Key.Subtract when ctrl && model.Page == Page.Chat:
				ChatSize(-1);
				break;
			case Key.D0 or Key.NumPad0 when ctrl && model.Page == Page.Chat:
				ChatSize(null);
				break;
			case Key.M when cs && model.CallState == "live":
				// A null IsChecked counts as unchecked, so it becomes true.
				Mute.IsChecked = Mute.IsChecked != true;
				break;
			case Key.O when cs && model.CallHasVideo:
				CameraButton.IsChecked = CameraButton.IsChecked != true;
				break;
			case Key.H when cs && model.CallState.Length > 0: // Ctrl+Shift+H: end the call
				OnEndCall(EndCallButton, e);
				break;
			// Keep this before the other Escape case, because the first matching case wins.
			case Key.Escape when About.IsChecked == true: // Escape closes the about popover
				About.IsChecked = false;
				About.Focus();
				break;
			// Reads as onePane && (contentShown || Page is Chat or Add).
			case Key.Escape when onePane && contentShown || onePane &&
					model.Page is Page.Chat or Page.Add: // back to the list
				GoBack();
				break;
			case Key.F6: // F6: cycle panes (Shift+F6 backwards)
				CyclePanes(Keyboard.Modifiers == ModifierKeys.Shift ? -1 : 1);
				break;
			case Key.F1: // keyboard shortcuts
				new ShortcutsWindow { Owner = this }.ShowDialog();
				break;
			// Unmatched keys, and keys whose guard fails, stay unhandled.
			default:
				return;
		}
		e.Handled = true;
	}

	/// Alt+Down next chat (+1) / Alt+Up previous (-1), keeping the selection clamped.
	void NextChat(int by)
	{
		if (model.Talks.Count == 0) return;
		int i = PeopleList.SelectedIndex;
		// With no selection (-1), either direction selects 0. Alt+Down on the last row stays
		// there.
		PeopleList.SelectedIndex = Math.Clamp(i < 0 ? 0 : i + by, 0, model.Talks.Count - 1);
	}

	/// F6 / Shift+F6 cycle focus among the visible panes — rail → list → content → details —
	/// entering the draft of an open chat and the selected row of the people list; any other
	/// pane gets focus on its first control.
	void CyclePanes(int by)
	{
		var panes = new List<FrameworkElement> { Rail };
		if (ListPane.Visibility == Visibility.Visible) panes.Add(ListPane);
		if (ContentPane.Visibility == Visibility.Visible) panes.Add(ContentPane);
		if (DetailsPane.Visibility == Visibility.Visible) panes.Add(DetailsPane);

		var focused = Keyboard.FocusedElement as DependencyObject;
		int current = panes.FindIndex(p => focused != null && p.IsAncestorOf(focused));
		// Adding Count keeps the index non-negative, since % keeps the dividend's sign. With 4
		// panes, current 0 and by -1, (0-1+4)%4 = 3, the details pane.
		var pane = panes[((current < 0 ? -1 : current) + by + panes.Count) % panes.Count];

		if (pane == ContentPane && model.Page == Page.Chat && Draft.IsVisible)
			Draft.Focus();
		else if (pane == ListPane && PeopleList.IsVisible)
			(PeopleList.ItemContainerGenerator.ContainerFromIndex(Math.Max(0, PeopleList.SelectedIndex))
				as UIElement ?? PeopleList).Focus();
		else
			pane.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
	}
}
