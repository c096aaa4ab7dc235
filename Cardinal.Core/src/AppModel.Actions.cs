using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace Cardinal.Core;

public sealed partial class AppModel
{
    /// <summary>Rejoin a kept group, and say so by the name that came back, else the kept one.</summary>
    public async Task RejoinAsync(Rejoin r)
    {
        Cardinal.Core.Typed.Records.GroupRejoinReply? reply = null;
        bool ok = await Do(async () =>
        {
            reply = await service.AskAsync<Cardinal.Core.Typed.Records.GroupRejoinReply>(Asked.GroupRejoin(r.Group));
        });
        if (ok)
        {
            // An absent or empty name from the reply falls back to the kept name, so the note is
            // never left without one.
            string name = reply?.Name is { Length: > 0 } ? reply.Name : r.Name;
            Note = "You are back in " + name;
            await RefreshAsync();
        }
    }

    /// <summary>
    /// Ask the group to connect this member, and remember having asked.
    /// </summary>
    public async Task AskToMeetAsync(Member m)
    {
        if (Current is not Group g || m.Shown == null)
        {
            return;
        }
        bool ok = await Do(() => service.AskAsync<Cardinal.Core.Typed.Records.GroupConnectReply>(Asked.GroupConnect(g.Id, m.Shown)));
        if (ok)
        {
            // Remembered only when the ask went through, so a failed ask is not recorded as made.
            // The refresh below runs either way.
            askedToMeet.Add((g.Id, m.Shown));
        }
        await RefreshAsync();
    }

    /// <summary>The people who could be introduced to the one open, each with their category.</summary>
    public async Task<List<(string Name, Id Id, string Category)>> IntroducibleAsync()
        => (await SharableAsync())
            .Where(p => p.Id != Current?.Id)
            .ToList();

    /// <summary>Send an introduction to <paramref name="to"/> for the person open in the
    /// panel.</summary>
    public async Task IntroduceAsync(Id to, string note)
    {
        if (Current is not Person person)
        {
            return;
        }
        // A blank or whitespace note goes as null; any other note is trimmed.
        var request = Asked.Introduce(person.Id, to, string.IsNullOrWhiteSpace(note) ? null : note.Trim());
        await Do(() => service.AskAsync<Cardinal.Core.Typed.Done>(request));
        await RefreshAsync();
    }

    /// <summary>Answer the standing question: Yes gives its first answer, No its last.</summary>
    public Task RespondAsync(Asking asked, bool yes)
        => AnswerAsync(asked, yes ? asked.Answers[0] : asked.Answers[^1]);

    /// <summary>Answer one of the things I am asking.</summary>
    public async Task AnswerAsync(Asking asked, Answer answer)
    {
        // A refusal clears stillSees before any request goes out, and it stays cleared even if a
        // request then fails.
        if (asked.Kind == "refused")
        {
            stillSees = null;
        }
        // Starting at true means an answer with no requests counts as having succeeded.
        bool allOk = true;
        foreach (Cardinal.Core.Typed.WireRecord request in answer.Requests)
        {
            // The group this step concerns, so what comes back can be told by its name.
            Id? group = request switch
            {
                Cardinal.Core.Typed.Asks.GroupJoin gj => gj.Group is Cardinal.Core.Typed.Ref.Id g ? new Id(g.Bytes) : null,
                Cardinal.Core.Typed.Asks.GroupDecline gd => gd.Group is Cardinal.Core.Typed.Ref.Id g ? new Id(g.Bytes) : null,
                Cardinal.Core.Typed.Asks.GroupReach gr => gr.Group is Cardinal.Core.Typed.Ref.Id g ? new Id(g.Bytes) : null,
                _ => null,
            };
            // The compound &= always evaluates the await, so every step is sent even after an
            // earlier one failed; allOk only records whether any of them did.
            allOk &= await Do(async () =>
            {
                Cardinal.Core.Typed.WireRecord r =
                    await service.AskAnyAsync(request);
                // Steps that name no group pass null to GroupName.
                TellIfWaiting(r, GroupName(group));
            });
        }
        // Opens the group only when every step succeeded, using the asking's own id rather than
        // the ids read from the requests.
        if (allOk && answer.Cmd == "group-join")
        {
            // Joined: open the group at once.
            await ShowGroupAsync(asked.Id);
            // Returns here without the refresh below.
            return;
        }
        await RefreshAsync();
    }

