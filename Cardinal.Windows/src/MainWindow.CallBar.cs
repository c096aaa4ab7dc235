using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using C = Cardinal.Core;

namespace Cardinal.Windows;

// The call bar over a video call. It floats over the video when the call has video and
// fades out on its own. The tiles for the others' faces are built here too.
public partial class MainWindow : Window
{
    private bool barCompact;
    private bool? barPortrait;
    private Point? lastPointer;
    private bool videoShown;
    private bool hiddenByHand;
    private readonly C.AppModel model;
    private readonly C.WindowOpen windowOpen;
    private Sound sound;
    private readonly C.Notices notices;
    private bool telling;
    private bool tellAgain;
    private WriteableBitmap theirs;
    private WriteableBitmap mine;
    private DateTime theirsLast;
    private string cameraTrouble;
    private bool wholePicture;
    private (int Width, int Height)? theirShape;
    private (int, int)? mineSize;
    private bool begun;
    private bool quitting;
    private C.Id? keepFor;
    private AppQuestionWindow asking;
    public const double OnePaneBelow = 860;
    public const double DetailsBesideFrom = 1100;
    public const double RailLabelsFrom = 1000;
    private bool contentShown;
    private bool onePane;
    private string draftOf;
    private bool cameraWhenLive;
    private string networkAskedNow;
    private bool drawingNotify;
    private TextBlock announcer;
    private C.Id? lastHeard;
    private bool railing;

