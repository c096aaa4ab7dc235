/*
 * Builds typed request objects: each nested sealed class stores its optional arguments in readonly
 * fields, passes one Descs constant to its Args base, and names its reply type as the Args type
 * argument. Using one takes two steps. The public constructor only stores what it is given. Later,
 * the internal WireValues turns each field into a Slot with Slot.Of and writes it at a fixed index
 * of the array it receives. No constructor checks its arguments, so any mix of set and unset
 * values builds an object, including none set at all. Requests that take no arguments have no
 * fields and an empty WireValues.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace Cardinal.Core.Typed;

/// <summary>
/// Each nested request is sealed, so no subclass can replace its WireValues override and each
/// request's slot layout lives in one place. WireValues is internal: code in other assemblies can
/// build requests but, barring friend assemblies, cannot call it.
/// </summary>
public static class Asks {
    /// <summary>
    /// Hello's reply type is Records.HelloReply. Requests whose reply carries no record, such as
    /// Watch and Stop, name Done as the Args type argument instead.
    /// </summary>
    public sealed class Hello : Args<Records.HelloReply>
    {
        /// <summary>
        /// Each request hands exactly one Descs constant to the Args base. A new request needs its
        /// own constant, with its reply type as the Args type argument.
        /// </summary>
        public Hello() : base(Descs.Q_HELLO)
        {
        }

        /// <summary>
        /// Writes no slot because Hello takes no arguments, so anything v already holds is left as
        /// it was.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// Status, Devices, Conversations, Invitations, Introductions, Groups, Conflicts, SpaceUsage,
    /// PeerList, AppQuestions, Approvals and AppOffers share this exact shape: After at slot 0 and
    /// Limit at slot 1, both Int64?. Only the Descs constant and the reply type tell them apart.
    /// </summary>
    public sealed class Status : Args<Records.StatusReply>
    {
        /// <summary>
        /// Both fields are readonly and assigned only in the constructor, so a Status cannot change
        /// after it is built. Asking for another page means building a new Status with a different
        /// After.
        /// </summary>
        public readonly Int64? After;
        public readonly Int64? Limit;

        /// <summary>
        /// Every argument defaults to null, so new Status() is legal and both slots then receive a
        /// null Int64?.
        /// </summary>
        public Status(Int64? after = null, Int64? limit = null) : base(Descs.Q_STATUS)
        {
            After = after;
            Limit = limit;
        }

        /// <summary>
        /// Slot i holds the i-th constructor parameter. Only positions reach the slots, not names,
        /// so reordering fields, parameters or these assignments changes what each slot means and
        /// still compiles.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            // Int64? and Boolean? fields go to the Slot.Of of their nullable value type, so null and 0,
            // or null and false, stay distinct values.
            v[0] = Slot.Of(After);
            // Example: new Status(limit: 20) leaves After null, so v[0] gets Slot.Of of a null
            // Int64? and v[1] gets Slot.Of(20). The positional call new Status(20) would instead
            // put the 20 in After at slot 0 and leave Limit null.
            v[1] = Slot.Of(Limit);
        }
    }

    /// <summary>
    /// Watch replies with Done rather than a Records type and takes one optional Boolean?.
    /// </summary>
    public sealed class Watch : Args<Done>
    {
        public readonly Boolean? Window;

        /// <summary>
        /// new Watch() leaves Window null, so slot 0 receives a null Boolean?, which is a different
        /// value from an explicit false.
        /// </summary>
        public Watch(Boolean? window = null) : base(Descs.Q_WATCH)
        {
            Window = window;
        }

        /// <summary>
        /// Writes only v[0]. An empty array makes this assignment throw IndexOutOfRangeException,
        /// and any slot above 0 is left as it was.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            // Window is Boolean?, so this slot can carry null, true or false.
            v[0] = Slot.Of(Window);
        }
    }

    /// <summary>
    /// Stop takes no arguments, so its fields and WireValues are empty like Hello's. Only the Descs
    /// constant and the Done reply type identify it.
    /// </summary>
    public sealed class Stop : Args<Done>
    {
        public Stop() : base(Descs.Q_STOP)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// Reload has the same empty shape as Stop. Reload and Stop differ only in the Descs constant
    /// handed to the base.
    /// </summary>
    public sealed class Reload : Args<Done>
    {
        public Reload() : base(Descs.Q_RELOAD)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// The two arguments are independent. A caller may set one, both or neither, and an unset one
    /// still fills its slot with a null Boolean?.
    /// </summary>
    public sealed class Conditions : Args<Records.ConditionsReply>
    {
        public readonly Boolean? PluggedIn;
        public readonly Boolean? Metered;

        /// <summary>
        /// Because both parameters are Boolean?, new Conditions(true) sets PluggedIn. Setting only
        /// Metered needs a named argument, as in new Conditions(metered: true), which leaves slot 0
        /// null and sets slot 1 to true.
        /// </summary>
        public Conditions(Boolean? pluggedIn = null, Boolean? metered = null) : base(Descs.Q_CONDITIONS)
        {
            PluggedIn = pluggedIn;
            Metered = metered;
        }

        internal override void WireValues(Slot[] v)
        {
            // PluggedIn and Metered share a type, so only their order separates slot 0 from slot
            // 1.
            v[0] = Slot.Of(PluggedIn);
            v[1] = Slot.Of(Metered);
        }
    }

    /// <summary>
    /// Why is stored exactly as given and written to slot 0. A null Why is passed on as null, and
    /// no default text replaces it.
    /// </summary>
    public sealed class NetworkChanged : Args<Records.NetworkChangedReply>
    {
        public readonly String? Why;

        public NetworkChanged(String? why = null) : base(Descs.Q_NETWORK_CHANGED)
        {
            Why = why;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Why);
        }
    }

    /// <summary>
    /// SetupBegin takes no arguments and replies with Records.SetupBeginReply.
    /// </summary>
    public sealed class SetupBegin : Args<Records.SetupBeginReply>
    {
        public SetupBegin() : base(Descs.Q_SETUP_BEGIN)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// Three slots of two kinds: Name and Device are String? at 0 and 2, and Answers is a list of
    /// strings at 1.
    /// </summary>
    public sealed class SetupFinish : Args<Records.SetupFinishReply>
    {
        public readonly String? Name;
        public readonly IReadOnlyList<String>? Answers;
        public readonly String? Device;

        /// <summary>
        /// Name and Device share a type, so new SetupFinish("a", null, "b") and new
        /// SetupFinish("b", null, "a") both compile and only differ in which slot holds which
        /// string. Named arguments keep the two apart.
        /// </summary>
        public SetupFinish(String? name = null, IReadOnlyList<String>? answers = null, String? device = null) : base(Descs.Q_SETUP_FINISH)
        {
            Name = name;
            // The list is stored by reference, not copied, and readonly only stops the field from
            // being reassigned. If the caller changes the list before WireValues runs, Slot.Of
            // receives the changed contents.
            Answers = answers;
            Device = device;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
            // Answers goes to Slot.Of as a single value, and its elements are not spread over
            // several slots. Whatever the list's length, Device stays at slot 2.
            v[1] = Slot.Of(Answers);
            v[2] = Slot.Of(Device);
        }
    }

    /// <summary>
    /// Me has one optional String?. new Me() writes a null Name into slot 0.
    /// </summary>
    public sealed class Me : Args<Records.MeReply>
    {
        public readonly String? Name;

        public Me(String? name = null) : base(Descs.Q_ME)
        {
            Name = name;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Devices has the same After/Limit layout as Status, with its own Descs constant and reply
    /// type.
    /// </summary>
    public sealed class Devices : Args<Records.DevicesReply>
    {
        public readonly Int64? After;
        public readonly Int64? Limit;

        public Devices(Int64? after = null, Int64? limit = null) : base(Descs.Q_DEVICES)
        {
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(After);
            v[1] = Slot.Of(Limit);
        }
    }

    /// Rename one of this account's devices.
    public sealed class DeviceRename : Args<Records.DeviceRenameReply>
    {
        /// <summary>
        /// Device here is a Ref?. In SetupFinish, PairShow and PairType, a field of the same name
        /// is a String?, so a value from one of those cannot be passed here unchanged.
        /// </summary>
        public readonly Ref? Device;
        public readonly String? Name;

        /// <summary>
        /// Example: new DeviceRename(d, "Laptop") stores d as Device for slot 0 and "Laptop" as
        /// Name for slot 1. Leaving out name puts a null String? in slot 1.
        /// </summary>
        public DeviceRename(Ref? device = null, String? name = null) : base(Descs.Q_DEVICE_RENAME)
        {
            Device = device;
            Name = name;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Device);
            v[1] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Who, Lost and Words have three different declared types. Each Slot.Of call below is bound by
    /// its field's static type: Ref?, Boolean? and String? in that order.
    /// </summary>
    public sealed class RemoveDevice : Args<Records.RemoveDeviceReply>
    {
        public readonly Ref? Who;
        public readonly Boolean? Lost;
        public readonly String? Words;

        /// <summary>
        /// Lost is Boolean?, so leaving it out sends null, not false.
        /// </summary>
        public RemoveDevice(Ref? who = null, Boolean? lost = null, String? words = null) : base(Descs.Q_REMOVE_DEVICE)
        {
            Who = who;
            Lost = lost;
            Words = words;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Lost);
            v[2] = Slot.Of(Words);
        }
    }

    /// <summary>
    /// PairShow takes one String?, Device, at slot 0.
    /// </summary>
    public sealed class PairShow : Args<Records.PairShowReply>
    {
        public readonly String? Device;

        public PairShow(String? device = null) : base(Descs.Q_PAIR_SHOW)
        {
            Device = device;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Device);
        }
    }

    /// <summary>
    /// PairStatus takes no arguments and writes no slot. Its reply type is Records.PairStatusReply.
    /// </summary>
    public sealed class PairStatus : Args<Records.PairStatusReply>
    {
        public PairStatus() : base(Descs.Q_PAIR_STATUS)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// Code, At, Words and Device are all String?. Only Admin, at slot 2, has a different type, so
    /// most swaps among the five compile without complaint.
    /// </summary>
    public sealed class PairType : Args<Records.PairTypeReply>
    {
        public readonly String? Code;
        public readonly String? At;
        public readonly Boolean? Admin;
        public readonly String? Words;
        public readonly String? Device;

        /// <summary>
        /// Example: new PairType("123", admin: true) sets Code for slot 0 and Admin for slot 2. At,
        /// Words and Device stay null in slots 1, 3 and 4.
        /// </summary>
        public PairType(String? code = null, String? at = null, Boolean? admin = null, String? words = null, String? device = null) : base(Descs.Q_PAIR_TYPE)
        {
            Code = code;
            At = at;
            Admin = admin;
            Words = words;
            Device = device;
        }

        /// <summary>
        /// Writes slots 0 to 4 in constructor order. Admin sits between At and Words, so a field
        /// inserted before it would shift Admin, Words and Device each up by one index.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Code);
            v[1] = Slot.Of(At);
            v[2] = Slot.Of(Admin);
            v[3] = Slot.Of(Words);
            v[4] = Slot.Of(Device);
        }
    }

    /// <summary>
    /// All leads at slot 0, ahead of the After/Limit paging pair at 1 and 2. This is one slot later
    /// than in Status.
    /// </summary>
    public sealed class Contacts : Args<Records.ContactsReply>
    {
        public readonly Boolean? All;
        public readonly Int64? After;
        public readonly Int64? Limit;

        /// <summary>
        /// new Contacts(true) sets All only. To page without setting All, name the arguments, as in
        /// new Contacts(after: 40, limit: 20).
        /// </summary>
        public Contacts(Boolean? all = null, Int64? after = null, Int64? limit = null) : base(Descs.Q_CONTACTS)
        {
            All = all;
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(All);
            v[1] = Slot.Of(After);
            v[2] = Slot.Of(Limit);
        }
    }

    /// <summary>
    /// Every field except Who is String?, so five of the six constructor parameters accept one
    /// another's values. Named arguments are the only guard against putting one where another
    /// belongs.
    /// </summary>
    public sealed class Contact : Args<Records.ContactReply>
    {
        public readonly Ref? Who;
        public readonly String? Setting;
        public readonly String? Name;
        public readonly String? Picture;
        public readonly String? Category;
        public readonly String? Host;

        /// <summary>
        /// Example: new Contact(who, name: "Ann") writes who to slot 0 and "Ann" to slot 2.
        /// Setting, Picture, Category and Host stay null at 1, 3, 4 and 5.
        /// </summary>
        public Contact(Ref? who = null, String? setting = null, String? name = null, String? picture = null, String? category = null, String? host = null) : base(Descs.Q_CONTACT)
        {
            Who = who;
            Setting = setting;
            Name = name;
            Picture = picture;
            Category = category;
            Host = host;
        }

        /// <summary>
        /// Also six slots, the widest here alongside Accept. Who is the only Ref; the other five
        /// are strings.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Setting);
            v[2] = Slot.Of(Name);
            v[3] = Slot.Of(Picture);
            v[4] = Slot.Of(Category);
            v[5] = Slot.Of(Host);
        }
    }

    /// <summary>
    /// Five slots with four different types: Who (Ref?), Look (Boolean?), At (String?), then the
    /// After/Limit paging pair at 3 and 4.
    /// </summary>
    public sealed class ContactStatus : Args<Records.ContactStatusReply>
    {
        public readonly Ref? Who;
        public readonly Boolean? Look;
        public readonly String? At;
        public readonly Int64? After;
        public readonly Int64? Limit;

        /// <summary>
        /// A call that passes only paging values has to name them, as in new ContactStatus(who,
        /// after: 10). Otherwise a positional Int64 would have no matching parameter before slot 3.
        /// </summary>
        public ContactStatus(Ref? who = null, Boolean? look = null, String? at = null, Int64? after = null, Int64? limit = null) : base(Descs.Q_CONTACT_STATUS)
        {
            Who = who;
            Look = look;
            At = at;
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Look);
            v[2] = Slot.Of(At);
            v[3] = Slot.Of(After);
            v[4] = Slot.Of(Limit);
        }
    }

    /// <summary>
    /// Conversations uses the After/Limit layout shared with Status.
    /// </summary>
    public sealed class Conversations : Args<Records.ConversationsReply>
    {
        public readonly Int64? After;
        public readonly Int64? Limit;

        public Conversations(Int64? after = null, Int64? limit = null) : base(Descs.Q_CONVERSATIONS)
        {
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(After);
            v[1] = Slot.Of(Limit);
        }
    }

    public sealed class Messages : Args<Records.MessagesReply>
    {
        public readonly Ref? Who;
        public readonly Ref? Group;
        /// <summary>
        /// Before is a Ref?, not an Int64? like the After cursor of the list requests, and it takes
        /// slot 2. Limit closes the layout at slot 3.
        /// </summary>
        public readonly Ref? Before;
        public readonly Int64? Limit;

        /// <summary>
        /// All four parameters default to null, so new Messages(limit: 50) builds a request with
        /// three null Ref slots and Limit 50.
        /// </summary>
        public Messages(Ref? who = null, Ref? group = null, Ref? before = null, Int64? limit = null) : base(Descs.Q_MESSAGES)
        {
            Who = who;
            Group = group;
            Before = before;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            // Who and Group are both optional Refs at slots 0 and 1; this class does not require
            // either to be set.
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Group);
            v[2] = Slot.Of(Before);
            v[3] = Slot.Of(Limit);
        }
    }

    /// <summary>
    /// Five slots: Who, Text, ReplyTo, Attach and Group. Three of them (Who, ReplyTo, Group, at 0,
    /// 2 and 4) are Ref?.
    /// </summary>
    public sealed class Say : Args<Records.SayReply>
    {
        public readonly Ref? Who;
        public readonly String? Text;
        public readonly Ref? ReplyTo;
        public readonly IReadOnlyList<String>? Attach;
        public readonly Ref? Group;

        /// <summary>
        /// Because Who, ReplyTo and Group share a type, a positional call that misplaces them
        /// compiles. Naming replyTo: and group: avoids this.
        /// </summary>
        public Say(Ref? who = null, String? text = null, Ref? replyTo = null, IReadOnlyList<String>? attach = null, Ref? group = null) : base(Descs.Q_SAY)
        {
            Who = who;
            Text = text;
            ReplyTo = replyTo;
            // Attach is stored by reference like Answers in SetupFinish. Slot 3 receives whatever
            // the list holds when WireValues runs.
            Attach = attach;
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Text);
            v[2] = Slot.Of(ReplyTo);
            v[3] = Slot.Of(Attach);
            v[4] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// Who, Id and Group are Ref? at 0, 1 and 4. Index is Int64? at 2, so index 0 and an unset
    /// index are different values. To is a String? at 3.
    /// </summary>
    public sealed class SaveAttachment : Args<Records.SaveAttachmentReply>
    {
        public readonly Ref? Who;
        public readonly Ref? Id;
        public readonly Int64? Index;
        public readonly String? To;
        public readonly Ref? Group;

        public SaveAttachment(Ref? who = null, Ref? id = null, Int64? index = null, String? to = null, Ref? group = null) : base(Descs.Q_SAVE_ATTACHMENT)
        {
            Who = who;
            Id = id;
            Index = index;
            To = to;
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Id);
            v[2] = Slot.Of(Index);
            v[3] = Slot.Of(To);
            v[4] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// EditMessage replies with Done and carries no record back.
    /// </summary>
    public sealed class EditMessage : Args<Done>
    {
        public readonly Ref? Who;
        public readonly Ref? Id;
        public readonly String? Text;
        public readonly Ref? Group;

        /// <summary>
        /// Every argument is optional here too. new EditMessage(id: m, text: "x") leaves Who and
        /// Group null in slots 0 and 3.
        /// </summary>
        public EditMessage(Ref? who = null, Ref? id = null, String? text = null, Ref? group = null) : base(Descs.Q_EDIT_MESSAGE)
        {
            Who = who;
            Id = id;
            Text = text;
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            // Same four-slot layout as React: Who, Id, Text, Group.
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Id);
            v[2] = Slot.Of(Text);
            v[3] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// DeleteMessage replies with Done and takes no text slot. It is EditMessage's layout with Text
    /// removed, so Group moves down from 3 to 2.
    /// </summary>
    public sealed class DeleteMessage : Args<Done>
    {
        public readonly Ref? Who;
        public readonly Ref? Id;
        public readonly Ref? Group;

        public DeleteMessage(Ref? who = null, Ref? id = null, Ref? group = null) : base(Descs.Q_DELETE_MESSAGE)
        {
            Who = who;
            Id = id;
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            // Three Ref slots in a row: Who, Id, Group.
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Id);
            v[2] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// React replies with Done, like EditMessage.
    /// </summary>
    public sealed class React : Args<Done>
    {
        public readonly Ref? Who;
        public readonly Ref? Id;
        public readonly String? Text;
        public readonly Ref? Group;

        public React(Ref? who = null, Ref? id = null, String? text = null, Ref? group = null) : base(Descs.Q_REACT)
        {
            Who = who;
            Id = id;
            Text = text;
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            // Same layout as EditMessage; only the Descs constant differs.
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Id);
            v[2] = Slot.Of(Text);
            v[3] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// Who and Group are both Ref?, at 0 and 1. This class does not require either one, or prevent
    /// both, being set.
    /// </summary>
    public sealed class MarkRead : Args<Records.MarkReadReply>
    {
        public readonly Ref? Who;
        public readonly Ref? Group;

        public MarkRead(Ref? who = null, Ref? group = null) : base(Descs.Q_MARK_READ)
        {
            Who = who;
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// On is Boolean?, so a ReadMarkers request can carry true, false or null in slot 0.
    /// </summary>
    public sealed class ReadMarkers : Args<Records.ReadMarkersReply>
    {
        public readonly Boolean? On;

        public ReadMarkers(Boolean? on = null) : base(Descs.Q_READ_MARKERS)
        {
            On = on;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(On);
        }
    }

    public sealed class Invite : Args<Records.InviteReply>
    {
        public readonly String? Address;
        public readonly String? Name;
        public readonly Boolean? HostsOnly;
        public readonly Boolean? NoIntroductions;
        public readonly String? MeantFor;

        /// <summary>
        /// Address, Name and MeantFor are String?, and HostsOnly and NoIntroductions share
        /// Boolean?. A positional call can swap members within each pair of like types and still
        /// compile.
        /// </summary>
        public Invite(String? address = null, String? name = null, Boolean? hostsOnly = null, Boolean? noIntroductions = null, String? meantFor = null) : base(Descs.Q_INVITE)
        {
            Address = address;
            Name = name;
            HostsOnly = hostsOnly;
            NoIntroductions = noIntroductions;
            MeantFor = meantFor;
        }

        internal override void WireValues(Slot[] v)
        {
            // Five slots, with the two Booleans at 2 and 3 between the strings.
            v[0] = Slot.Of(Address);
            v[1] = Slot.Of(Name);
            v[2] = Slot.Of(HostsOnly);
            v[3] = Slot.Of(NoIntroductions);
            v[4] = Slot.Of(MeantFor);
        }
    }

    public sealed class Accept : Args<Records.AcceptReply>
    {
        public readonly String? Code;
        public readonly String? Name;
        public readonly String? Via;
        public readonly Boolean? HostsOnly;
        public readonly Boolean? NoIntroductions;
        /// <summary>
        /// For is the only Ref? in Accept and is written last, at slot 5.
        /// </summary>
        public readonly Ref? For;

        public Accept(String? code = null, String? name = null, String? via = null, Boolean? hostsOnly = null, Boolean? noIntroductions = null, Ref? @for = null) : base(Descs.Q_ACCEPT)
        {
            Code = code;
            Name = name;
            Via = via;
            HostsOnly = hostsOnly;
            NoIntroductions = noIntroductions;
            For = @for;
        }

        /// <summary>
        /// Writes six slots, 0 to 5, in constructor order. v must hold at least six elements: a
        /// shorter array throws IndexOutOfRangeException at the first missing index, after the
        /// lower slots are already written.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Code);
            v[1] = Slot.Of(Name);
            v[2] = Slot.Of(Via);
            v[3] = Slot.Of(HostsOnly);
            v[4] = Slot.Of(NoIntroductions);
            v[5] = Slot.Of(For);
        }
    }

    /// <summary>
    /// Invitations has the same After/Limit layout as Status.
    /// </summary>
    public sealed class Invitations : Args<Records.InvitationsReply>
    {
        public readonly Int64? After;
        public readonly Int64? Limit;

        public Invitations(Int64? after = null, Int64? limit = null) : base(Descs.Q_INVITATIONS)
        {
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(After);
            v[1] = Slot.Of(Limit);
        }
    }

    /// Withdraw an invitation still outstanding.
    public sealed class CancelInvitation : Args<Done>
    {
        /// <summary>
        /// Id is a Ref? written to slot 0. new CancelInvitation() sends a null Id.
        /// </summary>
        public readonly Ref? Id;

        public CancelInvitation(Ref? id = null) : base(Descs.Q_CANCEL_INVITATION)
        {
            Id = id;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Id);
        }
    }

    /// <summary>
    /// Introductions has the same After/Limit layout as Status.
    /// </summary>
    public sealed class Introductions : Args<Records.IntroductionsReply>
    {
        public readonly Int64? After;
        public readonly Int64? Limit;

        public Introductions(Int64? after = null, Int64? limit = null) : base(Descs.Q_INTRODUCTIONS)
        {
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(After);
            v[1] = Slot.Of(Limit);
        }
    }

    /// Introduce one person to another, so they can connect.
    public sealed class Introduce : Args<Done>
    {
        public readonly Ref? Who;
        public readonly Ref? To;
        public readonly String? Note;

        /// <summary>
        /// Note is the String? at slot 2, after the two Ref? values. Leaving it out sends null.
        /// </summary>
        public Introduce(Ref? who = null, Ref? to = null, String? note = null) : base(Descs.Q_INTRODUCE)
        {
            Who = who;
            To = to;
            Note = note;
        }

        internal override void WireValues(Slot[] v)
        {
            // Who and To are both Ref, so swapping them at a positional call compiles and reverses
            // the slots.
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(To);
            v[2] = Slot.Of(Note);
        }
    }

    /// Accept an introduction to someone.
    public sealed class IntroductionAccept : Args<Records.IntroductionAcceptReply>
    {
        public readonly Ref? Id;

        public IntroductionAccept(Ref? id = null) : base(Descs.Q_INTRODUCTION_ACCEPT)
        {
            Id = id;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Id);
        }
    }

    /// <summary>
    /// IntroductionDecline has the same one-Ref layout as IntroductionAccept, but replies with
    /// Done.
    /// </summary>
    public sealed class IntroductionDecline : Args<Done>
    {
        public readonly Ref? Id;

        public IntroductionDecline(Ref? id = null) : base(Descs.Q_INTRODUCTION_DECLINE)
        {
            Id = id;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Id);
        }
    }

    /// <summary>
    /// Groups has the same After/Limit layout as Status.
    /// </summary>
    public sealed class Groups : Args<Records.GroupsReply>
    {
        public readonly Int64? After;
        public readonly Int64? Limit;

        public Groups(Int64? after = null, Int64? limit = null) : base(Descs.Q_GROUPS)
        {
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(After);
            v[1] = Slot.Of(Limit);
        }
    }

    public sealed class GroupCreate : Args<Records.GroupCreateReply>
    {
        public readonly String? Name;
        public readonly IReadOnlyList<Ref>? People;
        public readonly Boolean? ForCall;

        /// <summary>
        /// ForCall is Boolean?, so a group built without it sends null in slot 2, not false.
        /// </summary>
        public GroupCreate(String? name = null, IReadOnlyList<Ref>? people = null, Boolean? forCall = null) : base(Descs.Q_GROUP_CREATE)
        {
            Name = name;
            People = people;
            ForCall = forCall;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
            // People is a list of Ref. A null list and an empty list are different values passed
            // to Slot.Of.
            v[1] = Slot.Of(People);
            v[2] = Slot.Of(ForCall);
        }
    }

    /// <summary>
    /// Group is a Ref? at slot 0 and Reach a Boolean? at slot 1, so each call binds to a different
    /// Slot.Of.
    /// </summary>
    public sealed class GroupJoin : Args<Records.GroupJoinReply>
    {
        public readonly Ref? Group;
        public readonly Boolean? Reach;

        public GroupJoin(Ref? group = null, Boolean? reach = null) : base(Descs.Q_GROUP_JOIN)
        {
            Group = group;
            Reach = reach;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Reach);
        }
    }

    /// Decline a group invitation.
    public sealed class GroupDecline : Args<Done>
    {
        /// <summary>
        /// GroupDecline's only slot is Group, and its reply is Done.
        /// </summary>
        public readonly Ref? Group;

        public GroupDecline(Ref? group = null) : base(Descs.Q_GROUP_DECLINE)
        {
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
        }
    }

    public sealed class GroupLeave : Args<Records.GroupLeaveReply>
    {
        public readonly Ref? Group;
        public readonly IReadOnlyList<Ref>? Admins;
        public readonly Boolean? Anyway;

        /// <summary>
        /// All three parameters are optional. new GroupLeave(g, anyway: true) leaves Admins null in
        /// slot 1, which is not an empty list.
        /// </summary>
        public GroupLeave(Ref? group = null, IReadOnlyList<Ref>? admins = null, Boolean? anyway = null) : base(Descs.Q_GROUP_LEAVE)
        {
            Group = group;
            Admins = admins;
            Anyway = anyway;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            // Admins, a list of Ref, sits at slot 1 between the Ref Group and the Boolean Anyway.
            v[1] = Slot.Of(Admins);
            v[2] = Slot.Of(Anyway);
        }
    }

    /// <summary>
    /// Group, Share and Host have three different types: Ref?, Boolean? and String? at 0, 1 and 2.
    /// </summary>
    public sealed class GroupReach : Args<Records.GroupReachReply>
    {
        public readonly Ref? Group;
        public readonly Boolean? Share;
        public readonly String? Host;

        public GroupReach(Ref? group = null, Boolean? share = null, String? host = null) : base(Descs.Q_GROUP_REACH)
        {
            Group = group;
            Share = share;
            Host = host;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Share);
            v[2] = Slot.Of(Host);
        }
    }

    /// <summary>
    /// GroupAdd has the same list-of-Ref at slot 1 as GroupCreate. Here it sits between a Ref?
    /// Group and a String? Shown, and the reply is Done.
    /// </summary>
    public sealed class GroupAdd : Args<Done>
    {
        public readonly Ref? Group;
        public readonly IReadOnlyList<Ref>? People;
        public readonly String? Shown;

        public GroupAdd(Ref? group = null, IReadOnlyList<Ref>? people = null, String? shown = null) : base(Descs.Q_GROUP_ADD)
        {
            Group = group;
            People = people;
            Shown = shown;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            // People is stored by reference, so the list as it stands when WireValues runs is what
            // Slot.Of receives.
            v[1] = Slot.Of(People);
            v[2] = Slot.Of(Shown);
        }
    }

    public sealed class GroupRemove : Args<Records.GroupRemoveReply>
    {
        public readonly Ref? Group;
        public readonly Ref? Who;

        /// <summary>
        /// Example: new GroupRemove(g, p) puts g in slot 0 and p in slot 1. Writing new
        /// GroupRemove(p, g) also compiles, with the two Refs swapped.
        /// </summary>
        public GroupRemove(Ref? group = null, Ref? who = null) : base(Descs.Q_GROUP_REMOVE)
        {
            Group = group;
            Who = who;
        }

        internal override void WireValues(Slot[] v)
        {
            // Group and Who are both Ref; only position tells them apart.
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Who);
        }
    }

    public sealed class GroupMembers : Args<Records.GroupMembersReply>
    {
        public readonly Ref? Group;
        public readonly Int64? After;
        public readonly Int64? Limit;

        /// <summary>
        /// new GroupMembers(g, limit: 100) leaves After null in slot 1 and sets Limit in slot 2.
        /// </summary>
        public GroupMembers(Ref? group = null, Int64? after = null, Int64? limit = null) : base(Descs.Q_GROUP_MEMBERS)
        {
            Group = group;
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            // Group takes slot 0, ahead of the paging pair After and Limit at 1 and 2.
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(After);
            v[2] = Slot.Of(Limit);
        }
    }

    public sealed class GroupSet : Args<Done>
    {
        public readonly Ref? Group;
        public readonly String? Name;
        public readonly Boolean? Introductions;
        public readonly Boolean? ForCall;

        public GroupSet(Ref? group = null, String? name = null, Boolean? introductions = null, Boolean? forCall = null) : base(Descs.Q_GROUP_SET)
        {
            Group = group;
            Name = name;
            Introductions = introductions;
            ForCall = forCall;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Name);
            // Introductions and ForCall are both Boolean? at 2 and 3, so swapping them compiles.
            v[2] = Slot.Of(Introductions);
            v[3] = Slot.Of(ForCall);
        }
    }

    public sealed class GroupMember : Args<Done>
    {
        public readonly Ref? Group;
        public readonly Ref? Who;
        public readonly String? Shown;
        public readonly Boolean? Introduce;

        /// <summary>
        /// Group and Who are both Ref? at 0 and 1. Only position or named arguments keep a group
        /// from landing in the member slot.
        /// </summary>
        public GroupMember(Ref? group = null, Ref? who = null, String? shown = null, Boolean? introduce = null) : base(Descs.Q_GROUP_MEMBER)
        {
            Group = group;
            Who = who;
            Shown = shown;
            Introduce = introduce;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Who);
            v[2] = Slot.Of(Shown);
            // Introduce is the only Boolean in this request, at slot 3.
            v[3] = Slot.Of(Introduce);
        }
    }

    /// <summary>
    /// GroupConnect has three slots: Group and Who (Ref?) at 0 and 1, and Note (String?) at 2.
    /// </summary>
    public sealed class GroupConnect : Args<Records.GroupConnectReply>
    {
        public readonly Ref? Group;
        public readonly Ref? Who;
        public readonly String? Note;

        public GroupConnect(Ref? group = null, Ref? who = null, String? note = null) : base(Descs.Q_GROUP_CONNECT)
        {
            Group = group;
            Who = who;
            Note = note;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Who);
            v[2] = Slot.Of(Note);
        }
    }

    /// <summary>
    /// GroupRole has the same Ref, Ref, String layout as GroupConnect, with Role in place of Note.
    /// </summary>
    public sealed class GroupRole : Args<Records.GroupRoleReply>
    {
        public readonly Ref? Group;
        public readonly Ref? Who;
        public readonly String? Role;

        public GroupRole(Ref? group = null, Ref? who = null, String? role = null) : base(Descs.Q_GROUP_ROLE)
        {
            Group = group;
            Who = who;
            Role = role;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Who);
            v[2] = Slot.Of(Role);
        }
    }

    /// <summary>
    /// GroupPostAgain is one of several requests whose only slot is Group at index 0.
    /// GroupMovedSeen, GroupLeaving and GroupRejoin have the same shape.
    /// </summary>
    public sealed class GroupPostAgain : Args<Records.GroupPostAgainReply>
    {
        public readonly Ref? Group;

        public GroupPostAgain(Ref? group = null) : base(Descs.Q_GROUP_POST_AGAIN)
        {
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// GroupMovedSeen replies with Done. The other one-Group requests named above each reply with a
    /// Records type.
    /// </summary>
    public sealed class GroupMovedSeen : Args<Done>
    {
        public readonly Ref? Group;

        public GroupMovedSeen(Ref? group = null) : base(Descs.Q_GROUP_MOVED_SEEN)
        {
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
        }
    }

    public sealed class GroupConfirmMove : Args<Records.GroupConfirmMoveReply>
    {
        public readonly Ref? Group;
        /// <summary>
        /// The outer list and every byte array inside it are the caller's own objects; this
        /// constructor copies neither.
        /// </summary>
        public readonly IReadOnlyList<byte[]>? Moves;
        /// <summary>
        /// To is held the same way as Moves. Slot.Of is handed each list whole, and nothing here
        /// looks inside the arrays or compares the two lists.
        /// </summary>
        public readonly IReadOnlyList<byte[]>? To;

        public GroupConfirmMove(Ref? group = null, IReadOnlyList<byte[]>? moves = null, IReadOnlyList<byte[]>? to = null) : base(Descs.Q_GROUP_CONFIRM_MOVE)
        {
            Group = group;
            Moves = moves;
            To = to;
        }

        internal override void WireValues(Slot[] v)
        {
            // Moves and To are both lists of byte arrays at slots 1 and 2, so swapping them
            // compiles.
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Moves);
            v[2] = Slot.Of(To);
        }
    }

    /// <summary>
    /// GroupLeaving has a single Group slot and replies with Records.GroupLeavingReply.
    /// </summary>
    public sealed class GroupLeaving : Args<Records.GroupLeavingReply>
    {
        public readonly Ref? Group;

        public GroupLeaving(Ref? group = null) : base(Descs.Q_GROUP_LEAVING)
        {
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// GroupRejoin has a single Group slot and replies with Records.GroupRejoinReply.
    /// </summary>
    public sealed class GroupRejoin : Args<Records.GroupRejoinReply>
    {
        public readonly Ref? Group;

        public GroupRejoin(Ref? group = null) : base(Descs.Q_GROUP_REJOIN)
        {
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// Call takes no arguments and replies with Records.CallReply.
    /// </summary>
    public sealed class Call : Args<Records.CallReply>
    {
        public Call() : base(Descs.Q_CALL)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    public sealed class CallStart : Args<Done>
    {
        public readonly Ref? Who;
        public readonly Ref? Group;
        public readonly IReadOnlyList<byte[]>? Formats;
        public readonly IReadOnlyList<String>? FormatNames;
        /// <summary>
        /// Ring is a list of Ref at slot 4, after the two format lists. Like them it is stored by
        /// reference.
        /// </summary>
        public readonly IReadOnlyList<Ref>? Ring;

        /// <summary>
        /// All five are optional. new CallStart(who: p) leaves Group, both format lists and Ring
        /// null.
        /// </summary>
        public CallStart(Ref? who = null, Ref? group = null, IReadOnlyList<byte[]>? formats = null, IReadOnlyList<String>? formatNames = null, IReadOnlyList<Ref>? ring = null) : base(Descs.Q_CALL_START)
        {
            Who = who;
            Group = group;
            Formats = formats;
            FormatNames = formatNames;
            Ring = ring;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Group);
            // Formats and FormatNames are separate lists at slots 2 and 3. This class does not
            // compare their lengths.
            v[2] = Slot.Of(Formats);
            v[3] = Slot.Of(FormatNames);
            v[4] = Slot.Of(Ring);
        }
    }

    public sealed class CallAnswer : Args<Done>
    {
        public readonly IReadOnlyList<byte[]>? Formats;
        public readonly IReadOnlyList<String>? FormatNames;
        public readonly Boolean? Reach;
        public readonly Boolean? Join;

        /// <summary>
        /// Reach and Join are both Boolean? at 2 and 3, so positional calls can swap them and still
        /// compile.
        /// </summary>
        public CallAnswer(IReadOnlyList<byte[]>? formats = null, IReadOnlyList<String>? formatNames = null, Boolean? reach = null, Boolean? join = null) : base(Descs.Q_CALL_ANSWER)
        {
            Formats = formats;
            FormatNames = formatNames;
            Reach = reach;
            Join = join;
        }

        internal override void WireValues(Slot[] v)
        {
            // The same two lists as in CallStart, but here they open the layout at slots 0 and 1,
            // followed by two Booleans.
            v[0] = Slot.Of(Formats);
            v[1] = Slot.Of(FormatNames);
            v[2] = Slot.Of(Reach);
            v[3] = Slot.Of(Join);
        }
    }

    /// <summary>
    /// CallEnd takes no arguments and replies with Done.
    /// </summary>
    public sealed class CallEnd : Args<Done>
    {
        public CallEnd() : base(Descs.Q_CALL_END)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// CallMedia takes no arguments and replies with Done, the same shape as CallEnd.
    /// </summary>
    public sealed class CallMedia : Args<Done>
    {
        public CallMedia() : base(Descs.Q_CALL_MEDIA)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// ClipCopy takes one String?, Text, at slot 0.
    /// </summary>
    public sealed class ClipCopy : Args<Records.ClipCopyReply>
    {
        public readonly String? Text;

        public ClipCopy(String? text = null) : base(Descs.Q_CLIP_COPY)
        {
            Text = text;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Text);
        }
    }

    /// <summary>
    /// Clip takes no arguments and replies with Records.ClipReply.
    /// </summary>
    public sealed class Clip : Args<Records.ClipReply>
    {
        public Clip() : base(Descs.Q_CLIP)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// Path takes slot 0, and the After/Limit paging pair follows at 1 and 2.
    /// </summary>
    public sealed class Files : Args<Records.FilesReply>
    {
        public readonly String? Path;
        public readonly Int64? After;
        public readonly Int64? Limit;

        /// <summary>
        /// new Files("docs") sets only Path. Paging values can follow it positionally, as in new
        /// Files("docs", 0, 50).
        /// </summary>
        public Files(String? path = null, Int64? after = null, Int64? limit = null) : base(Descs.Q_FILES)
        {
            Path = path;
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
            v[1] = Slot.Of(After);
            v[2] = Slot.Of(Limit);
        }
    }

    /// <summary>
    /// Mkdir takes one String?, Path, at slot 0.
    /// </summary>
    public sealed class Mkdir : Args<Records.MkdirReply>
    {
        public readonly String? Path;

        public Mkdir(String? path = null) : base(Descs.Q_MKDIR)
        {
            Path = path;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    /// Move a file or folder — renaming is a move to another leaf name.
    public sealed class Move : Args<Records.MoveReply>
    {
        public readonly String? From;
        public readonly String? To;

        /// <summary>
        /// Example: new Move("a.txt", "b.txt") puts "a.txt" in slot 0 and "b.txt" in slot 1.
        /// </summary>
        public Move(String? from = null, String? to = null) : base(Descs.Q_MOVE)
        {
            From = from;
            To = to;
        }

        internal override void WireValues(Slot[] v)
        {
            // From and To are both strings, so a swapped pair compiles and writes the paths into
            // each other's slots.
            v[0] = Slot.Of(From);
            v[1] = Slot.Of(To);
        }
    }

    /// Remove a file or folder.
    public sealed class Remove : Args<Records.RemoveReply>
    {
        public readonly String? Path;

        /// <summary>
        /// Remove takes a single optional Path. new Remove() writes a null Path to slot 0.
        /// </summary>
        public Remove(String? path = null) : base(Descs.Q_REMOVE)
        {
            Path = path;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    public sealed class Copy : Args<Records.CopyReply>
    {
        public readonly String? From;
        public readonly String? To;

        /// <summary>
        /// Copy's parameters have the same types and order as Move's, so moving a call from one to
        /// the other keeps the slots lined up.
        /// </summary>
        public Copy(String? from = null, String? to = null) : base(Descs.Q_COPY)
        {
            From = from;
            To = to;
        }

        internal override void WireValues(Slot[] v)
        {
            // Same two-string layout as Move: From at 0, To at 1.
            v[0] = Slot.Of(From);
            v[1] = Slot.Of(To);
        }
    }

    public sealed class Put : Args<Records.PutReply>
    {
        public readonly String? From;
        public readonly String? To;

        /// <summary>
        /// Put follows the same two-string pattern. new Put(to: "x") leaves From null in slot 0.
        /// </summary>
        public Put(String? from = null, String? to = null) : base(Descs.Q_PUT)
        {
            From = from;
            To = to;
        }

        internal override void WireValues(Slot[] v)
        {
            // Same From-then-To layout as Copy and Move.
            v[0] = Slot.Of(From);
            v[1] = Slot.Of(To);
        }
    }

    public sealed class Save : Args<Records.SaveReply>
    {
        public readonly String? Path;
        public readonly String? To;
        public readonly Int64? Version;

        /// <summary>
        /// Path and To are both String?, so swapping them positionally compiles.
        /// </summary>
        public Save(String? path = null, String? to = null, Int64? version = null) : base(Descs.Q_SAVE)
        {
            Path = path;
            To = to;
            Version = version;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
            v[1] = Slot.Of(To);
            // Version is the only value-typed slot here. Leaving it null gives a null Int64?,
            // distinct from version 0.
            v[2] = Slot.Of(Version);
        }
    }

    public sealed class Write : Args<Records.WriteReply>
    {
        public readonly String? From;
        public readonly String? Path;

        /// <summary>
        /// The second parameter is named path, not to. A named call written for Copy or Move, with
        /// to:, does not compile here.
        /// </summary>
        public Write(String? from = null, String? path = null) : base(Descs.Q_WRITE)
        {
            From = from;
            Path = path;
        }

        internal override void WireValues(Slot[] v)
        {
            // Here the order is From then Path, not From then To.
            v[0] = Slot.Of(From);
            v[1] = Slot.Of(Path);
        }
    }

    public sealed class Share : Args<Records.ShareReply>
    {
        public readonly Ref? Who;
        public readonly IReadOnlyList<String>? Paths;
        public readonly String? Text;
        public readonly Ref? Group;

        /// <summary>
        /// Who and Group are both Ref?, at 0 and 3. Paths and Text lie between them.
        /// </summary>
        public Share(Ref? who = null, IReadOnlyList<String>? paths = null, String? text = null, Ref? group = null) : base(Descs.Q_SHARE)
        {
            Who = who;
            Paths = paths;
            Text = text;
            Group = group;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            // Paths, a list of strings, sits at slot 1 between the Ref Who and the string Text.
            v[1] = Slot.Of(Paths);
            v[2] = Slot.Of(Text);
            v[3] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// Mount takes one String?, Path, at slot 0.
    /// </summary>
    public sealed class Mount : Args<Records.MountReply>
    {
        public readonly String? Path;

        public Mount(String? path = null) : base(Descs.Q_MOUNT)
        {
            Path = path;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// Unmount takes no arguments and replies with Done.
    /// </summary>
    public sealed class Unmount : Args<Done>
    {
        public Unmount() : base(Descs.Q_UNMOUNT)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// Flush takes no arguments and replies with Records.FlushReply.
    /// </summary>
    public sealed class Flush : Args<Records.FlushReply>
    {
        public Flush() : base(Descs.Q_FLUSH)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// Conflicts has the same After/Limit layout as Status.
    /// </summary>
    public sealed class Conflicts : Args<Records.ConflictsReply>
    {
        public readonly Int64? After;
        public readonly Int64? Limit;

        public Conflicts(Int64? after = null, Int64? limit = null) : base(Descs.Q_CONFLICTS)
        {
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(After);
            v[1] = Slot.Of(Limit);
        }
    }

    public sealed class History : Args<Records.HistoryReply>
    {
        public readonly String? Path;
        public readonly Int64? After;
        public readonly Int64? Limit;

        /// <summary>
        /// new History("notes.txt", limit: 10) sets Path and Limit and leaves After null in slot 1.
        /// </summary>
        public History(String? path = null, Int64? after = null, Int64? limit = null) : base(Descs.Q_HISTORY)
        {
            Path = path;
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            // Same layout as Files: Path, After, Limit.
            v[0] = Slot.Of(Path);
            v[1] = Slot.Of(After);
            v[2] = Slot.Of(Limit);
        }
    }

    public sealed class Restore : Args<Records.RestoreReply>
    {
        public readonly String? Path;
        public readonly Int64? Version;

        /// <summary>
        /// new Restore("a.txt", 3) sets Version 3 at slot 1. new Restore("a.txt") sends a null
        /// Version there.
        /// </summary>
        public Restore(String? path = null, Int64? version = null) : base(Descs.Q_RESTORE)
        {
            Path = path;
            Version = version;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
            // Same rule as in Save: null is distinct from 0.
            v[1] = Slot.Of(Version);
        }
    }

    /// <summary>
    /// Pin and Unpin share one layout, a single Path at slot 0. Each has its own Descs constant and
    /// reply type.
    /// </summary>
    public sealed class Pin : Args<Records.PinReply>
    {
        public readonly String? Path;

        public Pin(String? path = null) : base(Descs.Q_PIN)
        {
            Path = path;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// Unpin has the same layout as Pin.
    /// </summary>
    public sealed class Unpin : Args<Records.UnpinReply>
    {
        public readonly String? Path;

        public Unpin(String? path = null) : base(Descs.Q_UNPIN)
        {
            Path = path;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// Mode is a String? passed through as given. This class does not check it against any fixed
    /// set of values.
    /// </summary>
    public sealed class Retention : Args<Records.RetentionReply>
    {
        public readonly String? Mode;

        public Retention(String? mode = null) : base(Descs.Q_RETENTION)
        {
            Mode = mode;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Mode);
        }
    }

    public sealed class KeepOld : Args<Records.KeepOldReply>
    {
        public readonly String? Keep;
        public readonly Ref? Space;

        /// <summary>
        /// Keep is a String? at 0 and Space a Ref? at 1, so each binds to a different Slot.Of.
        /// </summary>
        public KeepOld(String? keep = null, Ref? space = null) : base(Descs.Q_KEEP_OLD)
        {
            Keep = keep;
            Space = space;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Keep);
            v[1] = Slot.Of(Space);
        }
    }

    public sealed class FreeSpace : Args<Records.FreeSpaceReply>
    {
        public readonly Boolean? DryRun;
        public readonly Boolean? Unnamed;
        public readonly Boolean? Delete;

        /// <summary>
        /// Example: new FreeSpace(true) sets DryRun only, leaving Unnamed and Delete null. new
        /// FreeSpace(delete: true) leaves DryRun null, which is not the same as false.
        /// </summary>
        public FreeSpace(Boolean? dryRun = null, Boolean? unnamed = null, Boolean? delete = null) : base(Descs.Q_FREE_SPACE)
        {
            DryRun = dryRun;
            Unnamed = unnamed;
            Delete = delete;
        }

        internal override void WireValues(Slot[] v)
        {
            // All three are Boolean?, so the compiler cannot catch two of them swapped, here or at
            // a positional call site. Named arguments at the call site avoid that.
            v[0] = Slot.Of(DryRun);
            v[1] = Slot.Of(Unnamed);
            v[2] = Slot.Of(Delete);
        }
    }

    /// <summary>
    /// SpaceUsage has the same After/Limit layout as Status.
    /// </summary>
    public sealed class SpaceUsage : Args<Records.SpaceUsageReply>
    {
        public readonly Int64? After;
        public readonly Int64? Limit;

        public SpaceUsage(Int64? after = null, Int64? limit = null) : base(Descs.Q_SPACE_USAGE)
        {
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(After);
            v[1] = Slot.Of(Limit);
        }
    }

    /// <summary>
    /// HistoryEmpty takes one Ref?, Space, at slot 0.
    /// </summary>
    public sealed class HistoryEmpty : Args<Records.HistoryEmptyReply>
    {
        public readonly Ref? Space;

        public HistoryEmpty(Ref? space = null) : base(Descs.Q_HISTORY_EMPTY)
        {
            Space = space;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Space);
        }
    }

    /// <summary>
    /// Guardians takes no arguments and replies with Records.GuardiansReply.
    /// </summary>
    public sealed class Guardians : Args<Records.GuardiansReply>
    {
        public Guardians() : base(Descs.Q_GUARDIANS)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    public sealed class GuardiansSet : Args<Records.GuardiansSetReply>
    {
        public readonly IReadOnlyList<Ref>? Who;
        public readonly Int64? Threshold;
        public readonly Int64? Delay;
        public readonly String? Words;

        /// <summary>
        /// Threshold and Delay are both Int64? at 1 and 2, so swapping them positionally compiles.
        /// This class does not compare Threshold with the length of Who.
        /// </summary>
        public GuardiansSet(IReadOnlyList<Ref>? who = null, Int64? threshold = null, Int64? delay = null, String? words = null) : base(Descs.Q_GUARDIANS_SET)
        {
            Who = who;
            Threshold = threshold;
            Delay = delay;
            Words = words;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Threshold);
            v[2] = Slot.Of(Delay);
            v[3] = Slot.Of(Words);
        }
    }

    /// <summary>
    /// GuardiansObject takes one String?, Fingerprint, and replies with Done.
    /// </summary>
    public sealed class GuardiansObject : Args<Done>
    {
        public readonly String? Fingerprint;

        public GuardiansObject(String? fingerprint = null) : base(Descs.Q_GUARDIANS_OBJECT)
        {
            Fingerprint = fingerprint;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Fingerprint);
        }
    }

    /// <summary>
    /// GuardiansAsk takes one Ref?, Who, at slot 0.
    /// </summary>
    public sealed class GuardiansAsk : Args<Records.GuardiansAskReply>
    {
        public readonly Ref? Who;

        public GuardiansAsk(Ref? who = null) : base(Descs.Q_GUARDIANS_ASK)
        {
            Who = who;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
        }
    }

    /// <summary>
    /// Guarding takes no arguments and replies with Records.GuardingReply.
    /// </summary>
    public sealed class Guarding : Args<Records.GuardingReply>
    {
        public Guarding() : base(Descs.Q_GUARDING)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    public sealed class GuardingInvite : Args<Records.GuardingInviteReply>
    {
        public readonly Ref? Who;
        public readonly String? At;

        /// <summary>
        /// Who is a Ref? at 0 and At a String? at 1. new GuardingInvite(p) leaves At null.
        /// </summary>
        public GuardingInvite(Ref? who = null, String? at = null) : base(Descs.Q_GUARDING_INVITE)
        {
            Who = who;
            At = at;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(At);
        }
    }

    /// <summary>
    /// GuardingAccept takes one Ref?, Who, at slot 0.
    /// </summary>
    public sealed class GuardingAccept : Args<Records.GuardingAcceptReply>
    {
        public readonly Ref? Who;

        public GuardingAccept(Ref? who = null) : base(Descs.Q_GUARDING_ACCEPT)
        {
            Who = who;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
        }
    }

    public sealed class GuardingConfirmChange : Args<Records.GuardingConfirmChangeReply>
    {
        public readonly Ref? Who;
        public readonly String? Fingerprint;
        public readonly Boolean? Understood;

        /// <summary>
        /// Understood is Boolean?, so omitting it sends null in slot 2, not false. This class does
        /// not require it to be true.
        /// </summary>
        public GuardingConfirmChange(Ref? who = null, String? fingerprint = null, Boolean? understood = null) : base(Descs.Q_GUARDING_CONFIRM_CHANGE)
        {
            Who = who;
            Fingerprint = fingerprint;
            Understood = understood;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Fingerprint);
            v[2] = Slot.Of(Understood);
        }
    }

    public sealed class GuardingNever : Args<Records.GuardingNeverReply>
    {
        public readonly Ref? Who;
        public readonly String? Fingerprint;

        public GuardingNever(Ref? who = null, String? fingerprint = null) : base(Descs.Q_GUARDING_NEVER)
        {
            Who = who;
            Fingerprint = fingerprint;
        }

        internal override void WireValues(Slot[] v)
        {
            // Who and Fingerprint as in the other Guarding requests, with no Understood slot.
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Fingerprint);
        }
    }

    /// <summary>
    /// GuardingCaution takes one Ref?, Who, at slot 0. It is the same shape as GuardingAccept, with
    /// its own Descs constant.
    /// </summary>
    public sealed class GuardingCaution : Args<Records.GuardingCautionReply>
    {
        public readonly Ref? Who;

        public GuardingCaution(Ref? who = null) : base(Descs.Q_GUARDING_CAUTION)
        {
            Who = who;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
        }
    }

    public sealed class GuardingEndorse : Args<Records.GuardingEndorseReply>
    {
        public readonly Ref? Who;
        public readonly String? Fingerprint;
        public readonly Boolean? Understood;

        public GuardingEndorse(Ref? who = null, String? fingerprint = null, Boolean? understood = null) : base(Descs.Q_GUARDING_ENDORSE)
        {
            Who = who;
            Fingerprint = fingerprint;
            Understood = understood;
        }

        internal override void WireValues(Slot[] v)
        {
            // Same layout as GuardingConfirmChange.
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Fingerprint);
            v[2] = Slot.Of(Understood);
        }
    }

    public sealed class GuardingConfirm : Args<Records.GuardingConfirmReply>
    {
        public readonly Ref? Who;
        public readonly String? Fingerprint;
        public readonly Boolean? Understood;

        public GuardingConfirm(Ref? who = null, String? fingerprint = null, Boolean? understood = null) : base(Descs.Q_GUARDING_CONFIRM)
        {
            Who = who;
            Fingerprint = fingerprint;
            Understood = understood;
        }

        internal override void WireValues(Slot[] v)
        {
            // Same layout as GuardingConfirmChange and GuardingEndorse.
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Fingerprint);
            v[2] = Slot.Of(Understood);
        }
    }

    /// <summary>
    /// Recover takes no arguments and replies with Records.RecoverReply.
    /// </summary>
    public sealed class Recover : Args<Records.RecoverReply>
    {
        public Recover() : base(Descs.Q_RECOVER)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    public sealed class RecoverStart : Args<Records.RecoverStartReply>
    {
        public readonly String? Code;
        public readonly Ref? Identity;

        public RecoverStart(String? code = null, Ref? identity = null) : base(Descs.Q_RECOVER_START)
        {
            Code = code;
            Identity = identity;
        }

        internal override void WireValues(Slot[] v)
        {
            // Code is a string at 0 and Identity a Ref at 1; either may be left null.
            v[0] = Slot.Of(Code);
            v[1] = Slot.Of(Identity);
        }
    }

    public sealed class RecoverInvite : Args<Records.RecoverInviteReply>
    {
        public readonly String? At;

        /// <summary>
        /// RecoverInvite takes one String?, At, at slot 0.
        /// </summary>
        public RecoverInvite(String? at = null) : base(Descs.Q_RECOVER_INVITE)
        {
            At = at;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(At);
        }
    }

    public sealed class RecoverLostAt : Args<Records.RecoverLostAtReply>
    {
        public readonly Int64? LostAt;

        public RecoverLostAt(Int64? lostAt = null) : base(Descs.Q_RECOVER_LOST_AT)
        {
            LostAt = lostAt;
        }

        internal override void WireValues(Slot[] v)
        {
            // LostAt is a nullable Int64; null and 0 are different values in this slot.
            v[0] = Slot.Of(LostAt);
        }
    }

    /// <summary>
    /// RecoverCancel takes no arguments and replies with Records.RecoverCancelReply.
    /// </summary>
    public sealed class RecoverCancel : Args<Records.RecoverCancelReply>
    {
        public RecoverCancel() : base(Descs.Q_RECOVER_CANCEL)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    public sealed class RecoverFinish : Args<Records.RecoverFinishReply>
    {
        public readonly Boolean? WithoutAccount;
        public readonly Int64? LostAt;

        /// <summary>
        /// WithoutAccount (Boolean?) comes first and LostAt (Int64?) second. new
        /// RecoverFinish(lostAt: 5) leaves slot 0 null.
        /// </summary>
        public RecoverFinish(Boolean? withoutAccount = null, Int64? lostAt = null) : base(Descs.Q_RECOVER_FINISH)
        {
            WithoutAccount = withoutAccount;
            LostAt = lostAt;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(WithoutAccount);
            v[1] = Slot.Of(LostAt);
        }
    }

    public sealed class KeepWork : Args<Records.KeepWorkReply>
    {
        public readonly String? Name;
        public readonly String? UpTo;

        /// <summary>
        /// Name and UpTo are both String?, so a positional swap compiles.
        /// </summary>
        public KeepWork(String? name = null, String? upTo = null) : base(Descs.Q_KEEP_WORK)
        {
            Name = name;
            UpTo = upTo;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
            v[1] = Slot.Of(UpTo);
        }
    }

    /// <summary>
    /// RecoveryCheck takes one String?, Words, and replies with Done.
    /// </summary>
    public sealed class RecoveryCheck : Args<Done>
    {
        public readonly String? Words;

        public RecoveryCheck(String? words = null) : base(Descs.Q_RECOVERY_CHECK)
        {
            Words = words;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Words);
        }
    }

    /// <summary>
    /// RecoverySheet takes no arguments and replies with Records.RecoverySheetReply.
    /// </summary>
    public sealed class RecoverySheet : Args<Records.RecoverySheetReply>
    {
        public RecoverySheet() : base(Descs.Q_RECOVERY_SHEET)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    public sealed class RestoreFromHost : Args<Records.RestoreFromHostReply>
    {
        public readonly String? Words;
        public readonly String? At;
        public readonly byte[]? Key;

        /// <summary>
        /// Words and At are both String? at 0 and 1. Key, a byte array, takes slot 2.
        /// </summary>
        public RestoreFromHost(String? words = null, String? at = null, byte[]? key = null) : base(Descs.Q_RESTORE_FROM_HOST)
        {
            Words = words;
            At = at;
            // The same holds for this byte array: the field and the caller share one array. Any
            // bytes changed before WireValues runs are what gets passed on.
            Key = key;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Words);
            v[1] = Slot.Of(At);
            v[2] = Slot.Of(Key);
        }
    }

    public sealed class RecoverUndo : Args<Records.RecoverUndoReply>
    {
        public readonly byte[]? To;

        public RecoverUndo(byte[]? to = null) : base(Descs.Q_RECOVER_UNDO)
        {
            To = to;
        }

        internal override void WireValues(Slot[] v)
        {
            // To is a single byte array, held by reference like Key in RestoreFromHost.
            v[0] = Slot.Of(To);
        }
    }

    public sealed class RecoverKeptSeen : Args<Records.RecoverKeptSeenReply>
    {
        public readonly IReadOnlyList<byte[]>? To;

        public RecoverKeptSeen(IReadOnlyList<byte[]>? to = null) : base(Descs.Q_RECOVER_KEPT_SEEN)
        {
            To = to;
        }

        internal override void WireValues(Slot[] v)
        {
            // To is a list of byte arrays, all written into a single slot.
            v[0] = Slot.Of(To);
        }
    }

    /// <summary>
    /// All and Who are both optional. This class neither requires one of them nor rejects both
    /// being set.
    /// </summary>
    public sealed class RecoverStopWaiting : Args<Records.RecoverStopWaitingReply>
    {
        public readonly Boolean? All;
        public readonly Ref? Who;

        public RecoverStopWaiting(Boolean? all = null, Ref? who = null) : base(Descs.Q_RECOVER_STOP_WAITING)
        {
            All = all;
            Who = who;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(All);
            v[1] = Slot.Of(Who);
        }
    }

    public sealed class Router : Args<Records.RouterReply>
    {
        public readonly Boolean? On;
        public readonly Boolean? ThisDevice;

        public Router(Boolean? on = null, Boolean? thisDevice = null) : base(Descs.Q_ROUTER)
        {
            On = on;
            ThisDevice = thisDevice;
        }

        internal override void WireValues(Slot[] v)
        {
            // On and ThisDevice are both Boolean?, so swapping them compiles; the slot index alone
            // decides which is which.
            v[0] = Slot.Of(On);
            v[1] = Slot.Of(ThisDevice);
        }
    }

    /// <summary>
    /// Bluetooth takes one String?, Mode, written to slot 0 as given.
    /// </summary>
    public sealed class Bluetooth : Args<Records.BluetoothReply>
    {
        public readonly String? Mode;

        public Bluetooth(String? mode = null) : base(Descs.Q_BLUETOOTH)
        {
            Mode = mode;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Mode);
        }
    }

    public sealed class Network : Args<Records.NetworkReply>
    {
        public readonly Boolean? Mine;
        public readonly String? Name;

        /// <summary>
        /// Mine is Boolean? at 0 and Name String? at 1. new Network(name: "home") leaves Mine null.
        /// </summary>
        public Network(Boolean? mine = null, String? name = null) : base(Descs.Q_NETWORK)
        {
            Mine = mine;
            Name = name;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Mine);
            v[1] = Slot.Of(Name);
        }
    }

    public sealed class Host : Args<Records.HostReply>
    {
        public readonly IReadOnlyList<String>? Addresses;

        public Host(IReadOnlyList<String>? addresses = null) : base(Descs.Q_HOST)
        {
            Addresses = addresses;
        }

        internal override void WireValues(Slot[] v)
        {
            // Addresses is a list, so null and an empty list are distinct here.
            v[0] = Slot.Of(Addresses);
        }
    }

    /// <summary>
    /// HostOff takes no arguments and replies with Records.HostOffReply.
    /// </summary>
    public sealed class HostOff : Args<Records.HostOffReply>
    {
        public HostOff() : base(Descs.Q_HOST_OFF)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// PeerAdd and PeerRemove share one layout, a single String? Addr at slot 0. PeerAdd replies
    /// with a Records type, PeerRemove with Done.
    /// </summary>
    public sealed class PeerAdd : Args<Records.PeerAddReply>
    {
        public readonly String? Addr;

        public PeerAdd(String? addr = null) : base(Descs.Q_PEER_ADD)
        {
            Addr = addr;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Addr);
        }
    }

    /// <summary>
    /// PeerRemove has the same layout as PeerAdd; its reply is Done.
    /// </summary>
    public sealed class PeerRemove : Args<Done>
    {
        public readonly String? Addr;

        public PeerRemove(String? addr = null) : base(Descs.Q_PEER_REMOVE)
        {
            Addr = addr;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Addr);
        }
    }

    /// <summary>
    /// PeerList has the same After/Limit layout as Status.
    /// </summary>
    public sealed class PeerList : Args<Records.PeerListReply>
    {
        public readonly Int64? After;
        public readonly Int64? Limit;

        public PeerList(Int64? after = null, Int64? limit = null) : base(Descs.Q_PEER_LIST)
        {
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(After);
            v[1] = Slot.Of(Limit);
        }
    }

    public sealed class HostOffer : Args<Records.HostOfferReply>
    {
        public readonly Ref? Who;
        public readonly IReadOnlyList<String>? Devices;
        public readonly Int64? Envelopes;
        public readonly Int64? RelayMb;

        /// <summary>
        /// Devices is a list of strings at slot 1, stored by reference. Null and an empty list stay
        /// distinct values when they reach Slot.Of.
        /// </summary>
        public HostOffer(Ref? who = null, IReadOnlyList<String>? devices = null, Int64? envelopes = null, Int64? relayMb = null) : base(Descs.Q_HOST_OFFER)
        {
            Who = who;
            Devices = devices;
            Envelopes = envelopes;
            RelayMb = relayMb;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
            v[1] = Slot.Of(Devices);
            // Envelopes and RelayMb are Int64?, so 0 is written as 0, not as an unset argument.
            v[2] = Slot.Of(Envelopes);
            v[3] = Slot.Of(RelayMb);
        }
    }

    /// <summary>
    /// HostAccept and HostEnd share one layout, a single Ref? Who at slot 0, with different Descs
    /// constants.
    /// </summary>
    public sealed class HostAccept : Args<Records.HostAcceptReply>
    {
        public readonly Ref? Who;

        public HostAccept(Ref? who = null) : base(Descs.Q_HOST_ACCEPT)
        {
            Who = who;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
        }
    }

    /// <summary>
    /// HostEnd has the same layout as HostAccept.
    /// </summary>
    public sealed class HostEnd : Args<Records.HostEndReply>
    {
        public readonly Ref? Who;

        public HostEnd(Ref? who = null) : base(Descs.Q_HOST_END)
        {
            Who = who;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Who);
        }
    }

    /// <summary>
    /// Hosting takes no arguments and replies with Records.HostingReply.
    /// </summary>
    public sealed class Hosting : Args<Records.HostingReply>
    {
        public Hosting() : base(Descs.Q_HOSTING)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// AppQuestions has the same After/Limit layout as Status.
    /// </summary>
    public sealed class AppQuestions : Args<Records.AppQuestionsReply>
    {
        public readonly Int64? After;
        public readonly Int64? Limit;

        public AppQuestions(Int64? after = null, Int64? limit = null) : base(Descs.Q_APP_QUESTIONS)
        {
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(After);
            v[1] = Slot.Of(Limit);
        }
    }

    public sealed class AppAnswer : Args<Done>
    {
        public readonly Int64? Id;
        public readonly Boolean? Yes;
        public readonly IReadOnlyList<Ref>? People;
        public readonly String? Role;
        public readonly Ref? Space;

        /// <summary>
        /// Example: new AppAnswer(7, true) sets Id 7 and Yes true. People, Role and Space stay null
        /// at 2, 3 and 4.
        /// </summary>
        public AppAnswer(Int64? id = null, Boolean? yes = null, IReadOnlyList<Ref>? people = null, String? role = null, Ref? space = null) : base(Descs.Q_APP_ANSWER)
        {
            Id = id;
            Yes = yes;
            People = people;
            Role = role;
            Space = space;
        }

        internal override void WireValues(Slot[] v)
        {
            // Id here is Int64?, unlike the Ref ids of other requests.
            v[0] = Slot.Of(Id);
            v[1] = Slot.Of(Yes);
            v[2] = Slot.Of(People);
            v[3] = Slot.Of(Role);
            v[4] = Slot.Of(Space);
        }
    }

    /// <summary>
    /// Approvals has the same After/Limit layout as Status.
    /// </summary>
    public sealed class Approvals : Args<Records.ApprovalsReply>
    {
        public readonly Int64? After;
        public readonly Int64? Limit;

        public Approvals(Int64? after = null, Int64? limit = null) : base(Descs.Q_APPROVALS)
        {
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(After);
            v[1] = Slot.Of(Limit);
        }
    }

    /// <summary>
    /// ApprovalRevoke takes one Ref?, Id, and replies with Done.
    /// </summary>
    public sealed class ApprovalRevoke : Args<Done>
    {
        public readonly Ref? Id;

        public ApprovalRevoke(Ref? id = null) : base(Descs.Q_APPROVAL_REVOKE)
        {
            Id = id;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Id);
        }
    }

    /// <summary>
    /// AppOffers has the same After/Limit layout as Status.
    /// </summary>
    public sealed class AppOffers : Args<Records.AppOffersReply>
    {
        public readonly Int64? After;
        public readonly Int64? Limit;

        public AppOffers(Int64? after = null, Int64? limit = null) : base(Descs.Q_APP_OFFERS)
        {
            After = after;
            Limit = limit;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(After);
            v[1] = Slot.Of(Limit);
        }
    }

    /// <summary>
    /// AppJoin takes one Ref?, Space, at slot 0.
    /// </summary>
    public sealed class AppJoin : Args<Records.AppJoinReply>
    {
        public readonly Ref? Space;

        public AppJoin(Ref? space = null) : base(Descs.Q_APP_JOIN)
        {
            Space = space;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Space);
        }
    }

    /// <summary>
    /// Wake takes no arguments and replies with Records.WakeReply.
    /// </summary>
    public sealed class Wake : Args<Records.WakeReply>
    {
        public Wake() : base(Descs.Q_WAKE)
        {
        }

        internal override void WireValues(Slot[] v)
        {
        }
    }

    /// <summary>
    /// Four slots: Path and the After/Limit pair as in Files, then Hidden as a trailing Boolean? at
    /// slot 3.
    /// </summary>
    public sealed class Deleted : Args<Records.DeletedReply>
    {
        public readonly String? Path;
        public readonly Int64? After;
        public readonly Int64? Limit;
        public readonly Boolean? Hidden;

        /// <summary>
        /// new Deleted("docs", hidden: true) leaves After and Limit null in slots 1 and 2.
        /// </summary>
        public Deleted(String? path = null, Int64? after = null, Int64? limit = null, Boolean? hidden = null) : base(Descs.Q_DELETED)
        {
            Path = path;
            After = after;
            Limit = limit;
            Hidden = hidden;
        }

        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
            v[1] = Slot.Of(After);
            v[2] = Slot.Of(Limit);
            v[3] = Slot.Of(Hidden);
        }
    }

    public sealed class Undelete : Args<Records.UndeleteReply>
    {
        public readonly String? Path;
        public readonly Ref? Id;

        /// <summary>
        /// Path is String? and Id is Ref?. new Undelete(id: r) leaves slot 0 null.
        /// </summary>
        public Undelete(String? path = null, Ref? id = null) : base(Descs.Q_UNDELETE)
        {
            Path = path;
            Id = id;
        }

        internal override void WireValues(Slot[] v)
        {
            // Path and Id are both optional, and this class requires neither to be set.
            v[0] = Slot.Of(Path);
            v[1] = Slot.Of(Id);
        }
    }
}
