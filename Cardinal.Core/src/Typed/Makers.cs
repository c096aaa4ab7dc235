/*
 * Builds typed records from decoded field values and describes field types. Each of the three
 * makers maps a record number and an array of slots to one constructor call, reading each slot by
 * position. An unknown number throws InvalidOperationException. FieldType parses a compact code
 * string into a tree of field types. It maps each type to a CLR type, creates typed arrays of that
 * type, and prints a readable name. Types that carry no extra data share cached singletons, and
 * the lookups that each instance derives (its Desc and Clr) are computed once and stored on that
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Cardinal.Core.Typed
  {
    // The replies. One place that knows the number of each record and the order
    // of its fields; everything else is the shape the messages give.
    internal sealed class ReplyMaker : Maker
      {
        /// <summary>
        /// The maker has no state of its own, so this single shared instance serves every caller.
        /// </summary>
        internal static readonly ReplyMaker One = new ReplyMaker();

        /// <summary>
        /// Every slot is read by position, so the slot order must match the constructor's parameter
        /// order exactly. A cast catches only a type mismatch: swapping two neighbouring text
        /// slots, such as the two in case 5, builds a wrong record without any error. For example,
        /// id 3 reads only v[0].N and builds a NetworkChangedReply. Extra trailing slots are
        /// ignored. A short array throws IndexOutOfRangeException. A null O cast to string, byte[]
        /// or a list passes through as null, because the ! only silences the compiler. Case 106
        /// reads no slots at all. Any id outside 0 to 106 throws.
        /// </summary>
        internal override WireRecord Make( int id, Slot[] v )
          => id switch
            {
              0 => new Records.HelloReply( v[0].N, (string) v[1].O! ),
              1 => new Records.StatusReply( (Records.Bluetooth) v[0].O!, v[1].N, (Records.Conditions) v[2].O!, v[3].N, (Records.Copies) v[4].O!, (IReadOnlyList<Records.Device>) v[5].O!, v[6].Bool, (string) v[7].O!, v[8].OptN, (byte[]) v[9].O!, (byte[]) v[10].O!, (Records.Inspection) v[11].O!, (IReadOnlyList<string>) v[12].O!, (string) v[13].O!, (string) v[14].O!, (string) v[15].O!, (string) v[16].O!, v[17].OptN, (string) v[18].O!, (Records.Network) v[19].O!, v[20].N, v[21].N, (Records.OldVersions) v[22].O!, (Records.Pairing) v[23].O!, (IReadOnlyList<string>) v[24].O!, v[25].Bool, (Records.Progress) v[26].O!, v[27].Bool, v[28].Bool, (string) v[29].O!, (Records.Router) v[30].O!, (IReadOnlyList<Records.Space>) v[31].O!, v[32].N, v[33].Bool, v[34].OptN, (Records.Redial) v[35].O!, (IReadOnlyList<string>) v[36].O! ),
              2 => new Records.ConditionsReply( v[0].Bool, v[1].Bool, v[2].OptBool ),
              3 => new Records.NetworkChangedReply( v[0].N ),
              4 => new Records.SetupBeginReply( (IReadOnlyList<long>) v[0].O!, (IReadOnlyList<string>) v[1].O! ),
              5 => new Records.SetupFinishReply( (string) v[0].O!, (string) v[1].O! ),
              6 => new Records.MeReply( (string) v[0].O!, v[1].Bool ),
              7 => new Records.DevicesReply( (IReadOnlyList<Records.Device>) v[0].O!, v[1].Bool, v[2].OptN ),
              8 => new Records.DeviceRenameReply( (byte[]) v[0].O!, (string) v[1].O! ),
              9 => new Records.RemoveDeviceReply( v[0].N, (string) v[1].O! ),
              10 => new Records.PairShowReply( (IReadOnlyList<string>) v[0].O!, (string) v[1].O! ),
              11 => new Records.PairStatusReply( (string) v[0].O!, (string) v[1].O!, (string) v[2].O!, v[3].OptBool, (string) v[4].O!, (string) v[5].O! ),
              12 => new Records.PairTypeReply( (string) v[0].O! ),
              13 => new Records.ContactsReply( (IReadOnlyList<Records.Contact>) v[0].O!, v[1].Bool, v[2].OptN ),
              14 => new Records.ContactReply( (string) v[0].O!, (string) v[1].O!, v[2].OptBool, (string) v[3].O!, (IReadOnlyList<Records.GroupShown>) v[4].O!, (string) v[5].O!, (string) v[6].O! ),
              15 => new Records.ContactStatusReply( (IReadOnlyList<Records.ContactsDevice>) v[0].O!, v[1].Bool, (byte[]) v[2].O!, v[3].OptN, v[4].Bool, (IReadOnlyList<Records.Step>) v[5].O!, v[6].N, (string) v[7].O!, v[8].OptN, v[9].Bool, v[10].OptN, v[11].N, (string) v[12].O!, (Records.Nearby) v[13].O!, (IReadOnlyList<Records.Step>) v[14].O!, v[15].Bool, v[16].Bool, (Records.Router) v[17].O!, (IReadOnlyList<Records.Step>) v[18].O!, (string) v[19].O!, (IReadOnlyList<Records.ReachSeen>) v[20].O!, v[21].Bool, (IReadOnlyList<Records.ReachSeen>) v[22].O!, v[23].Bool, v[24].OptN ),
              16 => new Records.ConversationsReply( (IReadOnlyList<Records.Conversation>) v[0].O!, v[1].Bool, v[2].OptN ),
              17 => new Records.MessagesReply( (byte[]) v[0].O!, (IReadOnlyList<Records.Message>) v[1].O!, (string) v[2].O!, v[3].Bool, (byte[]) v[4].O! ),
              18 => new Records.SayReply( v[0].OptBool ),
              19 => new Records.SaveAttachmentReply( (string) v[0].O!, v[1].N ),
              20 => new Records.MarkReadReply( v[0].Bool, v[1].Bool, (string) v[2].O! ),
              21 => new Records.ReadMarkersReply( v[0].Bool ),
              22 => new Records.InviteReply( (string) v[0].O! ),
              23 => new Records.AcceptReply( (string) v[0].O!, (byte[]) v[1].O!, v[2].OptBool ),
              24 => new Records.InvitationsReply( (IReadOnlyList<Records.Invitation>) v[0].O!, v[1].Bool, v[2].OptN ),
              25 => new Records.IntroductionsReply( (IReadOnlyList<Records.Introduction>) v[0].O!, v[1].Bool, v[2].OptN ),
              26 => new Records.IntroductionAcceptReply( (string) v[0].O!, (byte[]) v[1].O! ),
              27 => new Records.GroupsReply( (IReadOnlyList<Records.Group>) v[0].O!, (IReadOnlyList<Records.Offer>) v[1].O!, v[2].Bool, v[3].OptN, (IReadOnlyList<Records.Rejoin>) v[4].O! ),
              28 => new Records.GroupCreateReply( (byte[]) v[0].O!, (string) v[1].O! ),
              29 => new Records.GroupJoinReply( (byte[]) v[0].O!, (string) v[1].O!, v[2].OptBool, v[3].OptBool ),
              30 => new Records.GroupLeaveReply( (IReadOnlyList<string>) v[0].O! ),
              31 => new Records.GroupReachReply( v[0].OptBool, v[1].OptBool, v[2].OptBool ),
              32 => new Records.GroupRemoveReply( (byte[]) v[0].O!, (IReadOnlyList<byte[]>) v[1].O!, (byte[]) v[2].O! ),
              33 => new Records.GroupMembersReply( (byte[]) v[0].O!, (IReadOnlyList<Records.Member>) v[1].O!, (string) v[2].O!, v[3].Bool, v[4].OptN ),
              34 => new Records.GroupConnectReply( v[0].OptBool ),
              35 => new Records.GroupRoleReply( (byte[]) v[0].O!, (byte[]) v[1].O! ),
              36 => new Records.GroupPostAgainReply( v[0].N ),
              37 => new Records.GroupConfirmMoveReply( v[0].N ),
              38 => new Records.GroupLeavingReply( (IReadOnlyList<string>) v[0].O!, v[1].Bool, (byte[]) v[2].O!, (string) v[3].O!, (IReadOnlyList<Records.RelayedFor>) v[4].O! ),
              39 => new Records.GroupRejoinReply( (byte[]) v[0].O!, (string) v[1].O! ),
              40 => new Records.CallReply( (Records.Call) v[0].O!, (Records.CallEnded) v[1].O! ),
              41 => new Records.ClipCopyReply( v[0].N ),
              42 => new Records.ClipReply( (string) v[0].O!, v[1].OptBool, v[2].OptN, (string) v[3].O! ),
              43 => new Records.FilesReply( (IReadOnlyList<Records.File>) v[0].O!, (string) v[1].O!, (Records.Place) v[2].O!, v[3].Bool, v[4].OptN ),
              44 => new Records.MkdirReply( (string) v[0].O! ),
              45 => new Records.MoveReply( (string) v[0].O! ),
              46 => new Records.RemoveReply( (string) v[0].O! ),
              47 => new Records.CopyReply( (string) v[0].O! ),
              48 => new Records.PutReply( (string) v[0].O! ),
              49 => new Records.SaveReply( (string) v[0].O!, v[1].N ),
              50 => new Records.WriteReply( (string) v[0].O! ),
              51 => new Records.ShareReply( v[0].Bool, (string) v[1].O! ),
              52 => new Records.MountReply( (string) v[0].O! ),
              53 => new Records.FlushReply( v[0].N ),
              54 => new Records.ConflictsReply( (IReadOnlyList<Records.Conflict>) v[0].O!, v[1].Bool, v[2].OptN ),
              55 => new Records.HistoryReply( (string) v[0].O!, (IReadOnlyList<Records.Version>) v[1].O!, v[2].Bool, v[3].OptN ),
              56 => new Records.RestoreReply( (string) v[0].O!, v[1].N ),
              57 => new Records.PinReply( v[0].Bool, (string) v[1].O! ),
              58 => new Records.UnpinReply( v[0].Bool, (string) v[1].O! ),
              59 => new Records.RetentionReply( (string) v[0].O! ),
              60 => new Records.KeepOldReply( (string) v[0].O! ),
              61 => new Records.FreeSpaceReply( v[0].N, v[1].OptBool, v[2].OptN, v[3].N, (Records.OnlyHere) v[4].O!, v[5].OptBool, (IReadOnlyList<string>) v[6].O! ),
              62 => new Records.SpaceUsageReply( (IReadOnlyList<Records.SpaceUsage>) v[0].O!, v[1].Bool, v[2].OptN ),
              63 => new Records.HistoryEmptyReply( v[0].N, v[1].N, v[2].N ),
              64 => new Records.GuardiansReply( (IReadOnlyList<string>) v[0].O!, (IReadOnlyList<Records.GuardianChange>) v[1].O!, (IReadOnlyList<string>) v[2].O!, v[3].Bool, v[4].N, (string) v[5].O!, v[6].Bool, v[7].N, (IReadOnlyList<string>) v[8].O!, (IReadOnlyList<string>) v[9].O!, (IReadOnlyList<Records.Recovery>) v[10].O!, v[11].N ),
              65 => new Records.GuardiansSetReply( v[0].N, (string) v[1].O!, (IReadOnlyList<string>) v[2].O!, v[3].Bool, v[4].N ),
              66 => new Records.GuardiansAskReply( (string) v[0].O! ),
              67 => new Records.GuardingReply( (IReadOnlyList<string>) v[0].O!, (IReadOnlyList<string>) v[1].O!, (IReadOnlyList<Records.Guarded>) v[2].O!, (IReadOnlyList<string>) v[3].O!, v[4].N, (IReadOnlyList<Records.NoLongerNeeded>) v[5].O! ),
              68 => new Records.GuardingInviteReply( (string) v[0].O!, (string) v[1].O! ),
              69 => new Records.GuardingAcceptReply( v[0].Bool, (string) v[1].O!, (byte[]) v[2].O! ),
              70 => new Records.GuardingConfirmChangeReply( (IReadOnlyList<string>) v[0].O!, (IReadOnlyList<string>) v[1].O!, (IReadOnlyList<Records.Guarded>) v[2].O!, (IReadOnlyList<string>) v[3].O!, v[4].N, (IReadOnlyList<Records.NoLongerNeeded>) v[5].O! ),
              71 => new Records.GuardingNeverReply( (IReadOnlyList<string>) v[0].O!, (IReadOnlyList<string>) v[1].O!, (IReadOnlyList<Records.Guarded>) v[2].O!, (IReadOnlyList<string>) v[3].O!, v[4].N, (IReadOnlyList<Records.NoLongerNeeded>) v[5].O! ),
              72 => new Records.GuardingCautionReply( (string) v[0].O!, (string) v[1].O! ),
              73 => new Records.GuardingEndorseReply( (IReadOnlyList<string>) v[0].O!, (IReadOnlyList<string>) v[1].O!, (IReadOnlyList<Records.Guarded>) v[2].O!, (IReadOnlyList<string>) v[3].O!, v[4].N, (IReadOnlyList<Records.NoLongerNeeded>) v[5].O! ),
              74 => new Records.GuardingConfirmReply( (IReadOnlyList<string>) v[0].O!, (IReadOnlyList<string>) v[1].O!, (IReadOnlyList<Records.Guarded>) v[2].O!, (IReadOnlyList<string>) v[3].O!, v[4].N, (IReadOnlyList<Records.NoLongerNeeded>) v[5].O! ),
              75 => new Records.RecoverReply( v[0].OptBool, v[1].OptN, v[2].OptN, (string) v[3].O!, v[4].OptN, v[5].OptN, v[6].OptBool, (byte[]) v[7].O!, v[8].OptBool, v[9].OptN, (IReadOnlyList<Records.LostDevice>) v[10].O!, (IReadOnlyList<Records.PairAgain>) v[11].O!, v[12].OptN, v[13].OptN, v[14].Bool, v[15].OptBool, (string) v[16].O!, (IReadOnlyList<Records.KeptChange>) v[17].O!, (IReadOnlyList<string>) v[18].O! ),
              76 => new Records.RecoverStartReply( (string) v[0].O!, (byte[]) v[1].O! ),
              77 => new Records.RecoverInviteReply( (string) v[0].O!, (string) v[1].O! ),
              78 => new Records.RecoverLostAtReply( (IReadOnlyList<Records.LostDevice>) v[0].O! ),
              79 => new Records.RecoverCancelReply( (string) v[0].O! ),
              80 => new Records.RecoverFinishReply( v[0].Bool, (IReadOnlyList<Records.LostDevice>) v[1].O!, (IReadOnlyList<Records.PairAgain>) v[2].O!, (string) v[3].O!, (IReadOnlyList<string>) v[4].O! ),
              81 => new Records.KeepWorkReply( v[0].N, (IReadOnlyList<Records.SetAside>) v[1].O! ),
              82 => new Records.RecoverySheetReply( (IReadOnlyList<Records.Host>) v[0].O! ),
              83 => new Records.RestoreFromHostReply( (string) v[0].O! ),
              84 => new Records.RecoverUndoReply( (byte[]) v[0].O!, (IReadOnlyList<Records.KeptChange>) v[1].O! ),
              85 => new Records.RecoverKeptSeenReply( (IReadOnlyList<Records.KeptChange>) v[0].O! ),
              86 => new Records.RecoverStopWaitingReply( (IReadOnlyList<string>) v[0].O!, (IReadOnlyList<string>) v[1].O! ),
              87 => new Records.RouterReply( (string) v[0].O!, v[1].Bool, (string) v[2].O!, (IReadOnlyList<string>) v[3].O!, (Records.Network) v[4].O!, v[5].Bool, (string) v[6].O!, v[7].OptN, v[8].Bool ),
              88 => new Records.BluetoothReply( v[0].OptBool, v[1].N, (string) v[2].O!, (string) v[3].O!, v[4].Bool, v[5].OptN, (string) v[6].O!, v[7].N, v[8].N, (string) v[9].O!, v[10].N, v[11].OptBool ),
              89 => new Records.NetworkReply( v[0].OptBool, v[1].Bool, v[2].Bool, v[3].Bool, (string) v[4].O!, (string) v[5].O!, v[6].Bool ),
              90 => new Records.HostReply( (IReadOnlyList<Records.Host>) v[0].O!, (IReadOnlyList<string>) v[1].O! ),
              91 => new Records.HostOffReply( (IReadOnlyList<Records.Host>) v[0].O! ),
              92 => new Records.PeerAddReply( (string) v[0].O! ),
              93 => new Records.PeerListReply( (IReadOnlyList<Records.Peer>) v[0].O!, v[1].Bool, v[2].OptN ),
              94 => new Records.HostOfferReply( (IReadOnlyList<string>) v[0].O!, (string) v[1].O!, (IReadOnlyList<Records.Hostable>) v[2].O! ),
              95 => new Records.HostAcceptReply( (string) v[0].O! ),
              96 => new Records.HostEndReply( v[0].Bool ),
              97 => new Records.HostingReply( (IReadOnlyList<string>) v[0].O!, (IReadOnlyList<Records.Hosting>) v[1].O!, (string) v[2].O!, (IReadOnlyList<Records.Hostable>) v[3].O! ),
              98 => new Records.AppQuestionsReply( (IReadOnlyList<Records.AppQuestion>) v[0].O!, v[1].Bool, v[2].OptN ),
              99 => new Records.ApprovalsReply( (IReadOnlyList<Records.Approval>) v[0].O!, v[1].Bool, v[2].OptN ),
              100 => new Records.AppOffersReply( (IReadOnlyList<Records.AppOffer>) v[0].O!, v[1].Bool, v[2].OptN ),
              101 => new Records.AppJoinReply( (byte[]) v[0].O!, (string) v[1].O! ),
              102 => new Records.WakeReply( v[0].N ),
              103 => new Records.DeletedReply( (IReadOnlyList<Records.DeletedFile>) v[0].O!, (string) v[1].O!, v[2].Bool, v[3].OptN ),
              104 => new Records.UndeleteReply( (byte[]) v[0].O!, (string) v[1].O! ),
              105 => new Records.Program.Store( (Records.DataHeld) v[0].O!, (string) v[1].O!, (string) v[2].O!, (string) v[3].O! ),
              106 => new Records.Program.Clear(),
              _ => throw new InvalidOperationException( $"no record {id}" )
            };
      }

    // The argument messages.
    internal sealed class ArgsMaker : Maker
      {
        /// <summary>
        /// This is the one shared instance; the maker has no state of its own.
        /// </summary>
        internal static readonly ArgsMaker One = new ArgsMaker();

        /// <summary>
        /// This covers ids 0 to 18. Most cases read two optional numbers; the cases that do more
        /// also read a Ref, a text value or an optional flag first. The positional rules are the
        /// same as in ReplyMaker: the slot order must follow the constructor, and a short array
        /// throws IndexOutOfRangeException.
        /// </summary>
        internal override WireRecord Make( int id, Slot[] v )
          => id switch
            {
              0 => new Asks.Status( v[0].OptN, v[1].OptN ),
              1 => new Asks.Devices( v[0].OptN, v[1].OptN ),
              2 => new Asks.Contacts( v[0].OptBool, v[1].OptN, v[2].OptN ),
              3 => new Asks.ContactStatus( (Ref) v[0].O!, v[1].OptBool, (string) v[2].O!, v[3].OptN, v[4].OptN ),
              4 => new Asks.Conversations( v[0].OptN, v[1].OptN ),
              5 => new Asks.Messages( (Ref) v[0].O!, (Ref) v[1].O!, (Ref) v[2].O!, v[3].OptN ),
              6 => new Asks.Invitations( v[0].OptN, v[1].OptN ),
              7 => new Asks.Introductions( v[0].OptN, v[1].OptN ),
              8 => new Asks.Groups( v[0].OptN, v[1].OptN ),
              9 => new Asks.GroupMembers( (Ref) v[0].O!, v[1].OptN, v[2].OptN ),
              10 => new Asks.Files( (string) v[0].O!, v[1].OptN, v[2].OptN ),
              11 => new Asks.Conflicts( v[0].OptN, v[1].OptN ),
              12 => new Asks.History( (string) v[0].O!, v[1].OptN, v[2].OptN ),
              13 => new Asks.SpaceUsage( v[0].OptN, v[1].OptN ),
              14 => new Asks.PeerList( v[0].OptN, v[1].OptN ),
              15 => new Asks.AppQuestions( v[0].OptN, v[1].OptN ),
              16 => new Asks.Approvals( v[0].OptN, v[1].OptN ),
              17 => new Asks.AppOffers( v[0].OptN, v[1].OptN ),
              18 => new Asks.Deleted( (string) v[0].O!, v[1].OptN, v[2].OptN, v[3].OptBool ),
              _ => throw new InvalidOperationException( $"no record {id}" )
            };
      }

    /// <summary>
    /// Builds records of two nested groups, CallMedia and Watch, under one shared numbering.
    /// </summary>
    internal sealed class MessageMaker : Maker
      {
        /// <summary>
        /// This is the one shared instance; the maker holds no state.
        /// </summary>
        internal static readonly MessageMaker One = new MessageMaker();

        /// <summary>
        /// Ids 0 to 6 build CallMedia records and ids 7 to 9 build Watch records, so a new
        /// CallMedia case cannot take the number 7 without renumbering the Watch cases. For
        /// example, id 2 reads two numbers and then bytes to build a Viewport. Any other id throws
        /// InvalidOperationException.
        /// </summary>
        internal override WireRecord Make( int id, Slot[] v )
          => id switch
            {
              0 => new Records.CallMedia.Audio( (byte[]) v[0].O!, (byte[]) v[1].O! ),
              1 => new Records.CallMedia.Frame( (byte[]) v[0].O!, (byte[]) v[1].O!, (byte[]) v[2].O!, v[3].OptN ),
              2 => new Records.CallMedia.Viewport( v[0].N, v[1].N, (byte[]) v[2].O! ),
              3 => new Records.CallMedia.Level( v[0].N, (byte[]) v[1].O! ),
              4 => new Records.CallMedia.Asked( v[0].Bool, v[1].Bool ),
              5 => new Records.CallMedia.Key( (byte[]) v[0].O!, v[1].N ),
              6 => new Records.CallMedia.Camera( v[0].Bool ),
              7 => new Records.Watch.Changed( v[0].N ),
              8 => new Records.Watch.Reached( (byte[]) v[0].O!, (string) v[1].O! ),
              9 => new Records.Watch.NewContact( (byte[]) v[0].O!, (string) v[1].O!, (string) v[2].O!, (string) v[3].O! ),
              _ => throw new InvalidOperationException( $"no record {id}" )
            };
      }

    // The type of one field, read from its one-letter code.
    internal sealed class FieldType
      {
        /// <summary>
        /// This is the kind picked by the code letter, and it decides which branch Clr, NewArray
        /// and ToString take.
        /// </summary>
        internal readonly Code Code;
        /// <summary>
        /// The value is -1 except for a bytes code followed by digits, where it holds the parsed
        /// length; "B32" gives 32.
        /// </summary>
        internal readonly int Size;
        /// <summary>
        /// This is set only for lists and holds the element type parsed from the rest of the
        /// string.
        /// </summary>
        internal readonly FieldType? Item;
        /// <summary>
        /// This is set only for '@' codes and holds the whole remainder of the string after the
        /// '@'.
        /// </summary>
        internal readonly string? Record;
        /// <summary>
        /// This caches the descriptor that Desc looks up, so Descs.Named runs at most once per
        /// instance.
        /// </summary>
        private Desc? desc;
        /// <summary>
        /// This caches the result of Clr, including the generic list type built by reflection.
        /// </summary>
        private Type? clr;

        /// <summary>
        /// Only Of and the static singletons construct instances. The defaults leave Size at -1 and
        /// Item and Record at null, which is what every code other than bytes, list and record
        /// needs.
        /// </summary>
        private FieldType( Code code, int size = -1, FieldType? item = null, string? record = null )
          {
            Code = code;
            Size = size;
            Item = item;
            Record = record;
          }

        /// <summary>
        /// This is meaningful only for record-coded types, the only ones whose Record is set. Clr
        /// and NewArray reach it for records, Clr through its default branch.
        /// </summary>
        internal Desc Desc => desc ??= Descs.Named( Record! );

        /// <summary>
        /// The parser reads the letter at position at. A list recurses on the next position, so
        /// "LLU" gives a list of lists of uint. Both '@' and a sized 'B' consume the rest of the
        /// string. "L@Device" becomes a list whose item has Record "Device", and "LB16" becomes a
        /// list of 16-byte fields. Trailing text after 'B' that is not a number makes int.Parse
        /// throw FormatException. An empty string, or a lone "L" with nothing after it, throws
        /// IndexOutOfRangeException. An unknown letter throws InvalidOperationException. The
        /// invariant culture keeps the parsed size independent of the machine's locale settings.
        /// </summary>
        internal static FieldType Of( string s, int at = 0 )
          => s[at] switch
            {
              'T' => TextT,
              'B' => at + 1 < s.Length
                       ? new FieldType( Code.Bytes, int.Parse( s.AsSpan( at + 1 ), CultureInfo.InvariantCulture ) )
                       : BytesT,
              'U' => UintT,
              'I' => IntT,
              'O' => BoolT,
              'R' => RefT,
              'K' => KindT,
              'S' => ScalarT,
              'L' => new FieldType( Code.List, item: Of( s, at + 1 ) ),
              '@' => new FieldType( Code.Record, record: s.Substring( at + 1 ) ),
              _ => throw new InvalidOperationException( "no type " + s )
            };

        /// <summary>
        /// Uint and Int both map to long. A list builds IReadOnlyList&lt;T&gt; from its item's own
        /// Clr, so "LU" gives IReadOnlyList&lt;long&gt;. Record codes fall through to the default
        /// branch and take the type that their descriptor reports. The result is stored in clr, and
        /// because the singletons are shared, each of them computes it only once.
        /// </summary>
        internal Type Clr
          => clr ??= Code switch
            {
              Code.Text => typeof( string ),
              Code.Bytes => typeof( byte[] ),
              Code.Uint or Code.Int => typeof( long ),
              Code.Bool => typeof( bool ),
              Code.Ref => typeof( Ref ),
              Code.Kind => typeof( Kind ),
              Code.Scalar => typeof( Scalar ),
              Code.List => typeof( IReadOnlyList<> ).MakeGenericType( Item!.Clr ),
              _ => Desc.RecordType
            };

        /// <summary>
        /// This creates an array of n elements whose element type matches the field, for example
        /// long[] for both integer codes. Records hand the work to their descriptor. Lists fall to
        /// the default branch, which uses Array.CreateInstance with Clr and so yields an array of
        /// IReadOnlyList&lt;T&gt;. When n is zero, the result is an empty array of the right type.
        /// </summary>
        internal Array NewArray( int n )
          => Code switch
            {
              Code.Text => new string[n],
              Code.Bytes => new byte[n][],
              Code.Uint or Code.Int => new long[n],
              Code.Bool => new bool[n],
              Code.Ref => new Ref[n],
              Code.Kind => new Kind[n],
              Code.Scalar => new Scalar[n],
              Code.Record => Desc.NewArray( n ),
              _ => Array.CreateInstance( Clr, n )
            };

        /// <summary>
        /// This produces readable names for messages. "LU" prints as "[uint]", "L@Device" as
        /// "[*Device*]", and "B32" as "bytes (32)". A plain "B" has Size -1, so it falls to the
        /// default branch and prints "bytes". Scalar prints "int or text", and every other kind
        /// prints its lowercased enum name.
        /// </summary>
        public override string ToString()
          => Code switch
            {
              Code.List => $"[{Item}]",
              Code.Record => "*" + Record + "*",
              Code.Scalar => "int or text",
              Code.Bytes when Size >= 0 => $"bytes ({Size})",
              _ => Code.ToString().ToLowerInvariant()
            };

        /// <summary>
        /// These shared instances cover the codes that carry no size, item or record name. Every
        /// parse of such a code returns the same object, and its cached Clr is filled only once. A
        /// sized bytes code, a list or a record always gets a new instance.
        /// </summary>
        private static readonly FieldType TextT = new FieldType( Code.Text );
        private static readonly FieldType BytesT = new FieldType( Code.Bytes );
        private static readonly FieldType UintT = new FieldType( Code.Uint );
        private static readonly FieldType IntT = new FieldType( Code.Int );
        private static readonly FieldType BoolT = new FieldType( Code.Bool );
        private static readonly FieldType RefT = new FieldType( Code.Ref );
        private static readonly FieldType KindT = new FieldType( Code.Kind );
        private static readonly FieldType ScalarT = new FieldType( Code.Scalar );
      }
  }