    /// <summary>Make an invitation, and its QR.</summary>
    public async Task MakeInvitationAsync(bool hostsOnly, string address, string meantFor = "")
    {
        // A named recipient is passed only in simplified mode, and then only when it is not blank;
        // otherwise null goes even if a name was given.
        string? meant = SimplifiedHere && meantFor.Trim().Length > 0
            ? meantFor.Trim()
            : null;
        var request = Asked.Invite(hostsOnly, address, meant);
        await Do(async () =>
        {
            Cardinal.Core.Typed.Records.InviteReply r = await service.AskAsync<Cardinal.Core.Typed.Records.InviteReply>(request);
            // If the ask throws, none of these three are set, so an earlier invitation and its QR
            // stay as they were.
            Invitation = r.Code;
            InvitationQr = Qr.Of(Invitation!);
            InvitationReadyLine = Simplified.InvitationReady(meant);
        });
    }

    /// <summary>
    /// Show or hide the invitation's QR.
    /// </summary>
    public void ToggleQr() => ShowingQr = !ShowingQr;

    /// <summary>What the device said, if it said something, so the person is told rather
    /// than left to find out.</summary>
    public string? InvitationTrouble { get; private set; }

    /// <summary>Use a pasted invitation, saying which way it came.</summary>
    public async Task UseInvitationAsync(string code, string via = "pasted")
    {
        // Cleared first, so trouble from an earlier attempt does not outlive a later success; no
        // success path sets it again.
        InvitationTrouble = "";
        Cardinal.Core.Typed.Records.AcceptReply reply;
        try
        {
            reply = await service.AskAsync<Cardinal.Core.Typed.Records.AcceptReply>(Asked.Accept(code.Trim(), via));
        }
        catch (ServiceError e) when (e.NeedsFor || e.Message.Contains("say whom"))
        {
            // This code is a guardian's recovery invitation, and which person it speaks for
            // is not in it — asking is the only safe answer, since no device can tell.
            Note = e.Message;
            // The trimmed code is handed on, and nothing is refreshed and no trouble is set, since
            // the person still has to say whom it is for.
            AskingWhom?.Invoke(code.Trim());
            return;
        }
        catch (ServiceError e)
        {
            // The device said what was wrong, and a person needs to hear that rather than
            // find out by the panel closing.
            InvitationTrouble = e.Message.Length > 0 ? e.Message : "not an invitation";
            // This handler comes after the filtered one, so recovery invitations that need a name
            // never reach it. An empty message has already been replaced by "not an invitation",
            // so the trouble line is never left blank after a refusal.
            await RefreshAsync();
            return;
        }
        catch (IOException)
        {
            InvitationTrouble = "Cardinal is not running";
            return;
        }
        // Only whether RecoveryOf is present matters here; its value is not read.
        if (reply.RecoveryOf is { } whose)
        {
            // The new device of someone this identity guards.
            Note =
                "That is the new device of someone you guard. Their recovery is under " +
                "People you guard, on Your devices.";
            await RefreshAsync();
            return;
        }
        // Again is compared with true, so both null and false give the plain "Connected."
        SayAgain(reply.Again == true ? Simplified.ReachedAgain(reply.Name) : "Connected.");
        Show(Page.Nobody);
    }

    /// <summary>Add a device from the code it shows.</summary>
    public async Task AddDeviceAsync(string code, string at = "", bool admin = false)
    {
        await Do(async () =>
        {
            Cardinal.Core.Typed.Records.PairTypeReply r =
                await service.AskAsync<Cardinal.Core.Typed.Records.PairTypeReply>(Asked.PairType(code.Trim(), at.Trim(), admin));
            Note = r.Name + " is added.";
        });
        await RefreshAsync();
    }

    /// <summary>Begin setting up an identity, and show the recovery words to write down.</summary>
    public async Task BeginSetupAsync()
    {
        await Do(async () =>
        {
            var r = await service.AskAsync<Cardinal.Core.Typed.Records.SetupBeginReply>(new Cardinal.Core.Typed.Asks.SetupBegin());

            // The conversion is checked: a value beyond int range throws inside Do instead of
            // wrapping into a wrong word position.
            wordsAsked = [.. r.Ask.Select(a => checked((int)a))];
            // Numbered from one, so the words read "1. first", "2. second".
            var words = r.Words.Select((w, i) => $"{i + 1}. {w}").ToList();
            Replace(RecoveryWords, words);
            // FirstAsked and SecondAsked are worked out from the wordsAsked field, which raises nothing
            // itself, so the change is announced by hand once it is set.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FirstAsked)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SecondAsked)));

            Step = SetupStep.Words;
        });
    }

