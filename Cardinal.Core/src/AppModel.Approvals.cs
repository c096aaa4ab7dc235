using System.Collections.ObjectModel;
using System.ComponentModel;
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Asks;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>
/// App logic any front end can share: it asks the service, keeps what is shown (the talks and
/// what has been said), and offers what can be done with one. There are no widgets here; each
/// front end reads this and puts it on screen its own way.
/// </summary>
public sealed partial class AppModel : INotifyPropertyChanged
{
    public async Task<bool> TakeVideoAsync(bool take)
    {
        // Declining video still answers the call, with voice only.
        IReadOnlyList<string> formats = take ? ["voice 1", "video vp8 1"] : ["voice 1"];
        CallAnswer request = new(null, formats, null, null);

        bool done = await Do(() => service.AskAsync<Done>(request));
        if (done) await RefreshAsync();
        return done;
    }

    /// <summary>
    /// The nested conditional yields null for groups and where video is not available here; only a
    /// direct talk gets a format list.
    /// </summary>
    public IReadOnlyList<string> FormatNames(bool group, bool video = true) =>
        VideoHere && !group ? video ? ["voice 1", "video vp8 1"] : ["voice 1"] : null;

    public CallStart CallStart(Talk talk)
    {
        // A group call names the group in the second slot and sends no formats; a direct call
        // names the talk first and carries its formats.
        return talk is Group
            ? new CallStart(null, talk.Id.Ref, null, null, null)
            : new CallStart(talk.Id.Ref, null, null, FormatNames(false), null);
    }

    /// <summary>
    /// Exactly one of the two slots is filled, depending on whether the talk is a group.
    /// </summary>
    public static MarkRead MarkRead(Talk talk) =>
        talk is Group ? new MarkRead(null, talk.Id.Ref) : new MarkRead(talk.Id.Ref, null);
    public static Say Say(Talk talk, string text, Id? replyTo, IReadOnlyList<string> attach) =>
        talk is Group ? new Say(null, text, replyTo?.Ref, attach, talk.Id.Ref) : new Say(talk.Id.Ref, text, replyTo?.Ref, attach, null);


    public async Task EndCallAsync()
    {
        await Do(() => service.AskAsync<Done>(new CallEnd()));
        await RefreshAsync();
    }

    /// <summary>
    /// Whether the service here speaks API 4 or later.
    /// </summary>
    public bool SimplifiedHere => Api >= Simplified.Api;

    /// <summary>
    /// The questions from programs waiting here for an answer. Empty on an earlier service.
    /// </summary>
    public ObservableCollection<AppQuestion> AppQuestions { get; } = [];

    /// <summary>
    /// What programs have been allowed to see or change. Empty on an earlier service.
    /// </summary>
    public ObservableCollection<ApprovedSpace> Approvals { get; } = [];

    public string ApprovalsLine { get => approvalsLine; private set => Set(ref approvalsLine, value); }
    public string InvitationReadyLine { get => invitationReadyLine; private set => Set(ref invitationReadyLine, value); }

    // Drop the invitation shown, with its QR code.
    public void ForgetInvitation()
    {
        Invitation = "";
        InvitationQr = null;
        ShowingQr = false;
        InvitationReadyLine = Simplified.InvitationReady(null);
    }

    async Task LoadAppQuestionsAsync()
    {
        // Before API 4 the list is emptied rather than asked for, and a service error empties it
        // too, so no stale questions stay shown.
        if (!SimplifiedHere) { AppQuestions.Clear(); return; }
        try { Replace(AppQuestions, (await this.LookAskAsync<AppQuestionsReply>(new AppQuestions(null, null))).Questions.Select(AppQuestion.From).ToList()); }
        catch (ServiceError) { AppQuestions.Clear(); }
    }

    async Task LoadApprovalsAsync()
    {
        if (!SimplifiedHere) { Approvals.Clear(); ApprovalsLine = "Cardinal on this computer cannot say which programs may use your things."; return; }
        try
        {
            var rows = ApprovedSpace.By((await this.LookAskAsync<ApprovalsReply>(new Approvals(null, null))).Approvals.Select(Approval.From));
            Replace(Approvals, rows);
            // This counts the grouped spaces, not the single approvals.
            ApprovalsLine = rows.Count == 0
                ? "You have not allowed any program to see anything of yours."
                : "Programs on your devices you have allowed to see or change something of yours, under what each may see. Revoke one, and it sees nothing more there.";
        }
        catch (ServiceError) { Approvals.Clear(); ApprovalsLine = "Cardinal on this computer cannot say which programs may use your things."; }
    }

    /// <summary>
    /// Answer a question from a program. An error has already been named and the question left
    /// for another try.
    /// </summary>
    public async Task AnswerAppAsync(AppQuestion q, bool yes, Id? space = null,
                                     IReadOnlyList<Id>? people = null, string? role = null)
    {
        // The question is dropped only when the service took the answer; on failure it stays
        // listed for another try, and the refresh runs either way.
        if (await Do(() => service.AskAsync<Done>(q.Answer(yes, space, people, role)))) AppQuestions.Remove(q);
        await RefreshAsync();
    }

    /// <summary>
    /// Revoke one approval; the program sees nothing more there.
    /// </summary>
    public async Task RevokeAsync(Approval a)
    {
        // The refresh runs even if the revoke failed, so the list matches the service.
        await Do(() => service.AskAsync<Done>(new ApprovalRevoke(a.Id.Ref)));
        await RefreshAsync();
    }

    static readonly TimeSpan AskAgainAfter = TimeSpan.FromSeconds(10);
}
