using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Cardinal.Core;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Win32;
using Page = Cardinal.Core.Page;

namespace Cardinal.Windows;

// The window: turning calls and messages into words and a toast, and turning what
// people click into things the service is told to do.
public partial class MainWindow : Window
{
	// lays this call's faces out to fill the room as it stands, and gives back where
	// the corner tile is. Their video is whatever is live, and is left alone.
	Box? DrawFaces(CallVideo video)
	{
		double width = TheirVideoRoom.ActualWidth, height = TheirVideoRoom.ActualHeight;
		// An unmeasured or collapsed room lays nothing out and leaves the tiles as they are; null
		// means no corner tile.
		if (width < 2 || height < 2)
		{
			return null;
		}
		// The compact bar's height plus 8 is taken off the room so faces sit above it; a bar 48
		// high in a room 600 high leaves 544. The floor of 2 keeps the height within the size the
		// early return allows.
		double reserved = barCompact && CallBar.ActualHeight > 0 ? CallBar.ActualHeight + 8 : 0;
		FacesLayout layout = video.Lay(width, Math.Max(2, height - reserved),
			FacesMost, model.Metered);
		if (video.Showing)
		{
			Tile? shown = layout.Largest();
			if (shown is not null)
			{
				video.SayViewportAsync(shown.Box.W, shown.Box.H);
			}
		}
		Dictionary<Id, Picture> pictures = video.TakePictures();
		// the ones no longer laid out
		foreach (Id gone in faceTiles.Keys.Where(v => !layout.Tiles.Any(t => t.Voice == v)).ToList())
		{
			FacesRoom.Children.Remove(faceTiles[gone].Root);
			faceTiles.Remove(gone);
		}
		foreach (Tile tile in layout.Tiles)
		{
			if (!faceTiles.TryGetValue(tile.Voice, out FaceTile? t))
			{
				t = MakeTile(tile.Voice);
				faceTiles[tile.Voice] = t;
			}
			// Whole pixels make the comparison with t.At see only real moves, and match the int
			// sizes the crop is cut for. A side is never below 1, so the crop never targets zero:
			// 319.6 by 0.4 becomes 320 by 1.
			Box box = new(Math.Round(tile.Box.X), Math.Round(tile.Box.Y),
				Math.Max(1, Math.Round(tile.Box.W)), Math.Max(1, Math.Round(tile.Box.H)));
			bool resized = t.At != box;
			if (resized)
			{
				Canvas.SetLeft(t.Root, box.X);
				Canvas.SetTop(t.Root, box.Y);
				t.Root.Width = box.W;
				t.Root.Height = box.H;
				t.Picture.Width = box.W;
				t.Picture.Height = box.H;
				t.At = box;
			}
			// Remove takes this voice's frame out, so changed means a new frame arrived. Frames
			// for voices not laid out stay in the dictionary and are dropped with it.
			bool changed = pictures.Remove(tile.Voice, out Picture? picture);
			// a tile does not remember a picture once it has been turned off:
			// turning it back on is saying there is one
			if (!video.Showing)
			{
				changed = false;
				t.Last = null;
			}
			if (Cameras.Off(model.CallVoices.GetValueOrDefault(tile.Voice)?.Camera))
			{
				changed = false;
				// The guard clears the picture once when the camera goes off, not on every draw.
				if (t.Last is not null || t.Picture.Source is not null)
				{
					t.Last = null;
					t.Picture.Source = null;
					t.Waiting.Visibility = Visibility.Visible;
				}
			}
			if (changed)
			{
				t.Last = picture;
			}
			// A resize with no new frame still redraws from t.Last, so the crop follows the new
			// size.
			if (changed || resized)
			{
				Picture? last = t.Last;
				if (last is not null)
				{
					var into = Crop.For(last.Width, last.Height, (int)box.W, (int)box.H).In(last.Width, last.Height);
					Picture fitted = Pictures.Cut(last, into);
					Draw(ref t.Bitmap, fitted);
					t.Picture.Source = t.Bitmap;
					t.Waiting.Visibility = Visibility.Hidden;
				}
			}
			ShowWhose(t, tile, video.Showing);
		}
		TheirCameraOff.Text = video.Showing ? "Nobody's camera is on" : "Video is not shown";
		TheirCameraOff.Visibility = layout.Tiles.Count == 0 ? Visibility.Visible : Visibility.Hidden;
		Tile? corner = layout.Corner();
		// The corner's place comes only from a tile that was placed, in rounded pixels.
		return corner is not null && faceTiles.TryGetValue(corner.Voice, out FaceTile? placed) ? placed.At : null;
	}