    /// <summary>Wrote them down: forget them here and move on to checking them.</summary>
    public void WordsWritten()
    {
        // The words are dropped before the check step is shown, so they are not kept once written
        // down.
        RecoveryWords.Clear();
        Step = SetupStep.Check;
    }

    /// <summary>Finish setup with this device's name and the two words asked for.</summary>
    public async Task FinishSetupAsync(string name, string first, string second)
    {
        await Do(() => service.AskAsync<Cardinal.Core.Typed.Records.SetupFinishReply>(Asked.SetupFinish(name, first, second)));
        await RefreshAsync();
    }

    /// <summary>From the device's own particulars, step onward; a device that already has a
    /// name of its own is left as it is.</summary>
    public async Task NameThisDeviceAsync()
    {
        await Do(async () =>
        {
            // Asks the device for a name only when none is set yet; a name already there is kept,
            // and the step moves on in both cases.
            if (DeviceName.Length == 0)
            {
                Cardinal.Core.Typed.Records.StatusReply s = await service.AskAsync<Cardinal.Core.Typed.Records.StatusReply>(new Cardinal.Core.Typed.Asks.Status(null, null));
                DeviceName = s.Name;
            }
            Step = SetupStep.Device;
        });
    }

    /// <summary>The recovery section's lines.</summary>
    public string GuardiansLine { get => guardiansLine; private set => Set(ref guardiansLine, value); }
    public string ChooseButton { get => chooseButton; private set => Set(ref chooseButton, value); }
    public string ReadyLine { get => readyLine; private set => Set(ref readyLine, value); }
    public string FrozenLine { get => frozenLine; private set => Set(ref frozenLine, value); }
    /// <summary>Whether there is anything for this identity to be doing about being a guardian.</summary>
    public bool GuardsAnyone { get => guardsAnyone; private set => Set(ref guardsAnyone, value); }
    /// <summary>Whether this identity is recoverable at all.</summary>
    public bool HasGuardians { get => hasGuardians; private set => Set(ref hasGuardians, value); }

    /// <summary>Fills the recovery section from the device.</summary>
    private async Task LoadGuardiansAsync()
    {
        Cardinal.Core.Typed.Records.GuardiansReply mine;
        Cardinal.Core.Typed.Records.GuardingReply theirs;
        // Both asks share one try: if the second fails after the first succeeded, nothing from the
        // first is applied either. Only ServiceError is caught; any other exception leaves this
        // method.
        try
        {
            mine = await LookAskAsync<Cardinal.Core.Typed.Records.GuardiansReply>(new Cardinal.Core.Typed.Asks.Guardians());
            theirs = await LookAskAsync<Cardinal.Core.Typed.Records.GuardingReply>(new Cardinal.Core.Typed.Asks.Guarding());
        }
        catch (ServiceError)
        {
            // An identity that is not recoverable says so by there being nothing to show
            // rather than by an error.
            HasGuardians = false;
            return;
        }
        HasGuardians = true;
        GuardiansLine = Guardians.Line(mine);
        ChooseButton = Guardians.ChooseButton(mine);
        ReadyLine = Guardians.Ready(mine);
        FrozenLine = Guardians.IsFrozen(mine)
            ? "Your identity is frozen: it was told two things that cannot both be true, so " +
              "nothing can change it now. Start again with a new identity, and have each of " +
              "your contacts recognize it in person."
            : "";
        // The current time in Unix milliseconds is passed, so pending changes can be timed against
        // now.
        Replace(OwnChanges, Guardians.Changes(mine, DateTimeOffset.Now.ToUnixTimeMilliseconds()));
        Replace(MyRecoveries, Guardians.Mine(mine));
        var asked = Guardians.Asked(theirs);
        var accepted = Guardians.Accepted(theirs);
        var guarding = Guardians.Guarding(theirs);
        var stopped = Guardians.NoLongerNeeded(theirs);
        Replace(GuardRequests, asked);
        Replace(AcceptedGuarding, accepted);
        Replace(NoLongerGuarding, stopped);
        Replace(Guarding, guarding);
        // True when any of the four lists has an entry: counts of 0, 1, 0 and 0 give true.
        GuardsAnyone = asked.Count + accepted.Count + stopped.Count + guarding.Count > 0;
        NextGuardianWait = Guardians.NextWait(theirs);
    }