    private void SetUpCallBar()
    {
        // Never fades while the pointer is over the bar or keyboard focus is inside it, so it
        // cannot vanish while in use.
        barIdle.Tick += (_, _) => { if (barCompact && !CallBar.IsMouseOver && !CallBar.IsKeyboardFocusWithin) FadeBar(); };
        // Mouse movement wakes the bar, but not the pointer just being over it in a new resting
        // place, or the bar would never go once some video arrives under it.
        PreviewMouseMove += (_, e) =>
        {
            var now = e.GetPosition(this);
            if (lastPointer == now) return;
            lastPointer = now;
            WakeBar();
        };
        PreviewMouseDown += (_, _) => WakeBar();
        PreviewKeyDown += (_, _) => WakeBar();
        PreviewTouchDown += (_, _) => WakeBar();
        model.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName is nameof(model.CallHasVideo) or nameof(model.CallState))
            {
                // Empty on a video call. The help text is then cleared, and the tooltip gives the
                // shortcut instead.
                var why = model.CallHasVideo ? "" : "This is a voice call. Call again with video to share your camera.";
                CameraButton.ToolTip = why.Length > 0 ? why : "Show them your camera (Ctrl+Shift+O)";
                AutomationProperties.SetHelpText(CameraButton, why);
                PlaceCallBar();
            }
            if (e.PropertyName is nameof(model.AddPeopleShown) or nameof(model.CallInGroup)) ShowAdd();
        };
        SizeChanged += (_, _) => PlaceCallBar();
        ShowAdd();
    }

    private void ShowAdd()
    {
        var group = model.CallGroupId != null;
        var said = group ? "Who is in it" : "Add people";
        // The short "Add" is only for the floating row. The tooltip and automation name keep the
        // full wording.
        AddPeopleButton.Content = group ? "Who is in it" : barCompact ? "Add" : "Add people";
        AddPeopleButton.Tag = group ? "\uE716" : "\uE8FA";
        AddPeopleButton.ToolTip = said;
        AutomationProperties.SetName(AddPeopleButton, said);
    }

    // Moves the bar between being a panel under the video and floating over it, and the
    // buttons between the two sizes they read at. Called when the call or the window
    // changes shape.
    private void PlaceCallBar()
    {
        var compact = model.CallHasVideo && model.CallState == "live";
        var portrait = C.CallControls.Portrait(ActualWidth, ActualHeight);
        // Nothing to do when the mode is unchanged. Portrait only matters while floating, so
        // turning the window while the bar is a panel costs nothing.
        if (compact == barCompact && (!compact || portrait == barPortrait)) return;

        if (compact != barCompact)
        {
            ((Panel)CallBar.Parent).Children.Remove(CallBar);
            if (compact) TheirVideoStage.Children.Add(CallBar);
            else CallPage.Children.Insert(CallPage.Children.IndexOf(CallBarGap) + 1, CallBar);
            barCompact = compact;
            CallBarGap.Visibility = compact ? Visibility.Collapsed : Visibility.Visible;
            // The bar taking its row back, or letting go of one, changes how much room
            // the picture has, without the window changing size.
            SizeVideoRoom(((UIElement)CallPage.Parent).RenderSize);
        }
        // Portrait is only kept while floating. Null otherwise, so a value from an old call is
        // never compared.
        barPortrait = compact ? portrait : null;
        // Called after barCompact changes, so the label matches the new size.
        ShowAdd();

        CallBar.Background = compact ? new SolidColorBrush(Color.FromArgb(0xB8, 0x18, 0x18, 0x18)) : null;
        CallBar.Padding = compact ? new Thickness(portrait ? 4 : 6, 3, portrait ? 4 : 6, 3) : new Thickness(0);
        CallBar.Margin = compact ? new Thickness(0, 0, 0, 8) : new Thickness(0);
        CallBar.HorizontalAlignment = compact ? HorizontalAlignment.Left : HorizontalAlignment.Center;

        var over = CallButtons.Resources;
        // The colours for use over video live in the row's resources only while floating. Removing
        // them lets the buttons fall back to their usual brushes.
        foreach (var (key, colour) in OnVideo)
        {
            if (compact) over[key] = new SolidColorBrush(colour);
            else over.Remove(key);
        }
        var buttons = CallButtons.Children.OfType<System.Windows.Controls.Control>().ToList();
        foreach (var button in buttons)
        {
            if (compact)
            {
                CallLook.SetSize(button, portrait ? 32 : 34);
                button.MinWidth = portrait ? 56 : 64;
                button.FontSize = portrait ? 10.5 : 11;
                button.Padding = new Thickness(2, 0, 2, 0);
                button.Margin = new Thickness(0);
            }
            else
            {
                // Values are cleared rather than set back, so the style's sizes, font and padding
                // apply again.
                button.ClearValue(CallLook.SizeProperty);
                button.ClearValue(MinWidthProperty);
                button.ClearValue(System.Windows.Controls.Control.FontSizeProperty);
                button.ClearValue(System.Windows.Controls.Control.PaddingProperty);
                // End call stands 20 apart from the rest. Every other button has 8 to its right,
                // except the last, which has none.
                button.Margin = button == EndCallButton ? new Thickness(20, 0, 0, 0) : new Thickness(0, 0, button == buttons[^1] ? 0 : 8, 0);
            }
        }
        if (compact) WakeBar();
        else
        {
            // A voice call never fades, and forgets any state a video call left it in, so the
            // next call with video starts awake.
            barIdle.Stop();
            // Clearing the animation is what lets the local Opacity of 1 show; an animation that
            // has finished still holds the value it ended on.
            CallBar.BeginAnimation(OpacityProperty, null);
            CallBar.Opacity = 1;
            CallBar.IsHitTestVisible = true;
            // Matches the opacity of 1 just set, so the next FadeBar really fades and WakeBar does
            // not animate a bar that is already showing.
            barShown = true;
        }
    }

    // Where you hear the call: Windows' default or any of its speakers.
    private void OnSpeaker(object sender, RoutedEventArgs e)
    {
        var named = Sound.Outputs();
        var items = new List<ActionMenu.Item>
        {
            new("Windows' default output", () => HearOn(-1), "Hear the call on Windows' default output", false, Sound.Output == -1 ? "\uE73E" : ""),
        };
        // A placeholder with nothing to do, so the menu still says why there is no choice.
        if (named.Count == 0) items.Add(new ActionMenu.Item("No speakers found", () => { }, null, false, ""));
        for (var i = 0; i < named.Count; i++)
        {
            // The for loop's counter is one variable shared by every pass, so each menu item keeps
            // its own copy; otherwise every lambda would see named.Count once the loop ends.
            var number = i;
            items.Add(new ActionMenu.Item(named[i], () => HearOn(number), "Hear the call on " + named[i], false, Sound.Output == number ? "\uE73E" : ""));
        }
        ActionMenu.Show(SpeakerButton, System.Windows.Controls.Primitives.PlacementMode.Top, items, "Where you hear the call");
    }

    // Over a call it goes through the call; with no call there is only the setting.
    private void HearOn(int output)
    {
        if (sound != null) sound.HearOn(output);
        else Sound.ChooseOutput(output);
    }

    // Show, and put the fade off for a while. Called often, so it starts the clock again
    // rather than stacking another one up.
    private void WakeBar()
    {
        if (!barCompact) return;
        barIdle.Stop();
        barIdle.Start();
        // Already showing or fading in, so the animation is not started again from partway.
        if (barShown) return;
        barShown = true;
        // Clickable again before it finishes appearing, so a button under the pointer comes alive at once.
        CallBar.IsHitTestVisible = true;
        CallBar.BeginAnimation(OpacityProperty, new DoubleAnimation(1, TimeSpan.FromMilliseconds(150)));
    }

    private void FadeBar()
    {
        barIdle.Stop();
        if (!barShown) return;
        barShown = false;
        // Not clickable while transparent, so a button that has come into the place the pointer
        // is holding cannot be pressed blind.
        CallBar.IsHitTestVisible = false;
        CallBar.BeginAnimation(OpacityProperty, new DoubleAnimation(0, TimeSpan.FromMilliseconds(400)));
    }

    // The row's place over the video (CallControls.RowX keeps it off your own tile and on the
    // screen). Null while the bar is not floating or has faded out.
    private C.Box? PlaceRow(C.Box room)
    {
        if (!barCompact) return null;
        var me = MyVideoShown.Visibility == Visibility.Visible
            ? new C.Box(MyVideoShown.Margin.Left, MyVideoShown.Margin.Top, MyVideo.Width, MyVideo.Height)
            : (C.Box?)null;
        // Top of the row: the room's height less the 8 bottom margin and the bar's height. For
        // example 600 − 8 − 44 = 548.
        var above = room.H - 8 - CallBar.ActualHeight;
        if (me is { } m && m.Bottom < above) me = null; // a tile that ends above the row is not in its way
        // Rounded so the bar sits on whole pixels.
        var x = Math.Round(C.CallControls.RowX(room.W, CallBar.ActualWidth, me));
        // Setting Margin starts a new layout pass, so it is only set when the place has moved.
        if (CallBar.Margin.Left != x) CallBar.Margin = new Thickness(x, 0, 0, 8);
        return barShown ? new C.Box(x, above, CallBar.ActualWidth, CallBar.ActualHeight) : null;
    }

    private async void OnShowVideo(object sender, RoutedEventArgs e)
    {
        // SharingShow always shows. Any other sender toggles, and nothing happens when that
        // changes nothing.
        var show = !videoShown || sender == (object)SharingShow;
        if (show == videoShown) return;
        // On a one-to-one call the model must agree first; if it refuses, the window stays as it
        // is. Without a call or video this check is skipped.
        if (sound?.Video is { Group: false } && !await model.TakeVideoAsync(show)) return;
        // Passed to Cameras.ShowsItself in ShowSharing, along with videoShown.
        hiddenByHand = !show;
        await ShownAsync(show);
    }

    // Shows or hides the others' video, on the window and on the call.
    private async Task ShownAsync(bool show)
    {
        // Set first, so DrawVideo and what follows see the new state.
        videoShown = show;
        VideoButton.Content = videoShown ? "Hide video" : "Show video";
        VideoButton.ToolTip = videoShown ? "Stop showing the others' video" : "See the others' video on this call";
        if (sound?.Video is { } video) video.Showing = videoShown;
        // Clears every tile's picture and puts its badge back, so no old frame stays while the
        // video is hidden.
        if (!videoShown) HideTheirs();
        DrawVideo();
        await SayViewportAsync();
    }

    private void HideTheirs()
    {
        TheirVideo.Source = null;
        TheirVideo.Visibility = Visibility.Collapsed;
        TheirCameraOff.Visibility = Visibility.Visible;
        foreach (var t in faceTiles.Values)
        {
            t.Last = null;
            t.Picture.Source = null;
            t.Waiting.Visibility = Visibility.Visible;
        }
    }

    // What the line over the picture says, set only when the wording changes.
    private void ShowSharing(C.CallVideo video)
    {
        if (C.Cameras.ShowsItself(
            C.Cameras.Known(video.Group, model.CallTheirCamera, model.CallVoices),
            video.Camera, videoShown, hiddenByHand))
            ShownAsync(true);
        // Who is sharing and has not been seen yet.
        var unseen = video.Group && !video.Showing
            ? video.SharingUnseen().Select(v => C.CallVoice.NameOf(model.CallVoices, v)).ToList()
            : new List<string>();
        var line = C.Cameras.Line(video.Group, video.Showing, video.Camera,
            model.CallName, model.CallTheirCamera, model.CallVoices, unseen);
        if (SharingText.Text == line) return;
        SharingText.Text = line;
        SharingLine.Visibility = line.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    private void ResetVideoShown()
    {
        videoShown = false;
        hiddenByHand = false;
        VideoButton.Content = "Show video";
        VideoButton.ToolTip = "See the others' video on this call";
        SharingText.Text = "";
        SharingLine.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Read on each use. 0 is accepted; a value that is negative or not a number gives 6.
    /// </summary>
    private static int FacesMost =>
        int.TryParse(Environment.GetEnvironmentVariable("CARDINAL_UI_FACES"), out var most) && most >= 0 ? most : 6;

    // One tile per face the others are showing: the picture, a badge standing in for it
    // while it has not landed, their name over it, and a mark while it is pinned.
    private FaceTile MakeTile(C.Id voice)
    {
        var picture = new Image { Stretch = Stretch.Fill };
        var initial = new TextBlock
        {
            FontSize = 30, FontWeight = FontWeights.SemiBold, Foreground = Brushes.White,
            HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
        };
        var avatar = new Image { Stretch = Stretch.UniformToFill, Visibility = Visibility.Collapsed };
        var badge = new Border
        {
            Width = 72, Height = 72, CornerRadius = new CornerRadius(36), Background = new SolidColorBrush(Color.FromRgb(90, 107, 134)),
            ClipToBounds = true,
            Child = new Grid { Children = { initial, avatar } },
        };
        avatar.Clip = new EllipseGeometry(new Point(36, 36), 36, 36);
        var waiting = new Grid { Children = { badge } };

        var name = new TextBlock { Foreground = Brushes.White, Margin = new Thickness(8, 3, 8, 4), TextTrimming = TextTrimming.CharacterEllipsis };
        var nameBar = new Border
        {
            Background = new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0)), CornerRadius = new CornerRadius(6),
            HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(8),
            Child = name, IsHitTestVisible = false,
        };
        // Shown while the tile is pinned.
        var pinned = new Border
        {
            Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x20, 0x20, 0x20)), CornerRadius = new CornerRadius(6),
            HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(8),
            Visibility = Visibility.Collapsed, IsHitTestVisible = false,
            Child = new TextBlock { Text = "Pinned", Foreground = Brushes.White, Margin = new Thickness(8, 2, 8, 3) },
        };
        // The order in the grid is the order of drawing: the badge is under the picture, so a
        // frame that lands covers it, and the name and Pinned mark stay on top.
        var tile = new Border
        {
            CornerRadius = new CornerRadius(8), ClipToBounds = true,
            Background = new SolidColorBrush(Color.FromArgb(0x30, 0x80, 0x80, 0x80)),
            Cursor = Cursors.Hand, ToolTip = "Click to keep them large",
            Child = new Grid { Children = { waiting, picture, nameBar, pinned } },
        };
        // A tile is a button to keep who it is showing in the main tile.
        tile.MouseLeftButtonUp += (_, e) =>
        {
            // Handled, so the click stops at the tile and goes no further up.
            e.Handled = true;
            sound?.Video?.Pin(voice);
            DrawVideo();
        };
        FacesRoom.Children.Add(tile);
        return new FaceTile
        {
            Voice = voice, Root = tile, Picture = picture, Waiting = waiting, WaitingPicture = avatar,
            Initial = initial, Name = name, NameBar = nameBar, Pinned = pinned,
        };
    }
}