	// whose tile it is: their name and initial, the picture of them to wait with, and
	// what a screen reader says about them
	void ShowWhose(FaceTile t, Tile tile, bool showing)
	{
		CallVoice? who = model.CallVoices.GetValueOrDefault(t.Voice);
		string name = CallVoice.NameOf(model.CallVoices, t.Voice);
		if (t.NameShown != name)
		{
			t.NameShown = name;
			t.Name.Text = name;
			// The initial is the name's first character in upper case, or "?" with no name or an
			// empty one.
			t.Initial!.Text = who?.Name is { Length: > 0 } n ? n[..1].ToUpperInvariant() : "?";
		}
		string picture = who?.Picture ?? "";
		if (t.PictureShown != picture)
		{
			// PictureShown is set before loading, so a file that fails to load is not tried again
			// on every draw, only once its path changes.
			t.PictureShown = picture;
			t.WaitingPicture!.Source = null;
			t.WaitingPicture.Visibility = Visibility.Hidden;
			if (picture.Length > 0 && File.Exists(picture))
			{
				try
				{
					BitmapImage bitmap = new();
					bitmap.BeginInit();
					// OnLoad reads the whole file during EndInit, so a bad file throws here,
					// inside the catch. Decoding at 144 pixels wide keeps a large picture small in
					// memory.
					bitmap.CacheOption = BitmapCacheOption.OnLoad;
					bitmap.DecodePixelWidth = 144;
					bitmap.UriSource = new Uri(picture);
					bitmap.EndInit();
					t.WaitingPicture.Source = bitmap;
					t.WaitingPicture.Visibility = Visibility.Visible;
				}
				catch (Exception e) when (e is IOException or NotSupportedException or UriFormatException) { }
			}
		}
		// said again when the sizing shows something different from what was said
		int shown = showing ? tile.Level : Faces.None;
		// Level 2 reads large, 1 small, anything else not shown; with video off every tile reads
		// not shown. For example: "{name}: camera, large, pinned".
		string said = (Cameras.Off(who?.Camera) ? $"{name}: camera off" : $"{name}: camera, {(shown == Faces.Large ? "large" : shown == Faces.Small ? "small" : "not shown")}")
			+ (tile.Pinned ? ", pinned" : "");
		// The accessible name is set only on a change, so a screen reader is not told again on
		// every draw.
		if (t.Said != said)
		{
			t.Said = said;
			AutomationProperties.SetName(t.Picture, said);
			t.Pinned!.Visibility = tile.Pinned ? Visibility.Visible : Visibility.Hidden;
			t.Root.ToolTip = tile.Pinned ? "Click to let them go" : "Click to keep them large";
		}
	}

	// Raises every tile's name tag to clear the given row.
	void LiftNameTags(Box? row)
	{
		foreach (FaceTile t in faceTiles.Values)
		{
			if (t.At is not Box box)
			{
				continue;
			}
			double lift = Math.Round(CallControls.TagLift(
				box, t.NameBar.ActualWidth, t.NameBar.ActualHeight, 8, row));
			Thickness margin = new(8, 8, 8, 8 + lift);
			// The margin is set only when it differs, so layout is not redone on every call.
			if (t.NameBar.Margin != margin)
			{
				t.NameBar.Margin = margin;
			}
		}
	}

	// takes every tile out, for when there are no faces any more
	void ClearFaces()
	{
		FacesRoom.Children.Clear();
		faceTiles.Clear();
		FacesRoom.Visibility = Visibility.Hidden;
	}