    /// <summary>
    /// When the next wait among those guarded here ends.
    /// </summary>
    public long? NextGuardianWait { get; private set; }

    /// <summary>This identity's guardians, or nothing when the device cannot say.</summary>
    public async Task<Cardinal.Core.Typed.Records.GuardiansReply?> MyGuardiansAsync()
    {
        try
        {
            return await service.AskAsync<Cardinal.Core.Typed.Records.GuardiansReply>(new Cardinal.Core.Typed.Asks.Guardians());
        }
        catch (Exception e) when (e is ServiceError or IOException)
        {
            // Both kinds of failure give null; any other exception still leaves this method.
            return null;
        }
    }

    /// <summary>The trusted contacts not refused, by name — who can be asked to guard you.</summary>
    public async Task<List<string>> TrustedAsync()
    {
        try
        {
            var r = await service.AskAsync<Cardinal.Core.Typed.Records.ContactsReply>(new Cardinal.Core.Typed.Asks.Contacts(null, null, null));
            // Only contacts that are trusted and not refused, and whose name is not empty, are
            // returned.
            return r.Contacts.Where(c => c.Trusted && !c.Refused).Select(c => c.Name)
                .Where(n => n.Length > 0).ToList();
        }
        catch (Exception e) when (e is ServiceError or IOException)
        {
            // A failure gives an empty list, the same result as having no one.
            return new List<string>();
        }
    }

    /// <summary>One request, returning the service's answer rather than raising, so a
    /// section can put it in its own words.</summary>
    private async Task<(Cardinal.Core.Typed.WireRecord? Done, string? Error)> TryAnyAsync(Cardinal.Core.Typed.WireRecord request)
    {
        try
        {
            // Only ServiceError and IOException become an error message; anything else still
            // throws.
            return (await service.AskAnyAsync(request), null);
        }
        catch (ServiceError e)
        {
            return (null, e.Message);
        }
        catch (IOException)
        {
            return (null, "Cardinal is not running");
        }
    }

    private async Task<(T? Done, string? Error)> TryAsync<T>(Cardinal.Core.Typed.Args<T> request) where T : Cardinal.Core.Typed.WireRecord
    {
        try
        {
            return (await service.AskAsync(request), null);
        }
        catch (ServiceError e)
        {
            return (default, e.Message);
        }
        catch (IOException)
        {
            return (default, "Cardinal is not running");
        }
    }

    /// <summary>Ask someone to be a guardian.</summary>
    public async Task<string?> AskGuardianAsync(string who)
    {
        var (_, error) = await TryAsync(Asked.GuardiansAsk(who));
        if (error is not null)
        {
            Note = error;
        }
        return error;
    }

    /// <summary>Accept being a guardian, and say so.</summary>
    public async Task AcceptGuardingAsync(GuardRequest asked)
    {
        var (reply, error) = await TryAsync(Asked.GuardingAccept(asked.Name));
        // A reported error takes the place of the thanks. Otherwise the name from the reply is
        // used, or the one asked for when the reply has none.
        Note = error ?? $"You accepted. {reply?.Name ?? asked.Name} can now choose " +
                        "you as a guardian.";
        await RefreshAsync();
    }

    /// <summary>Name the guardians; a bad total is turned back in words you can read.</summary>
    public async Task<string?> ChooseGuardiansAsync(IReadOnlyList<string> who, int threshold, int days, string words)
    {
        var (reply, error) = await TryAsync(Asked.GuardiansSet(who, threshold, days, words));
        if (error is not null)
        {
            // The error is returned without setting Note, so the caller can show it beside the
            // form.
            return error;
        }
        Note = Guardians.SetSaid(reply!);
        await RefreshAsync();
        return null;
    }

