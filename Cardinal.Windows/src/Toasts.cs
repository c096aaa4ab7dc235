using System.Security.Cryptography;
using System.Text;
using Cardinal.Core;
using Microsoft.Toolkit.Uwp.Notifications;

namespace Cardinal.Windows;

// Windows' notifications for what Notices decides to tell. Each click comes back to the window's
// OnToast with its arguments: read, clip-here and decline are done without the window; answer,
// callback and open bring it up.
public sealed class Toasts : IToasts
{
    // A notification's tag is kept to 64 characters, which a conversation's id can pass.
    static string Tag(string conversation) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(conversation)))[..32];

    public void Show(string conversation, Shown shown, bool alert) =>
        new ToastContentBuilder()
            .AddArgument("open", conversation)
            .AddText(shown.From)
            .AddText(shown.Text)
            .AddButton(new ToastButton().SetContent("Mark as read").AddArgument("read", conversation).SetBackgroundActivation())
            // Without the alert it goes quietly into the notification centre, over the last one.
            .Show(toast => { toast.Tag = Tag(conversation); toast.Group = "messages"; toast.SuppressPopup = !alert; });

    public void Withdraw(string conversation)
    {
        ToastNotificationManagerCompat.History.Remove(Tag(conversation), "messages");
        ToastNotificationManagerCompat.History.Remove(Tag(conversation), "missed");
    }

    public void Ringing(Ring ring)
    {
        var (title, category) = CallGroups.RingSays(ring);
        new ToastContentBuilder()
            .AddArgument("open", ring.Conversation)
            .SetToastScenario(ToastScenario.IncomingCall)
            .AddText(title)
            .AddText(category)
            .AddButton(new ToastButton().SetContent("Answer").AddArgument("answer", ring.Id))
            .AddButton(new ToastButton().SetContent("Decline").AddArgument("decline", ring.Id).SetBackgroundActivation())
            .Show(toast => toast.Tag = "ringing");
    }

    public void StopRinging() => ToastNotificationManagerCompat.History.Remove("ringing");

    public void Missed(Ring ring) =>
        new ToastContentBuilder()
            .AddArgument("open", ring.Conversation)
            .AddText(ring.Name)
            .AddText(CallGroups.MissedLine(ring))
            .AddButton(new ToastButton().SetContent("Call back").AddArgument("callback", ring.Conversation))
            .Show(toast => { toast.Tag = Tag(ring.Conversation); toast.Group = "missed"; });

    public void Copied(string title, string body) =>
        new ToastContentBuilder()
            .AddArgument("clip-here", "1")
            .AddText(title)
            .AddText(body)
            .AddButton(new ToastButton().SetContent("Copy here").AddArgument("clip-here", "1").SetBackgroundActivation())
            .Show(toast => toast.Tag = "copied");

    // A host this window asked for says it is there; a click opens the conversation.
    public void HostOffer(string conversation, string title) =>
        new ToastContentBuilder()
            .AddArgument("open", conversation)
            .AddText(title)
            .Show(toast => { toast.Tag = Tag(conversation); toast.Group = "hosting"; });

    public void Clear() => ToastNotificationManagerCompat.History.Clear();
}