	readonly DispatcherTimer barIdle = new() { Interval = CallControls.FadeAfter };
	bool barShown = true;
	readonly Dictionary<Id, FaceTile> faceTiles = new();
	readonly ServiceLink service = ServiceLink.At(App.PipePath);
	readonly CancellationTokenSource closing = new();
	readonly Toasts toasts = new();
	readonly DispatcherTimer noteGoes = new() { Interval = TimeSpan.FromSeconds(4) };
	/// <summary>
	/// drawing runs every 1000/15, about 66.7 ms, which is 15 draws a second.
	/// </summary>
	readonly DispatcherTimer listening = new() { Interval = TimeSpan.FromSeconds(1) }, devicesAgain = new() { Interval = TimeSpan.FromSeconds(5) }, recoveryAgain = new() { Interval = TimeSpan.FromMilliseconds(1500) }, drawing = new() { Interval = TimeSpan.FromMilliseconds(1000.0 / 15) };
	bool pinned = true;
	readonly Dictionary<string, string> drafts = new();
	readonly DispatcherTimer pillGoes = new() { Interval = TimeSpan.FromSeconds(3) };
	readonly HashSet<string> networksNotNow = new();
	readonly Dictionary<string, string> notifyModes = new();
	string settingsPart = "Profile";

	public MainWindow()
	{
		InitializeComponent();
		// kept within the work area
		Rect screen = SystemParameters.WorkArea;
		Width = Math.Min(Width, screen.Width);
		Height = Math.Min(Height, screen.Height);
		model = new AppModel(service, App.Program)
		{
			SeenDevicesIn = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				"Cardinal window"),
			HostCardsIn = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				"Cardinal window")
		};
		model.VideoHere = Vpx.Available;
		model.MakeThumb = Thumbnails.MakeAsync;
		DataContext = model;
		SetUpShell();
		model.ChatUsages.CollectionChanged += (_, _) => ShowKeepFor();
		// questions about programs are asked here
		model.AppQuestions.CollectionChanged += (_, _) => AskPrograms();
		ShowKeepFor();
		((FrameworkElement)CallPage.Parent).SizeChanged += (_, e) => SizeVideoRoom(e.NewSize);
		windowOpen = new WindowOpen(service);
		// what the service tells the window is put through Tell
		windowOpen.Told += news => Dispatcher.InvokeAsync(() => model.Tell(news));
		// the service is told whether the window is shown
		IsVisibleChanged += (_, _) =>
		{
			if (IsVisible)
			{
				windowOpen.Opened();
			}
			else
			{
				windowOpen.Closed();
			}
		};
		notices = new Notices(service, toasts,
			System.IO.Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				"Cardinal window", "notices.json"))
		{
			Mode = id => notifyModes.GetValueOrDefault(id, "on")
		};
		model.Refreshed += () => TellAsync();
		// a host this window asked for: a toast says it is there
		model.HostOffered += (conversation, title) => toasts.HostOffer(conversation, title);
		model.PropertyChanged += (_, e) =>
		{
			// the note stays longer when it can be opened or is long
			if (e.PropertyName is "Note" or "NoteCanOpen")
			{
				noteGoes.Stop();
				NoteShown.Visibility = string.IsNullOrEmpty(model.Note) ? Visibility.Hidden : Visibility.Visible;
				// For example, an openable note stays 15 seconds, one over 40 characters 9, any
				// other 4. Restarting the timer counts from the latest change.
				noteGoes.Interval = TimeSpan.FromSeconds(
					model.NoteCanOpen ? 15 : model.Note.Length > 40 ? 9 : 4);
				noteGoes.Start();
			}
		};
		noteGoes.Tick += (_, _) =>
		{
			// While pointed at or focused, the note stays, and the check repeats each interval.
			if (NoteShown.IsMouseOver || NoteShown.IsKeyboardFocusWithin)
			{
				return;
			}
			noteGoes.Stop();
			NoteShown.Visibility = Visibility.Hidden;
		};
		ToastNotificationManagerCompat.OnActivated += e => Dispatcher.InvokeAsync(() => OnToast(ToastArguments.Parse(e.Argument)));
		model.CallLive += OnCallLive;
		devicesAgain.Tick += async (_, _) =>
		{
			// the camera list moves with what is plugged in
			if (model.Page == Page.Call)
			{
				await model.RefreshAsync();
			}
		};
		devicesAgain.Start();
		recoveryAgain.Tick += async (_, _) => await model.PollRecoveryAsync();
		recoveryAgain.Start();
		model.AskingWhom += OnAskingWhom;
		model.Opening += OnOpening;
		listening.Tick += (_, _) => CallTrouble.Text = sound?.Trouble ?? cameraTrouble ?? "";
		drawing.Tick += (_, _) => DrawVideo();
		SetUpCallBar();
		Activated += (_, _) => { model.Looking = true; model.RefreshAsync(); };
		Deactivated += (_, _) => model.Looking = false;
		// whether the computer is on mains power
		model.PluggedIn = () => Power.PluggedIn();
		// after waking, the service is told the conditions again
		SystemEvents.PowerModeChanged += OnPower;
		Closed += (_, _) =>
		{
			// SystemEvents is static and would keep the window referenced, so the handler is taken
			// off when it closes.
			SystemEvents.PowerModeChanged -= OnPower;
			// Cancelling ends RunAsync, whose OperationCanceledException Begin ignores.
			closing.Cancel();
		};
		Loaded += (_, _) => Begin();
		// Ctrl+Shift+C sends the clipboard to the devices
		PreviewKeyDown += async (_, e) =>
		{
			if (e.Key == Key.C && Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
			{
				e.Handled = true;
				await CopyToDevicesAsync();
			}
		};
		// closing only hides; quitting is from the notice area
		Closing += (_, e) =>
		{
			// Close is cancelled unless Quit set quitting first.
			if (!quitting)
			{
				e.Cancel = true;
				Hide();
			}
		};
	}

	public async void Begin()
	{
		// Begin is public and also run on Loaded; only the first call does anything.
		if (begun)
		{
			return;
		}
		begun = true;
		try
		{
			// When AnswersAsync is false, AwayAsync runs first; RunAsync runs either way until the
			// window closes.
			if (!await model.AnswersAsync())
			{
				await model.AwayAsync();
			}
			await model.RunAsync(closing.Token);
		}
		catch (OperationCanceledException) { }
		catch (Exception e)
		{
			Log.Write($"looking at the service stopped: {e}");
			model.Say("Cardinal stopped looking at its service; start it again.");
		}
	}

	public void Say(string words)
	{
		model.Say(words);
	}

	// Copies here what was copied where someone else was.
	public async Task CopyHereAsync()
	{
		string? text = await model.ClipAsync();
		if (text is not null)
		{
			// Lines get Windows line ends for pasting here.
			Clipboard.SetText(text.Replace("\n", Environment.NewLine));
			model.Say("Copied here.");
		}
		else
		{
			model.Say("That copy is more than ten minutes old, and gone.");
		}
	}

	// Shares files from the disk with someone chosen.
	public async void ShareFromDisk(IReadOnlyList<string> files)
	{
		try
		{
			// the list of people may still be arriving: it is asked for again
			// until there is someone to share with
			List<(string Name, Id Id, string Kind)> people = new();
			// At most 30 tries. Only a failure waits a second, so failures give up after about 30
			// seconds; an empty answer asks again at once. After that the dialog opens with
			// whatever list there is, which may be empty.
			for (int i = 0; i < 30 && people.Count == 0; i++)
			{
				try
				{
					people = await model.SharableAsync();
				}
				catch (Exception e) when (e is IOException or TimeoutException or ServiceError)
				{
					await Task.Delay(1000);
				}
			}
			var window = new ShareWindow(
				files.Count == 1 ? $"Share {Path.GetFileName(files[0])}" : $"Share {files.Count} files",
				"Share", people) { Owner = this };
			if (window.ShowDialog() == true && window.Chosen is (var name, var id))
			{
				await model.ShareFromDiskAsync(files, id, name, window.Message);
			}
		}
		catch (Exception e)
		{
			Log.Write($"sharing from Send to: {e}");
			model.Say("Those files could not be shared.");
		}
	}

	// Sends what is on the clipboard to the devices, from the keyboard or from the
	// button: nothing goes over a copy a password manager marked
	// (ExcludeClipboardContentFromMonitorProcessing, or CanUploadToCloudClipboard set to
	// zero), and a copy that is not text is not part of what this is for.
	public async Task CopyToDevicesAsync()
	{
		bool excluded = Clipboard.ContainsData("ExcludeClipboardContentFromMonitorProcessing") ||
			Clipboard.GetData("CanUploadToCloudClipboard") is MemoryStream allows && allows.Length > 0 && allows.ReadByte() == 0;
		if (excluded)
		{
			model.Say("That was copied from a password manager: it stays on this computer.");
			return;
		}
		if (!Clipboard.ContainsText())
		{
			model.Say("There is no text on the clipboard.");
			return;
		}
		await model.CopyToDevicesAsync(Clipboard.GetText());
	}

	public void Quit()
	{
		quitting = true;
		Close();
	}

	// After a resume the service is told the conditions again.
	void OnPower(object? sender, PowerModeChangedEventArgs e)
	{
		if (e.Mode == PowerModes.Resume)
		{
			Dispatcher.BeginInvoke((Func<Task>)(async () => await model.TellConditionsAsync()));
		}
	}

	// Starts the sound and video when a call goes live, and puts everything back when
	// it ends.
	async void OnCallLive(bool live)
	{
		if (live)
		{
			try
			{
				ResetVideoShown();
				Sound started = await Sound.StartAsync(service, model.CallInGroup, model.CallHasVideo);
				// If the call ended or another start won while this one was starting, the new
				// sound is disposed, so at most one sound is ever kept.
				if (model.CallState != "live" || sound is not null)
				{
					await started.DisposeAsync();
					return;
				}
				sound = started;
				listening.Start();
				CameraIfAsked();
				if (sound.Video is not null)
				{
					sound.Video.Showing = videoShown;
					sound.Video.TheyTake = model.CallTheyTakeVideo;
					FacesRoom.Visibility = sound.Video.Group ? Visibility.Visible : Visibility.Hidden;
					// several faces are not one picture: the avatar is hidden
					if (sound.Video.Group)
					{
						TheirAvatar.Visibility = Visibility.Hidden;
					}
					TheirCameraOff.Text = sound.Video.Group ? "Nobody's camera is on" : "Their camera is off";
					TheirVideoRoom.ToolTip = sound.Video.Group ? null : "Click to see the whole picture, or to fill this again";
					theirsLast = DateTime.MinValue;
					drawing.Start();
					await SayViewportAsync();
				}
			}
			catch (IOException) { model.Say("Cardinal is not running"); }
			catch (ServiceError error) { model.Say(error.Message); }
			return;
		}
		listening.Stop();
		drawing.Stop();
		// the avatar comes back bound to whether there is any picture: setting it
		// during a call replaced the binding
		TheirAvatar.SetBinding(VisibilityProperty, new Binding("Visibility") { Source = TheirCameraOff });
		CallTrouble.Text = "";
		Mute.IsChecked = false;
		CameraButton.IsChecked = false;
		cameraTrouble = null;
		TheirVideo.Source = null;
		TheirVideo.Visibility = Visibility.Hidden;
		TheirCameraOff.Visibility = Visibility.Visible;
		MyVideo.Source = null;
		MyVideoShown.Visibility = Visibility.Hidden;
		Reticle.Visibility = Visibility.Hidden;
		ClearFaces();
		ResetVideoShown();
		mineSize = null;
		wholePicture = false;
		TheirVideo.Stretch = System.Windows.Media.Stretch.UniformToFill;
		theirShape = null;
		if (sound is not null)
		{
			await sound.DisposeAsync();
			sound = null;
		}
	}

	// Filters the list to the names that hold what is typed.
	void OnSearch(object sender, TextChangedEventArgs e)
	{
		string words = Search.Text.Trim();
		// An empty search matches every name, since every string contains the empty string.
		PeopleList.Items.Filter = o => o is Talk t
			&& t.Name.Contains(words, StringComparison.CurrentCultureIgnoreCase);
	}

	// What the window's notices say, as the service is asked again: coalesced, so a
	// telling asked for while one runs makes it run once more.
	async Task TellAsync()
	{
		// Any number of requests while a telling runs come down to a single extra pass.
		if (telling)
		{
			tellAgain = true;
			return;
		}
		telling = true;
		try
		{
			do
			{
				tellAgain = false;
				// the conversation attention is on: this window, active, on the
				// conversation page, with a conversation chosen
				string? open = IsActive && model.Page == Page.Chat && model.Current is not null ? Telling.IdOf(model.Current) : null;
				await notices.LookAsync(model.Identity, new List<Talk>(model.Talks)
					.Concat(model.Groups.Where(g => g.ForCall)).ToArray(), open);
				notices.Call(model.LastCall, model.LastCallName, open);
				notices.Clip(model.LastClip);
			} while (tellAgain);
		}
		catch (Exception e) when (e is IOException or ServiceError or TimeoutException)
		{
			notices.Forget();
		}
		catch (Exception e)
		{
			Log.Write($"telling: {e}");
			notices.Forget();
		}
		finally
		{
			telling = false;
		}
	}

	async void OnToast(ToastArguments args)
	{
		string? Arg(string key) => args.TryGetValue(key, out string? value) ? value : null;

		// Read, clip-here and decline are handled without bringing the window up; every other
		// action shows and activates it first.
		if (Arg("read") is { } voice)
		{
			// marking is for a conversation that exists
			if (model.TalkOf(voice) is { } talk)
			{
				await model.MarkReadAsync(talk);
			}
			// and the toast comes down
			notices.Withdraw(voice);
			return;
		}
		if (Arg("clip-here") != null)
		{
			await CopyHereAsync();
			return;
		}
		if (Arg("decline") is { } caller)
		{
			notices.Declined = caller;
			await model.EndCallAsync();
			return;
		}
		Show();
		if (WindowState == WindowState.Minimized)
		{
			WindowState = WindowState.Normal;
		}
		Activate();
		if (Arg("answer") != null)
		{
			// a call being joined is not answered from a notice
			if (!model.CallJoins)
			{
				await model.AnswerAsync();
			}
			return;
		}
		// callback wins over open, and additionally places a call once the conversation is chosen.
		string? opened = Arg("callback") ?? Arg("open");
		if (opened is not null)
		{
			if (model.TalkOf(opened) is { } talk)
			{
				if (talk is Group g && g.ForCall)
				{
					OpenCallGroup(g);
				}
				else
				{
					PeopleList.SelectedItem = talk;
				}
				if (Arg("callback") != null)
				{
					await model.CallAsync();
				}
			}
		}
	}

	async void OnNoteOpen(object sender, RoutedEventArgs e)
	{
		// who the note is about, taken before anything waits
		Id who = model.NoteOpens;
		noteGoes.Stop();
		NoteShown.Visibility = Visibility.Hidden;
		Person? about = model.PersonOf(who);
		if (about is null)
		{
			await model.RefreshAsync();
			about = model.PersonOf(who);
		}
		if (about is null)
		{
			return;
		}
		// the person's own conversation is the one that is meant
		if (PeopleList.SelectedItem is Talk selected && selected.Key == about.Key && selected.Id == about.Id
			&& model.Current?.Id == about.Id)
		{
			model.Show(Page.Chat, about);
			ShowContent(true);
			return;
		}
		PeopleList.SelectedItem = about;
	}

	void OnPerson(object sender, SelectionChangedEventArgs e)
	{
		// Comparing Key and Id keeps a re-selection of the current conversation from resetting the
		// page.
		if (PeopleList.SelectedItem is Talk t
			&& (model.Current?.Key != t.Key || model.Current?.Id != t.Id))
		{
			About.IsChecked = false;
			model.Show(Page.Chat, t);
			pinned = true;
			ShowContent(true);
			// Focus waits for Loaded priority, so the draft box is laid out on the conversation
			// page first.
			Dispatcher.BeginInvoke(() => Draft.Focus(), DispatcherPriority.Loaded);
		}
	}
}