    /// <summary>Object to a change being asked, so the guardians wait longer.</summary>
    public async Task ObjectAsync(string fingerprint)
    {
        var (_, error) = await TryAsync(Asked.GuardiansObject(fingerprint));
        Note = error ?? "Your guardians now wait twice as long. Tell them it is not you.";
        await RefreshAsync();
    }

    /// <summary>Make the invitation that carries a guarded person's recovery to their new
    /// device.</summary>
    public async Task<string?> RecoveryInvitationAsync(Guarded g)
    {
        var (reply, error) = await TryAsync(Asked.GuardingInvite(g.Name));
        if (error is not null)
        {
            Note = error;
        }
        return reply?.Code;
    }

    /// <summary>
    /// Any error gives an empty caution and its message is dropped.
    /// </summary>
    public async Task<string> CautionAsync(string who)
        => (await TryAsync(Asked.GuardingCaution(who))).Done?.Caution ?? "";

    public async Task<string?> HeedAsync(Heed act, string who, bool understood, string typed, string change = "")
    {
        var (_, error) = await TryAnyAsync(Asked.Heeded(act, who, understood, typed, change));
        if (error is null)
        {
            // Note and refresh happen only on success; an error is left to the caller.
            Note = HeedWords.Done(act, who);
            await RefreshAsync();
        }
        return error;
    }

    public async Task<string?> NeverAsync(string who, string fingerprint)
    {
        var (_, error) = await TryAsync(Asked.GuardingNever(who, fingerprint));
        if (error is null)
        {
            await RefreshAsync();
        }
        return error;
    }

    /// <summary>Raised with an invitation code that has to be told whose recovery it
    /// carries.</summary>
    public event Action<string>? AskingWhom;

    /// <summary>The people this identity guards, by name.</summary>
    public async Task<List<string>> GuardedNamesAsync()
    {
        var (reply, _) = await TryAsync(new Cardinal.Core.Typed.Asks.Guarding());
        // A failed ask gives an empty list, and empty names are dropped.
        return (reply?.Guarding ?? [])
            .Select(g => g.Name)
            .Where(n => n.Length > 0)
            .ToList();
    }

    /// <summary>Open a recovery invitation read on another device, and say which person it
    /// speaks for.</summary>
    public async Task<string?> AcceptForAsync(string code, string who)
    {
        var (_, error) = await TryAsync(Asked.AcceptFor(code.Trim(), who));
        if (error is null)
        {
            Note = Guardians.RecoveryFor(who);
            await RefreshAsync();
        }
        return error;
    }

    /// <summary>What the device knows about a recovery, or nothing when there is none.</summary>
    private async Task<Cardinal.Core.Typed.Records.RecoverReply?> RecoverAsync()
    {
        try
        {
            return await service.AskAsync<Cardinal.Core.Typed.Records.RecoverReply>(new Cardinal.Core.Typed.Asks.Recover());
        }
        catch (ServiceError)
        {
            // Only ServiceError means there is no recovery; connection errors still leave this
            // method, and the poll catches those.
            return null;
        }
    }

    /// <summary>What to say under the button that begins a recovery.</summary>
    public string RecoverSaid { get => recoverSaid; private set => Set(ref recoverSaid, value); }

    public string FinishSaid { get => finishSaid; private set => Set(ref finishSaid, value); }

    public string Fingerprint { get => fingerprint; private set => Set(ref fingerprint, value); }

    public bool Finishing { get => finishing; private set => Set(ref finishing, value); }

    public bool AsksWhenLost { get => asksWhenLost; private set => Set(ref asksWhenLost, value); }

    public bool MoreGuardians { get => moreGuardians; private set => Set(ref moreGuardians, value); }

    public bool RecoveryHeld { get => recoveryHeld; private set => Set(ref recoveryHeld, value); }

    public bool RecoveryBusy { get => recoveryBusy; private set => Set(ref recoveryBusy, value); }

    /// <summary>Begin a recovery here, then show what it is waiting on.</summary>
    public async Task LostAsync()
    {
        // The message is cleared and the step moved before asking, so the screen changes even
        // while the ask is slow.
        RecoverSaid = "";
        Step = SetupStep.Recover;
        var recover = await RecoverAsync();
        // Finished is tested before UnderWay, so a recovery that reports both shows its words.
        // When neither holds, the person stays on the Recover step.
        if (recover is { Finished: true })
        {
            // Already finished: show the words it gave.
            ShowNewWords(recover.Words, recover.PairAgain, recover.LostDevices);
        }
        else if (recover is { UnderWay: true })
        {
            // Already reading: show where it stands rather than asking to start again.
            DrawProgress(recover);
            Step = SetupStep.Reading;
        }
    }

