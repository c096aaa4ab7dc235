using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Asks;

namespace Cardinal.Core;

/// The waiting asks, the command was written down before a client
/// took it. The words the user typed, the referring ones as they
/// came in, the one no field may still be missing. 
///
/// The asking is where the CommandLine is, the one name for the
/// verb, the argument, and the keyword. This is the other side:
/// the names the asking gave, and what to say of each.

public static class Asked
{
    /// The client a talk's words fired at, none for a group.

    static Ref Who(Talk talk) => talk is Core.Group ? null : talk.Id.Ref;


    /// One name as it was typed, the file to free the name for.
    /// A held name at once names its card, behind the word names
    /// its file, and the spelling is the fork, not to settle by
    /// the start. What is neither is said so, at its sign, not as
    /// trouble nobody made.

    static Ref Named(string held, string at)
    {
        // Only a leading NUL character marks the rest as a hex id; any other name goes on as
        // typed. The length test comes first, so an empty name never indexes past the end and is
        // taken as typed.
        if (held.Length is 0 || held[0] is not '\0')
            return new Ref.Typed(held);
        // AsSpan(1) skips the marker, so "\0ab12" gives the bytes AB 12. FromHexString throws
        // FormatException on an odd length or a non-hex character. That becomes NotHex, carrying
        // the raw text and the field path in `at`, so the refusal names its field.
        try { return new Ref.Id(Convert.FromHexString(held.AsSpan(1))); }
        catch (FormatException) { return new Ref.NotHex(held, at); }
    }


    /// The group a talk was opened in, none for a talk with a card.

    static Ref Group(Talk talk) => talk is Core.Group ? talk.Id.Ref : null;


    /// Saving a takeout, its file and where it goes.

    public static SaveAttachment SaveAttachment(Talk talk, Id message,
        long index, string to) =>
        new(Who(talk), message.Ref, index, to, Group(talk));


    /// Changing one's own message, the file the old one is.

    public static EditMessage EditMessage(Talk talk, Id message, string text) =>
        new(Who(talk), message.Ref, text, Group(talk));


    /// Putting a word behind a message, and another one time. A
    /// group answers to the one who put it, so the group travels,
    /// a card's does not.

    public static React React(Talk talk, Id message, string text) =>
        new(Who(talk), message.Ref, text, Group(talk));


    /// Taking one's own message away, into the deleted-things.

    public static DeleteMessage DeleteMessage(Talk talk, Id message) =>
        new(Who(talk), message.Ref, Group(talk));


    /// Saving the live file into the space, so an old version is
    /// there to name with the version sign.

    public static Save Save(string path, string to, long? version = null) =>
        new(path, to, version);


    /// Taking the things that are here, what anyone has shared,
    /// into one's own space.

    public static Copy CopyToMine(string path) => new(path, "");


    /// Handing a file on to another card as a piece.

    public static Share Share(Id who, string path, string text) =>
        new(who.Ref, [path], text, null);


    /// Moving a file inside the space, its spaces and folders are
    /// what one joint holds.

    public static Move Move(string from, string to) => new(from, to);


    /// Putting a live file away, to the deleted-things space.

    public static Remove Remove(string path) => new(path);


    /// Bringing the live file back to an earlier version, which
    /// saves the one there, so nothing is lost.

    public static Restore Restore(string path, long version) =>
        new(path, version);


    /// Bringing away a single thing of deleted-things, the one to
    /// bring back by, not settling by the name unless that is all.

    public static Undelete Undelete(string path, Id? id) =>
        new(path, id?.Ref);


    /// An empty folder in the space, meaning that there may be one.

    public static Mkdir Mkdir(string path) => new(path);


    /// Copying a file from elsewhere into the space.

    public static Put Put(string from, string to) => new(from, to);


    /// One card's name, as told from another's.

    public static Contact ContactName(Id who, string name) =>
        new(who.Ref, null, name, null, null, null);


    /// One card's picture, the file it is taken from. Cleared, with
    /// none, the ask all the same, what is to be cleared is still
    /// asked of.

    public static Contact ContactPicture(Id who, string path) =>
        new(who.Ref, null, null, path, null, null);


