/*
 * Handles the chat and call buttons and menus of the main window and draws a call's video. Most
 * handlers hand their work to the model, often after a dialog that picks people or confirms a
 * change. Several of them await a list from the model and then check that model.Where has not
 * changed before opening a dialog. The draft box, the drafts dictionary and the pinned flag are
 * shared by Send, OpenCallGroup and the scroll handler. DrawVideo passes the other side's picture
 * through DrawTheirs, then uses ShowMine to place the own picture against the box theirs fills,
 * and finally picks up any camera trouble.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Cardinal.Core;
using Page = Cardinal.Core.Page;

namespace Cardinal.Windows
{
    public partial class MainWindow : Window
    {
        private async void OnNewGroup(object sender, RoutedEventArgs e)
        {
            // Remembers the view before the await; if model.Where differs afterwards, the user has
            // moved on and no dialog opens.
            string where = model.Where;
            List<(string Name, Id Id, string Category)> offered = await model.SharableAsync();
            if (model.Where != where)
                return;
            ChooseWindow window = new("New group", "Make group", true, offered, 0) { Owner = this };
            if (window.ShowDialog() == true)
            {
                // The selection and About toggle are reset here, as for a group-join answer and in
                // OpenCallGroup, before the model makes the group.
                PeopleList.UnselectAll();
                About.IsChecked = false;
                await model.NewGroupAsync(window.GroupName, window.Chosen);
            }
        }

        private async void OnAnswerWaiting(object sender, RoutedEventArgs e)
        {
            // The answer comes from the button's DataContext and the request it answers comes from
            // its Tag; if either is missing, nothing happens.
            if (sender is not FrameworkElement button || button.DataContext is not Answer answer || button.Tag is not Asking asking)
                return;
            // Only joining a group resets the people selection and About; any other answer leaves
            // the view as it is.
            if (answer.Cmd == "group-join")
            {
                PeopleList.UnselectAll();
                About.IsChecked = false;
            }
            await model.AnswerAsync(asking, answer);
        }

        private void OnWaitingMore(object sender, RoutedEventArgs e)
        {
            // The ! operators assert that a request whose row offers more has both MoreTitle and
            // MoreInfo set.
            if (sender is FrameworkElement row && row.DataContext is Asking asking)
                new InfoWindow(asking.MoreTitle!, asking.MoreInfo!) { Owner = this }.ShowDialog();
        }

        private async void OnShareNewDevice(object sender, RoutedEventArgs e)
        {
            // The same model call serves both buttons: true here for sharing, false in the not-now
            // handler below.
            if (sender is FrameworkElement button && button.DataContext is NewDevice added)
                await model.ShareNewDeviceAsync(added, true);
        }

        private async void OnNotNowNewDevice(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement button && button.DataContext is NewDevice added)
                await model.ShareNewDeviceAsync(added, false);
        }

        private async void OnShareHere(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as not sharing.
            if (sender is Choice choice)
                await model.ShareHereAsync(choice.IsChecked == true);
        }

        private void OnAskStartAgain(object sender, RoutedEventArgs e)
        {
            // Asking to start again is the first step; it is then followed by either
            // CancelStartAgain or StartAgainAsync.
            model.AskToStartAgain();
        }

        private void OnCancelStartAgain(object sender, RoutedEventArgs e)
        {
            model.CancelStartAgain();
        }

        private async void OnStartAgain(object sender, RoutedEventArgs e)
        {
            await model.StartAgainAsync();
        }

        private async void OnIntroduce(object sender, RoutedEventArgs e)
        {
            // Introducing works only from a person's chat; in any other view the button does
            // nothing.
            if (model.Current is not Person)
                return;
            string where = model.Where;
            List<(string Name, Id Id, string Category)> offered = await model.IntroducibleAsync();
            if (model.Where != where)
                return;
            ShareWindow window = new("Introduce to…", "Introduce", offered) { Owner = this };
            // Chosen is deconstructed into a pair with an Id second; if it does not match, no
            // introduction is sent.
            if (window.ShowDialog() == true && window.Chosen is (_, Id id))
                await model.IntroduceAsync(id, window.Message);
        }

        /// <summary>
        /// Returns null when the sender is not a FrameworkElement or its DataContext is not a
        /// Member.
        /// </summary>
        static Member? MemberOf(object sender) =>
            (sender as FrameworkElement)?.DataContext as Member;

        private async void OnAskToMeet(object sender, RoutedEventArgs e)
        {
            if (MemberOf(sender) is Member member)
                await model.AskToMeetAsync(member);
        }

        private async void OnRemoveMember(object sender, RoutedEventArgs e)
        {
            // The current talk is needed because the confirmation names it.
            if (MemberOf(sender) is not Member member || model.Current is not Talk talk)
                return;
            GroupChangeWindow window = new(
                Succession.TakeOutTitle(member.Name, talk.Name),
                Succession.TakeOutSays(member.Name, talk.Name),
                "Take out") { Owner = this };
            if (window.ShowDialog() == true)
                await model.RemoveAsync(member);
        }

        private async void OnChangeRole(object sender, RoutedEventArgs e)
        {
            if (MemberOf(sender) is not Member member || model.Current is not Talk talk)
                return;
            // The dialog gets the member's offered roles and current role; a change is made only
            // when it returns a string in Role.
            GroupChangeWindow window = new(
                Succession.RoleTitle(member.Name, talk.Name),
                Succession.RoleAsks(member.Name, talk.Name),
                "Change",
                member.RolesOffered,
                now: member.Role) { Owner = this };
            if (window.ShowDialog() == true && window.Role is string role)
                await model.ChangeRoleAsync(member, role);
        }

        private async void OnNewGroupCall()
        {
            ChooseWindow window = new("New group call", "Call", false, model.Callable(), 2) { Owner = this };
            // Only a choice of two or more people starts a group call; fewer lets the dialog close
            // without calling.
            if (window.ShowDialog() == true && window.Chosen.Count >= 2)
                await model.StartGroupCallAsync(window.Chosen);
        }

        private async void OnAnswerSharing(object sender, RoutedEventArgs e)
        {
            await model.AnswerAsync(true);
        }

        private async void OnAnswerNotSharing(object sender, RoutedEventArgs e)
        {
            await model.AnswerAsync(false);
        }

        private async void OnAddToCall(object sender, RoutedEventArgs e)
        {
            // Fetched before branching because both the one-to-one and the group path offer the
            // same list.
            List<(string Name, Id Id, string Context)> addable = model.AddableToCall();
            // Without a group id the call is one-to-one, so adding people widens it into a new
            // group call, and this needs a second confirmation naming the other person and the
            // chosen names.
            if (!model.CallGroupId.HasValue)
            {
                if (model.CallOther is not Person other)
                    return;
                ChooseWindow pick = new("Add people to this call", "Add people", false, addable, 1) { Owner = this };
                if (pick.ShowDialog() != true || pick.Chosen.Count == 0)
                    return;
                // Names are looked up in the offered list by Id, so they follow that list's order,
                // not the order of picking.
                List<string> chosenNames = addable.Where(p => pick.Chosen.Contains(p.Id)).Select(p => p.Name).ToList();
                GroupChangeWindow grow = new(
                    "Start a group call?",
                    CallGroups.WidenSays(other.Name, chosenNames),
                    "Start group call") { Owner = this };
                if (grow.ShowDialog() == true)
                    await model.WidenCallAsync(pick.Chosen);
                // Stops here so the group-call path below does not run as well.
                return;
            }
            // an established group's call, still going: they get added while it is going
            string shown = model.CallShown;
            ChooseWindow choose = new("Add people to " + shown, "Add people", false, addable, 1) { Owner = this };
            if (choose.ShowDialog() != true || choose.Chosen.Count == 0)
                return;
            List<string> names = addable.Where(p => choose.Chosen.Contains(p.Id)).Select(p => p.Name).ToList();
            GroupChangeWindow confirm = new(
                CallGroups.AddToCallTitle(shown),
                CallGroups.AddToCallSays(names, shown),
                "Add and ring") { Owner = this };
            if (confirm.ShowDialog() == true)
                await model.AddToGroupCallAsync(choose.Chosen);
        }

        private void OnCallPeople(object sender, RoutedEventArgs e)
        {
            // a group's call opens to its folk; adding to the call is still there
            if (!model.CallGroupId.HasValue)
            {
                // A one-to-one call has no people list to show, so the button goes straight to
                // adding people.
                OnAddToCall(sender, e);
                return;
            }
            // The window gets a callback that rings one person through the model; if it closes
            // with Adding set, the add flow runs next with the same sender.
            PeopleOnCallWindow window = new(model, model.CallShown, p => model.RingAsync(p)) { Owner = this };
            if (window.ShowDialog() == true && window.Adding)
                OnAddToCall(sender, e);
        }

        private async void OnMakeAdmin(object sender, RoutedEventArgs e)
        {
            if (MemberOf(sender) is Member member && model.Current is Talk talk)
            {
                GroupChangeWindow window = new(
                    CallGroups.MakeAdminTitle(member.Name),
                    CallGroups.MakeAdminSays(member.Name, talk.Name),
                    "Make admin") { Owner = this };
                if (window.ShowDialog() == true)
                    await model.MakeAdminAsync(member);
            }
        }

        private async void OnKeepGroup(object sender, RoutedEventArgs e)
        {
            // Only a Group can be kept; the name field starts from its stored name and falls back
            // to its display name.
            if (model.Current is not Group talk)
                return;
            GroupChangeWindow window = new(
                "Keep this group?",
                "It is listed with groups from now on, for everyone in it, and is no longer a call's. This cannot be undone.",
                "Keep",
                name: talk.Stored ?? talk.Name) { Owner = this };
            // If the dialog gives no name, an empty string is passed.
            if (window.ShowDialog() == true)
                await model.KeepAsync(window.Named ?? "");
        }

        static CallRow? RowOf(object sender) =>
            (sender as FrameworkElement)?.DataContext as CallRow;

        /// <summary>Opens an established group's call</summary>
        void OpenCallGroup(Group g)
        {
            // Clears the people selection and About so that the opened group is not shown beside
            // an older selection.
            PeopleList.UnselectAll();
            About.IsChecked = false;
            model.Show(Page.Chat, g);
            // Pinned so that the chat opens at its newest message.
            pinned = true;
            ShowContent(true);
            // Focus is queued at Loaded priority, so it runs after the newly shown chat has been
            // laid out.
            Dispatcher.BeginInvoke(() => Draft.Focus(), DispatcherPriority.Loaded);
        }

        private void OnCallRowOpen(object sender, RoutedEventArgs e)
        {
            if (RowOf(sender)?.Group is Group group)
                OpenCallGroup(group);
        }

        private async void OnCallRowCall(object sender, RoutedEventArgs e)
        {
            if (RowOf(sender) is CallRow row)
                await model.CallAgainAsync(row);
        }

        private void OnCallRowMore(object sender, RoutedEventArgs e)
        {
            if (RowOf(sender)?.Group is not Group group || sender is not UIElement from)
                return;
            // The menu hangs below the button that was clicked, and that button is also the anchor
            // for the leave request.
            ActionMenu.Show(from, System.Windows.Controls.Primitives.PlacementMode.Bottom,
                new List<ActionMenu.Item>
                {
                    new("Remove from calls…", async () =>
                    {
                        // The steps run in order: open the group, wait for the refresh, show
                        // About, and only then ask to leave from the same anchor.
                        OpenCallGroup(group);
                        await model.RefreshAsync();
                        About.IsChecked = true;
                        OnAskLeave(from, new RoutedEventArgs());
                    }, icon: "\uE738"),
                },
                "More about " + group.Name);
        }

        /// <summary>Finds the talk a call is with, so its own header can show who they are</summary>
        void DrawCallTalk()
        {
            // The call's name is looked up first in Talks, then Groups, then People; the first
            // match wins, so a name found in Talks hides any same-named group or person.
            Talk? talk = model.Talks.FirstOrDefault(t => t.Name == model.CallName);
            talk ??= model.Groups.FirstOrDefault(t => t.Name == model.CallName);
            talk ??= model.People.FirstOrDefault(t => t.Name == model.CallName);
            // If nothing matches, a placeholder person with Id.None is used, so the header always
            // has a talk.
            talk ??= new Person(model.CallName, Id.None, false, false, 0, "");
            // A with-copy sets HueFrom to the call name, so the colour follows the call name
            // whichever talk matched, without changing the stored talk.
            talk = talk with { HueFrom = model.CallName };
            CallTalk = talk;
        }

        private async void OnAddPeople(object sender, RoutedEventArgs e)
        {
            // The same check as in OnNewGroup: a changed view after the await means no dialog.
            string where = model.Where;
            List<(string Name, Id Id, string Category)> addable = await model.AddableAsync();
            if (model.Where != where)
                return;
            ChooseWindow window = new("Add people", "Add people", false, addable, 0) { Owner = this };
            if (window.ShowDialog() == true)
                await model.AddPeopleAsync(window.Chosen);
        }

        private async void OnLeaveGroup(object sender, RoutedEventArgs e)
        {
            // About is closed before leaving, so it does not stay open on a group that has been
            // left.
            About.IsChecked = false;
            await model.LeaveGroupAsync();
        }

        private async void Send()
        {
            string sent = Draft.Text;
            // Text that is only whitespace is not sent unless something is attached; when it is
            // sent, the text goes out untrimmed.
            if (sent.Trim().Length == 0 && model.AttachedLine.Length == 0)
                return;
            // The box and this chat's saved draft are cleared before the await, so anything typed
            // while sending counts as new text.
            Draft.Clear();
            // draftOf is the chat the draft box belongs to; it is captured so that after the await
            // the code can tell whether the user switched chats.
            string? forChat = draftOf;
            if (forChat != null)
                drafts.Remove(forChat);
            // Pinned so that the sent message keeps the view at the bottom.
            pinned = true;
            // True means the message went out; on false the text is put back below.
            if (await model.SendAsync(sent))
                return;
            if (draftOf == forChat)
            {
                // The failed text goes before anything typed since: if "hi" failed and "ok" was
                // typed meanwhile, the box becomes "hi", a new line, then "ok", with the caret at
                // the end.
                Draft.Text = Draft.Text.Length == 0 ? sent : sent + Environment.NewLine + Draft.Text;
                Draft.CaretIndex = Draft.Text.Length;
            }
            else if (forChat != null)
            {
                // left this chat while the send was still waiting; put it back where it was
                string was = drafts.GetValueOrDefault(forChat, "");
                // The same joining applies to the stored draft, with the failed text first.
                drafts[forChat] = was.Length == 0 ? sent : sent + Environment.NewLine + was;
            }
        }

        private void OnSend(object sender, RoutedEventArgs e)
        {
            Send();
        }

        static Message? MessageOf(object sender) =>
            (sender as FrameworkElement)?.DataContext as Message;

        private async void OnReactMenu(object sender, RoutedEventArgs e)
        {
            // The reaction sent is the menu item's header string.
            if (MessageOf(sender) is Message message && sender is MenuItem item && item.Header is string react)
                await model.ReactAsync(message.Id, react);
        }

        private void OnReplyMenu(object sender, RoutedEventArgs e)
        {
            if (MessageOf(sender) is Message message)
            {
                model.StartReply(message);
                // Focus moves to the draft so that the reply can be typed at once.
                Draft.Focus();
            }
        }

        private void OnCopyMenu(object sender, RoutedEventArgs e)
        {
            if (MessageOf(sender) is Message message)
                Clipboard.SetText(message.Text);
        }

        private void OnEditMenu(object sender, RoutedEventArgs e)
        {
            if (MessageOf(sender) is Message message)
            {
                model.StartEdit(message);
                // The draft box takes the message's text with the caret at the end; OnStopDoing
                // clears it again if editing is dropped.
                Draft.Text = message.Text;
                Draft.CaretIndex = Draft.Text.Length;
                Draft.Focus();
            }
        }

        private async void OnTakeBackMenu(object sender, RoutedEventArgs e)
        {
            if (MessageOf(sender) is Message message && model.Current is Talk talk)
            {
                GroupChangeWindow window = new(
                    "Delete for everyone?",
                    "The message goes from your devices and from " +
                        (talk is Group ? "everyone's in " + talk.Name : talk.Name + "'s") + ". They will see that you deleted a message.",
                    "Delete for everyone") { Owner = this };
                if (window.ShowDialog() == true)
                    await model.TakeBackAsync(message.Id);
            }
        }

        private void OnAttach(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new() { Title = "Attach a file" };
            // The dialog is owned by this window; a cancelled dialog attaches nothing.
            if (dialog.ShowDialog(this) == true)
            {
                model.AddFile(dialog.FileName);
                Draft.Focus();
            }
        }

        private void OnSendNoFiles(object sender, RoutedEventArgs e)
        {
            model.SendNoFiles();
        }

        private void OnStopDoing(object sender, RoutedEventArgs e)
        {
            // Only an edit filled the box with the message's text, so only an edit clears it; a
            // reply keeps whatever was typed.
            if (model.Editing != null)
                Draft.Clear();
            model.StopDoing();
        }

        private void OnDraftKey(object sender, KeyEventArgs e)
        {
            // Enter without Shift sends, and marking the key handled keeps it from reaching the
            // box; with Shift the key is left alone.
            if (e.Key == Key.Enter && (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {
                e.Handled = true;
                Send();
            }
        }

        private void OnScrolled(object sender, ScrollChangedEventArgs e)
        {
            // Layout height changing without scrolling is the reply/editing bar appearing or going; keep
            // what is on screen still instead of chasing a height that is about to change anyway
            if (e.ViewportHeightChange != 0)
            {
                // When the viewport changes, a pinned view stays at the bottom; otherwise the
                // offset moves by the opposite amount, so a viewport that shrinks by 30 moves the
                // offset from 500 to 530 and the bottom lines stay in place.
                if (pinned)
                    Scroller.ScrollToBottom();
                else
                    Scroller.ScrollToVerticalOffset(Scroller.VerticalOffset - e.ViewportHeightChange);
            }
            else if (e.ExtentHeightChange != 0)
            {
                // New content only moves the view when pinned, so reading older messages is not
                // interrupted.
                if (pinned)
                    Scroller.ScrollToBottom();
            }
            else
                pinned = Scroller.VerticalOffset >= Scroller.ScrollableHeight - 24;
        }

        private async void OnCall(object sender, RoutedEventArgs e)
        {
            await model.CallAsync();
        }

        private async void OnAnswer(object sender, RoutedEventArgs e)
        {
            await model.AnswerAsync();
        }

        private async void OnEndCall(object sender, RoutedEventArgs e)
        {
            // A call that is still ringing has its id recorded as hex in notices.Declined before
            // the model ends it.
            if (model.LastCall?.Call is { State: "ringing" } ring)
                notices.Declined = new Id(ring.Id).Hex;

            await model.EndCallAsync();
        }

        private void OnMute(object sender, RoutedEventArgs e)
        {
            // Without a sound object nothing is muted, but the button's label and Tag still follow
            // its checked state.
            if (sound != null)
                sound.Muted = Mute.IsChecked == true;
            Mute.Content = Mute.IsChecked == true ? "Unmute" : "Mute";
            Mute.Tag = Mute.IsChecked == true ? "\uE74F" : "\uE720";
        }

        private void OnCamera(object sender, RoutedEventArgs e)
        {
            CallVideo video = sound?.Video;
            if (video != null)
            {
                // Turning the camera on clears the earlier trouble and the hidden-by-hand flag.
                video.Camera = CameraButton.IsChecked == true;
                if (video.Camera)
                {
                    cameraTrouble = null;
                    hiddenByHand = false;
                }
            }
        }

        /// <summary>
        /// Draws the call's video: theirs, or the group's faces, then mine beside where theirs is shown,
        /// and takes up the camera's trouble when it has stopped.
        /// </summary>
        void DrawVideo()
        {
            CallVideo video = sound?.Video;
            if (video == null)
                return;
            // The video is told each time whether the other side takes video, before anything is
            // drawn.
            video.TheyTake = model.CallTheyTakeVideo;
            // page is the whole room; each case below narrows it to where the other side's picture
            // really is.
            Box page = new Box(0, 0, TheirVideoRoom.ActualWidth, TheirVideoRoom.ActualHeight);
            Box theirFace;
            if (video.Group)
            {
                // In a group the faces' box is used, or the whole room when DrawFaces gives none.
                theirFace = DrawFaces(video) ?? page;
            }
            else
            {
                DrawTheirs(video);
                // In whole-picture mode with a visible picture of known shape, theirs is contained
                // in the room, so mine is placed against that box; a cropped picture fills the
                // room.
                theirFace = wholePicture && TheirVideo.Visibility == Visibility.Visible && theirShape is (int w, int h)
                    ? Faces.Contained(w, h, page.W, page.H)
                    : page;
            }
            // TakeMine gives null when there is no new frame; the last size stays in mineSize, so
            // the own view keeps its place.
            Picture photo = video.TakeMine();
            if (photo != null)
            {
                Draw(ref mine, photo);
                MyVideo.Source = mine;
                mineSize = (photo.Width, photo.Height);
                // The own picture is shown only on the call page.
                MyVideoShown.Visibility = model.Page == Page.Call ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (!video.Camera)
            {
                MyVideoShown.Visibility = Visibility.Collapsed;
            }
            // Once a size has been seen it stays in use, so the view is placed even on passes
            // without a frame.
            if (mineSize is (int width, int height))
                ShowMine(width, height, video.Reticle, theirFace);
            ShowSharing(video);
            LiftNameTags(PlaceRow(page));

            // A non-null result means the camera has stopped: the button is unchecked, the trouble
            // is kept, and the shown text prefers sound's own trouble.
            string stopped = video.TakeTrouble();
            if (stopped != null)
            {
                CameraButton.IsChecked = false;
                cameraTrouble = stopped;
                CallTrouble.Text = sound!.Trouble ?? stopped;
            }
        }

        /// <summary>Their picture, or that their camera is off</summary>
        void DrawTheirs(CallVideo video)
        {
            string shown;
            // With their camera off, a pending picture is taken and dropped so it cannot show
            // later; the view is switched only while a source is still set.
            if (Cameras.Off(model.CallTheirCamera))
            {
                // their camera is off: a picture that is still coming is dropped
                video.TakeTheirs();
                if (TheirVideo.Source != null)
                {
                    TheirVideo.Source = null;
                    TheirVideo.Visibility = Visibility.Collapsed;
                    TheirCameraOff.Visibility = Visibility.Visible;
                }
            }
            else if (video.TakeTheirs() is Picture picture)
            {
                // A change of their shape is recorded, and in whole-picture mode the viewport is
                // reported again without waiting for it.
                if (theirShape is not (int _w, int _h) || (_w, _h) != (picture.Width, picture.Height))
                {
                    theirShape = (picture.Width, picture.Height);
                    if (wholePicture)
                        _ = SayViewportAsync();
                }
                // Outside whole-picture mode the picture is cut to the room's rounded size before
                // drawing.
                if (!wholePicture)
                    picture = Pictures.Cut(picture, Crop.For(picture.Width, picture.Height,
                        (int)Math.Round(TheirVideoRoom.ActualWidth), (int)Math.Round(TheirVideoRoom.ActualHeight))
                        .In(picture.Width, picture.Height));
                Draw(ref theirs, picture);
                TheirVideo.Source = theirs;
                TheirVideo.Visibility = Visibility.Visible;
                TheirCameraOff.Visibility = Visibility.Collapsed;
                // The time is recorded for the two-second check below.
                theirsLast = DateTime.UtcNow;
            }
            else if (DateTime.UtcNow - theirsLast > TimeSpan.FromSeconds(2) && TheirVideo.Source != null)
            {
                // nothing new for two seconds: the last picture is dropped
                TheirVideo.Source = null;
                TheirVideo.Visibility = Visibility.Collapsed;
                TheirCameraOff.Visibility = Visibility.Visible;
            }
            // The text is set only when it differs, and video.Showing decides which message
            // applies.
            shown = video.Showing ? "Their camera is off" : "Video is not shown";
            if (TheirCameraOff.Text != shown)
                TheirCameraOff.Text = shown;
        }

        /// <summary>
        /// Mine, at most a third of the size of where theirs is, placed beside it, and with the square that is
        /// being aimed at in it, where there is one.
        /// </summary>
        void ShowMine(int width, int height, Crop? reticle, Box on)
        {
            // Never larger than natural size and at most a third of the box: for a 1200 by 600 box
            // and a 640 by 480 picture the factors are 0.625 and about 0.417, which gives 267 by
            // 200.
            double scale = Math.Min(1, Math.Min(on.W / 3 / width, on.H / 3 / height));
            // At least 16 by 9 whatever the scale.
            double shownW = Math.Max(16, Math.Round(width * scale));
            double shownH = Math.Max(9, Math.Round(height * scale));
            // The size and rounded clip are rebuilt only when the shown size changes.
            if (MyVideo.Width != shownW || MyVideo.Height != shownH)
            {
                MyVideo.Width = shownW;
                MyVideo.Height = shownH;
                MyVideoClip.Clip = new RectangleGeometry(new Rect(0, 0, shownW, shownH), 10, 10);
            }
            (double left, double bottom) = Faces.SelfViewAt(on, shownW, shownH, 14);
            Thickness at = new(Math.Round(left), Math.Round(bottom), 0, 0);
            // The margin is set only when it moves, with the position rounded to whole units.
            if (MyVideoShown.Margin != at)
                MyVideoShown.Margin = at;
            if (reticle is Crop aimed)
            {
                // The aimed square is a fraction of the shown size, less 2 and at least 4, so an
                // aimed width of 0.5 on 267 gives 131.5.
                Reticle.Width = Math.Max(4, shownW * aimed.Width - 2);
                Reticle.Height = Math.Max(4, shownH * aimed.Height - 2);
                Reticle.Visibility = Visibility.Visible;
            }
            else
            {
                Reticle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>The camera's on-screen size, sized to the window so the view does not scroll</summary>
        void SizeVideoRoom(Size page)
        {
            // For a window of 1000 by 800 with the full bar this gives 904 by 500; the clamps hold
            // the room between 240 and 1280 wide and between 180 and 800 high.
            TheirVideoRoom.Width = Math.Clamp(page.Width - 96, 240, 1280);
            TheirVideoRoom.Height = Math.Clamp(page.Height - (barCompact ? 190 : 300), 180, 800);
        }

        /// <summary>Rounds the video's corners to its new size and tells the new viewport</summary>
        private async void OnVideoRoomSized(object sender, SizeChangedEventArgs e)
        {
            // The corner clip follows the new size before the viewport is reported.
            TheirVideoClip.Clip = new RectangleGeometry(new Rect(e.NewSize), 8, 8);
            await SayViewportAsync();
        }
    }
}
