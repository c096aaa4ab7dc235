// The wire schema: one descriptor for each request, record, reply, stream message and program
// reply, with its fields in WireValues slot order. Generated from Asks.cs and Records.cs.
//
// The numbering is this project's own: requests are numbered by their place in Asks.cs, their
// fields from 1; replies and program replies number their fields from 2, since key 0 is the
// status; nested records, errors and stream messages from 1. The backend's own numbering is not
// in this repository, so this table must give way to the backend's generated one before the
// window can talk to the backend itself.
namespace Cardinal.Core.Typed;

/// <summary>
/// Every member of this class is a static readonly descriptor or a lookup built from them. C# runs
/// static field initializers in textual order, so Requests and named must stay below every
/// descriptor they list: placed above, they would capture null for each field not yet set. For the
/// same reason each reply descriptor, such as Q_STATUS_REPLY, is declared before the request that
/// passes it to its constructor, as every reply in this table is.
/// </summary>
internal static class Descs
{
    /// <summary>
    /// A Desc takes its wire name, the place of its layout text in Layouts packed as offset
    /// &lt;&lt; 16 | length, a maker object, and an index. Here offset 0 and length 61 select
    /// "1:application:?T|2:from:?T|3:name:?T|4:sentence:?T|5:space:?B", which is 16 + 10 + 10 + 14
    /// + 11 = 61 bytes. The offset comes back as value &gt;&gt; 16 and the length as value &amp;
    /// 0xFFFF, so a length must stay below 65536.
    /// </summary>
    internal static readonly Desc<Records.AppOffer> R_APP_OFFER = new("AppOffer", (0L << 16) | 61, RecordMaker.One, 0);
    /// <summary>
    /// Layout texts run end to end with no separator between descriptors, so the length is the only
    /// boundary. AppOffer's text ends with "5:space:?B" and this one begins at once with "1:asks",
    /// at 61, running 80 bytes to 140; AppSpace then starts at 141. Each nonzero entry's offset is
    /// the previous nonzero entry's offset plus its length, so adding or renaming one field shifts
    /// the offset of every descriptor after it.
    /// </summary>
    internal static readonly Desc<Records.AppQuestion> R_APP_QUESTION = new("AppQuestion", (61L << 16) | 80, RecordMaker.One, 1);
    /// <summary>
    /// The last argument counts up by one in table order within RecordMaker, from 0 at AppOffer to
    /// 69 at Voice; this is the third record, so it is 2. Records are in ordinal name order:
    /// AppSpace sorts before Approval because upper-case S comes before lower-case r. A record
    /// inserted in the middle renumbers every record after it as well as moving their offsets.
    /// </summary>
    internal static readonly Desc<Records.AppSpace> R_APP_SPACE = new("AppSpace", (141L << 16) | 20, RecordMaker.One, 2);
    internal static readonly Desc<Records.Approval> R_APPROVAL = new("Approval", (161L << 16) | 104, RecordMaker.One, 3);
    internal static readonly Desc<Records.Attachment> R_ATTACHMENT = new("Attachment", (265L << 16) | 29, RecordMaker.One, 4);
    internal static readonly Desc<Records.Bluetooth> R_BLUETOOTH = new("Bluetooth", (294L << 16) | 143, RecordMaker.One, 5);
    internal static readonly Desc<Records.Call> R_CALL = new("Call", (437L << 16) | 282, RecordMaker.One, 6);
    internal static readonly Desc<Records.CallEnded> R_CALL_ENDED = new("CallEnded", (719L << 16) | 54, RecordMaker.One, 7);
    internal static readonly Desc<Records.Conditions> R_CONDITIONS = new("Conditions", (773L << 16) | 37, RecordMaker.One, 8);
    internal static readonly Desc<Records.Conflict> R_CONFLICT = new("Conflict", (810L << 16) | 64, RecordMaker.One, 9);
    internal static readonly Desc<Records.Contact> R_CONTACT = new("Contact", (874L << 16) | 274, RecordMaker.One, 10);
    internal static readonly Desc<Records.ContactReach> R_CONTACT_REACH = new("ContactReach", (1148L << 16) | 46, RecordMaker.One, 11);
    internal static readonly Desc<Records.ContactsDevice> R_CONTACTS_DEVICE = new("ContactsDevice", (1194L << 16) | 329, RecordMaker.One, 12);
    internal static readonly Desc<Records.Conversation> R_CONVERSATION = new("Conversation", (1523L << 16) | 179, RecordMaker.One, 13);
    internal static readonly Desc<Records.Copies> R_COPIES = new("Copies", (1702L << 16) | 94, RecordMaker.One, 14);
    internal static readonly Desc<Records.DataHeld> R_DATA_HELD = new("DataHeld", (1796L << 16) | 111, RecordMaker.One, 15);
    internal static readonly Desc<Records.DeletedFile> R_DELETED_FILE = new("DeletedFile", (1907L << 16) | 66, RecordMaker.One, 16);
    internal static readonly Desc<Records.Device> R_DEVICE = new("Device", (1973L << 16) | 174, RecordMaker.One, 17);
    internal static readonly Desc<Records.Endpoint> R_ENDPOINT = new("Endpoint", (2147L << 16) | 46, RecordMaker.One, 18);
    internal static readonly Desc<Records.Fetch> R_FETCH = new("Fetch", (2193L << 16) | 48, RecordMaker.One, 19);
    internal static readonly Desc<Records.File> R_FILE = new("File", (2241L << 16) | 113, RecordMaker.One, 20);
    internal static readonly Desc<Records.Frames> R_FRAMES = new("Frames", (2354L << 16) | 14, RecordMaker.One, 21);
    internal static readonly Desc<Records.Group> R_GROUP = new("Group", (2368L << 16) | 344, RecordMaker.One, 22);
    /// <summary>
    /// The 94 bytes break down as "1:at:?I" (7), "|2:by:?T" (8), "|3:group:?B" (11),
    /// "|4:roles:?L@RoleChange" (22), "|5:seen:?I" (10), "|6:taken_out:?LT" (16), "|7:device:?T"
    /// (12) and "|8:to:?B" (8). GroupChange.From copies TakenOut, Roles, By, At, Group, Device and
    /// To from the record this describes.
    /// </summary>
    internal static readonly Desc<Records.GroupChange> R_GROUP_CHANGE = new("GroupChange", (2712L << 16) | 94, RecordMaker.One, 23);
    internal static readonly Desc<Records.GroupReach> R_GROUP_REACH = new("GroupReach", (2806L << 16) | 83, RecordMaker.One, 24);
    internal static readonly Desc<Records.GroupShown> R_GROUP_SHOWN = new("GroupShown", (2889L << 16) | 31, RecordMaker.One, 25);
    internal static readonly Desc<Records.Guarded> R_GUARDED = new("Guarded", (2920L << 16) | 225, RecordMaker.One, 26);
    internal static readonly Desc<Records.GuardianChange> R_GUARDIAN_CHANGE = new("GuardianChange", (3145L << 16) | 281, RecordMaker.One, 27);
    internal static readonly Desc<Records.Holder> R_HOLDER = new("Holder", (3426L << 16) | 146, RecordMaker.One, 28);
    internal static readonly Desc<Records.Host> R_HOST = new("Host", (3572L << 16) | 34, RecordMaker.One, 29);
    internal static readonly Desc<Records.Hostable> R_HOSTABLE = new("Hostable", (3606L << 16) | 46, RecordMaker.One, 30);
    internal static readonly Desc<Records.Hosting> R_HOSTING = new("Hosting", (3652L << 16) | 234, RecordMaker.One, 31);
    internal static readonly Desc<Records.Inspection> R_INSPECTION = new("Inspection", (3886L << 16) | 17, RecordMaker.One, 32);
    internal static readonly Desc<Records.Introduction> R_INTRODUCTION = new("Introduction", (3903L << 16) | 58, RecordMaker.One, 33);
    internal static readonly Desc<Records.Invitation> R_INVITATION = new("Invitation", (3961L << 16) | 118, RecordMaker.One, 34);
    /// <summary>
    /// KeptChange repeats many GroupChange field names under other slot numbers: taken_out is 9
    /// here and 6 there, roles is 8 here and 4 there, to is 10 here and 8 there. The two records
    /// cannot be read with one layout, although GroupChange.From accepts either and builds the same
    /// display record from both.
    /// </summary>
    internal static readonly Desc<Records.KeptChange> R_KEPT_CHANGE = new("KeptChange", (4079L << 16) | 147, RecordMaker.One, 35);
    internal static readonly Desc<Records.KnownPath> R_KNOWN_PATH = new("KnownPath", (4226L << 16) | 93, RecordMaker.One, 36);
    internal static readonly Desc<Records.LastMessage> R_LAST_MESSAGE = new("LastMessage", (4319L << 16) | 38, RecordMaker.One, 37);
    internal static readonly Desc<Records.LostDevice> R_LOST_DEVICE = new("LostDevice", (4357L << 16) | 33, RecordMaker.One, 38);
    internal static readonly Desc<Records.Member> R_MEMBER = new("Member", (4390L << 16) | 180, RecordMaker.One, 39);
    /// <summary>
    /// Message lays out "1:attachments:?L@Attachment" through "12:time:?I" in 163 bytes. Said.Of
    /// reads its id, mine, from, text, time and attachments fields, and when the text is null or
    /// empty it joins the attachment names with ", " instead, so a message holding only files still
    /// shows something.
    /// </summary>
    internal static readonly Desc<Records.Message> R_MESSAGE = new("Message", (4570L << 16) | 163, RecordMaker.One, 40);
    internal static readonly Desc<Records.Met> R_MET = new("Met", (4733L << 16) | 36, RecordMaker.One, 41);
    internal static readonly Desc<Records.Nearby> R_NEARBY = new("Nearby", (4769L << 16) | 40, RecordMaker.One, 42);
    /// <summary>
    /// Network's seven fields, "1:answered:?O" through "7:routers:O", take 74 bytes. NetworkReply
    /// below holds the same fields numbered 2 to 8 and is also 74 bytes, because every slot number
    /// stays a single digit in both. Compare Router and RouterReply, where moving from 9 to 10 adds
    /// one byte.
    /// </summary>
    internal static readonly Desc<Records.Network> R_NETWORK = new("Network", (4809L << 16) | 74, RecordMaker.One, 43);
    internal static readonly Desc<Records.NoLongerNeeded> R_NO_LONGER_NEEDED = new("NoLongerNeeded", (4883L << 16) | 37, RecordMaker.One, 44);
    internal static readonly Desc<Records.Offer> R_OFFER = new("Offer", (4920L << 16) | 101, RecordMaker.One, 45);
    internal static readonly Desc<Records.OldVersions> R_OLD_VERSIONS = new("OldVersions", (5021L << 16) | 66, RecordMaker.One, 46);
    internal static readonly Desc<Records.OnlyHere> R_ONLY_HERE = new("OnlyHere", (5087L << 16) | 19, RecordMaker.One, 47);
    internal static readonly Desc<Records.PairAgain> R_PAIR_AGAIN = new("PairAgain", (5106L << 16) | 18, RecordMaker.One, 48);
    internal static readonly Desc<Records.Pairing> R_PAIRING = new("Pairing", (5124L << 16) | 53, RecordMaker.One, 49);
    internal static readonly Desc<Records.Peer> R_PEER = new("Peer", (5177L << 16) | 21, RecordMaker.One, 50);
    internal static readonly Desc<Records.Place> R_PLACE = new("Place", (5198L << 16) | 39, RecordMaker.One, 51);
    internal static readonly Desc<Records.Progress> R_PROGRESS = new("Progress", (5237L << 16) | 95, RecordMaker.One, 52);
    internal static readonly Desc<Records.ReachSeen> R_REACH_SEEN = new("ReachSeen", (5332L << 16) | 73, RecordMaker.One, 53);
    internal static readonly Desc<Records.Reaction> R_REACTION = new("Reaction", (5405L << 16) | 28, RecordMaker.One, 54);
    internal static readonly Desc<Records.Recovery> R_RECOVERY = new("Recovery", (5433L << 16) | 185, RecordMaker.One, 55);
    internal static readonly Desc<Records.Redial> R_REDIAL = new("Redial", (5618L << 16) | 39, RecordMaker.One, 56);
    internal static readonly Desc<Records.Rejoin> R_REJOIN = new("Rejoin", (5657L << 16) | 32, RecordMaker.One, 57);
    internal static readonly Desc<Records.RelayedFor> R_RELAYED_FOR = new("RelayedFor", (5689L << 16) | 33, RecordMaker.One, 58);
    internal static readonly Desc<Records.RoleChange> R_ROLE_CHANGE = new("RoleChange", (5722L << 16) | 27, RecordMaker.One, 59);
    internal static readonly Desc<Records.Router> R_ROUTER = new("Router", (5749L << 16) | 126, RecordMaker.One, 60);
    internal static readonly Desc<Records.SetAside> R_SET_ASIDE = new("SetAside", (5875L << 16) | 34, RecordMaker.One, 61);
    internal static readonly Desc<Records.Space> R_SPACE = new("Space", (5909L << 16) | 53, RecordMaker.One, 62);
    internal static readonly Desc<Records.SpaceUsage> R_SPACE_USAGE = new("SpaceUsage", (5962L << 16) | 109, RecordMaker.One, 63);
    internal static readonly Desc<Records.Sparing> R_SPARING = new("Sparing", (6071L << 16) | 21, RecordMaker.One, 64);
    internal static readonly Desc<Records.Step> R_STEP = new("Step", (6092L << 16) | 24, RecordMaker.One, 65);
    internal static readonly Desc<Records.Succession> R_SUCCESSION = new("Succession", (6116L << 16) | 18, RecordMaker.One, 66);
    /// <summary>
    /// The 70 bytes are "1:reason:?T" (11), "|2:retry_in_s:I" (15), "|3:says:?T" (10), "|4:since:I"
    /// (10), "|5:theirs:O" (11) and "|6:version:?T" (13). Device.From reads the says field through
    /// d.Unreadable?.Says, so a device whose unreadable field is absent passes null to
    /// Words.UnreadableOf.
    /// </summary>
    internal static readonly Desc<Records.Unreadable> R_UNREADABLE = new("Unreadable", (6134L << 16) | 70, RecordMaker.One, 67);
    internal static readonly Desc<Records.Version> R_VERSION = new("Version", (6204L << 16) | 75, RecordMaker.One, 68);
    /// <summary>
    /// Voice is the seventieth and last record, index 69. Its text ends at 6279 + 78 = 6357,
    /// exactly where HelloReply's layout begins, so reply layouts follow the record layouts in
    /// Layouts with no gap.
    /// </summary>
    internal static readonly Desc<Records.Voice> R_VOICE = new("Voice", (6279L << 16) | 78, RecordMaker.One, 69);
    /// <summary>
    /// Reply indexes restart at 0 under ReplyMaker. The first field key here is 2, so
    /// "2:api:I|3:version:?T" is 7 + 13 = 20 bytes; writing a reply field as 1 would collide with
    /// no table entry, but it would no longer match the slot order this table uses for replies.
    /// </summary>
    internal static readonly Desc<Records.HelloReply> Q_HELLO_REPLY = new("HelloReply", (6357L << 16) | 20, ReplyMaker.One, 0);
    internal static readonly Desc<Records.StatusReply> Q_STATUS_REPLY = new("StatusReply", (6377L << 16) | 641, ReplyMaker.One, 1);
    internal static readonly Desc<Records.ConditionsReply> Q_CONDITIONS_REPLY = new("ConditionsReply", (7018L << 16) | 37, ReplyMaker.One, 2);
    /// <summary>
    /// A single field, "2:checking:I", fills all 12 bytes. Short replies like this still get a
    /// descriptor and a layout slice of their own.
    /// </summary>
    internal static readonly Desc<Records.NetworkChangedReply> Q_NETWORK_CHANGED_REPLY = new("NetworkChangedReply", (7055L << 16) | 12, ReplyMaker.One, 3);
    internal static readonly Desc<Records.SetupBeginReply> Q_SETUP_BEGIN_REPLY = new("SetupBeginReply", (7067L << 16) | 21, ReplyMaker.One, 4);
    internal static readonly Desc<Records.SetupFinishReply> Q_SETUP_FINISH_REPLY = new("SetupFinishReply", (7088L << 16) | 21, ReplyMaker.One, 5);
    internal static readonly Desc<Records.MeReply> Q_ME_REPLY = new("MeReply", (7109L << 16) | 17, ReplyMaker.One, 6);
    /// <summary>
    /// DevicesReply shows the usual paged reply: "2:devices:?L@Device" (19), "|3:more:O" (9) and
    /// "|4:next:?I" (10), 38 bytes in all. The list field's name matches the "devices" that
    /// Q_DEVICES passes as its list name, and the more and next fields follow it.
    /// </summary>
    internal static readonly Desc<Records.DevicesReply> Q_DEVICES_REPLY = new("DevicesReply", (7126L << 16) | 38, ReplyMaker.One, 7);
    internal static readonly Desc<Records.DeviceRenameReply> Q_DEVICE_RENAME_REPLY = new("DeviceRenameReply", (7164L << 16) | 18, ReplyMaker.One, 8);
    internal static readonly Desc<Records.RemoveDeviceReply> Q_REMOVE_DEVICE_REPLY = new("RemoveDeviceReply", (7182L << 16) | 21, ReplyMaker.One, 9);
    internal static readonly Desc<Records.PairShowReply> Q_PAIR_SHOW_REPLY = new("PairShowReply", (7203L << 16) | 21, ReplyMaker.One, 10);
    internal static readonly Desc<Records.PairStatusReply> Q_PAIR_STATUS_REPLY = new("PairStatusReply", (7224L << 16) | 64, ReplyMaker.One, 11);
    internal static readonly Desc<Records.PairTypeReply> Q_PAIR_TYPE_REPLY = new("PairTypeReply", (7288L << 16) | 9, ReplyMaker.One, 12);
    internal static readonly Desc<Records.ContactsReply> Q_CONTACTS_REPLY = new("ContactsReply", (7297L << 16) | 40, ReplyMaker.One, 13);
    internal static readonly Desc<Records.ContactReply> Q_CONTACT_REPLY = new("ContactReply", (7337L << 16) | 93, ReplyMaker.One, 14);
    /// <summary>
    /// ContactStatusReply is the second longest layout at 449 bytes, 25 fields numbered 2 to 26.
    /// Its paged list "2:devices:?L@ContactsDevice" holds ContactsDevice rather than Device,
    /// although Q_CONTACT_STATUS names the list "devices" just as Q_DEVICES and Q_STATUS do.
    /// "25:more:O" and "26:next:?I" close the layout.
    /// </summary>
    internal static readonly Desc<Records.ContactStatusReply> Q_CONTACT_STATUS_REPLY = new("ContactStatusReply", (7430L << 16) | 449, ReplyMaker.One, 15);
    internal static readonly Desc<Records.ConversationsReply> Q_CONVERSATIONS_REPLY = new("ConversationsReply", (7879L << 16) | 50, ReplyMaker.One, 16);
    /// <summary>
    /// MessagesReply's cursor is "6:next:?B", bytes, where After-paged replies use "?I". This
    /// matches Q_MESSAGES, the only Page.Before request, whose arguments take "3:before:?R" rather
    /// than an integer after.
    /// </summary>
    internal static readonly Desc<Records.MessagesReply> Q_MESSAGES_REPLY = new("MessagesReply", (7929L << 16) | 61, ReplyMaker.One, 17);
    internal static readonly Desc<Records.SayReply> Q_SAY_REPLY = new("SayReply", (7990L << 16) | 14, ReplyMaker.One, 18);
    internal static readonly Desc<Records.SaveAttachmentReply> Q_SAVE_ATTACHMENT_REPLY = new("SaveAttachmentReply", (8004L << 16) | 18, ReplyMaker.One, 19);
    internal static readonly Desc<Records.MarkReadReply> Q_MARK_READ_REPLY = new("MarkReadReply", (8022L << 16) | 28, ReplyMaker.One, 20);
    /// <summary>
    /// "2:on:O" is 6 bytes, the shortest nonzero layout in the table.
    /// </summary>
    internal static readonly Desc<Records.ReadMarkersReply> Q_READ_MARKERS_REPLY = new("ReadMarkersReply", (8050L << 16) | 6, ReplyMaker.One, 21);
    internal static readonly Desc<Records.InviteReply> Q_INVITE_REPLY = new("InviteReply", (8056L << 16) | 9, ReplyMaker.One, 22);
    internal static readonly Desc<Records.AcceptReply> Q_ACCEPT_REPLY = new("AcceptReply", (8065L << 16) | 37, ReplyMaker.One, 23);
    internal static readonly Desc<Records.InvitationsReply> Q_INVITATIONS_REPLY = new("InvitationsReply", (8102L << 16) | 46, ReplyMaker.One, 24);
    internal static readonly Desc<Records.IntroductionsReply> Q_INTRODUCTIONS_REPLY = new("IntroductionsReply", (8148L << 16) | 50, ReplyMaker.One, 25);
    internal static readonly Desc<Records.IntroductionAcceptReply> Q_INTRODUCTION_ACCEPT_REPLY = new("IntroductionAcceptReply", (8198L << 16) | 26, ReplyMaker.One, 26);
    /// <summary>
    /// GroupsReply is 73 bytes: "2:groups:?L@Group" (17), "|3:offers:?L@Offer" (18), "|4:more:O"
    /// (9), "|5:next:?I" (10) and "|6:rejoin:?L@Rejoin" (19). The paging fields sit between lists
    /// here, not at the end, so more and next are found by name and slot, not by position.
    /// </summary>
    internal static readonly Desc<Records.GroupsReply> Q_GROUPS_REPLY = new("GroupsReply", (8224L << 16) | 73, ReplyMaker.One, 27);
    internal static readonly Desc<Records.GroupCreateReply> Q_GROUP_CREATE_REPLY = new("GroupCreateReply", (8297L << 16) | 20, ReplyMaker.One, 28);
    internal static readonly Desc<Records.GroupJoinReply> Q_GROUP_JOIN_REPLY = new("GroupJoinReply", (8317L << 16) | 45, ReplyMaker.One, 29);
    internal static readonly Desc<Records.GroupLeaveReply> Q_GROUP_LEAVE_REPLY = new("GroupLeaveReply", (8362L << 16) | 12, ReplyMaker.One, 30);
    internal static readonly Desc<Records.GroupReachReply> Q_GROUP_REACH_REPLY = new("GroupReachReply", (8374L << 16) | 39, ReplyMaker.One, 31);
    internal static readonly Desc<Records.GroupRemoveReply> Q_GROUP_REMOVE_REPLY = new("GroupRemoveReply", (8413L << 16) | 34, ReplyMaker.One, 32);
    internal static readonly Desc<Records.GroupMembersReply> Q_GROUP_MEMBERS_REPLY = new("GroupMembersReply", (8447L << 16) | 59, ReplyMaker.One, 33);
    internal static readonly Desc<Records.GroupConnectReply> Q_GROUP_CONNECT_REPLY = new("GroupConnectReply", (8506L << 16) | 10, ReplyMaker.One, 34);
    internal static readonly Desc<Records.GroupRoleReply> Q_GROUP_ROLE_REPLY = new("GroupRoleReply", (8516L << 16) | 19, ReplyMaker.One, 35);
    internal static readonly Desc<Records.GroupPostAgainReply> Q_GROUP_POST_AGAIN_REPLY = new("GroupPostAgainReply", (8535L << 16) | 10, ReplyMaker.One, 36);
    internal static readonly Desc<Records.GroupConfirmMoveReply> Q_GROUP_CONFIRM_MOVE_REPLY = new("GroupConfirmMoveReply", (8545L << 16) | 8, ReplyMaker.One, 37);
    internal static readonly Desc<Records.GroupLeavingReply> Q_GROUP_LEAVING_REPLY = new("GroupLeavingReply", (8553L << 16) | 78, ReplyMaker.One, 38);
    internal static readonly Desc<Records.GroupRejoinReply> Q_GROUP_REJOIN_REPLY = new("GroupRejoinReply", (8631L << 16) | 20, ReplyMaker.One, 39);
    internal static readonly Desc<Records.CallReply> Q_CALL_REPLY = new("CallReply", (8651L << 16) | 33, ReplyMaker.One, 40);
    internal static readonly Desc<Records.ClipCopyReply> Q_CLIP_COPY_REPLY = new("ClipCopyReply", (8684L << 16) | 11, ReplyMaker.One, 41);
    internal static readonly Desc<Records.ClipReply> Q_CLIP_REPLY = new("ClipReply", (8695L << 16) | 42, ReplyMaker.One, 42);
    internal static readonly Desc<Records.FilesReply> Q_FILES_REPLY = new("FilesReply", (8737L << 16) | 60, ReplyMaker.One, 43);
    /// <summary>
    /// "2:path:?T" is 9 bytes. MoveReply, RemoveReply, CopyReply, PutReply and WriteReply hold the
    /// same nine bytes again, each at its own offset (8806, 8815, 8824, 8833, 8860). Because every
    /// nonzero offset in the table is larger than the one before, no two descriptors share text,
    /// even when their layouts are equal byte for byte.
    /// </summary>
    internal static readonly Desc<Records.MkdirReply> Q_MKDIR_REPLY = new("MkdirReply", (8797L << 16) | 9, ReplyMaker.One, 44);
    internal static readonly Desc<Records.MoveReply> Q_MOVE_REPLY = new("MoveReply", (8806L << 16) | 9, ReplyMaker.One, 45);
    internal static readonly Desc<Records.RemoveReply> Q_REMOVE_REPLY = new("RemoveReply", (8815L << 16) | 9, ReplyMaker.One, 46);
    internal static readonly Desc<Records.CopyReply> Q_COPY_REPLY = new("CopyReply", (8824L << 16) | 9, ReplyMaker.One, 47);
    internal static readonly Desc<Records.PutReply> Q_PUT_REPLY = new("PutReply", (8833L << 16) | 9, ReplyMaker.One, 48);
    internal static readonly Desc<Records.SaveReply> Q_SAVE_REPLY = new("SaveReply", (8842L << 16) | 18, ReplyMaker.One, 49);
    internal static readonly Desc<Records.WriteReply> Q_WRITE_REPLY = new("WriteReply", (8860L << 16) | 9, ReplyMaker.One, 50);
    internal static readonly Desc<Records.ShareReply> Q_SHARE_REPLY = new("ShareReply", (8869L << 16) | 21, ReplyMaker.One, 51);
    internal static readonly Desc<Records.MountReply> Q_MOUNT_REPLY = new("MountReply", (8890L << 16) | 9, ReplyMaker.One, 52);
    internal static readonly Desc<Records.FlushReply> Q_FLUSH_REPLY = new("FlushReply", (8899L << 16) | 11, ReplyMaker.One, 53);
    internal static readonly Desc<Records.ConflictsReply> Q_CONFLICTS_REPLY = new("ConflictsReply", (8910L << 16) | 42, ReplyMaker.One, 54);
    internal static readonly Desc<Records.HistoryReply> Q_HISTORY_REPLY = new("HistoryReply", (8952L << 16) | 50, ReplyMaker.One, 55);
    internal static readonly Desc<Records.RestoreReply> Q_RESTORE_REPLY = new("RestoreReply", (9002L << 16) | 21, ReplyMaker.One, 56);
    internal static readonly Desc<Records.PinReply> Q_PIN_REPLY = new("PinReply", (9023L << 16) | 23, ReplyMaker.One, 57);
    internal static readonly Desc<Records.UnpinReply> Q_UNPIN_REPLY = new("UnpinReply", (9046L << 16) | 23, ReplyMaker.One, 58);
    internal static readonly Desc<Records.RetentionReply> Q_RETENTION_REPLY = new("RetentionReply", (9069L << 16) | 14, ReplyMaker.One, 59);
    internal static readonly Desc<Records.KeepOldReply> Q_KEEP_OLD_REPLY = new("KeepOldReply", (9083L << 16) | 9, ReplyMaker.One, 60);
    internal static readonly Desc<Records.FreeSpaceReply> Q_FREE_SPACE_REPLY = new("FreeSpaceReply", (9092L << 16) | 95, ReplyMaker.One, 61);
    internal static readonly Desc<Records.SpaceUsageReply> Q_SPACE_USAGE_REPLY = new("SpaceUsageReply", (9187L << 16) | 41, ReplyMaker.One, 62);
    internal static readonly Desc<Records.HistoryEmptyReply> Q_HISTORY_EMPTY_REPLY = new("HistoryEmptyReply", (9228L << 16) | 30, ReplyMaker.One, 63);
    internal static readonly Desc<Records.GuardiansReply> Q_GUARDIANS_REPLY = new("GuardiansReply", (9258L << 16) | 182, ReplyMaker.One, 64);
    internal static readonly Desc<Records.GuardiansSetReply> Q_GUARDIANS_SET_REPLY = new("GuardiansSetReply", (9440L << 16) | 63, ReplyMaker.One, 65);
    internal static readonly Desc<Records.GuardiansAskReply> Q_GUARDIANS_ASK_REPLY = new("GuardiansAskReply", (9503L << 16) | 9, ReplyMaker.One, 66);
    /// <summary>
    /// GuardingReply, GuardingConfirmChangeReply, GuardingNeverReply, GuardingEndorseReply and
    /// GuardingConfirmReply are each 118 bytes of the same six fields, "2:accepted:?LT" through
    /// "7:no_longer_needed:?L@NoLongerNeeded". They are separate copies, so changing the fields of
    /// one reply leaves the other four as they are.
    /// </summary>
    internal static readonly Desc<Records.GuardingReply> Q_GUARDING_REPLY = new("GuardingReply", (9512L << 16) | 118, ReplyMaker.One, 67);
    internal static readonly Desc<Records.GuardingInviteReply> Q_GUARDING_INVITE_REPLY = new("GuardingInviteReply", (9630L << 16) | 19, ReplyMaker.One, 68);
    internal static readonly Desc<Records.GuardingAcceptReply> Q_GUARDING_ACCEPT_REPLY = new("GuardingAcceptReply", (9649L << 16) | 34, ReplyMaker.One, 69);
    internal static readonly Desc<Records.GuardingConfirmChangeReply> Q_GUARDING_CONFIRM_CHANGE_REPLY = new("GuardingConfirmChangeReply", (9683L << 16) | 118, ReplyMaker.One, 70);
    internal static readonly Desc<Records.GuardingNeverReply> Q_GUARDING_NEVER_REPLY = new("GuardingNeverReply", (9801L << 16) | 118, ReplyMaker.One, 71);
    internal static readonly Desc<Records.GuardingCautionReply> Q_GUARDING_CAUTION_REPLY = new("GuardingCautionReply", (9919L << 16) | 22, ReplyMaker.One, 72);
    internal static readonly Desc<Records.GuardingEndorseReply> Q_GUARDING_ENDORSE_REPLY = new("GuardingEndorseReply", (9941L << 16) | 118, ReplyMaker.One, 73);
    internal static readonly Desc<Records.GuardingConfirmReply> Q_GUARDING_CONFIRM_REPLY = new("GuardingConfirmReply", (10059L << 16) | 118, ReplyMaker.One, 74);
    /// <summary>
    /// RecoverReply is 314 bytes and nests lists of LostDevice, PairAgain and KeptChange,
    /// "12:lost_devices", "13:pair_again" and "19:kept_changes". RecoverLostAtReply,
    /// RecoverFinishReply, RecoverUndoReply and RecoverKeptSeenReply reuse some of these same
    /// record names, so renaming one of those records touches several recovery replies.
    /// </summary>
    internal static readonly Desc<Records.RecoverReply> Q_RECOVER_REPLY = new("RecoverReply", (10177L << 16) | 314, ReplyMaker.One, 75);
    internal static readonly Desc<Records.RecoverStartReply> Q_RECOVER_START_REPLY = new("RecoverStartReply", (10491L << 16) | 30, ReplyMaker.One, 76);
    internal static readonly Desc<Records.RecoverInviteReply> Q_RECOVER_INVITE_REPLY = new("RecoverInviteReply", (10521L << 16) | 26, ReplyMaker.One, 77);
    internal static readonly Desc<Records.RecoverLostAtReply> Q_RECOVER_LOST_AT_REPLY = new("RecoverLostAtReply", (10547L << 16) | 28, ReplyMaker.One, 78);
    internal static readonly Desc<Records.RecoverCancelReply> Q_RECOVER_CANCEL_REPLY = new("RecoverCancelReply", (10575L << 16) | 16, ReplyMaker.One, 79);
    internal static readonly Desc<Records.RecoverFinishReply> Q_RECOVER_FINISH_REPLY = new("RecoverFinishReply", (10591L << 16) | 93, ReplyMaker.One, 80);
    internal static readonly Desc<Records.KeepWorkReply> Q_KEEP_WORK_REPLY = new("KeepWorkReply", (10684L << 16) | 32, ReplyMaker.One, 81);
    internal static readonly Desc<Records.RecoverySheetReply> Q_RECOVERY_SHEET_REPLY = new("RecoverySheetReply", (10716L << 16) | 15, ReplyMaker.One, 82);
    internal static readonly Desc<Records.RestoreFromHostReply> Q_RESTORE_FROM_HOST_REPLY = new("RestoreFromHostReply", (10731L << 16) | 7, ReplyMaker.One, 83);
    internal static readonly Desc<Records.RecoverUndoReply> Q_RECOVER_UNDO_REPLY = new("RecoverUndoReply", (10738L << 16) | 39, ReplyMaker.One, 84);
    internal static readonly Desc<Records.RecoverKeptSeenReply> Q_RECOVER_KEPT_SEEN_REPLY = new("RecoverKeptSeenReply", (10777L << 16) | 28, ReplyMaker.One, 85);
    internal static readonly Desc<Records.RecoverStopWaitingReply> Q_RECOVER_STOP_WAITING_REPLY = new("RecoverStopWaitingReply", (10805L << 16) | 29, ReplyMaker.One, 86);
    internal static readonly Desc<Records.RouterReply> Q_ROUTER_REPLY = new("RouterReply", (10834L << 16) | 127, ReplyMaker.One, 87);
    /// <summary>
    /// Bluetooth has twelve fields numbered 1 to 12, and this reply holds the same twelve numbered
    /// 2 to 13, so it is 144 bytes against 143. Only the move from 9 to 10 adds a digit; 10 to 11,
    /// 11 to 12 and 12 to 13 stay at two.
    /// </summary>
    internal static readonly Desc<Records.BluetoothReply> Q_BLUETOOTH_REPLY = new("BluetoothReply", (10961L << 16) | 144, ReplyMaker.One, 88);
    internal static readonly Desc<Records.NetworkReply> Q_NETWORK_REPLY = new("NetworkReply", (11105L << 16) | 74, ReplyMaker.One, 89);
    internal static readonly Desc<Records.HostReply> Q_HOST_REPLY = new("HostReply", (11179L << 16) | 30, ReplyMaker.One, 90);
    internal static readonly Desc<Records.HostOffReply> Q_HOST_OFF_REPLY = new("HostOffReply", (11209L << 16) | 15, ReplyMaker.One, 91);
    internal static readonly Desc<Records.PeerAddReply> Q_PEER_ADD_REPLY = new("PeerAddReply", (11224L << 16) | 9, ReplyMaker.One, 92);
    internal static readonly Desc<Records.PeerListReply> Q_PEER_LIST_REPLY = new("PeerListReply", (11233L << 16) | 34, ReplyMaker.One, 93);
    internal static readonly Desc<Records.HostOfferReply> Q_HOST_OFFER_REPLY = new("HostOfferReply", (11267L << 16) | 40, ReplyMaker.One, 94);
    internal static readonly Desc<Records.HostAcceptReply> Q_HOST_ACCEPT_REPLY = new("HostAcceptReply", (11307L << 16) | 9, ReplyMaker.One, 95);
    internal static readonly Desc<Records.HostEndReply> Q_HOST_END_REPLY = new("HostEndReply", (11316L << 16) | 9, ReplyMaker.One, 96);
    internal static readonly Desc<Records.HostingReply> Q_HOSTING_REPLY = new("HostingReply", (11325L << 16) | 65, ReplyMaker.One, 97);
    internal static readonly Desc<Records.AppQuestionsReply> Q_APP_QUESTIONS_REPLY = new("AppQuestionsReply", (11390L << 16) | 45, ReplyMaker.One, 98);
    internal static readonly Desc<Records.ApprovalsReply> Q_APPROVALS_REPLY = new("ApprovalsReply", (11435L << 16) | 42, ReplyMaker.One, 99);
    internal static readonly Desc<Records.AppOffersReply> Q_APP_OFFERS_REPLY = new("AppOffersReply", (11477L << 16) | 39, ReplyMaker.One, 100);
    internal static readonly Desc<Records.AppJoinReply> Q_APP_JOIN_REPLY = new("AppJoinReply", (11516L << 16) | 20, ReplyMaker.One, 101);
    internal static readonly Desc<Records.WakeReply> Q_WAKE_REPLY = new("WakeReply", (11536L << 16) | 12, ReplyMaker.One, 102);
    internal static readonly Desc<Records.DeletedReply> Q_DELETED_REPLY = new("DeletedReply", (11548L << 16) | 51, ReplyMaker.One, 103);
    /// <summary>
    /// UndeleteReply is the last ordinary reply, index 104. The program replies further down
    /// continue the same ReplyMaker count at 105 and 106, so a new reply added here would have to
    /// renumber those two as well.
    /// </summary>
    internal static readonly Desc<Records.UndeleteReply> Q_UNDELETE_REPLY = new("UndeleteReply", (11599L << 16) | 17, ReplyMaker.One, 104);
    /// <summary>
    /// A MessageDesc adds a leading number ahead of the name: 1 to 7 for the CallMedia messages and
    /// 8 to 10 for the Watch ones, while the trailing index counts 0 to 9 under MessageMaker.
    /// Fields start at 1 with no status slot, so "1:audio:?B|2:from:?B" is 10 + 10 = 20 bytes.
    /// </summary>
    internal static readonly MessageDesc<Records.CallMedia.Audio> F_AUDIO = new(1, "Audio", (11616L << 16) | 20, MessageMaker.One, 0);
    internal static readonly MessageDesc<Records.CallMedia.Frame> F_FRAME = new(2, "Frame", (11636L << 16) | 42, MessageMaker.One, 1);
    internal static readonly MessageDesc<Records.CallMedia.Viewport> F_VIEWPORT = new(3, "Viewport", (11678L << 16) | 30, MessageMaker.One, 2);
    internal static readonly MessageDesc<Records.CallMedia.Level> F_LEVEL = new(4, "Level", (11708L << 16) | 19, MessageMaker.One, 3);
    internal static readonly MessageDesc<Records.CallMedia.Asked> F_ASKED = new(5, "Asked", (11727L << 16) | 19, MessageMaker.One, 4);
    internal static readonly MessageDesc<Records.CallMedia.Key> F_KEY = new(6, "Key", (11746L << 16) | 18, MessageMaker.One, 5);
    internal static readonly MessageDesc<Records.CallMedia.Camera> F_CAMERA = new(7, "Camera", (11764L << 16) | 10, MessageMaker.One, 6);
    /// <summary>
    /// "1:seq:I" is 7 bytes. The leading number carries on from 7 to 8 without restarting where the
    /// Watch messages begin, so that number alone tells all ten stream messages apart.
    /// </summary>
    internal static readonly MessageDesc<Records.Watch.Changed> E_CHANGED = new(8, "Changed", (11774L << 16) | 7, MessageMaker.One, 7);
    internal static readonly MessageDesc<Records.Watch.Reached> E_REACHED = new(9, "Reached", (11781L << 16) | 23, MessageMaker.One, 8);
    internal static readonly MessageDesc<Records.Watch.NewContact> E_NEW_CONTACT = new(10, "NewContact", (11804L << 16) | 53, MessageMaker.One, 9);
    internal static readonly Desc<Records.Program.Store> P_STORE = new("Store", (11857L << 16) | 58, ReplyMaker.One, 105);
    /// <summary>
    /// A packed value of 0 means offset 0 and length 0, an empty slice, so Clear has no fields; it
    /// does not point at AppOffer's text, which also starts at 0, because the length is what bounds
    /// the slice. Requests without arguments use 0 in the same way.
    /// </summary>
    internal static readonly Desc<Records.Program.Clear> P_CLEAR = new("Clear", 0, ReplyMaker.One, 106);
    /// <summary>
    /// The error descriptor types as Done, under DoneMaker at index 0. Its fields start at 1:
    /// "1:why:?T|2:at:?I|3:id:?B" is 8 + 8 + 8 = 24 bytes. It is the last text in Layouts, ending
    /// at 14593 + 24 = 14617, which is the literal's whole length.
    /// </summary>
    internal static readonly Desc<Done> ERROR = new("error", (14593L << 16) | 24, DoneMaker.One, 0);
    /// <summary>
    /// RequestDesc takes the request number, its wire name, a Page kind, the name of the reply's
    /// list field, the names of the paging arguments, the reply descriptor, two flags, the packed
    /// argument layout, an ArgsMaker and a last number. Hello has number 1, no list, empty argument
    /// layout (0) and -1. The last number is -1 for every Page.Whole request and counts 0 to 18
    /// over the paged ones in table order.
    /// </summary>
    internal static readonly RequestDesc<Records.HelloReply> Q_HELLO = new(1, "hello", Page.Whole, "", "", Q_HELLO_REPLY, false, false, 0, ArgsMaker.One, -1);
    /// <summary>
    /// Status is paged after a cursor: list "devices", argument names "after,limit", and argument
    /// layout "1:after:?I|2:limit:?I", 10 + 11 = 21 bytes. That layout sits at 11915, right where
    /// Store's text ends (11857 + 58), so request arguments follow the program replies in Layouts.
    /// Its last number is 0, the first paged request.
    /// </summary>
    internal static readonly RequestDesc<Records.StatusReply> Q_STATUS = new(2, "status", Page.After, "devices", "after,limit", Q_STATUS_REPLY, false, false, (11915L << 16) | 21, ArgsMaker.One, 0);
    /// <summary>
    /// Watch and call-media are the only requests whose first flag is true; their names match the
    /// Watch and CallMedia message families above. Its reply is the shared Desc.Done rather than a
    /// reply from this table, and its single argument "1:window:?O" takes 11 bytes.
    /// </summary>
    internal static readonly RequestDesc<Done> Q_WATCH = new(3, "watch", Page.Whole, "", "", Desc.Done, true, false, (11936L << 16) | 11, ArgsMaker.One, -1);
    /// <summary>
    /// With Desc.Done as reply and 0 as argument layout, Stop has neither argument fields nor reply
    /// fields described in this table.
    /// </summary>
    internal static readonly RequestDesc<Done> Q_STOP = new(4, "stop", Page.Whole, "", "", Desc.Done, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_RELOAD = new(5, "reload", Page.Whole, "", "", Desc.Done, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.ConditionsReply> Q_CONDITIONS = new(6, "conditions", Page.Whole, "", "", Q_CONDITIONS_REPLY, false, false, (11947L << 16) | 28, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.NetworkChangedReply> Q_NETWORK_CHANGED = new(7, "network-changed", Page.Whole, "", "", Q_NETWORK_CHANGED_REPLY, false, false, (11975L << 16) | 8, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.SetupBeginReply> Q_SETUP_BEGIN = new(8, "setup-begin", Page.Whole, "", "", Q_SETUP_BEGIN_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.SetupFinishReply> Q_SETUP_FINISH = new(9, "setup-finish", Page.Whole, "", "", Q_SETUP_FINISH_REPLY, false, false, (11983L << 16) | 35, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.MeReply> Q_ME = new(10, "me", Page.Whole, "", "", Q_ME_REPLY, false, false, (12018L << 16) | 9, ArgsMaker.One, -1);
    /// <summary>
    /// Devices is paged request 1. Status, devices and contact-status all page a list named
    /// "devices", but in different slots and of different records: "7:devices:?L@Device",
    /// "2:devices:?L@Device" and "2:devices:?L@ContactsDevice".
    /// </summary>
    internal static readonly RequestDesc<Records.DevicesReply> Q_DEVICES = new(11, "devices", Page.After, "devices", "after,limit", Q_DEVICES_REPLY, false, false, (12027L << 16) | 21, ArgsMaker.One, 1);
    internal static readonly RequestDesc<Records.DeviceRenameReply> Q_DEVICE_RENAME = new(12, "device-rename", Page.Whole, "", "", Q_DEVICE_RENAME_REPLY, false, false, (12048L << 16) | 21, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RemoveDeviceReply> Q_REMOVE_DEVICE = new(13, "remove-device", Page.Whole, "", "", Q_REMOVE_DEVICE_REPLY, false, false, (12069L << 16) | 29, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.PairShowReply> Q_PAIR_SHOW = new(14, "pair-show", Page.Whole, "", "", Q_PAIR_SHOW_REPLY, false, false, (12098L << 16) | 11, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.PairStatusReply> Q_PAIR_STATUS = new(15, "pair-status", Page.Whole, "", "", Q_PAIR_STATUS_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.PairTypeReply> Q_PAIR_TYPE = new(16, "pair-type", Page.Whole, "", "", Q_PAIR_TYPE_REPLY, false, false, (12109L << 16) | 51, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.ContactsReply> Q_CONTACTS = new(17, "contacts", Page.After, "contacts", "after,limit", Q_CONTACTS_REPLY, false, false, (12160L << 16) | 30, ArgsMaker.One, 2);
    internal static readonly RequestDesc<Records.ContactReply> Q_CONTACT = new(18, "contact", Page.Whole, "", "", Q_CONTACT_REPLY, false, false, (12190L << 16) | 68, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.ContactStatusReply> Q_CONTACT_STATUS = new(19, "contact-status", Page.After, "devices", "after,limit", Q_CONTACT_STATUS_REPLY, false, false, (12258L << 16) | 48, ArgsMaker.One, 3);
    internal static readonly RequestDesc<Records.ConversationsReply> Q_CONVERSATIONS = new(20, "conversations", Page.After, "conversations", "after,limit", Q_CONVERSATIONS_REPLY, false, false, (12306L << 16) | 21, ArgsMaker.One, 4);
    /// <summary>
    /// Messages is the only Page.Before request, with argument names "before,limit". Its arguments
    /// are "1:who:?R|2:group:?R|3:before:?R|4:limit:?I", 8 + 11 + 12 + 11 = 42 bytes, so the paging
    /// fields take slots 3 and 4 behind who and group; their slots come from the layout, not from
    /// their place in the names string. It is paged request 5.
    /// </summary>
    internal static readonly RequestDesc<Records.MessagesReply> Q_MESSAGES = new(21, "messages", Page.Before, "messages", "before,limit", Q_MESSAGES_REPLY, false, false, (12327L << 16) | 42, ArgsMaker.One, 5);
    /// <summary>
    /// Say's 56 argument bytes are "1:who:?R" (8), "|2:text:?T" (10), "|3:reply_to:?R" (14),
    /// "|4:attach:?LT" (13) and "|5:group:?R" (11). Adding an argument field means lengthening this
    /// count and moving the offset of every later request layout and of ERROR.
    /// </summary>
    internal static readonly RequestDesc<Records.SayReply> Q_SAY = new(22, "say", Page.Whole, "", "", Q_SAY_REPLY, false, false, (12369L << 16) | 56, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.SaveAttachmentReply> Q_SAVE_ATTACHMENT = new(23, "save-attachment", Page.Whole, "", "", Q_SAVE_ATTACHMENT_REPLY, false, false, (12425L << 16) | 46, ArgsMaker.One, -1);
    /// <summary>
    /// Edit-message replies with Desc.Done, so it has no entry among the Q_..._REPLY descriptors.
    /// Its arguments are "1:who:?R|2:id:?R|3:text:?T|4:group:?R", 8 + 8 + 10 + 11 = 37 bytes.
    /// </summary>
    internal static readonly RequestDesc<Done> Q_EDIT_MESSAGE = new(24, "edit-message", Page.Whole, "", "", Desc.Done, false, false, (12471L << 16) | 37, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_DELETE_MESSAGE = new(25, "delete-message", Page.Whole, "", "", Desc.Done, false, false, (12508L << 16) | 27, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_REACT = new(26, "react", Page.Whole, "", "", Desc.Done, false, false, (12535L << 16) | 37, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.MarkReadReply> Q_MARK_READ = new(27, "mark-read", Page.Whole, "", "", Q_MARK_READ_REPLY, false, false, (12572L << 16) | 19, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.ReadMarkersReply> Q_READ_MARKERS = new(28, "read-markers", Page.Whole, "", "", Q_READ_MARKERS_REPLY, false, false, (12591L << 16) | 7, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.InviteReply> Q_INVITE = new(29, "invite", Page.Whole, "", "", Q_INVITE_REPLY, false, false, (12598L << 16) | 75, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.AcceptReply> Q_ACCEPT = new(30, "accept", Page.Whole, "", "", Q_ACCEPT_REPLY, false, false, (12673L << 16) | 75, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.InvitationsReply> Q_INVITATIONS = new(31, "invitations", Page.After, "invitations", "after,limit", Q_INVITATIONS_REPLY, false, false, (12748L << 16) | 21, ArgsMaker.One, 6);
    internal static readonly RequestDesc<Done> Q_CANCEL_INVITATION = new(32, "cancel-invitation", Page.Whole, "", "", Desc.Done, false, false, (12769L << 16) | 7, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.IntroductionsReply> Q_INTRODUCTIONS = new(33, "introductions", Page.After, "introductions", "after,limit", Q_INTRODUCTIONS_REPLY, false, false, (12776L << 16) | 21, ArgsMaker.One, 7);
    internal static readonly RequestDesc<Done> Q_INTRODUCE = new(34, "introduce", Page.Whole, "", "", Desc.Done, false, false, (12797L << 16) | 26, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.IntroductionAcceptReply> Q_INTRODUCTION_ACCEPT = new(35, "introduction-accept", Page.Whole, "", "", Q_INTRODUCTION_ACCEPT_REPLY, false, false, (12823L << 16) | 7, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_INTRODUCTION_DECLINE = new(36, "introduction-decline", Page.Whole, "", "", Desc.Done, false, false, (12830L << 16) | 7, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GroupsReply> Q_GROUPS = new(37, "groups", Page.After, "groups", "after,limit", Q_GROUPS_REPLY, false, false, (12837L << 16) | 21, ArgsMaker.One, 8);
    internal static readonly RequestDesc<Records.GroupCreateReply> Q_GROUP_CREATE = new(38, "group-create", Page.Whole, "", "", Q_GROUP_CREATE_REPLY, false, false, (12858L << 16) | 36, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GroupJoinReply> Q_GROUP_JOIN = new(39, "group-join", Page.Whole, "", "", Q_GROUP_JOIN_REPLY, false, false, (12894L << 16) | 21, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_GROUP_DECLINE = new(40, "group-decline", Page.Whole, "", "", Desc.Done, false, false, (12915L << 16) | 10, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GroupLeaveReply> Q_GROUP_LEAVE = new(41, "group-leave", Page.Whole, "", "", Q_GROUP_LEAVE_REPLY, false, false, (12925L << 16) | 35, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GroupReachReply> Q_GROUP_REACH = new(42, "group-reach", Page.Whole, "", "", Q_GROUP_REACH_REPLY, false, false, (12960L << 16) | 31, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_GROUP_ADD = new(43, "group-add", Page.Whole, "", "", Desc.Done, false, false, (12991L << 16) | 34, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GroupRemoveReply> Q_GROUP_REMOVE = new(44, "group-remove", Page.Whole, "", "", Q_GROUP_REMOVE_REPLY, false, false, (13025L << 16) | 19, ArgsMaker.One, -1);
    /// <summary>
    /// Group-members pages a list named "members", paged request 9. Its arguments are
    /// "1:group:?R|2:after:?I|3:limit:?I", 10 + 11 + 11 = 32 bytes, with the group ahead of the
    /// paging fields.
    /// </summary>
    internal static readonly RequestDesc<Records.GroupMembersReply> Q_GROUP_MEMBERS = new(45, "group-members", Page.After, "members", "after,limit", Q_GROUP_MEMBERS_REPLY, false, false, (13044L << 16) | 32, ArgsMaker.One, 9);
    internal static readonly RequestDesc<Done> Q_GROUP_SET = new(46, "group-set", Page.Whole, "", "", Desc.Done, false, false, (13076L << 16) | 53, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_GROUP_MEMBER = new(47, "group-member", Page.Whole, "", "", Desc.Done, false, false, (13129L << 16) | 45, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GroupConnectReply> Q_GROUP_CONNECT = new(48, "group-connect", Page.Whole, "", "", Q_GROUP_CONNECT_REPLY, false, false, (13174L << 16) | 29, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GroupRoleReply> Q_GROUP_ROLE = new(49, "group-role", Page.Whole, "", "", Q_GROUP_ROLE_REPLY, false, false, (13203L << 16) | 29, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GroupPostAgainReply> Q_GROUP_POST_AGAIN = new(50, "group-post-again", Page.Whole, "", "", Q_GROUP_POST_AGAIN_REPLY, false, false, (13232L << 16) | 10, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_GROUP_MOVED_SEEN = new(51, "group-moved-seen", Page.Whole, "", "", Desc.Done, false, false, (13242L << 16) | 10, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GroupConfirmMoveReply> Q_GROUP_CONFIRM_MOVE = new(52, "group-confirm-move", Page.Whole, "", "", Q_GROUP_CONFIRM_MOVE_REPLY, false, false, (13252L << 16) | 31, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GroupLeavingReply> Q_GROUP_LEAVING = new(53, "group-leaving", Page.Whole, "", "", Q_GROUP_LEAVING_REPLY, false, false, (13283L << 16) | 10, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GroupRejoinReply> Q_GROUP_REJOIN = new(54, "group-rejoin", Page.Whole, "", "", Q_GROUP_REJOIN_REPLY, false, false, (13293L << 16) | 10, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.CallReply> Q_CALL = new(55, "call", Page.Whole, "", "", Q_CALL_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_CALL_START = new(56, "call-start", Page.Whole, "", "", Desc.Done, false, false, (13303L << 16) | 63, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_CALL_ANSWER = new(57, "call-answer", Page.Whole, "", "", Desc.Done, false, false, (13366L << 16) | 53, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_CALL_END = new(58, "call-end", Page.Whole, "", "", Desc.Done, false, false, 0, ArgsMaker.One, -1);
    /// <summary>
    /// Call-media has the first flag set, like watch, and neither arguments nor reply fields in
    /// this table.
    /// </summary>
    internal static readonly RequestDesc<Done> Q_CALL_MEDIA = new(59, "call-media", Page.Whole, "", "", Desc.Done, true, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.ClipCopyReply> Q_CLIP_COPY = new(60, "clip-copy", Page.Whole, "", "", Q_CLIP_COPY_REPLY, false, false, (13419L << 16) | 9, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.ClipReply> Q_CLIP = new(61, "clip", Page.Whole, "", "", Q_CLIP_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.FilesReply> Q_FILES = new(62, "files", Page.After, "files", "after,limit", Q_FILES_REPLY, false, false, (13428L << 16) | 31, ArgsMaker.One, 10);
    internal static readonly RequestDesc<Records.MkdirReply> Q_MKDIR = new(63, "mkdir", Page.Whole, "", "", Q_MKDIR_REPLY, false, false, (13459L << 16) | 9, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.MoveReply> Q_MOVE = new(64, "move", Page.Whole, "", "", Q_MOVE_REPLY, false, false, (13468L << 16) | 17, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RemoveReply> Q_REMOVE = new(65, "remove", Page.Whole, "", "", Q_REMOVE_REPLY, false, false, (13485L << 16) | 9, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.CopyReply> Q_COPY = new(66, "copy", Page.Whole, "", "", Q_COPY_REPLY, false, false, (13494L << 16) | 17, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.PutReply> Q_PUT = new(67, "put", Page.Whole, "", "", Q_PUT_REPLY, false, false, (13511L << 16) | 17, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.SaveReply> Q_SAVE = new(68, "save", Page.Whole, "", "", Q_SAVE_REPLY, false, false, (13528L << 16) | 30, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.WriteReply> Q_WRITE = new(69, "write", Page.Whole, "", "", Q_WRITE_REPLY, false, false, (13558L << 16) | 19, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.ShareReply> Q_SHARE = new(70, "share", Page.Whole, "", "", Q_SHARE_REPLY, false, false, (13577L << 16) | 41, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.MountReply> Q_MOUNT = new(71, "mount", Page.Whole, "", "", Q_MOUNT_REPLY, false, false, (13618L << 16) | 9, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_UNMOUNT = new(72, "unmount", Page.Whole, "", "", Desc.Done, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.FlushReply> Q_FLUSH = new(73, "flush", Page.Whole, "", "", Q_FLUSH_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.ConflictsReply> Q_CONFLICTS = new(74, "conflicts", Page.After, "conflicts", "after,limit", Q_CONFLICTS_REPLY, false, false, (13627L << 16) | 21, ArgsMaker.One, 11);
    /// <summary>
    /// History pages a list named "versions", not "history": the list name is the reply's field,
    /// "3:versions:?L@Version" in HistoryReply. Its arguments "1:path:?T|2:after:?I|3:limit:?I" are
    /// 9 + 11 + 11 = 31 bytes; it is paged request 12.
    /// </summary>
    internal static readonly RequestDesc<Records.HistoryReply> Q_HISTORY = new(75, "history", Page.After, "versions", "after,limit", Q_HISTORY_REPLY, false, false, (13648L << 16) | 31, ArgsMaker.One, 12);
    internal static readonly RequestDesc<Records.RestoreReply> Q_RESTORE = new(76, "restore", Page.Whole, "", "", Q_RESTORE_REPLY, false, false, (13679L << 16) | 22, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.PinReply> Q_PIN = new(77, "pin", Page.Whole, "", "", Q_PIN_REPLY, false, false, (13701L << 16) | 9, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.UnpinReply> Q_UNPIN = new(78, "unpin", Page.Whole, "", "", Q_UNPIN_REPLY, false, false, (13710L << 16) | 9, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RetentionReply> Q_RETENTION = new(79, "retention", Page.Whole, "", "", Q_RETENTION_REPLY, false, false, (13719L << 16) | 9, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.KeepOldReply> Q_KEEP_OLD = new(80, "keep-old", Page.Whole, "", "", Q_KEEP_OLD_REPLY, false, false, (13728L << 16) | 20, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.FreeSpaceReply> Q_FREE_SPACE = new(81, "free-space", Page.Whole, "", "", Q_FREE_SPACE_REPLY, false, false, (13748L << 16) | 37, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.SpaceUsageReply> Q_SPACE_USAGE = new(82, "space-usage", Page.After, "spaces", "after,limit", Q_SPACE_USAGE_REPLY, false, false, (13785L << 16) | 21, ArgsMaker.One, 13);
    internal static readonly RequestDesc<Records.HistoryEmptyReply> Q_HISTORY_EMPTY = new(83, "history-empty", Page.Whole, "", "", Q_HISTORY_EMPTY_REPLY, false, false, (13806L << 16) | 10, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GuardiansReply> Q_GUARDIANS = new(84, "guardians", Page.Whole, "", "", Q_GUARDIANS_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GuardiansSetReply> Q_GUARDIANS_SET = new(85, "guardians-set", Page.Whole, "", "", Q_GUARDIANS_SET_REPLY, false, false, (13816L << 16) | 46, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_GUARDIANS_OBJECT = new(86, "guardians-object", Page.Whole, "", "", Desc.Done, false, false, (13862L << 16) | 16, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GuardiansAskReply> Q_GUARDIANS_ASK = new(87, "guardians-ask", Page.Whole, "", "", Q_GUARDIANS_ASK_REPLY, false, false, (13878L << 16) | 8, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GuardingReply> Q_GUARDING = new(88, "guarding", Page.Whole, "", "", Q_GUARDING_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GuardingInviteReply> Q_GUARDING_INVITE = new(89, "guarding-invite", Page.Whole, "", "", Q_GUARDING_INVITE_REPLY, false, false, (13886L << 16) | 16, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GuardingAcceptReply> Q_GUARDING_ACCEPT = new(90, "guarding-accept", Page.Whole, "", "", Q_GUARDING_ACCEPT_REPLY, false, false, (13902L << 16) | 8, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GuardingConfirmChangeReply> Q_GUARDING_CONFIRM_CHANGE = new(91, "guarding-confirm-change", Page.Whole, "", "", Q_GUARDING_CONFIRM_CHANGE_REPLY, false, false, (13910L << 16) | 41, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GuardingNeverReply> Q_GUARDING_NEVER = new(92, "guarding-never", Page.Whole, "", "", Q_GUARDING_NEVER_REPLY, false, false, (13951L << 16) | 25, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GuardingCautionReply> Q_GUARDING_CAUTION = new(93, "guarding-caution", Page.Whole, "", "", Q_GUARDING_CAUTION_REPLY, false, false, (13976L << 16) | 8, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GuardingEndorseReply> Q_GUARDING_ENDORSE = new(94, "guarding-endorse", Page.Whole, "", "", Q_GUARDING_ENDORSE_REPLY, false, false, (13984L << 16) | 41, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.GuardingConfirmReply> Q_GUARDING_CONFIRM = new(95, "guarding-confirm", Page.Whole, "", "", Q_GUARDING_CONFIRM_REPLY, false, false, (14025L << 16) | 41, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RecoverReply> Q_RECOVER = new(96, "recover", Page.Whole, "", "", Q_RECOVER_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RecoverStartReply> Q_RECOVER_START = new(97, "recover-start", Page.Whole, "", "", Q_RECOVER_START_REPLY, false, false, (14066L << 16) | 23, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RecoverInviteReply> Q_RECOVER_INVITE = new(98, "recover-invite", Page.Whole, "", "", Q_RECOVER_INVITE_REPLY, false, false, (14089L << 16) | 7, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RecoverLostAtReply> Q_RECOVER_LOST_AT = new(99, "recover-lost-at", Page.Whole, "", "", Q_RECOVER_LOST_AT_REPLY, false, false, (14096L << 16) | 12, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RecoverCancelReply> Q_RECOVER_CANCEL = new(100, "recover-cancel", Page.Whole, "", "", Q_RECOVER_CANCEL_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RecoverFinishReply> Q_RECOVER_FINISH = new(101, "recover-finish", Page.Whole, "", "", Q_RECOVER_FINISH_REPLY, false, false, (14108L << 16) | 33, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.KeepWorkReply> Q_KEEP_WORK = new(102, "keep-work", Page.Whole, "", "", Q_KEEP_WORK_REPLY, false, false, (14141L << 16) | 20, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_RECOVERY_CHECK = new(103, "recovery-check", Page.Whole, "", "", Desc.Done, false, false, (14161L << 16) | 10, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RecoverySheetReply> Q_RECOVERY_SHEET = new(104, "recovery-sheet", Page.Whole, "", "", Q_RECOVERY_SHEET_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RestoreFromHostReply> Q_RESTORE_FROM_HOST = new(105, "restore-from-host", Page.Whole, "", "", Q_RESTORE_FROM_HOST_REPLY, false, false, (14171L << 16) | 27, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RecoverUndoReply> Q_RECOVER_UNDO = new(106, "recover-undo", Page.Whole, "", "", Q_RECOVER_UNDO_REPLY, false, false, (14198L << 16) | 7, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RecoverKeptSeenReply> Q_RECOVER_KEPT_SEEN = new(107, "recover-kept-seen", Page.Whole, "", "", Q_RECOVER_KEPT_SEEN_REPLY, false, false, (14205L << 16) | 8, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RecoverStopWaitingReply> Q_RECOVER_STOP_WAITING = new(108, "recover-stop-waiting", Page.Whole, "", "", Q_RECOVER_STOP_WAITING_REPLY, false, false, (14213L << 16) | 17, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.RouterReply> Q_ROUTER = new(109, "router", Page.Whole, "", "", Q_ROUTER_REPLY, false, false, (14230L << 16) | 24, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.BluetoothReply> Q_BLUETOOTH = new(110, "bluetooth", Page.Whole, "", "", Q_BLUETOOTH_REPLY, false, false, (14254L << 16) | 9, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.NetworkReply> Q_NETWORK = new(111, "network", Page.Whole, "", "", Q_NETWORK_REPLY, false, false, (14263L << 16) | 19, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.HostReply> Q_HOST = new(112, "host", Page.Whole, "", "", Q_HOST_REPLY, false, false, (14282L << 16) | 15, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.HostOffReply> Q_HOST_OFF = new(113, "host-off", Page.Whole, "", "", Q_HOST_OFF_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.PeerAddReply> Q_PEER_ADD = new(114, "peer-add", Page.Whole, "", "", Q_PEER_ADD_REPLY, false, false, (14297L << 16) | 9, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Done> Q_PEER_REMOVE = new(115, "peer-remove", Page.Whole, "", "", Desc.Done, false, false, (14306L << 16) | 9, ArgsMaker.One, -1);
    /// <summary>
    /// Peer-list pages "peers", paged request 14, and PeerListReply lays that out as
    /// "2:peers:?L@Peer" beside more and next.
    /// </summary>
    internal static readonly RequestDesc<Records.PeerListReply> Q_PEER_LIST = new(116, "peer-list", Page.After, "peers", "after,limit", Q_PEER_LIST_REPLY, false, false, (14315L << 16) | 21, ArgsMaker.One, 14);
    internal static readonly RequestDesc<Records.HostOfferReply> Q_HOST_OFFER = new(117, "host-offer", Page.Whole, "", "", Q_HOST_OFFER_REPLY, false, false, (14336L << 16) | 51, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.HostAcceptReply> Q_HOST_ACCEPT = new(118, "host-accept", Page.Whole, "", "", Q_HOST_ACCEPT_REPLY, false, false, (14387L << 16) | 8, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.HostEndReply> Q_HOST_END = new(119, "host-end", Page.Whole, "", "", Q_HOST_END_REPLY, false, false, (14395L << 16) | 8, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.HostingReply> Q_HOSTING = new(120, "hosting", Page.Whole, "", "", Q_HOSTING_REPLY, false, false, 0, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.AppQuestionsReply> Q_APP_QUESTIONS = new(121, "app-questions", Page.After, "questions", "after,limit", Q_APP_QUESTIONS_REPLY, false, false, (14403L << 16) | 21, ArgsMaker.One, 15);
    internal static readonly RequestDesc<Done> Q_APP_ANSWER = new(122, "app-answer", Page.Whole, "", "", Desc.Done, false, false, (14424L << 16) | 50, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.ApprovalsReply> Q_APPROVALS = new(123, "approvals", Page.After, "approvals", "after,limit", Q_APPROVALS_REPLY, false, false, (14474L << 16) | 21, ArgsMaker.One, 16);
    internal static readonly RequestDesc<Done> Q_APPROVAL_REVOKE = new(124, "approval-revoke", Page.Whole, "", "", Desc.Done, false, false, (14495L << 16) | 7, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.AppOffersReply> Q_APP_OFFERS = new(125, "app-offers", Page.After, "offers", "after,limit", Q_APP_OFFERS_REPLY, false, false, (14502L << 16) | 21, ArgsMaker.One, 17);
    internal static readonly RequestDesc<Records.AppJoinReply> Q_APP_JOIN = new(126, "app-join", Page.Whole, "", "", Q_APP_JOIN_REPLY, false, false, (14523L << 16) | 10, ArgsMaker.One, -1);
    internal static readonly RequestDesc<Records.WakeReply> Q_WAKE = new(127, "wake", Page.Whole, "", "", Q_WAKE_REPLY, false, false, 0, ArgsMaker.One, -1);
    /// <summary>
    /// Deleted pages a list named "files", the same name Q_FILES uses, though here the items are
    /// DeletedFile records. It is the last paged request, 18. Its arguments
    /// "1:path:?T|2:after:?I|3:limit:?I|4:hidden:?O" are 9 + 11 + 11 + 12 = 43 bytes.
    /// </summary>
    internal static readonly RequestDesc<Records.DeletedReply> Q_DELETED = new(128, "deleted", Page.After, "files", "after,limit", Q_DELETED_REPLY, false, false, (14533L << 16) | 43, ArgsMaker.One, 18);
    /// <summary>
    /// Undelete's arguments "1:path:?T|2:id:?R" are 17 bytes and end at 14576 + 17 = 14593, exactly
    /// ERROR's offset, so the error layout follows the last request's arguments.
    /// </summary>
    internal static readonly RequestDesc<Records.UndeleteReply> Q_UNDELETE = new(129, "undelete", Page.Whole, "", "", Q_UNDELETE_REPLY, false, false, (14576L << 16) | 17, ArgsMaker.One, -1);

    /// <summary>
    /// All 129 requests, in request-number order: the entry at index i has number i + 1, from
    /// Q_HELLO at 0 to Q_UNDELETE at 128. Adding a request anywhere but the end breaks that match
    /// for every later entry.
    /// </summary>
    internal static readonly RequestDesc[] Requests =
    [
        Q_HELLO, Q_STATUS, Q_WATCH, Q_STOP, Q_RELOAD, Q_CONDITIONS,
        Q_NETWORK_CHANGED, Q_SETUP_BEGIN, Q_SETUP_FINISH, Q_ME, Q_DEVICES, Q_DEVICE_RENAME,
        Q_REMOVE_DEVICE, Q_PAIR_SHOW, Q_PAIR_STATUS, Q_PAIR_TYPE, Q_CONTACTS, Q_CONTACT,
        Q_CONTACT_STATUS, Q_CONVERSATIONS, Q_MESSAGES, Q_SAY, Q_SAVE_ATTACHMENT, Q_EDIT_MESSAGE,
        Q_DELETE_MESSAGE, Q_REACT, Q_MARK_READ, Q_READ_MARKERS, Q_INVITE, Q_ACCEPT,
        Q_INVITATIONS, Q_CANCEL_INVITATION, Q_INTRODUCTIONS, Q_INTRODUCE, Q_INTRODUCTION_ACCEPT, Q_INTRODUCTION_DECLINE,
        Q_GROUPS, Q_GROUP_CREATE, Q_GROUP_JOIN, Q_GROUP_DECLINE, Q_GROUP_LEAVE, Q_GROUP_REACH,
        Q_GROUP_ADD, Q_GROUP_REMOVE, Q_GROUP_MEMBERS, Q_GROUP_SET, Q_GROUP_MEMBER, Q_GROUP_CONNECT,
        Q_GROUP_ROLE, Q_GROUP_POST_AGAIN, Q_GROUP_MOVED_SEEN, Q_GROUP_CONFIRM_MOVE, Q_GROUP_LEAVING, Q_GROUP_REJOIN,
        Q_CALL, Q_CALL_START, Q_CALL_ANSWER, Q_CALL_END, Q_CALL_MEDIA, Q_CLIP_COPY,
        Q_CLIP, Q_FILES, Q_MKDIR, Q_MOVE, Q_REMOVE, Q_COPY,
        Q_PUT, Q_SAVE, Q_WRITE, Q_SHARE, Q_MOUNT, Q_UNMOUNT,
        Q_FLUSH, Q_CONFLICTS, Q_HISTORY, Q_RESTORE, Q_PIN, Q_UNPIN,
        Q_RETENTION, Q_KEEP_OLD, Q_FREE_SPACE, Q_SPACE_USAGE, Q_HISTORY_EMPTY, Q_GUARDIANS,
        Q_GUARDIANS_SET, Q_GUARDIANS_OBJECT, Q_GUARDIANS_ASK, Q_GUARDING, Q_GUARDING_INVITE, Q_GUARDING_ACCEPT,
        Q_GUARDING_CONFIRM_CHANGE, Q_GUARDING_NEVER, Q_GUARDING_CAUTION, Q_GUARDING_ENDORSE, Q_GUARDING_CONFIRM, Q_RECOVER,
        Q_RECOVER_START, Q_RECOVER_INVITE, Q_RECOVER_LOST_AT, Q_RECOVER_CANCEL, Q_RECOVER_FINISH, Q_KEEP_WORK,
        Q_RECOVERY_CHECK, Q_RECOVERY_SHEET, Q_RESTORE_FROM_HOST, Q_RECOVER_UNDO, Q_RECOVER_KEPT_SEEN, Q_RECOVER_STOP_WAITING,
        Q_ROUTER, Q_BLUETOOTH, Q_NETWORK, Q_HOST, Q_HOST_OFF, Q_PEER_ADD,
        Q_PEER_REMOVE, Q_PEER_LIST, Q_HOST_OFFER, Q_HOST_ACCEPT, Q_HOST_END, Q_HOSTING,
        Q_APP_QUESTIONS, Q_APP_ANSWER, Q_APPROVALS, Q_APPROVAL_REVOKE, Q_APP_OFFERS, Q_APP_JOIN,
        Q_WAKE, Q_DELETED, Q_UNDELETE,
    ];

    /// <summary>
    /// The seventy R_ descriptors, keyed by their Name with the default case-sensitive string
    /// comparer. ToDictionary throws ArgumentException on a duplicate name, and since this runs in
    /// the static initializer, that failure surfaces as a TypeInitializationException on first use
    /// of Descs. Replies, messages and ERROR are not in it, so Named resolves record names only.
    /// </summary>
    static readonly Dictionary<string, Desc> named = new Desc[]
    {
        R_APP_OFFER, R_APP_QUESTION, R_APP_SPACE, R_APPROVAL, R_ATTACHMENT, R_BLUETOOTH,
        R_CALL, R_CALL_ENDED, R_CONDITIONS, R_CONFLICT, R_CONTACT, R_CONTACT_REACH,
        R_CONTACTS_DEVICE, R_CONVERSATION, R_COPIES, R_DATA_HELD, R_DELETED_FILE, R_DEVICE,
        R_ENDPOINT, R_FETCH, R_FILE, R_FRAMES, R_GROUP, R_GROUP_CHANGE,
        R_GROUP_REACH, R_GROUP_SHOWN, R_GUARDED, R_GUARDIAN_CHANGE, R_HOLDER, R_HOST,
        R_HOSTABLE, R_HOSTING, R_INSPECTION, R_INTRODUCTION, R_INVITATION, R_KEPT_CHANGE,
        R_KNOWN_PATH, R_LAST_MESSAGE, R_LOST_DEVICE, R_MEMBER, R_MESSAGE, R_MET,
        R_NEARBY, R_NETWORK, R_NO_LONGER_NEEDED, R_OFFER, R_OLD_VERSIONS, R_ONLY_HERE,
        R_PAIR_AGAIN, R_PAIRING, R_PEER, R_PLACE, R_PROGRESS, R_REACH_SEEN,
        R_REACTION, R_RECOVERY, R_REDIAL, R_REJOIN, R_RELAYED_FOR, R_ROLE_CHANGE,
        R_ROUTER, R_SET_ASIDE, R_SPACE, R_SPACE_USAGE, R_SPARING, R_STEP,
        R_SUCCESSION, R_UNREADABLE, R_VERSION, R_VOICE,
    }.ToDictionary(d => d.Name);

    // A record named in a field type such as "@Device" or "L@Device".
    internal static Desc Named(string name) =>
        named.TryGetValue(name, out var d) ? d : throw new InvalidOperationException("no record " + name);

    /// <summary>
    /// Maps six failure statuses from Statuses to their text and returns null for any other value,
    /// success included. Switch case labels must be compile-time constants, so these Statuses
    /// members have to stay const.
    /// </summary>
    internal static string? StatusName(long status) => status switch
    {
        Statuses.Failed => "failed",
        Statuses.Malformed => "malformed",
        Statuses.UnknownRequest => "unknown request",
        Statuses.TooLarge => "too large",
        Statuses.NeedsWords => "needs words",
        Statuses.NeedsFor => "needs for",
        _ => null,
    };

    // Every layout text, one after the other; each desc holds its offset and length.
    internal static ReadOnlySpan<byte> Layouts =>
        "1:application:?T|2:from:?T|3:name:?T|4:sentence:?T|5:space:?B1:asks:?T|2:id:I|3:name:?T|4:program:?T|5:role:?T|6:what:?T|7:spaces:?L@AppSpace1:name:?T|2:space:?B1:change:O|2:covers:?T|3:device:?T|4:id:?B|5:name:?T|6:program:?T|7:revoked:O|8:this_device:O|9:space:?B1:name:?T|2:size:?I|3:type:?T1:available:?O|2:channels_in:I|3:error:?T|4:mode:?T|5:on:O|6:psm:?I|7:radio:?T|8:recognized:I|9:seen:I|10:why_not:?T|11:windows:I|12:too_old:?O1:frames:?@Frames|2:group:?B|3:id:?B|4:linked:?I|5:name:?T|6:offered:?LB|7:people:?I|8:picture:?T|9:seconds:?I|10:state:?T|11:taken:?LB|12:who:?B|13:voices:?L@Voice|14:they_take:?LB|15:camera:?O|16:caller:?@Member|17:admins:?L@Member|18:joins:?O|19:reach:?@GroupReach|20:for_call:?O1:group:?B|2:how:?T|3:id:?B|4:name:?T|5:who:?B|6:at:?I1:helps:O|2:metered:O|3:plugged_in:?O1:copies:?LT|2:delete_conflict:O|3:path:?T|4:versions:?L@Version1:category:?T|2:connected:O|3:identity:?B|4:introductions:O|5:met:?@Met|6:name:?T|7:nearby:O|8:own:O|9:picture:?T|10:recovered:?T|11:refused:O|12:relayed:O|13:suggested:?T|14:trusted:O|15:recovered_seen:?I|16:recovered_new_guardians:?O|17:recovered_delay:?I|18:unreadable:?T1:named:?LT|2:said_no:O|3:shared:O|4:waiting:O1:addr:?T|2:bytes_received:?I|3:bytes_sent:?I|4:carrier:?T|5:heard_ms_ago:?I|6:kept_in_touch:O|7:key:?B|8:online:O|9:open_for_s:?I|10:opened_by:?T|11:packets_dropped:?I|12:packets_lost:?I|13:route:?T|14:rtt_ms:?I|15:they_see_you_at:?T|16:through:?T|17:unreadable:?@Unreadable|18:kept_alive_s:?I|19:path:?@KnownPath|20:neighbour:O1:connected:O|2:id:?B|3:introductions:O|4:last:?@LastMessage|5:name:?T|6:nearby:O|7:own:O|8:picture:?T|9:reach:?@ContactReach|10:relayed:O|11:suggested:?T|12:trusted:O|13:unread:I1:blobs:I|2:count:I|3:eligible:I|4:holders:?L@Holder|5:interval_ms:I|6:now:I|7:older_than_ms:I1:bytes:I|2:identity:O|3:local:I|4:local_bytes:I|5:objects:I|6:other:O|7:spaces:I|8:unsaved:I|9:unsaved_bytes:I1:by:?T|2:folder:O|3:id:?B|4:mine:?O|5:name:?T|6:size:?I|7:time:?I1:addr:?T|2:carrier:?T|3:fetch:?@Fetch|4:key:?B|5:name:?T|6:online:O|7:power:?T|8:this:O|9:through:?T|10:unreadable:?@Unreadable|11:dials:?I|12:redial_s:?I|13:old_software:?O1:endpoint:?T|2:local:O|3:tried:O|4:why_not:?T1:latency_ms:I|2:rate:I|3:received:I|4:replies:I1:added_by:?T|2:category:?O|3:folder:O|4:mine:?O|5:name:?T|6:size:?I|7:time:?I|8:versions:?I|9:who:?B|10:group:?B1:in:I|2:new:I1:admin:O|2:did_not_stand:?LB|3:did_not_stand_changes:?L@GroupChange|4:ended:?T|5:group:?B|6:held_back:I|7:introductions:O|8:last:?@LastMessage|9:members:I|10:moved:?@GroupChange|11:name:?T|12:not_posted:I|13:reach:?@GroupReach|14:role:?T|15:unread:I|16:was:?B|17:confirm:?LB|18:to_confirm:?L@GroupChange|19:for_call:?O|20:last_call:?@CallEnded1:at:?I|2:by:?T|3:group:?B|4:roles:?L@RoleChange|5:seen:?I|6:taken_out:?LT|7:device:?T|8:to:?B1:added:?LT|2:ask:O|3:said_no:O|4:set:O|5:shared:O|6:waiting:O|7:what:?LT|8:who:?LT1:group:?B|2:name:?T|3:what:?LT1:account_copy:O|2:changes:?L@GuardianChange|3:delay:I|4:delay_text:?T|5:guardians:I|6:helpers:I|7:id:?B|8:name:?T|9:never:?LT|10:persona:?B|11:persona_at:?T|12:recoveries:?L@Recovery|13:threshold:I|14:waiting:I|15:warning:?T1:caution:?T|2:confirm_delay:I|3:confirm_delay_text:?T|4:confirm_from_ms:?I|5:confirmed:I|6:confirmed_by_me:?O|7:delay:I|8:delay_text:?T|9:fingerprint:?T|10:guardians:I|11:id:?B|12:in_effect:?O|13:names:?LT|14:needed:?I|15:never:?O|16:objected:O|17:threshold:I|18:waits_until_ms:?I1:checking:O|2:counted:O|3:key:?B|4:last_check:?I|5:last_fail:?I|6:last_pass:?I|7:missed:I|8:name:?T|9:online:O|10:reason:?T|11:state:?T|12:this:O1:addresses:?LT|2:name:?T|3:key:?B1:name:?T|2:outside:O|3:sees:?T|4:services:?LT1:accepted:O|2:devices:?LT|3:ended:O|4:envelopes:?I|5:mine:O|6:name:?T|7:relay_bytes:?I|8:sees:?T|9:waiting:?I|10:who:?B|11:serving:?L@Hostable|12:offered_at:?I|13:after:?B|14:accepted_at:?I|15:ended_at:?I|16:ended_by:?B|17:declined:O1:on:O|2:until:?I1:from:?T|2:group:?T|3:id:?B|4:kind:?T|5:name:?T|6:note:?T1:cancelled:O|2:expired:O|3:hosts_only:O|4:id:?B|5:made:?I|6:name:?T|7:outstanding:O|8:used:I|9:uses:I|10:meant_for:?T1:at:?I|2:by:?T|3:can_undo:O|4:device:?T|5:group:?B|6:handed_to:?T|7:name:?T|8:roles:?L@RoleChange|9:taken_out:?LT|10:to:?B|11:undo:?T|12:undone:?B1:addr:?T|2:checking:O|3:confirmed_s_ago:?I|4:misses:I|5:next_check_s:I|6:probes:I|7:wait_s:I1:from:?T|2:mine:O|3:text:?T|4:time:?I1:key:?B|2:name:?T|3:set_aside:?I1:contact:O|2:id:?B|3:introduce:O|4:left:O|5:name:?T|6:own:?O|7:picture:?T|8:role:?T|9:shown:?T|10:suggested:?T|11:taken_out:?O|12:you:O|13:reach:?T|14:reaches_you:?O|15:through:?T1:attachments:?L@Attachment|2:edited:O|3:from:?T|4:id:?B|5:mine:O|6:picture:?T|7:reactions:?L@Reaction|8:read_by:?I|9:reply_to:?B|10:state:?T|11:text:?T|12:time:?I1:by:?T|2:group:?T|3:how:?T|4:via:?T1:they_give_secret:O|2:you_give_secret:O1:answered:?O|2:ask:O|3:known:O|4:mine:O|5:name:?T|6:router:?T|7:routers:O1:at_ms:I|2:id:?B|3:name:?T|4:text:?T1:from:?T|2:group:?B|3:members:I|4:name:?T|5:reach:?@GroupReach|6:for_call:?O|7:last_call:?@CallEnded1:at:?I|2:bytes:?I|3:keep:?T|4:only_here:?@OnlyHere|5:unchecked:?O1:bytes:I|2:files:I1:key:?B|2:name:?T1:admin:?T|2:code:?T|3:error:?T|4:state:?T|5:power:?T1:addr:?T|2:device:?T1:kind:?T|2:name:?T|3:who:?B|4:group:?B1:bytes_fetched:I|2:bytes_pending:I|3:bytes_wanted:I|4:files_pending:I|5:last_error:?T|6:rate:I1:device:?B|2:endpoints:?L@Endpoint|3:host:?B|4:session:O|5:this_device:O1:count:I|2:mine:O|3:text:?T1:caution:?T|2:confirm_from_ms:?I|3:confirmed:I|4:confirmed_by_me:?O|5:endorsed:I|6:endorsed_by_me:?O|7:fingerprint:?T|8:id:?B|9:in_effect:O|10:keeps_keys:?O|11:objected:O|12:pending:?O1:alone:O|2:helps:O|3:sparing:?@Sparing1:group:?B|2:members:I|3:name:?T1:a:?T|2:a_id:?B|3:b:?T|4:b_id:?B1:from:?T|2:name:?T|3:to:?T1:error:?T|2:everywhere:O|3:external:?T|4:named:?LT|5:network:?@Network|6:on:O|7:protocol:?T|8:seconds_left:?I|9:this_device:O1:entry:?B|2:space:?B|3:time_ms:?I1:entries:I|2:id:?B|3:kind:?T|4:set_aside:I|5:valid:I1:full:O|2:history_bytes:I|3:history_days:?I|4:live_bytes:I|5:log_bytes:I|6:name:?T|7:retention:?T|8:space:?B1:next_s:I|2:wait_s:I1:at:I|2:ok:?O|3:text:?T1:id:?T|2:space:?T1:reason:?T|2:retry_in_s:I|3:says:?T|4:since:I|5:theirs:O|6:version:?T1:current:?O|2:device:?T|3:here:?O|4:size:?I|5:time:?I|6:version:?I|7:by:?T1:contact:O|2:identity:?B|3:name:?T|4:picture:?T|5:voice:?B|6:you:O|7:camera:O2:api:I|3:version:?T2:bluetooth:?@Bluetooth|3:carrying_calls:I|4:conditions:?@Conditions|5:conflicts:I|6:copies:?@Copies|7:devices:?L@Device|8:files_ready:O|9:home:?T|10:hosts:?I|11:identity:?B|12:identity_id:?B|13:inspection:?@Inspection|14:left_behind:?LT|15:listen:?T|16:mount:?T|17:mount_unavailable:?T|18:mounted:?T|19:moved_from:?I|20:name:?T|21:network:?@Network|22:not_saved:I|23:not_saved_undone:I|24:old:?@OldVersions|25:pairing:?@Pairing|26:peers:?LT|27:pending_changes:O|28:progress:?@Progress|29:read_markers:O|30:removed:O|31:retention:?T|32:router:?@Router|33:spaces:?L@Space|34:uptime_s:I|35:more:O|36:next:?I|37:redial:?@Redial|38:always_on:?LT2:helps:O|3:metered:O|4:plugged_in:?O2:checking:I2:ask:?LI|3:words:?LT2:device:?T|3:name:?T2:name:?T|3:set:O2:devices:?L@Device|3:more:O|4:next:?I2:key:?B|3:name:?T2:dropped:I|3:name:?T2:addrs:?LT|3:code:?T2:admin:?T|3:code:?T|4:error:?T|5:files:?O|6:state:?T|7:power:?T2:name:?T2:contacts:?L@Contact|3:more:O|4:next:?I2:category:?T|3:name:?T|4:own:?O|5:picture:?T|6:reach:?L@GroupShown|7:suggested:?T|8:named:?T2:devices:?L@ContactsDevice|3:direct_sessions:O|4:identity:?B|5:in_use_for_s:?I|6:introductions:O|7:last_look:?L@Step|8:look_every_s:I|9:looked_for:?T|10:looked_s_ago:?I|11:looking:O|12:looking_since:?I|13:looks_without_session:I|14:name:?T|15:nearby:?@Nearby|16:nearby_tries:?L@Step|17:own:O|18:refused:O|19:router:?@Router|20:sessions:?L@Step|21:suggested:?T|22:their_reach:?L@ReachSeen|23:trusted:O|24:your_reach:?L@ReachSeen|25:more:O|26:next:?I2:conversations:?L@Conversation|3:more:O|4:next:?I2:group:?B|3:messages:?L@Message|4:name:?T|5:more:O|6:next:?B2:reachable:?O2:path:?T|3:size:I2:kept:O|3:marked:O|4:why:?T2:on:O2:code:?T2:name:?T|3:recovery_of:?B|4:again:?O2:invitations:?L@Invitation|3:more:O|4:next:?I2:introductions:?L@Introduction|3:more:O|4:next:?I2:name:?T|3:recovery_of:?B2:groups:?L@Group|3:offers:?L@Offer|4:more:O|5:next:?I|6:rejoin:?L@Rejoin2:group:?B|3:name:?T2:group:?B|3:name:?T|4:shared:?O|5:waiting:?O2:admins:?LT2:shared:?O|3:waiting:?O|4:taken_out:?O2:group:?B|3:left_out:?LB|4:was:?B2:group:?B|3:members:?L@Member|4:name:?T|5:more:O|6:next:?I2:asked:?O2:group:?B|3:was:?B2:posted:I2:kept:I2:admins:?LT|3:choose_admin:O|4:group:?B|5:name:?T|6:relayed_for:?L@RelayedFor2:group:?B|3:name:?T2:call:?@Call|3:ended:?@CallEnded2:devices:I2:from:?T|3:here:?O|4:seconds:?I|5:text:?T2:files:?L@File|3:path:?T|4:place:?@Place|5:more:O|6:next:?I2:path:?T2:path:?T2:path:?T2:path:?T2:path:?T2:path:?T|3:size:I2:path:?T2:message:O|3:path:?T2:path:?T2:entries:I2:conflicts:?L@Conflict|3:more:O|4:next:?I2:path:?T|3:versions:?L@Version|4:more:O|5:next:?I2:path:?T|3:version:I2:on_demand:O|3:path:?T2:on_demand:O|3:path:?T2:retention:?T2:keep:?T2:bytes:I|3:deleted:?O|4:left:?I|5:objects:I|6:only_here:?@OnlyHere|7:unchecked:?O|8:unsure:?LT2:spaces:?L@SpaceUsage|3:more:O|4:next:?I2:bytes:I|3:left:I|4:objects:I2:asked:?LT|3:changes:?L@GuardianChange|4:copy_full:?LT|5:data:O|6:delay:I|7:delay_text:?T|8:frozen:O|9:guardians:I|10:names:?LT|11:ready:?LT|12:recoveries:?L@Recovery|13:threshold:I2:delay:I|3:delay_text:?T|4:names:?LT|5:pending:O|6:threshold:I2:name:?T2:accepted:?LT|3:asked:?LT|4:guarding:?L@Guarded|5:named_in_change:?LT|6:now_ms:I|7:no_longer_needed:?L@NoLongerNeeded2:code:?T|3:name:?T2:already:O|3:name:?T|4:persona:?B2:accepted:?LT|3:asked:?LT|4:guarding:?L@Guarded|5:named_in_change:?LT|6:now_ms:I|7:no_longer_needed:?L@NoLongerNeeded2:accepted:?LT|3:asked:?LT|4:guarding:?L@Guarded|5:named_in_change:?LT|6:now_ms:I|7:no_longer_needed:?L@NoLongerNeeded2:caution:?T|3:name:?T2:accepted:?LT|3:asked:?LT|4:guarding:?L@Guarded|5:named_in_change:?LT|6:now_ms:I|7:no_longer_needed:?L@NoLongerNeeded2:accepted:?LT|3:asked:?LT|4:guarding:?L@Guarded|5:named_in_change:?LT|6:now_ms:I|7:no_longer_needed:?L@NoLongerNeeded2:asked:?O|3:confirmed:?I|4:endorsed:?I|5:fingerprint:?T|6:guardians:?I|7:held:?I|8:helper:?O|9:identity:?B|10:in_effect:?O|11:lost_at:?I|12:lost_devices:?L@LostDevice|13:pair_again:?L@PairAgain|14:proposed:?I|15:threshold:?I|16:under_way:O|17:finished:?O|18:words:?T|19:kept_changes:?L@KeptChange|20:not_heard:?LT2:fingerprint:?T|3:identity:?B2:code:?T|3:fingerprint:?T2:lost_devices:?L@LostDevice2:fingerprint:?T2:account:O|3:lost_devices:?L@LostDevice|4:pair_again:?L@PairAgain|5:words:?T|6:not_heard:?LT2:kept:I|3:set_aside:?L@SetAside2:hosts:?L@Host2:at:?T2:group:?B|3:kept_changes:?L@KeptChange2:kept_changes:?L@KeptChange2:not_heard:?LT|3:stopped:?LT2:error:?T|3:everywhere:O|4:external:?T|5:named:?LT|6:network:?@Network|7:on:O|8:protocol:?T|9:seconds_left:?I|10:this_device:O2:available:?O|3:channels_in:I|4:error:?T|5:mode:?T|6:on:O|7:psm:?I|8:radio:?T|9:recognized:I|10:seen:I|11:why_not:?T|12:windows:I|13:too_old:?O2:answered:?O|3:ask:O|4:known:O|5:mine:O|6:name:?T|7:router:?T|8:routers:O2:hosts:?L@Host|3:warnings:?LT2:hosts:?L@Host2:addr:?T2:peers:?L@Peer|3:more:O|4:next:?I2:devices:?LT|3:sees:?T|4:on:?L@Hostable2:sees:?T2:ended:O2:can:?LT|3:hosting:?L@Hosting|4:why_not:?T|5:devices:?L@Hostable2:questions:?L@AppQuestion|3:more:O|4:next:?I2:approvals:?L@Approval|3:more:O|4:next:?I2:offers:?L@AppOffer|3:more:O|4:next:?I2:space:?B|3:name:?T2:checking:I2:files:?L@DeletedFile|3:path:?T|4:more:O|5:next:?I2:id:?B|3:path:?T1:audio:?B|2:from:?B1:frame:?B|2:format:?B|3:from:?B|4:size:?I1:width:I|2:height:I|3:from:?B1:level:I|2:from:?B1:small:O|2:large:O1:from:?B|2:size:I1:camera:O1:seq:I1:identity:?B|2:name:?T1:identity:?B|2:name:?T|3:suggested:?T|4:meant_for:?T2:holds:?@DataHeld|3:refusal:?T|4:store:?T|5:written_by:?T1:after:?I|2:limit:?I1:window:?O1:plugged_in:?O|2:metered:?O1:why:?T1:name:?T|2:answers:?LT|3:device:?T1:name:?T1:after:?I|2:limit:?I1:device:?R|2:name:?T1:who:?R|2:lost:?O|3:words:?T1:device:?T1:code:?T|2:at:?T|3:admin:?O|4:words:?T|5:device:?T1:all:?O|2:after:?I|3:limit:?I1:who:?R|2:setting:?T|3:name:?T|4:picture:?T|5:category:?T|6:host:?T1:who:?R|2:look:?O|3:at:?T|4:after:?I|5:limit:?I1:after:?I|2:limit:?I1:who:?R|2:group:?R|3:before:?R|4:limit:?I1:who:?R|2:text:?T|3:reply_to:?R|4:attach:?LT|5:group:?R1:who:?R|2:id:?R|3:index:?I|4:to:?T|5:group:?R1:who:?R|2:id:?R|3:text:?T|4:group:?R1:who:?R|2:id:?R|3:group:?R1:who:?R|2:id:?R|3:text:?T|4:group:?R1:who:?R|2:group:?R1:on:?O1:address:?T|2:name:?T|3:hosts_only:?O|4:no_introductions:?O|5:meant_for:?T1:code:?T|2:name:?T|3:via:?T|4:hosts_only:?O|5:no_introductions:?O|6:for:?R1:after:?I|2:limit:?I1:id:?R1:after:?I|2:limit:?I1:who:?R|2:to:?R|3:note:?T1:id:?R1:id:?R1:after:?I|2:limit:?I1:name:?T|2:people:?LR|3:for_call:?O1:group:?R|2:reach:?O1:group:?R1:group:?R|2:admins:?LR|3:anyway:?O1:group:?R|2:share:?O|3:host:?T1:group:?R|2:people:?LR|3:shown:?T1:group:?R|2:who:?R1:group:?R|2:after:?I|3:limit:?I1:group:?R|2:name:?T|3:introductions:?O|4:for_call:?O1:group:?R|2:who:?R|3:shown:?T|4:introduce:?O1:group:?R|2:who:?R|3:note:?T1:group:?R|2:who:?R|3:role:?T1:group:?R1:group:?R1:group:?R|2:moves:?LB|3:to:?LB1:group:?R1:group:?R1:who:?R|2:group:?R|3:formats:?LB|4:format_names:?LT|5:ring:?LR1:formats:?LB|2:format_names:?LT|3:reach:?O|4:join:?O1:text:?T1:path:?T|2:after:?I|3:limit:?I1:path:?T1:from:?T|2:to:?T1:path:?T1:from:?T|2:to:?T1:from:?T|2:to:?T1:path:?T|2:to:?T|3:version:?I1:from:?T|2:path:?T1:who:?R|2:paths:?LT|3:text:?T|4:group:?R1:path:?T1:after:?I|2:limit:?I1:path:?T|2:after:?I|3:limit:?I1:path:?T|2:version:?I1:path:?T1:path:?T1:mode:?T1:keep:?T|2:space:?R1:dry_run:?O|2:unnamed:?O|3:delete:?O1:after:?I|2:limit:?I1:space:?R1:who:?LR|2:threshold:?I|3:delay:?I|4:words:?T1:fingerprint:?T1:who:?R1:who:?R|2:at:?T1:who:?R1:who:?R|2:fingerprint:?T|3:understood:?O1:who:?R|2:fingerprint:?T1:who:?R1:who:?R|2:fingerprint:?T|3:understood:?O1:who:?R|2:fingerprint:?T|3:understood:?O1:code:?T|2:identity:?R1:at:?T1:lost_at:?I1:without_account:?O|2:lost_at:?I1:name:?T|2:up_to:?T1:words:?T1:words:?T|2:at:?T|3:key:?B1:to:?B1:to:?LB1:all:?O|2:who:?R1:on:?O|2:this_device:?O1:mode:?T1:mine:?O|2:name:?T1:addresses:?LT1:addr:?T1:addr:?T1:after:?I|2:limit:?I1:who:?R|2:devices:?LT|3:envelopes:?I|4:relay_mb:?I1:who:?R1:who:?R1:after:?I|2:limit:?I1:id:?I|2:yes:?O|3:people:?LR|4:role:?T|5:space:?R1:after:?I|2:limit:?I1:id:?R1:after:?I|2:limit:?I1:space:?R1:path:?T|2:after:?I|3:limit:?I|4:hidden:?O1:path:?T|2:id:?R1:why:?T|2:at:?I|3:id:?B"u8;
}
