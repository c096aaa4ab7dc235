/*
 * Defines the window's per-participant call tile and its bindable state. FaceTile gathers the
 * visual elements of one participant's tile with fields that track what it last showed. OnVideo
 * pairs theme brush keys with colours, white text and translucent white fills, for the call bar
 * while it floats over video. Each dependency property comes from Prop with a name and a default
 * value, such as a 460 bubble maximum and collapsed back and video views.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Cardinal.Core;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using FontFamily = System.Windows.Media.FontFamily;

namespace Cardinal.Windows;

public partial class MainWindow
{
	// The people in a call, one tile for each.
	sealed class FaceTile
	{
		/// <summary>
		/// Each member marked required must be given in the initializer that creates a tile; the
		/// remaining fields start unset until code assigns them.
		/// </summary>
		public required Id Voice;
		public required Border Root;
		public required Image Picture;
		public required Grid Waiting;
		public required Image WaitingPicture;
		public required TextBlock Initial;
		public required TextBlock Name;
		public required Border NameBar;
		public required Border Pinned;
		public Box? At;
		public Picture Last;
		public WriteableBitmap Bitmap;
		public string NameShown;
		public string PictureShown;
		public string Said;
	}



	// The call bar's colours while it floats over the video.
	static readonly (string Name, Color Value)[] OnVideo =
	[
		("TextFillColorPrimaryBrush", Colors.White),
		("ControlFillColorDefaultBrush", Color.FromArgb(56, 255, 255, 255)),
		("ControlStrokeColorDefaultBrush", Color.FromArgb(48, 255, 255, 255)),
		("SolidBackgroundFillColorBaseBrush", Color.FromRgb(32, 32, 32))
	];

	public static readonly DependencyProperty BubbleMaxProperty = Prop("BubbleMax", 460.0);
	public static readonly DependencyProperty RailLabelsProperty = Prop("RailLabels", Visibility.Visible);
	public static readonly DependencyProperty BackShownProperty = Prop("BackShown", Visibility.Collapsed);
	public static readonly DependencyProperty VideoShownProperty = Prop("VideoShown", Visibility.Collapsed);
	public static readonly DependencyProperty PresenceShownProperty = Prop("PresenceShown", Visibility.Visible);
	public static readonly DependencyProperty NobodyLineProperty = Prop("NobodyLine", "Choose a chat");
	public static readonly DependencyProperty AsksNetworkHereProperty = Prop("AsksNetworkHere", Visibility.Collapsed);
	public static readonly DependencyProperty SettingsTitleProperty = Prop("SettingsTitle", "Profile");
	public static readonly DependencyProperty ChatSizeLineProperty = Prop("ChatSizeLine", "100%");
	public static readonly DependencyProperty VersionLineProperty = Prop("VersionLine", "");
	public static readonly DependencyProperty AddTitleProperty = Prop("AddTitle", "Invite someone");
	public static readonly DependencyProperty EndCallWordsProperty = Prop("EndCallWords", "End call");
	/// <summary>
	/// The type argument is written out because a null default gives nothing to infer it from.
	/// </summary>
	public static readonly DependencyProperty CallTalkProperty = Prop<Talk>("CallTalk", null);
}