    /// One setting of the exchange, by its name, 'send-read-receipts'
    /// and such, an unknown word answered by name.

    public static Contact ContactSetting(Id who, string setting) =>
        new(who.Ref, setting, null, null, null, null);


    /// The card to reach another by, carried before the other has
    /// the one of the first.

    public static Introduce Introduce(Id who, Id to, string note) =>
        new(who.Ref, to.Ref, note);


    /// The own name.

    public static Me MyName(string name) => new(name);


    /// A device in the table, its name the ask.

    public static DeviceRename DeviceRename(Id key, string name) =>
        new(key.Ref, name);


    /// Turning one's own network on or off.

    public static Asks.Network Network(bool mine) => new(mine, null);


    /// Whether read receipts are sent, the setting for everyone by
    /// each card to one's own name.

    public static ReadMarkers ReadMarkers(bool on) => new(on);


    /// The first run, given its name and the code twice over.

    public static SetupFinish SetupFinish(string name, string first,
        string second) =>
        new(name, new[] { first, second }, null);


    /// The named cards, as references.

    static IReadOnlyList<Ref> People(IReadOnlyList<Id> people) =>
        [.. people.Select(p => p.Ref)];


    /// The new group, among the named cards.

    public static GroupCreate GroupCreate(string name, IReadOnlyList<Id> people) =>
        new(name, People(people), null);


    /// Adding cards to a group, each by their name.

    public static GroupAdd GroupAdd(Id group, IReadOnlyList<Id> people) =>
        new(group.Ref, People(people), null);


    /// Taking a card out, given its name, or the name it signs itself
    /// with, by which the card is then found.

    public static GroupRemove GroupRemove(Id group, string who) =>
        new(group.Ref, Named(who, "group-remove.who"));


    /// Giving a card a role, an admin or back to a member, told the
    /// case only if it cares.

    public static GroupRole GroupRole(Id group, string who, string role) =>
        new(group.Ref, Named(who, "group-role.who"), role);


    /// The one setting a group has, for here, to be kept for good,
    /// so it is saved at once.

    public static GroupSet KeepForGood(Id group, string name) =>
        new(group.Ref, name, null, false);


    /// Taking the center back, with none answering it.

    public static GroupPostAgain PostAgain(Id group) => new(group.Ref);


    /// Marking a group's move as seen.

    public static GroupMovedSeen MovedSeen(Id group) => new(group.Ref);


    /// The move of a card to another key, by the one keys, its own
    /// admin starts it and every other admin answers by hand. `movesTo`
    /// is parallel to it when it is the one of two cards that were
    /// told apart as one.

    public static GroupConfirmMove ConfirmMove(Id group, IReadOnlyList<Id> moves,
        IReadOnlyList<Id> movesTo) =>
        new(group.Ref, [.. moves.Select(m => m.Bytes)],
            movesTo.Count == moves.Count && movesTo.Count > 0
                ? [.. movesTo.Select(m => m.Bytes)] : null);


    /// Keying in a call, which starts it toward whoever is there.

    public static GroupConnect GroupConnect(Id group, string shown) =>
        new(group.Ref, Named(shown, "group-connect.who"), null);


    /// What the last seconds were worth, and whether whatever ran is
    /// to go on, the one answer by the ack to a call of power.

    public static Conditions Conditions(bool pluggedIn) =>
        new(pluggedIn, false);


    /// Some words to the system clipboard, as whole. The text's line
    /// endings are taken to one, for a field of the program writes
    /// one way, and a paste into a box of it reads one way too.

    public static ClipCopy ClipCopy(string text) =>
        new(text.Replace("\r\n", "\n"));


    /// Letting the device carry another's words on, off is what it
    /// is back from. `thisDevice` is the one device when there were
    /// two, told only when it is.

    public static Router Router(bool on, bool thisDevice) =>
        new(on, thisDevice ? true : null);


    /// Putting a device's code up on the screen, for the one above
    /// it. A device is until it is picked.

    public static PairShow PairShow(string device) =>
        new((device.Length > 0) ? device : null);


    /// Keying in another's code by hand, which says when and what it
    /// is the name of.