    public void RecoverBack() => Step = SetupStep.Start;

    /// <summary>Fill the reading screen from what the device says, so waiting on a guardian
    /// is plain rather than a blank page.</summary>
    private void DrawProgress(Cardinal.Core.Typed.Records.RecoverReply? v)
    {
        // A null reply draws an empty fingerprint.
        Fingerprint = v?.Fingerprint ?? "";
        Replace(RecoverySteps, Recovery.Steps(v));
        Finishing = Recovery.Finishing(v);
        AsksWhenLost = Recovery.AsksWhenLost(v);
        // MoreGuardians is always the opposite of Finishing.
        MoreGuardians = !Finishing;
        RecoveryHeld = Recovery.Held(v);
    }

    /// <summary>Move to the screen that shows the replacement words.</summary>
    private void ShowNewWords(
        string? words,
        IReadOnlyList<Cardinal.Core.Typed.Records.PairAgain>? pair,
        IReadOnlyList<Cardinal.Core.Typed.Records.LostDevice>? lost)
    {
        Replace(NewWords, Recovery.NewWords(words));
        Replace(PairList, Recovery.ToPairAgain(pair));
        Replace(SetAside, Recovery.SetAside(lost));
        Step = SetupStep.Back;
    }

    /// <summary>Start a recovery from a code a guardian prepared.</summary>
    public async Task<bool> StartRecoveryAsync(string code)
    {
        // A blank code returns false without asking anything and without touching RecoverSaid.
        code = code.Trim();
        if (code.Length == 0)
        {
            return false;
        }
        RecoverSaid = "Reaching your guardian's device…";
        var (v, error) = await TryAsync(Asked.RecoverStart(code));
        if (error is not null)
        {
            RecoverSaid = error;
            return false;
        }
        RecoverSaid = "";
        FinishSaid = "";
        Fingerprint = v?.Fingerprint ?? "";
        Step = SetupStep.Reading;
        // When no recovery comes back, the screen stays on Reading, showing the fingerprint from
        // the start reply.
        var recover = await RecoverAsync();
        if (recover is not null)
        {
            DrawProgress(recover);
        }
        return true;
    }

    /// <summary>Add another guardian's code to a recovery already under way.</summary>
    public async Task<bool> AddGuardianAsync(string code)
    {
        code = code.Trim();
        if (code.Length == 0)
        {
            return false;
        }
        var (_, error) = await TryAsync(Asked.RecoverStart(code));
        // FinishSaid carries the message because this is asked from the reading screen; the same
        // start ask is reused for each added code.
        FinishSaid = error ?? "That guardian has your recovery too.";
        return error is null;
    }

    /// <summary>Make the invitation that carries the recovery, beginning it first when
    /// asked.</summary>
    public async Task<string?> InviteGuardianHereAsync(bool first)
    {
        if (first)
        {
            // A null code begins a recovery without a guardian's code.
            var (_, beginError) = await TryAsync(Asked.RecoverStart(null));
            if (beginError is not null)
            {
                Note = beginError;
                return null;
            }
        }
        // When beginning succeeds but this ask fails, the step is not moved to Reading and only
        // the Note reports it.
        var (reply, error) = await TryAsync(new Cardinal.Core.Typed.Asks.RecoverInvite(null));
        if (error is not null)
        {
            Note = error;
            return null;
        }
        // The screen moves to Reading only for a first invitation, and only after both asks went
        // through.
        if (first)
        {
            RecoverSaid = "";
            FinishSaid = "";
            var recover = await RecoverAsync();
            if (recover is not null)
            {
                DrawProgress(recover);
            }
            Step = SetupStep.Reading;
        }
        return reply?.Code;
    }

    /// <summary>Keep asking, so arriving words appear without a button.</summary>
    public async Task PollRecoveryAsync()
    {
        // Polls only on the setup page's reading step, never while finishing, and never while an
        // earlier poll is still waiting, so a repeating caller cannot stack asks.
        if (Page != Page.Setup || Step != SetupStep.Reading || RecoveryBusy || recoveryAsking)
        {
            return;
        }
        recoveryAsking = true;
        Cardinal.Core.Typed.Records.RecoverReply? recover;
        try
        {
            recover = await RecoverAsync();
        }
        catch (Exception e) when (e is IOException or TimeoutException or SocketException)
        {
            // A lost or slow connection counts as no news this round, and the next poll asks
            // again.
            recover = null;
        }
        finally
        {
            // Cleared in finally so the flag is dropped even when an exception leaves this method,
            // which keeps later polls from being shut out.
            recoveryAsking = false;
        }
        // Checked again after the await: the person may have left the reading screen or begun
        // finishing while the ask ran, and a late reply must not draw over that.
        if (recover is null || Step != SetupStep.Reading || RecoveryBusy)
        {
            return;
        }
        if (recover.Finished == true)
        {
            ShowNewWords(recover.Words, recover.PairAgain, recover.LostDevices);
        }
        else if (recover.UnderWay)
        {
            DrawProgress(recover);
        }
    }

    /// <summary>Finish the recovery.</summary>
    public async Task FinishRecoveryAsync(int lostWhen, bool withoutAccount)
    {
        // The time of loss is sent only when the recovery asks for it; otherwise null goes.
        long? at = AsksWhenLost ? Recovery.LostAt(lostWhen, DateTimeOffset.Now) : null;
        // While busy, PollRecoveryAsync stays out, so a poll cannot replace the finishing screen
        // halfway.
        RecoveryBusy = true;
        FinishSaid = "Finishing…";
        var (reply, error) = await TryAsync(Asked.RecoverFinish(at, withoutAccount));
        // Cleared before the error check so both the failing and the succeeding path end with it
        // off.
        RecoveryBusy = false;
        if (error is not null)
        {
            FinishSaid = error;
            return;
        }
        FinishSaid = "";
        ShowNewWords(reply!.Words, reply.PairAgain, reply.LostDevices);
    }

    /// <summary>Past the replacement words. Pairing again, when it has anyone to list, is a
    /// short screen of its own; with nothing to re-pair there is nothing for a person to say,
    /// so they are returned without being asked to do something that does not apply.</summary>
    public async Task NewWordsWrittenAsync()
    {
        NewWords.Clear();
        // Pair count 0 and set-aside count 0 skip the pairing screen and go straight back to the
        // start.
        if (PairList.Count + SetAside.Count > 0)
        {
            Step = SetupStep.PairAgain;
            return;
        }
        await PairedAgainAsync();
    }

    public async Task PairedAgainAsync()
    {
        Step = SetupStep.Start;
        await RefreshAsync();
    }

    /// <summary>Open what another device needs to join from here: the code and an
    /// address.</summary>
    public async Task JoinDevicesAsync()
    {
        await Do(async () =>
        {
            Cardinal.Core.Typed.Records.PairShowReply s = await service.AskAsync<Cardinal.Core.Typed.Records.PairShowReply>(Asked.PairShow(DeviceName.Trim()));
            // Only the first address is offered; with none, the line stays empty.
            string? address = s.Addrs.FirstOrDefault();
            PairingAt = address is null ? "" :
                "If it cannot find this device, give it this place too: " + address;
            PairingCode = s.Code;
            Step = SetupStep.Pairing;
        });
    }

    /// <summary>Place a call to the open conversation.</summary>
    public async Task CallAsync()
    {
        if (Current is null)
        {
            return;
        }
        // Only people who are not trusted are stopped here; groups are not checked.
        if (Current is Person person && !person.Trusted)
        {
            Note = Words.CallsOff(person.Name);
            return;
        }
        await Do(() => service.AskAsync<Cardinal.Core.Typed.Done>(CallStart(Current)));
        await RefreshAsync();
    }

    /// <summary>Answer the open call.</summary>
    public async Task AnswerAsync(bool? reach = null)
    {
        bool inGroup = LastCall?.Call?.Group is not null;
        // A ringing carries no code; the device offers the open call.
        var request = new Cardinal.Core.Typed.Asks.CallAnswer(null, FormatNames(inGroup),
            reach, CallJoins ? true : null);
        await Do(() => service.AskAsync<Cardinal.Core.Typed.Done>(request));
        await RefreshAsync();
    }
}