    public static PairType PairType(string code, string at, bool admin) =>
        new(code, at.Length > 0 ? at : null, admin ? true : null, null, null);


    /// The asking to get into a group, which tries the center itself
    /// first, and says the announcement is fine there of.

    public static GroupJoin GroupJoin(Id group, bool? reach = null) =>
        new(group.Ref, reach);


    /// Not to get into a group when asked, gone without saying it wants
    /// it known still, that being the default.

    public static GroupDecline GroupDecline(Id group) => new(group.Ref);


    /// Yes to an introduction received, which starts to get into the card.

    public static IntroductionAccept IntroductionAccept(Id id) => new(id.Ref);


    /// No to an introduction received, which keeps it on the device no longer.

    public static IntroductionDecline IntroductionDecline(Id id) => new(id.Ref);


    /// The members of a group, towards the window of them and their
    /// listing, taken off the group's own head.

    public static GroupMembers GroupMembers(Id group) =>
        new(group.Ref, null, null);


    /// One card's state at its post box, towards its own groups and
    /// introductions in the answer.

    public static ContactStatus ContactStatus(Id who) =>
        new(who.Ref, null, null, null, null);


    /// Telling a card that one of its devices is no longer to be
    /// hosted, by the device's name.

    public static Contact ContactHostOut(Id who, string device) =>
        new(who.Ref, "no-host", null, null, null, device);


    /// The announcement of oneself wanting to be got into and met by a
    /// group, asked for by name, 'group-info's contacts let in being
    /// granted to it always.

    public static GroupReach GroupReach(Id group, bool share) =>
        new(group.Ref, share, null);


    /// The asking whether one is still wanted in a group by the host
    /// that holds it, in the answer that the next successful center
    /// sync with a host leaves behind.

    public static GroupLeaving GroupLeaving(Id group) => new(group.Ref);


    /// Going away from a group, the admins to hand it to if any, and
    /// `anyway` to leave regardless.

    public static GroupLeave GroupLeave(Id group, IReadOnlyList<Id>? admins,
        bool anyway) =>
        new(group.Ref, admins is null ? null : [.. admins.Select(a => a.Ref)],
            anyway ? true : null);


    /// The asking to pick up a group one has left again of one's own
    /// will, refused by a host once a date is told.

    public static GroupRejoin GroupRejoin(Id group) =>
        new(group.Ref);


    /// A group made for a call, among the named cards, marked as such.

    public static GroupCreate GroupForCall(string name, IReadOnlyList<Id> people) =>
        new(name, People(people), true);


    /// An invite card's address and what it allows, the label and
    /// the federation required are told on their own.

    public static Invite Invite(bool hostsOnly, string address, string? meantFor = null) =>
        new(string.IsNullOrWhiteSpace(address) ? null : address.Trim(), null,
            hostsOnly, null, string.IsNullOrWhiteSpace(meantFor) ? null : meantFor.Trim());


    /// A card read off now, entered one's own, by the code it signed.
    /// A location is the short line of words, the long code or the
    /// raw hex another ask takes the above of.

    public static Accept Accept(string code, string via) =>
        new(code, null, via, null, null, null);


    /// What is older, for the browser to read of a holding which is
    /// not there to look at.

    public static History History(string path) => new(path, null, null);


    /// What is to be reached when thrown away, for one folder.

    public static Deleted Deleted(string folder) => new(folder, null, null, null);


    /// How many old versions of a live file to be kept under its name, 
    /// awaiting the yes to be told silently, the default is none. 
    /// Zero keeps it, naming which of them is then the one kept.

    public static KeepOld KeepOld(string keep, Id? space) =>
        new(keep, space?.Ref);


    /// What the deleted-things holds in all, before the empty of it.

    public static HistoryEmpty HistoryEmpty(Id? space) => new(space?.Ref);


    /// The whole thing carried over again, and handed over. What the
    /// devices are, as their metadata names them, and what the
    /// holding is allowed, the words typed on.

    public static HostOffer HostOffer(Id who, IReadOnlyList<string> devices,
        long envelopes, long relayMb) =>
        new(who.Ref, devices.ToArray(), envelopes, relayMb);


    /// At the one whose holding is offered, to be held after all.

    public static HostAccept HostAccept(Id who) => new(who.Ref);


    /// Ending the holding of a card.

    public static HostEnd HostEnd(Id who) => new(who.Ref);


    /// The registered people set, what the guardians are keyed by in
    /// the strings, put away and back.

    public static GuardiansAsk GuardiansAsk(string who) =>
        new(Named(who, "guardians-ask.who"));


    /// Yes to a guardianship, the one whose person was registered
    /// speaking it once, the threshold and the name read off the
    /// record online, and nothing of ours supplied.

    public static GuardingAccept GuardingAccept(string who) =>
        new(Named(who, "guarding-accept.who"));


    /// The guardians a person's recovery asks of, the threshold, 
    /// the time in days and the words, of the word given and the 
    /// one name settings told by hand. The words told on, or a 
    /// cleared with an empty, or not said at all when there were 
    /// no words before neither.

    public static GuardiansSet GuardiansSet(IEnumerable<string> who, int threshold,
        int days, string? words) =>
        new([.. who.Select((n, i) => Named(n, $"guardians-set.who[{i}]"))],
            threshold, days * 86400L, words?.Trim());


    /// The objections against the one set, none the empty list.

    public static GuardiansObject GuardiansObject(string fingerprint) =>
        new(fingerprint);


    /// What one has been asked of, the list of the people who would 
    /// take the person back and the words said, always the card's own 
    /// one brought to life first, which is what keeps the person apart 
    /// from their own other cards.

    public static GuardingInvite GuardingInvite(string who) =>
        new(Named(who, "guarding-invite.who"), null);


    /// What one has been asked of, its recovery's facts, before the 
    /// word is to be given, only what the recovery has shown.

    public static GuardingCaution GuardingCaution(string who) =>
        new(Named(who, "guarding-caution.who"));


    /// The word that speaks for a guardianship, the one of the three
    /// that the case calls for. The two sign yes to speaking for the
    /// person, the form told on the same line of words is what the
    /// device's own to-do leaves behind. Change is telling that what
    /// was accepted is for another card instead, on the change the
    /// guardianship has had.

    public static WireRecord Heeded(Heed act, string who, bool understood, string typed,
        string change) =>
        act switch
        {
            Heed.Endorse => new GuardingEndorse(
                    Named(who, "guarding-endorse.who"), typed.Trim(), understood),
            Heed.Change => new GuardingConfirmChange(
                    Named(who, "guarding-confirm-change.who"), change, understood),
            _ => new GuardingConfirm(
                    Named(who, "guarding-confirm.who"), typed.Trim(), understood),
        };


    /// Not to take the story of what is seen here, the one by the one
    /// who holds it and the date kept behind it for from now on, the
    /// fingerprint typed to show whose story is being taken off, not
    /// trusted if it does not match.

    public static GuardingNever GuardingNever(string who, string fingerprint) =>
        new(Named(who, "guarding-never.who"), fingerprint);


    /// The yes to a recovery, the code read off, the newest time told
    /// of and the account it takes over on, by its raw id, the one of
    /// a second entry from a device without an account of its own.

    public static Accept AcceptFor(string code, string who) =>
        new(code, null, null, null, null,
            Named(who, "accept.for"));


    /// The ask to start the recovery, from where the card is by the
    /// one who printed its code, to hear back of when to come and take it.

    public static RecoverStart RecoverStart(string code) =>
        new(code, null);


    /// The ask to check an account back, the newest time and what it
    /// stands on. Without an account is told only when it is not the
    /// usual one.

    public static RecoverFinish RecoverFinish(long? lostAt,
        bool withoutAccount) =>
        new(withoutAccount ? true : null, lostAt);


    /// The ask to undo a recovery, onto a card with another id by the
    /// same name, by the raw id the accept was told back.

    public static RecoverUndo RecoverUndo(Id to) =>
        new(to.Bytes);


    /// The yes to the times the answer ran through, which clears the
    /// counter of them of these. Undo is not refused of in that time.

    public static RecoverKeptSeen RecoverKeptSeen(IEnumerable<Id> shown) =>
        new([.. shown.Select(t => t.Bytes)]);
}
