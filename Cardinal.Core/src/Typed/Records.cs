/*
 * Declares the typed records of the wire protocol and how each one lays its values into slots.
 * Every sealed class hands a descriptor from Descs to the WireRecord base and stores its
 * constructor arguments, as given, in public readonly fields. It then overrides WireValues to pass
 * each field through Slot.Of into a caller's Slot array at a hard-coded index. Records nest by
 * holding other records, or IReadOnlyList of them, and those reach Slot.Of as whole objects.
 * Classes whose names end in Reply use Q_ descriptors, the other top-level ones use R_, and the
 * CallMedia, Watch and Program groups use F_, E_ and P_. WireValues is internal, and the array it
 * gets must be longer than its highest index.
 */
using System;
using System.Collections.Generic;

namespace Cardinal.Core.Typed;

/// <summary>
/// Every record type the wire protocol carries is nested here. Each record passes its descriptor to
/// WireRecord and fills the slot array by fixed index in WireValues. The index on each assignment
/// decides where a value goes, not the field name and not the line's position in the method.
/// Renaming a field leaves the output alone. Inserting an assignment in the middle and renumbering
/// moves every later slot.
/// </summary>
public static class Records
{
    /// <summary>
    /// Five slots, and the element type of AppOffersReply.Offers. Its fields are declared
    /// alphabetically, and the slots follow that order one for one.
    /// </summary>
    public sealed class AppOffer : WireRecord
    {
        public readonly string Application;
        public readonly string From;
        public readonly string Name;
        public readonly string Sentence;
        /// <summary>
        /// Space is a byte array here. Inside AppOffer, the simple name Space in an expression
        /// means this field and not the nested Space record type, which is a different shape with
        /// five slots of its own.
        /// </summary>
        public readonly byte[] Space;

        /// <summary>
        /// The constructor keeps the caller's byte array itself, not a copy. readonly fixes only
        /// the reference, so bytes changed in that array after construction are what WireValues
        /// later hands to Slot.Of. The same holds for every byte[] and list field in this file.
        /// </summary>
        public AppOffer(string application, string from, string name, string sentence, byte[] space)
            : base(Descs.R_APP_OFFER)
        {
            // The assignments do no checks. A null string or array is stored as given, and
            // WireValues later hands that null to Slot.Of.
            Application = application;
            From = from;
            Name = name;
            Sentence = sentence;
            Space = space;
        }

        /// <summary>
        /// Writes slots 0 through 4. The caller's array must hold at least five slots. A shorter
        /// one throws IndexOutOfRangeException at v[4] after slots 0 to 3 are already filled,
        /// leaving a half-written array. Slots past 4 keep whatever the caller put there, because
        /// this method never clears them.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            // Slot order here matches field declaration order. Appending a sixth field and writing
            // it at v[5] would raise the minimum array length from five to six.
            v[0] = Slot.Of(Application);
            v[1] = Slot.Of(From);
            v[2] = Slot.Of(Name);
            v[3] = Slot.Of(Sentence);
            v[4] = Slot.Of(Space);
        }
    }

    /// <summary>
    /// Seven slots, and the element type of AppQuestionsReply.Questions. Id is a plain long here.
    /// Most records in this file carry Id as a byte array, and Succession carries it as a string.
    /// </summary>
    public sealed class AppQuestion : WireRecord
    {
        public readonly string Asks;
        public readonly long Id;
        public readonly string Name;
        public readonly string Program;
        public readonly string Role;
        public readonly string What;
        /// <summary>
        /// Each element is an AppSpace record, so this slot carries a list of records rather than
        /// raw byte arrays.
        /// </summary>
        public readonly IReadOnlyList<AppSpace> Spaces;

        /// <summary>
        /// The seven parameters come in the same order as the slots. A positional call therefore
        /// lines up argument 0 with slot 0 and so on through slot 6.
        /// </summary>
        public AppQuestion(string asks, long id, string name, string program, string role, string what, IReadOnlyList<AppSpace> spaces)
            : base(Descs.R_APP_QUESTION)
        {
            Asks = asks;
            Id = id;
            Name = name;
            Program = program;
            Role = role;
            What = what;
            Spaces = spaces;
        }

        /// <summary>
        /// Needs an array of at least seven slots. With six, v[6] throws after Asks through What
        /// are already written.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Asks);
            v[1] = Slot.Of(Id);
            v[2] = Slot.Of(Name);
            v[3] = Slot.Of(Program);
            v[4] = Slot.Of(Role);
            v[5] = Slot.Of(What);
            // Spaces follows What at slot 6 rather than taking its alphabetical place.
            v[6] = Slot.Of(Spaces);
        }
    }

    /// <summary>
    /// Two slots, a Name string and a Space byte array. AppQuestion.Spaces carries a list of these.
    /// </summary>
    public sealed class AppSpace : WireRecord
    {
        public readonly string Name;
        public readonly byte[] Space;

        public AppSpace(string name, byte[] space)
            : base(Descs.R_APP_SPACE)
        {
            Name = name;
            Space = space;
        }

        /// <summary>
        /// Writes slot 0, then slot 1. An array of length one throws at v[1] with slot 0 already
        /// set.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
            v[1] = Slot.Of(Space);
        }
    }

    /// <summary>
    /// Nine slots, and the element type of ApprovalsReply.Approvals. Change, Revoked and ThisDevice
    /// are plain bools, so none of them can be absent.
    /// </summary>
    public sealed class Approval : WireRecord
    {
        public readonly bool Change;
        public readonly string Covers;
        public readonly string Device;
        /// <summary>
        /// Id at slot 3 and Space at slot 8 are both byte arrays. A call that swaps the two
        /// arguments still compiles.
        /// </summary>
        public readonly byte[] Id;
        public readonly string Name;
        public readonly string Program;
        public readonly bool Revoked;
        public readonly bool ThisDevice;
        public readonly byte[] Space;

        /// <summary>
        /// change, revoked and thisDevice share the type bool and sit at positions 0, 6 and 7. The
        /// compiler cannot flag two of them passed in each other's place.
        /// </summary>
        public Approval(bool change, string covers, string device, byte[] id, string name, string program, bool revoked, bool thisDevice, byte[] space)
            : base(Descs.R_APPROVAL)
        {
            Change = change;
            Covers = covers;
            Device = device;
            Id = id;
            Name = name;
            Program = program;
            Revoked = revoked;
            ThisDevice = thisDevice;
            Space = space;
        }

        /// <summary>
        /// Requires at least nine slots. The first four are a bool and three reference values,
        /// matching the declaration order.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Change);
            v[1] = Slot.Of(Covers);
            v[2] = Slot.Of(Device);
            v[3] = Slot.Of(Id);
            v[4] = Slot.Of(Name);
            v[5] = Slot.Of(Program);
            v[6] = Slot.Of(Revoked);
            v[7] = Slot.Of(ThisDevice);
            // Space follows ThisDevice at slot 8, so the run is not alphabetical at the end.
            v[8] = Slot.Of(Space);
        }
    }

    /// <summary>
    /// Three slots: name, size and type. Message.Attachments holds a list of these records.
    /// </summary>
    public sealed class Attachment : WireRecord
    {
        public readonly string Name;
        /// <summary>
        /// Size is nullable. Null goes to Slot.Of unchanged and is never replaced with 0 here.
        /// </summary>
        public readonly long? Size;
        /// <summary>
        /// Inside Attachment, the simple name Type in an expression reads this string field rather
        /// than System.Type, which the using System directive also brings in.
        /// </summary>
        public readonly string Type;

        /// <summary>
        /// size is declared long?. A caller with an int or long value converts implicitly, and a
        /// caller with no size passes null.
        /// </summary>
        public Attachment(string name, long? size, string type)
            : base(Descs.R_ATTACHMENT)
        {
            Name = name;
            Size = size;
            Type = type;
        }

        /// <summary>
        /// Slots 0 to 2 follow declaration order, which here is also alphabetical.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
            v[1] = Slot.Of(Size);
            v[2] = Slot.Of(Type);
        }
    }

    /// <summary>
    /// Twelve slots. Available, Psm and TooOld are nullable.
    /// </summary>
    public sealed class Bluetooth : WireRecord
    {
        public readonly bool? Available;
        /// <summary>
        /// ChannelsIn, Recognized, Seen and Windows are plain longs, so each always carries a
        /// number, zero included. Psm is the only nullable number among them.
        /// </summary>
        public readonly long ChannelsIn;
        public readonly string Error;
        public readonly string Mode;
        public readonly bool On;
        /// <summary>
        /// Psm sits at slot 5 between the plain flag On and the string Radio.
        /// </summary>
        public readonly long? Psm;
        public readonly string Radio;
        public readonly long Recognized;
        public readonly long Seen;
        public readonly string WhyNot;
        public readonly long Windows;
        public readonly bool? TooOld;

        /// <summary>
        /// The parameters run in slot order, tooOld last. A builder that passes arguments
        /// positionally gets the wire order without reordering anything.
        /// </summary>
        public Bluetooth(bool? available, long channelsIn, string error, string mode, bool on, long? psm, string radio, long recognized, long seen, string whyNot, long windows, bool? tooOld)
            : base(Descs.R_BLUETOOTH)
        {
            Available = available;
            ChannelsIn = channelsIn;
            Error = error;
            Mode = mode;
            On = on;
            Psm = psm;
            Radio = radio;
            Recognized = recognized;
            Seen = seen;
            WhyNot = whyNot;
            Windows = windows;
            TooOld = tooOld;
        }

        /// <summary>
        /// StatusReply nests one of these at its slot 0, so this layout also goes out inside every
        /// status reply.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Available);
            v[1] = Slot.Of(ChannelsIn);
            v[2] = Slot.Of(Error);
            v[3] = Slot.Of(Mode);
            v[4] = Slot.Of(On);
            v[5] = Slot.Of(Psm);
            v[6] = Slot.Of(Radio);
            v[7] = Slot.Of(Recognized);
            v[8] = Slot.Of(Seen);
            v[9] = Slot.Of(WhyNot);
            v[10] = Slot.Of(Windows);
            // The order is alphabetical up to Windows, and TooOld breaks it at slot 11. Tidying
            // the assignments into alphabetical order would move TooOld and renumber the slots
            // after its new place.
            v[11] = Slot.Of(TooOld);
        }
    }

    /// <summary>
    /// Twenty fields in slots 0 through 19. Frames, Caller, Admins and Reach hold nested records,
    /// and the other lists hold byte arrays or Voice records.
    /// </summary>
    public sealed class Call : WireRecord
    {
        /// <summary>
        /// A field named after its own type. Inside Call, Frames in the declaration names the
        /// record type, while Frames in an expression reads this field.
        /// </summary>
        public readonly Frames Frames;
        public readonly byte[] Group;
        public readonly byte[] Id;
        /// <summary>
        /// Linked, People and Seconds are nullable longs, so each can be left without a value
        /// instead of being sent as zero.
        /// </summary>
        public readonly long? Linked;
        public readonly string Name;
        /// <summary>
        /// Offered, Taken and TheyTake are each a list of byte arrays. The outer list and the
        /// arrays inside it are the caller's own objects.
        /// </summary>
        public readonly IReadOnlyList<byte[]> Offered;
        public readonly long? People;
        public readonly string Picture;
        public readonly long? Seconds;
        public readonly string State;
        public readonly IReadOnlyList<byte[]> Taken;
        /// <summary>
        /// Who, Group and Id are all byte arrays, at slots 11, 1 and 2.
        /// </summary>
        public readonly byte[] Who;
        public readonly IReadOnlyList<Voice> Voices;
        public readonly IReadOnlyList<byte[]> TheyTake;
        public readonly bool? Camera;
        /// <summary>
        /// Caller holds a single Member record and Admins a list of them. They sit next to each
        /// other at slots 15 and 16.
        /// </summary>
        public readonly Member Caller;
        public readonly IReadOnlyList<Member> Admins;
        public readonly bool? Joins;
        /// <summary>
        /// Reach is a GroupReach record here. Conversation uses the same field name for a
        /// ContactReach, and Member uses it for a string.
        /// </summary>
        public readonly GroupReach Reach;
        public readonly bool? ForCall;

        /// <summary>
        /// Several parameters share a type, such as linked, people and seconds as long?, or camera,
        /// joins and forCall as bool?. The compiler cannot catch two of them passed in each other's
        /// place.
        /// </summary>
        public Call(Frames frames, byte[] group, byte[] id, long? linked, string name, IReadOnlyList<byte[]> offered, long? people, string picture, long? seconds, string state, IReadOnlyList<byte[]> taken, byte[] who, IReadOnlyList<Voice> voices, IReadOnlyList<byte[]> theyTake, bool? camera, Member caller, IReadOnlyList<Member> admins, bool? joins, GroupReach reach, bool? forCall)
            : base(Descs.R_CALL)
        {
            Frames = frames;
            Group = group;
            Id = id;
            Linked = linked;
            Name = name;
            Offered = offered;
            People = people;
            Picture = picture;
            Seconds = seconds;
            State = state;
            Taken = taken;
            Who = who;
            Voices = voices;
            TheyTake = theyTake;
            Camera = camera;
            Caller = caller;
            Admins = admins;
            Joins = joins;
            Reach = reach;
            ForCall = forCall;
        }

        /// <summary>
        /// The array must have at least 20 slots, or v[19] throws after slots 0 to 18 are written.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            // The nested records Frames, Caller and Reach hand Slot.Of the record object itself,
            // at slots 0, 15 and 18.
            v[0] = Slot.Of(Frames);
            v[1] = Slot.Of(Group);
            v[2] = Slot.Of(Id);
            v[3] = Slot.Of(Linked);
            v[4] = Slot.Of(Name);
            v[5] = Slot.Of(Offered);
            v[6] = Slot.Of(People);
            v[7] = Slot.Of(Picture);
            v[8] = Slot.Of(Seconds);
            v[9] = Slot.Of(State);
            v[10] = Slot.Of(Taken);
            v[11] = Slot.Of(Who);
            // Alphabetical order ends at Who. Voices, TheyTake, Camera, Caller, Admins, Joins,
            // Reach and ForCall occupy slots 12 to 19 in the order listed, not sorted.
            v[12] = Slot.Of(Voices);
            v[13] = Slot.Of(TheyTake);
            v[14] = Slot.Of(Camera);
            v[15] = Slot.Of(Caller);
            v[16] = Slot.Of(Admins);
            v[17] = Slot.Of(Joins);
            v[18] = Slot.Of(Reach);
            // ForCall is a nullable bool. Null reaches Slot.Of unchanged, so null, false and true
            // stay three distinct inputs.
            v[19] = Slot.Of(ForCall);
        }
    }

    /// <summary>
    /// Six slots. At is nullable and sits last.
    /// </summary>
    public sealed class CallEnded : WireRecord
    {
        public readonly byte[] Group;
        /// <summary>
        /// How is a string. Which values it may hold is left to whoever builds the record.
        /// </summary>
        public readonly string How;
        public readonly byte[] Id;
        public readonly string Name;
        public readonly byte[] Who;
        public readonly long? At;

        /// <summary>
        /// Besides CallReply.Ended, this record is held by Group.LastCall and Offer.LastCall, so
        /// its six slots also travel inside those records.
        /// </summary>
        public CallEnded(byte[] group, string how, byte[] id, string name, byte[] who, long? at)
            : base(Descs.R_CALL_ENDED)
        {
            Group = group;
            How = how;
            Id = id;
            Name = name;
            Who = who;
            At = at;
        }

        /// <summary>
        /// Requires at least six slots. Group, Id and Who at slots 0, 2 and 4 are byte arrays, and
        /// a swap among them compiles.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(How);
            v[2] = Slot.Of(Id);
            v[3] = Slot.Of(Name);
            v[4] = Slot.Of(Who);
            // At follows Who at slot 5, out of alphabetical order.
            v[5] = Slot.Of(At);
        }
    }

    /// <summary>
    /// Three slots. PluggedIn is nullable, so null stays apart from false.
    /// </summary>
    public sealed class Conditions : WireRecord
    {
        /// <summary>
        /// Helps and Metered are plain bools and always carry true or false.
        /// </summary>
        public readonly bool Helps;
        public readonly bool Metered;
        public readonly bool? PluggedIn;

        /// <summary>
        /// The constructor stores the three values with no checks or defaults.
        /// </summary>
        public Conditions(bool helps, bool metered, bool? pluggedIn)
            : base(Descs.R_CONDITIONS)
        {
            Helps = helps;
            Metered = metered;
            PluggedIn = pluggedIn;
        }

        /// <summary>
        /// StatusReply carries a Conditions record at its slot 2. Changing this layout changes what
        /// goes out inside every status reply as well.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Helps);
            v[1] = Slot.Of(Metered);
            v[2] = Slot.Of(PluggedIn);
        }
    }

    /// <summary>
    /// Four slots: the Copies string list, the DeleteConflict flag, the Path string and the
    /// Versions list. ConflictsReply.Conflicts is a list of these.
    /// </summary>
    public sealed class Conflict : WireRecord
    {
        /// <summary>
        /// Copies here is a list of strings. It shares only its name with the Copies record type
        /// that StatusReply nests at slot 4.
        /// </summary>
        public readonly IReadOnlyList<string> Copies;
        public readonly bool DeleteConflict;
        public readonly string Path;
        /// <summary>
        /// This is Records.Version, the nested record, not System.Version. The nested type wins the
        /// lookup inside Records.
        /// </summary>
        public readonly IReadOnlyList<Version> Versions;

        /// <summary>
        /// Outside Records, the bare name Version can resolve to System.Version. Code that builds
        /// the versions argument therefore names the element type Records.Version.
        /// </summary>
        public Conflict(IReadOnlyList<string> copies, bool deleteConflict, string path, IReadOnlyList<Version> versions)
            : base(Descs.R_CONFLICT)
        {
            Copies = copies;
            DeleteConflict = deleteConflict;
            Path = path;
            Versions = versions;
        }

        /// <summary>
        /// Declaration order and slot order coincide, alphabetical from Copies at 0 to Versions at
        /// 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Copies);
            v[1] = Slot.Of(DeleteConflict);
            v[2] = Slot.Of(Path);
            v[3] = Slot.Of(Versions);
        }
    }

    /// <summary>
    /// Eighteen fields in slots 0 through 17. Met nests a record, and Identity keeps the caller's
    /// array.
    /// </summary>
    public sealed class Contact : WireRecord
    {
        public readonly string Category;
        public readonly bool Connected;
        /// <summary>
        /// Identity is a byte array at slot 2. ContactStatusReply.Identity and
        /// Watch.NewContact.Identity hold the same kind of value.
        /// </summary>
        public readonly byte[] Identity;
        public readonly bool Introductions;
        /// <summary>
        /// Met is a field of the Met record type. A null Met is passed on as null, and no default
        /// record is built in its place.
        /// </summary>
        public readonly Met Met;
        public readonly string Name;
        public readonly bool Nearby;
        public readonly bool Own;
        public readonly string Picture;
        /// <summary>
        /// Recovered is a string at slot 9. The three Recovered-prefixed values after Trusted are
        /// separate slots holding a nullable count, a nullable flag and a nullable number.
        /// </summary>
        public readonly string Recovered;
        public readonly bool Refused;
        public readonly bool Relayed;
        public readonly string Suggested;
        public readonly bool Trusted;
        public readonly long? RecoveredSeen;
        public readonly bool? RecoveredNewGuardians;
        public readonly long? RecoveredDelay;
        /// <summary>
        /// A string here, unlike the Unreadable record carried by ContactsDevice and Device. The
        /// two are not the same shape.
        /// </summary>
        public readonly string Unreadable;

        /// <summary>
        /// connected, introductions, nearby, own, refused, relayed and trusted are seven plain bool
        /// parameters. A transposed pair among them still compiles.
        /// </summary>
        public Contact(string category, bool connected, byte[] identity, bool introductions, Met met, string name, bool nearby, bool own, string picture, string recovered, bool refused, bool relayed, string suggested, bool trusted, long? recoveredSeen, bool? recoveredNewGuardians, long? recoveredDelay, string unreadable)
            : base(Descs.R_CONTACT)
        {
            Category = category;
            Connected = connected;
            Identity = identity;
            Introductions = introductions;
            Met = met;
            Name = name;
            Nearby = nearby;
            Own = own;
            Picture = picture;
            Recovered = recovered;
            Refused = refused;
            Relayed = relayed;
            Suggested = suggested;
            Trusted = trusted;
            RecoveredSeen = recoveredSeen;
            RecoveredNewGuardians = recoveredNewGuardians;
            RecoveredDelay = recoveredDelay;
            Unreadable = unreadable;
        }

        /// <summary>
        /// ContactsReply.Contacts holds a list of these records. Needs at least eighteen slots.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Category);
            v[1] = Slot.Of(Connected);
            v[2] = Slot.Of(Identity);
            v[3] = Slot.Of(Introductions);
            v[4] = Slot.Of(Met);
            v[5] = Slot.Of(Name);
            v[6] = Slot.Of(Nearby);
            v[7] = Slot.Of(Own);
            v[8] = Slot.Of(Picture);
            v[9] = Slot.Of(Recovered);
            v[10] = Slot.Of(Refused);
            v[11] = Slot.Of(Relayed);
            v[12] = Slot.Of(Suggested);
            v[13] = Slot.Of(Trusted);
            // Alphabetical through Trusted. RecoveredSeen, RecoveredNewGuardians, RecoveredDelay
            // and Unreadable then take slots 14 to 17 in that fixed order.
            v[14] = Slot.Of(RecoveredSeen);
            v[15] = Slot.Of(RecoveredNewGuardians);
            v[16] = Slot.Of(RecoveredDelay);
            v[17] = Slot.Of(Unreadable);
        }
    }

    /// <summary>
    /// Nested in Conversation as Reach. Named is a list here, while ContactReply.Named is a single
    /// string.
    /// </summary>
    public sealed class ContactReach : WireRecord
    {
        /// <summary>
        /// Named is a list of strings. Its element count is not limited here.
        /// </summary>
        public readonly IReadOnlyList<string> Named;
        public readonly bool SaidNo;
        public readonly bool Shared;
        public readonly bool Waiting;

        /// <summary>
        /// All four values are stored as given. Three of them are plain bools, so only Named can be
        /// null.
        /// </summary>
        public ContactReach(IReadOnlyList<string> named, bool saidNo, bool shared, bool waiting)
            : base(Descs.R_CONTACT_REACH)
        {
            Named = named;
            SaidNo = saidNo;
            Shared = shared;
            Waiting = waiting;
        }

        /// <summary>
        /// Four slots in alphabetical order, Named through Waiting. SaidNo, Shared and Waiting
        /// always carry a definite bool.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Named);
            v[1] = Slot.Of(SaidNo);
            v[2] = Slot.Of(Shared);
            v[3] = Slot.Of(Waiting);
        }
    }

    /// <summary>
    /// Twenty fields in slots 0 through 19. Unit suffixes live only in the names: Ms, S and SAgo
    /// mark milliseconds or seconds. Nothing here converts or checks a unit, so the builder must
    /// supply values already in the named unit.
    /// </summary>
    public sealed class ContactsDevice : WireRecord
    {
        /// <summary>
        /// Addr, Carrier, OpenedBy, Route, TheySeeYouAt and Through are all strings. Nothing here
        /// parses or checks their contents.
        /// </summary>
        public readonly string Addr;
        public readonly long? BytesReceived;
        public readonly long? BytesSent;
        public readonly string Carrier;
        /// <summary>
        /// HeardMsAgo is nullable, so a device that has no such value can leave it out rather than
        /// claim zero milliseconds.
        /// </summary>
        public readonly long? HeardMsAgo;
        public readonly bool KeptInTouch;
        /// <summary>
        /// Key is a byte array at slot 6, the only byte array among this record's fields.
        /// </summary>
        public readonly byte[] Key;
        public readonly bool Online;
        public readonly long? OpenForS;
        public readonly string OpenedBy;
        public readonly long? PacketsDropped;
        public readonly long? PacketsLost;
        public readonly string Route;
        public readonly long? RttMs;
        public readonly string TheySeeYouAt;
        public readonly string Through;
        /// <summary>
        /// The Unreadable record type, not a string as in Contact.
        /// </summary>
        public readonly Unreadable Unreadable;
        public readonly long? KeptAliveS;
        public readonly KnownPath Path;
        public readonly bool Neighbour;

        /// <summary>
        /// bytesReceived, bytesSent, heardMsAgo, openForS, packetsDropped, packetsLost, rttMs and
        /// keptAliveS are all long?. The compiler cannot catch a swap between any two of them.
        /// </summary>
        public ContactsDevice(string addr, long? bytesReceived, long? bytesSent, string carrier, long? heardMsAgo, bool keptInTouch, byte[] key, bool online, long? openForS, string openedBy, long? packetsDropped, long? packetsLost, string route, long? rttMs, string theySeeYouAt, string through, Unreadable unreadable, long? keptAliveS, KnownPath path, bool neighbour)
            : base(Descs.R_CONTACTS_DEVICE)
        {
            Addr = addr;
            BytesReceived = bytesReceived;
            BytesSent = bytesSent;
            Carrier = carrier;
            HeardMsAgo = heardMsAgo;
            KeptInTouch = keptInTouch;
            Key = key;
            Online = online;
            OpenForS = openForS;
            OpenedBy = openedBy;
            PacketsDropped = packetsDropped;
            PacketsLost = packetsLost;
            Route = route;
            RttMs = rttMs;
            TheySeeYouAt = theySeeYouAt;
            Through = through;
            Unreadable = unreadable;
            KeptAliveS = keptAliveS;
            Path = path;
            Neighbour = neighbour;
        }

        /// <summary>
        /// Needs at least twenty slots. ContactStatusReply.Devices carries a list of these records,
        /// and each one nests its own Unreadable and KnownPath.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Addr);
            v[1] = Slot.Of(BytesReceived);
            v[2] = Slot.Of(BytesSent);
            v[3] = Slot.Of(Carrier);
            v[4] = Slot.Of(HeardMsAgo);
            v[5] = Slot.Of(KeptInTouch);
            v[6] = Slot.Of(Key);
            v[7] = Slot.Of(Online);
            v[8] = Slot.Of(OpenForS);
            v[9] = Slot.Of(OpenedBy);
            v[10] = Slot.Of(PacketsDropped);
            v[11] = Slot.Of(PacketsLost);
            v[12] = Slot.Of(Route);
            v[13] = Slot.Of(RttMs);
            v[14] = Slot.Of(TheySeeYouAt);
            v[15] = Slot.Of(Through);
            v[16] = Slot.Of(Unreadable);
            // Alphabetical through Unreadable, then KeptAliveS, Path and Neighbour at slots 17 to
            // 19. Path is the KnownPath record.
            v[17] = Slot.Of(KeptAliveS);
            v[18] = Slot.Of(Path);
            v[19] = Slot.Of(Neighbour);
        }
    }

    /// <summary>
    /// Thirteen slots, alphabetical. Last and Reach nest records.
    /// </summary>
    public sealed class Conversation : WireRecord
    {
        public readonly bool Connected;
        public readonly byte[] Id;
        public readonly bool Introductions;
        /// <summary>
        /// Last holds a LastMessage record at slot 3, and null is passed through as null.
        /// </summary>
        public readonly LastMessage Last;
        public readonly string Name;
        public readonly bool Nearby;
        public readonly bool Own;
        public readonly string Picture;
        public readonly ContactReach Reach;
        public readonly bool Relayed;
        public readonly string Suggested;
        public readonly bool Trusted;
        /// <summary>
        /// Unread is a plain long, so a conversation with nothing unread carries zero rather than
        /// an absent value.
        /// </summary>
        public readonly long Unread;

        /// <summary>
        /// Thirteen arguments in slot order. ConversationsReply.Conversations is the list that
        /// holds these records.
        /// </summary>
        public Conversation(bool connected, byte[] id, bool introductions, LastMessage last, string name, bool nearby, bool own, string picture, ContactReach reach, bool relayed, string suggested, bool trusted, long unread)
            : base(Descs.R_CONVERSATION)
        {
            Connected = connected;
            Id = id;
            Introductions = introductions;
            Last = last;
            Name = name;
            Nearby = nearby;
            Own = own;
            Picture = picture;
            Reach = reach;
            Relayed = relayed;
            Suggested = suggested;
            Trusted = trusted;
            Unread = unread;
        }

        /// <summary>
        /// Slot 8 is Reach, a ContactReach record. It is not the GroupReach that Group and Offer
        /// carry under the same field name.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Connected);
            v[1] = Slot.Of(Id);
            v[2] = Slot.Of(Introductions);
            v[3] = Slot.Of(Last);
            v[4] = Slot.Of(Name);
            v[5] = Slot.Of(Nearby);
            v[6] = Slot.Of(Own);
            v[7] = Slot.Of(Picture);
            v[8] = Slot.Of(Reach);
            v[9] = Slot.Of(Relayed);
            v[10] = Slot.Of(Suggested);
            v[11] = Slot.Of(Trusted);
            v[12] = Slot.Of(Unread);
        }
    }

    /// <summary>
    /// Seven slots. Holders nests Holder records. The Ms suffix on IntervalMs and OlderThanMs is
    /// the only sign of their unit.
    /// </summary>
    public sealed class Copies : WireRecord
    {
        /// <summary>
        /// Blobs, Count and Eligible are plain counts in slots 0 to 2, always present.
        /// </summary>
        public readonly long Blobs;
        public readonly long Count;
        public readonly long Eligible;
        public readonly IReadOnlyList<Holder> Holders;
        public readonly long IntervalMs;
        /// <summary>
        /// Now has no unit suffix, unlike IntervalMs and OlderThanMs beside it. Whatever unit it
        /// uses is set by the builder.
        /// </summary>
        public readonly long Now;
        public readonly long OlderThanMs;

        /// <summary>
        /// blobs, count, eligible, intervalMs, now and olderThanMs are all long, so only their
        /// position ties each one to its slot.
        /// </summary>
        public Copies(long blobs, long count, long eligible, IReadOnlyList<Holder> holders, long intervalMs, long now, long olderThanMs)
            : base(Descs.R_COPIES)
        {
            Blobs = blobs;
            Count = count;
            Eligible = eligible;
            Holders = holders;
            IntervalMs = intervalMs;
            Now = now;
            OlderThanMs = olderThanMs;
        }

        /// <summary>
        /// StatusReply holds a Copies record at its slot 4, and the Holders list nests a Holder
        /// record per element at slot 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Blobs);
            v[1] = Slot.Of(Count);
            v[2] = Slot.Of(Eligible);
            v[3] = Slot.Of(Holders);
            v[4] = Slot.Of(IntervalMs);
            v[5] = Slot.Of(Now);
            v[6] = Slot.Of(OlderThanMs);
        }
    }

    /// <summary>
    /// Nine slots, all plain, so every count and flag is always written.
    /// </summary>
    public sealed class DataHeld : WireRecord
    {
        /// <summary>
        /// Bytes, Local, LocalBytes, Objects, Spaces, Unsaved and UnsavedBytes are plain longs.
        /// Identity and Other are plain bools.
        /// </summary>
        public readonly long Bytes;
        public readonly bool Identity;
        public readonly long Local;
        public readonly long LocalBytes;
        public readonly long Objects;
        public readonly bool Other;
        public readonly long Spaces;
        public readonly long Unsaved;
        public readonly long UnsavedBytes;

        /// <summary>
        /// Seven long parameters sit beside two bools, and counts of items sit next to byte counts,
        /// such as local just before localBytes. The compiler cannot tell two of them apart.
        /// </summary>
        public DataHeld(long bytes, bool identity, long local, long localBytes, long objects, bool other, long spaces, long unsaved, long unsavedBytes)
            : base(Descs.R_DATA_HELD)
        {
            Bytes = bytes;
            Identity = identity;
            Local = local;
            LocalBytes = localBytes;
            Objects = objects;
            Other = other;
            Spaces = spaces;
            Unsaved = unsaved;
            UnsavedBytes = unsavedBytes;
        }

        /// <summary>
        /// Program.Store nests a DataHeld at its slot 0. It is the only holder of this record in
        /// this file.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Bytes);
            v[1] = Slot.Of(Identity);
            v[2] = Slot.Of(Local);
            v[3] = Slot.Of(LocalBytes);
            v[4] = Slot.Of(Objects);
            v[5] = Slot.Of(Other);
            v[6] = Slot.Of(Spaces);
            v[7] = Slot.Of(Unsaved);
            v[8] = Slot.Of(UnsavedBytes);
        }
    }

    /// <summary>
    /// Seven slots, and the element type of DeletedReply.Files. Mine, Size and Time are nullable,
    /// while Folder is always true or false.
    /// </summary>
    public sealed class DeletedFile : WireRecord
    {
        public readonly string By;
        public readonly bool Folder;
        public readonly byte[] Id;
        public readonly bool? Mine;
        public readonly string Name;
        public readonly long? Size;
        public readonly long? Time;

        /// <summary>
        /// id is the only byte array among the parameters. by and name are both strings, and a swap
        /// between them compiles.
        /// </summary>
        public DeletedFile(string by, bool folder, byte[] id, bool? mine, string name, long? size, long? time)
            : base(Descs.R_DELETED_FILE)
        {
            By = by;
            Folder = folder;
            Id = id;
            Mine = mine;
            Name = name;
            Size = size;
            Time = time;
        }

        /// <summary>
        /// Declaration order is alphabetical here, By through Time, and the slots follow it one for
        /// one.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(By);
            v[1] = Slot.Of(Folder);
            v[2] = Slot.Of(Id);
            v[3] = Slot.Of(Mine);
            v[4] = Slot.Of(Name);
            v[5] = Slot.Of(Size);
            v[6] = Slot.Of(Time);
        }
    }

    /// <summary>
    /// Thirteen fields written to slots 0 through 12. Fetch and Unreadable are nested records.
    /// Dials, RedialS and OldSoftware are nullable.
    /// </summary>
    public sealed class Device : WireRecord
    {
        public readonly string Addr;
        public readonly string Carrier;
        /// <summary>
        /// A field named like its type Fetch. In expressions inside Device, the name means this
        /// field.
        /// </summary>
        public readonly Fetch Fetch;
        public readonly byte[] Key;
        public readonly string Name;
        public readonly bool Online;
        public readonly string Power;
        /// <summary>
        /// This is a legal field name because C# is case-sensitive and only the lowercase this is a
        /// keyword.
        /// </summary>
        public readonly bool This;
        public readonly string Through;
        public readonly Unreadable Unreadable;
        public readonly long? Dials;
        public readonly long? RedialS;
        public readonly bool? OldSoftware;

        public Device(string addr, string carrier, Fetch fetch, byte[] key, string name, bool online, string power, bool @this, string through, Unreadable unreadable, long? dials, long? redialS, bool? oldSoftware)
            : base(Descs.R_DEVICE)
        {
            Addr = addr;
            Carrier = carrier;
            Fetch = fetch;
            Key = key;
            Name = name;
            Online = online;
            Power = power;
            This = @this;
            Through = through;
            Unreadable = unreadable;
            Dials = dials;
            RedialS = redialS;
            OldSoftware = oldSoftware;
        }

        /// <summary>
        /// StatusReply.Devices and DevicesReply.Devices are both lists of this record, so this
        /// thirteen-slot layout appears in both replies.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Addr);
            v[1] = Slot.Of(Carrier);
            v[2] = Slot.Of(Fetch);
            v[3] = Slot.Of(Key);
            v[4] = Slot.Of(Name);
            v[5] = Slot.Of(Online);
            v[6] = Slot.Of(Power);
            v[7] = Slot.Of(This);
            v[8] = Slot.Of(Through);
            v[9] = Slot.Of(Unreadable);
            // Alphabetical through Unreadable at slot 9. Dials, RedialS and OldSoftware then
            // follow at 10 to 12 in the listed order.
            v[10] = Slot.Of(Dials);
            v[11] = Slot.Of(RedialS);
            v[12] = Slot.Of(OldSoftware);
        }
    }

    /// <summary>
    /// Four slots, and the element type of ReachSeen.Endpoints.
    /// </summary>
    public sealed class Endpoint : WireRecord
    {
        /// <summary>
        /// C# does not let a member share its enclosing type's name, hence the trailing underscore.
        /// It cannot be dropped while the class is called Endpoint.
        /// </summary>
        public readonly string Endpoint_;
        public readonly bool Local;
        public readonly bool Tried;
        public readonly string WhyNot;

        /// <summary>
        /// The endpoint parameter needs no underscore, because only a member would clash with the
        /// class name. It is stored into Endpoint_.
        /// </summary>
        public Endpoint(string endpoint, bool local, bool tried, string whyNot)
            : base(Descs.R_ENDPOINT)
        {
            Endpoint_ = endpoint;
            Local = local;
            Tried = tried;
            WhyNot = whyNot;
        }

        /// <summary>
        /// Local and Tried are plain bools, so slots 1 and 2 always carry a definite value. WhyNot
        /// is a string and may be null as given.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Endpoint_);
            v[1] = Slot.Of(Local);
            v[2] = Slot.Of(Tried);
            v[3] = Slot.Of(WhyNot);
        }
    }

    /// <summary>
    /// Four plain longs, nested as Device.Fetch at slot 2.
    /// </summary>
    public sealed class Fetch : WireRecord
    {
        public readonly long LatencyMs;
        public readonly long Rate;
        public readonly long Received;
        public readonly long Replies;

        /// <summary>
        /// All four parameters are long. The order latencyMs, rate, received, replies is all that
        /// maps each one to its slot.
        /// </summary>
        public Fetch(long latencyMs, long rate, long received, long replies)
            : base(Descs.R_FETCH)
        {
            LatencyMs = latencyMs;
            Rate = rate;
            Received = received;
            Replies = replies;
        }

        /// <summary>
        /// Alphabetical order and declaration order coincide for slots 0 to 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(LatencyMs);
            v[1] = Slot.Of(Rate);
            v[2] = Slot.Of(Received);
            v[3] = Slot.Of(Replies);
        }
    }

    /// <summary>
    /// Outside Records this type is reached as Records.File, which keeps it apart from
    /// System.IO.File. Ten slots, 0 through 9.
    /// </summary>
    public sealed class File : WireRecord
    {
        public readonly string AddedBy;
        /// <summary>
        /// Category is a nullable bool here, whereas Contact.Category and ContactReply.Category are
        /// strings.
        /// </summary>
        public readonly bool? Category;
        public readonly bool Folder;
        public readonly bool? Mine;
        public readonly string Name;
        public readonly long? Size;
        public readonly long? Time;
        /// <summary>
        /// Versions is a nullable count here. It is not the list of Version records that Conflict
        /// and HistoryReply carry under the same name.
        /// </summary>
        public readonly long? Versions;
        public readonly byte[] Who;
        public readonly byte[] Group;

        /// <summary>
        /// who and group are the last two parameters and are both byte arrays, so passing them
        /// swapped compiles.
        /// </summary>
        public File(string addedBy, bool? category, bool folder, bool? mine, string name, long? size, long? time, long? versions, byte[] who, byte[] group)
            : base(Descs.R_FILE)
        {
            AddedBy = addedBy;
            Category = category;
            Folder = folder;
            Mine = mine;
            Name = name;
            Size = size;
            Time = time;
            Versions = versions;
            Who = who;
            Group = group;
        }

        /// <summary>
        /// FilesReply.Files is a list of this record.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(AddedBy);
            v[1] = Slot.Of(Category);
            v[2] = Slot.Of(Folder);
            v[3] = Slot.Of(Mine);
            v[4] = Slot.Of(Name);
            v[5] = Slot.Of(Size);
            v[6] = Slot.Of(Time);
            v[7] = Slot.Of(Versions);
            v[8] = Slot.Of(Who);
            // Group comes last at slot 9, after Who, out of alphabetical order.
            v[9] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// Two plain longs, In and New, nested as Call.Frames at slot 0.
    /// </summary>
    public sealed class Frames : WireRecord
    {
        public readonly long In;
        public readonly long New;

        /// <summary>
        /// in and new are C# keywords. The @ prefix lets them serve as parameter names while the
        /// fields use the plain In and New.
        /// </summary>
        public Frames(long @in, long @new)
            : base(Descs.R_FRAMES)
        {
            In = @in;
            New = @new;
        }

        /// <summary>
        /// In goes to slot 0 and New to slot 1. Neither can be absent.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(In);
            v[1] = Slot.Of(New);
        }
    }

    /// <summary>
    /// Twenty fields in slots 0 through 19. Last, Moved, Reach and LastCall nest other records.
    /// DidNotStand, Confirm and the change lists are collections held by reference.
    /// </summary>
    public sealed class Group : WireRecord
    {
        public readonly bool Admin;
        /// <summary>
        /// DidNotStand and Confirm are each a list of byte arrays.
        /// </summary>
        public readonly IReadOnlyList<byte[]> DidNotStand;
        /// <summary>
        /// A list of GroupChange records at slot 2, right after the byte-array list DidNotStand at
        /// slot 1.
        /// </summary>
        public readonly IReadOnlyList<GroupChange> DidNotStandChanges;
        public readonly string Ended;
        /// <summary>
        /// The underscore is needed because a member of Group cannot itself be named Group. Other
        /// records use a plain Group field for the same kind of byte array.
        /// </summary>
        public readonly byte[] Group_;
        /// <summary>
        /// HeldBack, Members, NotPosted and Unread are plain longs, so each always carries a count.
        /// </summary>
        public readonly long HeldBack;
        public readonly bool Introductions;
        public readonly LastMessage Last;
        /// <summary>
        /// Members is a count here. The member records themselves travel in
        /// GroupMembersReply.Members.
        /// </summary>
        public readonly long Members;
        /// <summary>
        /// Moved holds a single GroupChange, while ToConfirm and DidNotStandChanges hold lists of
        /// the same record type.
        /// </summary>
        public readonly GroupChange Moved;
        public readonly string Name;
        public readonly long NotPosted;
        public readonly GroupReach Reach;
        public readonly string Role;
        public readonly long Unread;
        /// <summary>
        /// Was is a byte array at slot 15. GroupRemoveReply and GroupRoleReply also carry a Was
        /// byte array.
        /// </summary>
        public readonly byte[] Was;
        public readonly IReadOnlyList<byte[]> Confirm;
        public readonly IReadOnlyList<GroupChange> ToConfirm;
        public readonly bool? ForCall;
        /// <summary>
        /// LastCall holds a CallEnded record at slot 19. Offer.LastCall uses the same type.
        /// </summary>
        public readonly CallEnded LastCall;

        /// <summary>
        /// The byte-array parameter named group is stored into Group_. didNotStand and confirm
        /// share one list type, and didNotStandChanges and toConfirm share another, so swaps within
        /// each pair compile.
        /// </summary>
        public Group(bool admin, IReadOnlyList<byte[]> didNotStand, IReadOnlyList<GroupChange> didNotStandChanges, string ended, byte[] group, long heldBack, bool introductions, LastMessage last, long members, GroupChange moved, string name, long notPosted, GroupReach reach, string role, long unread, byte[] was, IReadOnlyList<byte[]> confirm, IReadOnlyList<GroupChange> toConfirm, bool? forCall, CallEnded lastCall)
            : base(Descs.R_GROUP)
        {
            Admin = admin;
            DidNotStand = didNotStand;
            DidNotStandChanges = didNotStandChanges;
            Ended = ended;
            Group_ = group;
            HeldBack = heldBack;
            Introductions = introductions;
            Last = last;
            Members = members;
            Moved = moved;
            Name = name;
            NotPosted = notPosted;
            Reach = reach;
            Role = role;
            Unread = unread;
            Was = was;
            Confirm = confirm;
            ToConfirm = toConfirm;
            ForCall = forCall;
            LastCall = lastCall;
        }

        /// <summary>
        /// GroupsReply.Groups is the list that carries these records. Needs at least twenty slots.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Admin);
            v[1] = Slot.Of(DidNotStand);
            v[2] = Slot.Of(DidNotStandChanges);
            v[3] = Slot.Of(Ended);
            v[4] = Slot.Of(Group_);
            v[5] = Slot.Of(HeldBack);
            v[6] = Slot.Of(Introductions);
            v[7] = Slot.Of(Last);
            v[8] = Slot.Of(Members);
            v[9] = Slot.Of(Moved);
            v[10] = Slot.Of(Name);
            v[11] = Slot.Of(NotPosted);
            v[12] = Slot.Of(Reach);
            v[13] = Slot.Of(Role);
            v[14] = Slot.Of(Unread);
            v[15] = Slot.Of(Was);
            // Alphabetical through Was at slot 15. Confirm, ToConfirm, ForCall and LastCall take
            // 16 to 19 in this order.
            v[16] = Slot.Of(Confirm);
            v[17] = Slot.Of(ToConfirm);
            v[18] = Slot.Of(ForCall);
            v[19] = Slot.Of(LastCall);
        }
    }

    /// <summary>
    /// Eight slots. At and Seen are nullable, and Roles and TakenOut are lists that may be null or
    /// empty as given.
    /// </summary>
    public sealed class GroupChange : WireRecord
    {
        public readonly long? At;
        public readonly string By;
        /// <summary>
        /// Group is a byte array here, and To at slot 7 is another byte array.
        /// </summary>
        public readonly byte[] Group;
        public readonly IReadOnlyList<RoleChange> Roles;
        public readonly long? Seen;
        public readonly IReadOnlyList<string> TakenOut;
        /// <summary>
        /// Device is a string here, while ReachSeen.Device is a byte array.
        /// </summary>
        public readonly string Device;
        public readonly byte[] To;

        /// <summary>
        /// Eight arguments in slot order. at and seen are both long?, and a swap between them
        /// compiles.
        /// </summary>
        public GroupChange(long? at, string by, byte[] group, IReadOnlyList<RoleChange> roles, long? seen, IReadOnlyList<string> takenOut, string device, byte[] to)
            : base(Descs.R_GROUP_CHANGE)
        {
            At = at;
            By = by;
            Group = group;
            Roles = roles;
            Seen = seen;
            TakenOut = takenOut;
            Device = device;
            To = to;
        }

        /// <summary>
        /// Group.Moved, Group.DidNotStandChanges and Group.ToConfirm all carry this record, so its
        /// eight slots go out inside each.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(At);
            v[1] = Slot.Of(By);
            v[2] = Slot.Of(Group);
            v[3] = Slot.Of(Roles);
            v[4] = Slot.Of(Seen);
            v[5] = Slot.Of(TakenOut);
            // Device and To come after TakenOut at slots 6 and 7, out of alphabetical order.
            v[6] = Slot.Of(Device);
            v[7] = Slot.Of(To);
        }
    }

    /// <summary>
    /// Nested in Call, Group and Offer. Its eight slots go out wherever those records do.
    /// </summary>
    public sealed class GroupReach : WireRecord
    {
        /// <summary>
        /// Added, What and Who are each lists of strings.
        /// </summary>
        public readonly IReadOnlyList<string> Added;
        public readonly bool Ask;
        public readonly bool SaidNo;
        public readonly bool Set;
        public readonly bool Shared;
        public readonly bool Waiting;
        public readonly IReadOnlyList<string> What;
        public readonly IReadOnlyList<string> Who;

        /// <summary>
        /// ask, saidNo, set, shared and waiting are five adjacent plain bool parameters. Their
        /// alphabetical order is the only thing tying each one to its slot.
        /// </summary>
        public GroupReach(IReadOnlyList<string> added, bool ask, bool saidNo, bool set, bool shared, bool waiting, IReadOnlyList<string> what, IReadOnlyList<string> who)
            : base(Descs.R_GROUP_REACH)
        {
            Added = added;
            Ask = ask;
            SaidNo = saidNo;
            Set = set;
            Shared = shared;
            Waiting = waiting;
            What = what;
            Who = who;
        }

        /// <summary>
        /// The three string lists take slots 0, 6 and 7, on either side of the five flags in slots
        /// 1 to 5.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Added);
            v[1] = Slot.Of(Ask);
            v[2] = Slot.Of(SaidNo);
            v[3] = Slot.Of(Set);
            v[4] = Slot.Of(Shared);
            v[5] = Slot.Of(Waiting);
            v[6] = Slot.Of(What);
            v[7] = Slot.Of(Who);
        }
    }

    /// <summary>
    /// Three slots. ContactReply.Reach is a list of these, not of GroupReach records.
    /// </summary>
    public sealed class GroupShown : WireRecord
    {
        public readonly byte[] Group;
        public readonly string Name;
        public readonly IReadOnlyList<string> What;

        /// <summary>
        /// group is a byte array, name a string and what a list of strings. No two parameters share
        /// a type.
        /// </summary>
        public GroupShown(byte[] group, string name, IReadOnlyList<string> what)
            : base(Descs.R_GROUP_SHOWN)
        {
            Group = group;
            Name = name;
            What = what;
        }

        /// <summary>
        /// Group goes to slot 0, Name to 1 and What to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Name);
            v[2] = Slot.Of(What);
        }
    }

    /// <summary>
    /// Fifteen slots, listed in the Guarding field of GuardingReply and its sibling replies.
    /// </summary>
    public sealed class Guarded : WireRecord
    {
        public readonly bool AccountCopy;
        public readonly IReadOnlyList<GuardianChange> Changes;
        /// <summary>
        /// Delay and DelayText travel side by side as a number and a string. Nothing here derives
        /// one from the other, so the builder keeps them consistent.
        /// </summary>
        public readonly long Delay;
        public readonly string DelayText;
        public readonly long Guardians;
        public readonly long Helpers;
        public readonly byte[] Id;
        public readonly string Name;
        public readonly IReadOnlyList<string> Never;
        public readonly byte[] Persona;
        public readonly string PersonaAt;
        public readonly IReadOnlyList<Recovery> Recoveries;
        /// <summary>
        /// Threshold and Guardians are separate plain counts, and the builder alone decides how
        /// they relate.
        /// </summary>
        public readonly long Threshold;
        public readonly long Waiting;
        public readonly string Warning;

        /// <summary>
        /// Fifteen parameters. delay, guardians, helpers, threshold and waiting are all long, so a
        /// swap among them compiles.
        /// </summary>
        public Guarded(bool accountCopy, IReadOnlyList<GuardianChange> changes, long delay, string delayText, long guardians, long helpers, byte[] id, string name, IReadOnlyList<string> never, byte[] persona, string personaAt, IReadOnlyList<Recovery> recoveries, long threshold, long waiting, string warning)
            : base(Descs.R_GUARDED)
        {
            AccountCopy = accountCopy;
            Changes = changes;
            Delay = delay;
            DelayText = delayText;
            Guardians = guardians;
            Helpers = helpers;
            Id = id;
            Name = name;
            Never = never;
            Persona = persona;
            PersonaAt = personaAt;
            Recoveries = recoveries;
            Threshold = threshold;
            Waiting = waiting;
            Warning = warning;
        }

        /// <summary>
        /// Slot order is alphabetical throughout, AccountCopy at 0 to Warning at 14.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(AccountCopy);
            v[1] = Slot.Of(Changes);
            v[2] = Slot.Of(Delay);
            v[3] = Slot.Of(DelayText);
            v[4] = Slot.Of(Guardians);
            v[5] = Slot.Of(Helpers);
            v[6] = Slot.Of(Id);
            v[7] = Slot.Of(Name);
            v[8] = Slot.Of(Never);
            v[9] = Slot.Of(Persona);
            v[10] = Slot.Of(PersonaAt);
            v[11] = Slot.Of(Recoveries);
            v[12] = Slot.Of(Threshold);
            v[13] = Slot.Of(Waiting);
            v[14] = Slot.Of(Warning);
        }
    }

    /// <summary>
    /// Eighteen slots, used in the Changes lists of Guarded and GuardiansReply.
    /// </summary>
    public sealed class GuardianChange : WireRecord
    {
        public readonly string Caution;
        public readonly long ConfirmDelay;
        public readonly string ConfirmDelayText;
        /// <summary>
        /// ConfirmFromMs and WaitsUntilMs are nullable, while ConfirmDelay and Delay are plain
        /// longs.
        /// </summary>
        public readonly long? ConfirmFromMs;
        public readonly long Confirmed;
        /// <summary>
        /// ConfirmedByMe, InEffect and Never are nullable flags. Objected is the only plain bool.
        /// </summary>
        public readonly bool? ConfirmedByMe;
        public readonly long Delay;
        public readonly string DelayText;
        public readonly string Fingerprint;
        public readonly long Guardians;
        public readonly byte[] Id;
        public readonly bool? InEffect;
        public readonly IReadOnlyList<string> Names;
        public readonly long? Needed;
        public readonly bool? Never;
        public readonly bool Objected;
        public readonly long Threshold;
        public readonly long? WaitsUntilMs;

        /// <summary>
        /// confirmDelay and delay are both long, at slots 1 and 6. Their text forms at 2 and 7 are
        /// both strings.
        /// </summary>
        public GuardianChange(string caution, long confirmDelay, string confirmDelayText, long? confirmFromMs, long confirmed, bool? confirmedByMe, long delay, string delayText, string fingerprint, long guardians, byte[] id, bool? inEffect, IReadOnlyList<string> names, long? needed, bool? never, bool objected, long threshold, long? waitsUntilMs)
            : base(Descs.R_GUARDIAN_CHANGE)
        {
            Caution = caution;
            ConfirmDelay = confirmDelay;
            ConfirmDelayText = confirmDelayText;
            ConfirmFromMs = confirmFromMs;
            Confirmed = confirmed;
            ConfirmedByMe = confirmedByMe;
            Delay = delay;
            DelayText = delayText;
            Fingerprint = fingerprint;
            Guardians = guardians;
            Id = id;
            InEffect = inEffect;
            Names = names;
            Needed = needed;
            Never = never;
            Objected = objected;
            Threshold = threshold;
            WaitsUntilMs = waitsUntilMs;
        }

        /// <summary>
        /// Alphabetical from Caution to WaitsUntilMs. A new field placed by name would renumber
        /// every later slot.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Caution);
            v[1] = Slot.Of(ConfirmDelay);
            v[2] = Slot.Of(ConfirmDelayText);
            v[3] = Slot.Of(ConfirmFromMs);
            v[4] = Slot.Of(Confirmed);
            v[5] = Slot.Of(ConfirmedByMe);
            v[6] = Slot.Of(Delay);
            v[7] = Slot.Of(DelayText);
            v[8] = Slot.Of(Fingerprint);
            v[9] = Slot.Of(Guardians);
            v[10] = Slot.Of(Id);
            v[11] = Slot.Of(InEffect);
            v[12] = Slot.Of(Names);
            v[13] = Slot.Of(Needed);
            v[14] = Slot.Of(Never);
            v[15] = Slot.Of(Objected);
            v[16] = Slot.Of(Threshold);
            v[17] = Slot.Of(WaitsUntilMs);
        }
    }

    /// <summary>
    /// Twelve slots, alphabetical throughout. LastCheck, LastFail and LastPass are nullable.
    /// </summary>
    public sealed class Holder : WireRecord
    {
        public readonly bool Checking;
        public readonly bool Counted;
        public readonly byte[] Key;
        public readonly long? LastCheck;
        public readonly long? LastFail;
        public readonly long? LastPass;
        public readonly long Missed;
        public readonly string Name;
        public readonly bool Online;
        public readonly string Reason;
        public readonly string State;
        public readonly bool This;

        /// <summary>
        /// lastCheck, lastFail and lastPass are adjacent long? parameters, so a swap among them
        /// compiles.
        /// </summary>
        public Holder(bool checking, bool counted, byte[] key, long? lastCheck, long? lastFail, long? lastPass, long missed, string name, bool online, string reason, string state, bool @this)
            : base(Descs.R_HOLDER)
        {
            Checking = checking;
            Counted = counted;
            Key = key;
            LastCheck = lastCheck;
            LastFail = lastFail;
            LastPass = lastPass;
            Missed = missed;
            Name = name;
            Online = online;
            Reason = reason;
            State = state;
            This = @this;
        }

        /// <summary>
        /// Copies.Holders carries a list of these, so the twelve slots go out for each holder
        /// inside a Copies record.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Checking);
            v[1] = Slot.Of(Counted);
            v[2] = Slot.Of(Key);
            v[3] = Slot.Of(LastCheck);
            v[4] = Slot.Of(LastFail);
            v[5] = Slot.Of(LastPass);
            v[6] = Slot.Of(Missed);
            v[7] = Slot.Of(Name);
            v[8] = Slot.Of(Online);
            v[9] = Slot.Of(Reason);
            v[10] = Slot.Of(State);
            v[11] = Slot.Of(This);
        }
    }

    /// <summary>
    /// Key follows Name at slot 2, out of alphabetical order.
    /// </summary>
    public sealed class Host : WireRecord
    {
        /// <summary>
        /// Addresses is a list of strings at slot 0.
        /// </summary>
        public readonly IReadOnlyList<string> Addresses;
        public readonly string Name;
        public readonly byte[] Key;

        /// <summary>
        /// addresses, name and key each have a different type, so no two arguments can be swapped
        /// without a compile error.
        /// </summary>
        public Host(IReadOnlyList<string> addresses, string name, byte[] key)
            : base(Descs.R_HOST)
        {
            Addresses = addresses;
            Name = name;
            Key = key;
        }

        /// <summary>
        /// RecoverySheetReply, HostReply and HostOffReply each carry a Hosts list of this record.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Addresses);
            v[1] = Slot.Of(Name);
            v[2] = Slot.Of(Key);
        }
    }

    /// <summary>
    /// Four slots. Hosting.Serving, HostOfferReply.On and HostingReply.Devices all hold lists of
    /// this record.
    /// </summary>
    public sealed class Hostable : WireRecord
    {
        public readonly string Name;
        public readonly bool Outside;
        public readonly string Sees;
        public readonly IReadOnlyList<string> Services;

        /// <summary>
        /// name and sees are both strings, so a swap between them compiles.
        /// </summary>
        public Hostable(string name, bool outside, string sees, IReadOnlyList<string> services)
            : base(Descs.R_HOSTABLE)
        {
            Name = name;
            Outside = outside;
            Sees = sees;
            Services = services;
        }

        /// <summary>
        /// Alphabetical from Name at 0 to Services at 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
            v[1] = Slot.Of(Outside);
            v[2] = Slot.Of(Sees);
            v[3] = Slot.Of(Services);
        }
    }

    /// <summary>
    /// Seventeen fields in slots 0 through 16. Several timestamps are nullable, and Serving nests
    /// Hostable records.
    /// </summary>
    public sealed class Hosting : WireRecord
    {
        public readonly bool Accepted;
        public readonly IReadOnlyList<string> Devices;
        /// <summary>
        /// Ended is a plain flag and EndedAt a separate nullable timestamp at slot 14. Nothing here
        /// requires EndedAt to be set when Ended is true.
        /// </summary>
        public readonly bool Ended;
        public readonly long? Envelopes;
        public readonly bool Mine;
        public readonly string Name;
        public readonly long? RelayBytes;
        public readonly string Sees;
        public readonly long? Waiting;
        /// <summary>
        /// Who, After and EndedBy are byte arrays at slots 9, 12 and 15.
        /// </summary>
        public readonly byte[] Who;
        public readonly IReadOnlyList<Hostable> Serving;
        public readonly long? OfferedAt;
        public readonly byte[] After;
        public readonly long? AcceptedAt;
        public readonly long? EndedAt;
        public readonly byte[] EndedBy;
        public readonly bool Declined;

        /// <summary>
        /// offeredAt, acceptedAt and endedAt are long?, the same type as envelopes, relayBytes and
        /// waiting. Any of these six can be passed in another's place without a compile error.
        /// </summary>
        public Hosting(bool accepted, IReadOnlyList<string> devices, bool ended, long? envelopes, bool mine, string name, long? relayBytes, string sees, long? waiting, byte[] who, IReadOnlyList<Hostable> serving, long? offeredAt, byte[] after, long? acceptedAt, long? endedAt, byte[] endedBy, bool declined)
            : base(Descs.R_HOSTING)
        {
            Accepted = accepted;
            Devices = devices;
            Ended = ended;
            Envelopes = envelopes;
            Mine = mine;
            Name = name;
            RelayBytes = relayBytes;
            Sees = sees;
            Waiting = waiting;
            Who = who;
            Serving = serving;
            OfferedAt = offeredAt;
            After = after;
            AcceptedAt = acceptedAt;
            EndedAt = endedAt;
            EndedBy = endedBy;
            Declined = declined;
        }

        /// <summary>
        /// HostingReply.Hosting is a list of these. Needs at least seventeen slots.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Accepted);
            v[1] = Slot.Of(Devices);
            v[2] = Slot.Of(Ended);
            v[3] = Slot.Of(Envelopes);
            v[4] = Slot.Of(Mine);
            v[5] = Slot.Of(Name);
            v[6] = Slot.Of(RelayBytes);
            v[7] = Slot.Of(Sees);
            v[8] = Slot.Of(Waiting);
            v[9] = Slot.Of(Who);
            // Alphabetical through Who at slot 9. Serving, OfferedAt, After, AcceptedAt, EndedAt,
            // EndedBy and Declined follow at 10 to 16 as listed.
            v[10] = Slot.Of(Serving);
            v[11] = Slot.Of(OfferedAt);
            v[12] = Slot.Of(After);
            v[13] = Slot.Of(AcceptedAt);
            v[14] = Slot.Of(EndedAt);
            v[15] = Slot.Of(EndedBy);
            v[16] = Slot.Of(Declined);
        }
    }

    /// <summary>
    /// Two slots, a flag and a nullable Until, nested in StatusReply at slot 11.
    /// </summary>
    public sealed class Inspection : WireRecord
    {
        public readonly bool On;
        public readonly long? Until;

        /// <summary>
        /// on is a plain bool and until a long?, so Until can be absent while On still carries true
        /// or false.
        /// </summary>
        public Inspection(bool on, long? until)
            : base(Descs.R_INSPECTION)
        {
            On = on;
            Until = until;
        }

        /// <summary>
        /// On goes to slot 0 and Until to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(On);
            v[1] = Slot.Of(Until);
        }
    }

    /// <summary>
    /// Six slots, all strings except Id, and the element type of IntroductionsReply.Introductions.
    /// Group is a string here, unlike the byte-array Group most records carry.
    /// </summary>
    public sealed class Introduction : WireRecord
    {
        public readonly string From;
        public readonly string Group;
        public readonly byte[] Id;
        public readonly string Kind;
        public readonly string Name;
        public readonly string Note;

        /// <summary>
        /// from, group, kind, name and note are all strings, so a swap among them compiles.
        /// </summary>
        public Introduction(string from, string group, byte[] id, string kind, string name, string note)
            : base(Descs.R_INTRODUCTION)
        {
            From = from;
            Group = group;
            Id = id;
            Kind = kind;
            Name = name;
            Note = note;
        }

        /// <summary>
        /// Alphabetical from From at 0 to Note at 5.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(From);
            v[1] = Slot.Of(Group);
            v[2] = Slot.Of(Id);
            v[3] = Slot.Of(Kind);
            v[4] = Slot.Of(Name);
            v[5] = Slot.Of(Note);
        }
    }

    /// <summary>
    /// Ten slots. Made is nullable, and Used and Uses are plain counts.
    /// </summary>
    public sealed class Invitation : WireRecord
    {
        public readonly bool Cancelled;
        public readonly bool Expired;
        public readonly bool HostsOnly;
        public readonly byte[] Id;
        public readonly long? Made;
        public readonly string Name;
        public readonly bool Outstanding;
        /// <summary>
        /// Used and Uses are adjacent plain longs in slots 7 and 8. How they relate is left to the
        /// builder.
        /// </summary>
        public readonly long Used;
        public readonly long Uses;
        public readonly string MeantFor;

        /// <summary>
        /// cancelled, expired, hostsOnly and outstanding are plain bool parameters, so a swap among
        /// them compiles.
        /// </summary>
        public Invitation(bool cancelled, bool expired, bool hostsOnly, byte[] id, long? made, string name, bool outstanding, long used, long uses, string meantFor)
            : base(Descs.R_INVITATION)
        {
            Cancelled = cancelled;
            Expired = expired;
            HostsOnly = hostsOnly;
            Id = id;
            Made = made;
            Name = name;
            Outstanding = outstanding;
            Used = used;
            Uses = uses;
            MeantFor = meantFor;
        }

        /// <summary>
        /// InvitationsReply.Invitations holds a list of these.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Cancelled);
            v[1] = Slot.Of(Expired);
            v[2] = Slot.Of(HostsOnly);
            v[3] = Slot.Of(Id);
            v[4] = Slot.Of(Made);
            v[5] = Slot.Of(Name);
            v[6] = Slot.Of(Outstanding);
            v[7] = Slot.Of(Used);
            v[8] = Slot.Of(Uses);
            // MeantFor sits last at slot 9, after Uses, out of alphabetical order.
            v[9] = Slot.Of(MeantFor);
        }
    }

    /// <summary>
    /// Twelve slots, alphabetical. CanUndo is a plain bool, always written.
    /// </summary>
    public sealed class KeptChange : WireRecord
    {
        public readonly long? At;
        public readonly string By;
        public readonly bool CanUndo;
        public readonly string Device;
        public readonly byte[] Group;
        /// <summary>
        /// HandedTo, By, Device, Name and Undo are all strings.
        /// </summary>
        public readonly string HandedTo;
        public readonly string Name;
        public readonly IReadOnlyList<RoleChange> Roles;
        public readonly IReadOnlyList<string> TakenOut;
        public readonly byte[] To;
        public readonly string Undo;
        /// <summary>
        /// Undo is a string at slot 10 and Undone a byte array at slot 11. Their names sort next to
        /// each other, but their types differ.
        /// </summary>
        public readonly byte[] Undone;

        /// <summary>
        /// group, to and undone are byte-array parameters, so a swap among them compiles.
        /// </summary>
        public KeptChange(long? at, string by, bool canUndo, string device, byte[] group, string handedTo, string name, IReadOnlyList<RoleChange> roles, IReadOnlyList<string> takenOut, byte[] to, string undo, byte[] undone)
            : base(Descs.R_KEPT_CHANGE)
        {
            At = at;
            By = by;
            CanUndo = canUndo;
            Device = device;
            Group = group;
            HandedTo = handedTo;
            Name = name;
            Roles = roles;
            TakenOut = takenOut;
            To = to;
            Undo = undo;
            Undone = undone;
        }

        /// <summary>
        /// RecoverReply, RecoverUndoReply and RecoverKeptSeenReply each carry a KeptChanges list of
        /// this record.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(At);
            v[1] = Slot.Of(By);
            v[2] = Slot.Of(CanUndo);
            v[3] = Slot.Of(Device);
            v[4] = Slot.Of(Group);
            v[5] = Slot.Of(HandedTo);
            v[6] = Slot.Of(Name);
            v[7] = Slot.Of(Roles);
            v[8] = Slot.Of(TakenOut);
            v[9] = Slot.Of(To);
            v[10] = Slot.Of(Undo);
            v[11] = Slot.Of(Undone);
        }
    }

    /// <summary>
    /// Nested as ContactsDevice.Path. Only ConfirmedSAgo is nullable; the other numbers are always
    /// present.
    /// </summary>
    public sealed class KnownPath : WireRecord
    {
        public readonly string Addr;
        public readonly bool Checking;
        public readonly long? ConfirmedSAgo;
        public readonly long Misses;
        /// <summary>
        /// NextCheckS and WaitS carry seconds by their suffix, and ConfirmedSAgo counts seconds
        /// into the past.
        /// </summary>
        public readonly long NextCheckS;
        public readonly long Probes;
        public readonly long WaitS;

        /// <summary>
        /// misses, nextCheckS, probes and waitS are plain long parameters mapped by position only.
        /// </summary>
        public KnownPath(string addr, bool checking, long? confirmedSAgo, long misses, long nextCheckS, long probes, long waitS)
            : base(Descs.R_KNOWN_PATH)
        {
            Addr = addr;
            Checking = checking;
            ConfirmedSAgo = confirmedSAgo;
            Misses = misses;
            NextCheckS = nextCheckS;
            Probes = probes;
            WaitS = waitS;
        }

        /// <summary>
        /// Alphabetical from Addr at 0 to WaitS at 6.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Addr);
            v[1] = Slot.Of(Checking);
            v[2] = Slot.Of(ConfirmedSAgo);
            v[3] = Slot.Of(Misses);
            v[4] = Slot.Of(NextCheckS);
            v[5] = Slot.Of(Probes);
            v[6] = Slot.Of(WaitS);
        }
    }

    /// <summary>
    /// Shared by Conversation and Group as their Last field. A change to its slots changes both.
    /// </summary>
    public sealed class LastMessage : WireRecord
    {
        public readonly string From;
        public readonly bool Mine;
        public readonly string Text;
        /// <summary>
        /// Time is nullable and carries no unit suffix.
        /// </summary>
        public readonly long? Time;

        /// <summary>
        /// from and text are both strings, so a swap between them compiles.
        /// </summary>
        public LastMessage(string from, bool mine, string text, long? time)
            : base(Descs.R_LAST_MESSAGE)
        {
            From = from;
            Mine = mine;
            Text = text;
            Time = time;
        }

        /// <summary>
        /// From and Text are strings at slots 0 and 2, with the Mine flag between them.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(From);
            v[1] = Slot.Of(Mine);
            v[2] = Slot.Of(Text);
            v[3] = Slot.Of(Time);
        }
    }

    /// <summary>
    /// Three slots. RecoverReply, RecoverFinishReply and RecoverLostAtReply each carry a
    /// LostDevices list of these.
    /// </summary>
    public sealed class LostDevice : WireRecord
    {
        public readonly byte[] Key;
        public readonly string Name;
        /// <summary>
        /// SetAside is a nullable long here, while Space.SetAside is a plain long. SetAside is also
        /// the name of a record type.
        /// </summary>
        public readonly long? SetAside;

        public LostDevice(byte[] key, string name, long? setAside)
            : base(Descs.R_LOST_DEVICE)
        {
            Key = key;
            Name = name;
            SetAside = setAside;
        }

        /// <summary>
        /// Key goes to slot 0, Name to 1 and SetAside to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Key);
            v[1] = Slot.Of(Name);
            v[2] = Slot.Of(SetAside);
        }
    }

    /// <summary>
    /// Fifteen fields in slots 0 through 14. Own, TakenOut and ReachesYou are nullable bools, the
    /// rest plain.
    /// </summary>
    public sealed class Member : WireRecord
    {
        public readonly bool Contact;
        public readonly byte[] Id;
        public readonly bool Introduce;
        public readonly bool Left;
        public readonly string Name;
        public readonly bool? Own;
        public readonly string Picture;
        public readonly string Role;
        public readonly string Shown;
        public readonly string Suggested;
        public readonly bool? TakenOut;
        public readonly bool You;
        /// <summary>
        /// Reach is a string in Member. Call, Group and Offer carry a GroupReach under that name,
        /// and Conversation a ContactReach.
        /// </summary>
        public readonly string Reach;
        public readonly bool? ReachesYou;
        public readonly string Through;

        /// <summary>
        /// contact, introduce, left and you are plain bool parameters, and own, takenOut and
        /// reachesYou are bool?, so swaps within each group compile.
        /// </summary>
        public Member(bool contact, byte[] id, bool introduce, bool left, string name, bool? own, string picture, string role, string shown, string suggested, bool? takenOut, bool you, string reach, bool? reachesYou, string through)
            : base(Descs.R_MEMBER)
        {
            Contact = contact;
            Id = id;
            Introduce = introduce;
            Left = left;
            Name = name;
            Own = own;
            Picture = picture;
            Role = role;
            Shown = shown;
            Suggested = suggested;
            TakenOut = takenOut;
            You = you;
            Reach = reach;
            ReachesYou = reachesYou;
            Through = through;
        }

        /// <summary>
        /// Call.Caller, Call.Admins and GroupMembersReply.Members all carry this record.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Contact);
            v[1] = Slot.Of(Id);
            v[2] = Slot.Of(Introduce);
            v[3] = Slot.Of(Left);
            v[4] = Slot.Of(Name);
            v[5] = Slot.Of(Own);
            v[6] = Slot.Of(Picture);
            v[7] = Slot.Of(Role);
            v[8] = Slot.Of(Shown);
            v[9] = Slot.Of(Suggested);
            v[10] = Slot.Of(TakenOut);
            v[11] = Slot.Of(You);
            // Alphabetical through You. Reach, ReachesYou and Through then take slots 12 to 14.
            v[12] = Slot.Of(Reach);
            v[13] = Slot.Of(ReachesYou);
            v[14] = Slot.Of(Through);
        }
    }

    /// <summary>
    /// Twelve slots, alphabetical. Attachments and Reactions nest records.
    /// </summary>
    public sealed class Message : WireRecord
    {
        public readonly IReadOnlyList<Attachment> Attachments;
        public readonly bool Edited;
        public readonly string From;
        public readonly byte[] Id;
        public readonly bool Mine;
        public readonly string Picture;
        public readonly IReadOnlyList<Reaction> Reactions;
        /// <summary>
        /// ReadBy is a nullable count, so it can be left out rather than set to zero.
        /// </summary>
        public readonly long? ReadBy;
        /// <summary>
        /// ReplyTo is a byte array, and may be null as given.
        /// </summary>
        public readonly byte[] ReplyTo;
        public readonly string State;
        public readonly string Text;
        public readonly long? Time;

        /// <summary>
        /// attachments and reactions are lists of different record types, so the compiler catches a
        /// swap between them.
        /// </summary>
        public Message(IReadOnlyList<Attachment> attachments, bool edited, string from, byte[] id, bool mine, string picture, IReadOnlyList<Reaction> reactions, long? readBy, byte[] replyTo, string state, string text, long? time)
            : base(Descs.R_MESSAGE)
        {
            Attachments = attachments;
            Edited = edited;
            From = from;
            Id = id;
            Mine = mine;
            Picture = picture;
            Reactions = reactions;
            ReadBy = readBy;
            ReplyTo = replyTo;
            State = state;
            Text = text;
            Time = time;
        }

        /// <summary>
        /// MessagesReply.Messages is a list of these.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Attachments);
            v[1] = Slot.Of(Edited);
            v[2] = Slot.Of(From);
            v[3] = Slot.Of(Id);
            v[4] = Slot.Of(Mine);
            v[5] = Slot.Of(Picture);
            v[6] = Slot.Of(Reactions);
            v[7] = Slot.Of(ReadBy);
            v[8] = Slot.Of(ReplyTo);
            v[9] = Slot.Of(State);
            v[10] = Slot.Of(Text);
            v[11] = Slot.Of(Time);
        }
    }

    /// <summary>
    /// Four strings in slots 0 to 3, nested as Contact.Met at slot 4. Group is a string here.
    /// </summary>
    public sealed class Met : WireRecord
    {
        public readonly string By;
        public readonly string Group;
        public readonly string How;
        public readonly string Via;

        /// <summary>
        /// All four parameters are strings, so by, group, how and via can be passed in any order
        /// without a compile error.
        /// </summary>
        public Met(string by, string group, string how, string via)
            : base(Descs.R_MET)
        {
            By = by;
            Group = group;
            How = how;
            Via = via;
        }

        /// <summary>
        /// Alphabetical from By at 0 to Via at 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(By);
            v[1] = Slot.Of(Group);
            v[2] = Slot.Of(How);
            v[3] = Slot.Of(Via);
        }
    }

    /// <summary>
    /// Two flags, nested as ContactStatusReply.Nearby at slot 13. Contact and Conversation each
    /// have a separate bool field also named Nearby.
    /// </summary>
    public sealed class Nearby : WireRecord
    {
        public readonly bool TheyGiveSecret;
        public readonly bool YouGiveSecret;

        /// <summary>
        /// Both parameters are bool, so swapping them compiles and exchanges slots 0 and 1.
        /// </summary>
        public Nearby(bool theyGiveSecret, bool youGiveSecret)
            : base(Descs.R_NEARBY)
        {
            TheyGiveSecret = theyGiveSecret;
            YouGiveSecret = youGiveSecret;
        }

        /// <summary>
        /// TheyGiveSecret goes to slot 0 and YouGiveSecret to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(TheyGiveSecret);
            v[1] = Slot.Of(YouGiveSecret);
        }
    }

    /// <summary>
    /// Seven slots. Answered is nullable, the other flags plain.
    /// </summary>
    public sealed class Network : WireRecord
    {
        public readonly bool? Answered;
        public readonly bool Ask;
        public readonly bool Known;
        public readonly bool Mine;
        public readonly string Name;
        /// <summary>
        /// Router is a string at slot 5 and Routers a bool at slot 6. The Router record type is a
        /// different thing that itself nests a Network.
        /// </summary>
        public readonly string Router;
        public readonly bool Routers;

        /// <summary>
        /// ask, known, mine and routers are plain bool parameters, so a swap among them compiles.
        /// </summary>
        public Network(bool? answered, bool ask, bool known, bool mine, string name, string router, bool routers)
            : base(Descs.R_NETWORK)
        {
            Answered = answered;
            Ask = ask;
            Known = known;
            Mine = mine;
            Name = name;
            Router = router;
            Routers = routers;
        }

        /// <summary>
        /// Router.Network, RouterReply.Network and StatusReply.Network all hold this record.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Answered);
            v[1] = Slot.Of(Ask);
            v[2] = Slot.Of(Known);
            v[3] = Slot.Of(Mine);
            v[4] = Slot.Of(Name);
            v[5] = Slot.Of(Router);
            v[6] = Slot.Of(Routers);
        }
    }

    /// <summary>
    /// Four slots, and the element type of the NoLongerNeeded lists in GuardingReply and its four
    /// matching replies. AtMs is a plain long, in milliseconds by its suffix.
    /// </summary>
    public sealed class NoLongerNeeded : WireRecord
    {
        public readonly long AtMs;
        public readonly byte[] Id;
        public readonly string Name;
        public readonly string Text;

        /// <summary>
        /// name and text are both strings, so a swap between them compiles.
        /// </summary>
        public NoLongerNeeded(long atMs, byte[] id, string name, string text)
            : base(Descs.R_NO_LONGER_NEEDED)
        {
            AtMs = atMs;
            Id = id;
            Name = name;
            Text = text;
        }

        /// <summary>
        /// AtMs goes to slot 0, Id to 1, Name to 2 and Text to 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(AtMs);
            v[1] = Slot.Of(Id);
            v[2] = Slot.Of(Name);
            v[3] = Slot.Of(Text);
        }
    }

    /// <summary>
    /// Seven slots. Reach and LastCall nest records, and ForCall is nullable.
    /// </summary>
    public sealed class Offer : WireRecord
    {
        public readonly string From;
        /// <summary>
        /// Group is a byte array here, and Members a plain count.
        /// </summary>
        public readonly byte[] Group;
        public readonly long Members;
        public readonly string Name;
        public readonly GroupReach Reach;
        public readonly bool? ForCall;
        public readonly CallEnded LastCall;

        /// <summary>
        /// Seven arguments in slot order, reach and lastCall being nested records.
        /// </summary>
        public Offer(string from, byte[] group, long members, string name, GroupReach reach, bool? forCall, CallEnded lastCall)
            : base(Descs.R_OFFER)
        {
            From = from;
            Group = group;
            Members = members;
            Name = name;
            Reach = reach;
            ForCall = forCall;
            LastCall = lastCall;
        }

        /// <summary>
        /// GroupsReply.Offers is a list of these.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(From);
            v[1] = Slot.Of(Group);
            v[2] = Slot.Of(Members);
            v[3] = Slot.Of(Name);
            v[4] = Slot.Of(Reach);
            // ForCall and LastCall follow Reach at slots 5 and 6, not in alphabetical place.
            v[5] = Slot.Of(ForCall);
            v[6] = Slot.Of(LastCall);
        }
    }

    /// <summary>
    /// Five slots, nested in StatusReply as the field Old at slot 22.
    /// </summary>
    public sealed class OldVersions : WireRecord
    {
        public readonly long? At;
        public readonly long? Bytes;
        public readonly string Keep;
        /// <summary>
        /// A field named after its record type, OnlyHere. FreeSpaceReply uses the same pairing.
        /// </summary>
        public readonly OnlyHere OnlyHere;
        public readonly bool? Unchecked;

        /// <summary>
        /// unchecked is a C# keyword, so the parameter needs the @ prefix. The field Unchecked
        /// differs by case and needs none.
        /// </summary>
        public OldVersions(long? at, long? bytes, string keep, OnlyHere onlyHere, bool? @unchecked)
            : base(Descs.R_OLD_VERSIONS)
        {
            At = at;
            Bytes = bytes;
            Keep = keep;
            OnlyHere = onlyHere;
            Unchecked = @unchecked;
        }

        /// <summary>
        /// Alphabetical from At at 0 to Unchecked at 4.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(At);
            v[1] = Slot.Of(Bytes);
            v[2] = Slot.Of(Keep);
            v[3] = Slot.Of(OnlyHere);
            v[4] = Slot.Of(Unchecked);
        }
    }

    /// <summary>
    /// Two plain longs, Bytes and Files, in slots 0 and 1. OldVersions and FreeSpaceReply each nest
    /// one.
    /// </summary>
    public sealed class OnlyHere : WireRecord
    {
        public readonly long Bytes;
        public readonly long Files;

        /// <summary>
        /// Both parameters are long, so swapping them compiles.
        /// </summary>
        public OnlyHere(long bytes, long files)
            : base(Descs.R_ONLY_HERE)
        {
            Bytes = bytes;
            Files = files;
        }

        /// <summary>
        /// Bytes goes to slot 0 and Files to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Bytes);
            v[1] = Slot.Of(Files);
        }
    }

    /// <summary>
    /// Key and Name in two slots. RecoverReply and RecoverFinishReply carry PairAgain lists.
    /// </summary>
    public sealed class PairAgain : WireRecord
    {
        public readonly byte[] Key;
        public readonly string Name;

        /// <summary>
        /// key is a byte array and name a string.
        /// </summary>
        public PairAgain(byte[] key, string name)
            : base(Descs.R_PAIR_AGAIN)
        {
            Key = key;
            Name = name;
        }

        /// <summary>
        /// Key goes to slot 0 and Name to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Key);
            v[1] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Power comes last at slot 4, after State.
    /// </summary>
    public sealed class Pairing : WireRecord
    {
        public readonly string Admin;
        public readonly string Code;
        public readonly string Error;
        public readonly string State;
        public readonly string Power;

        /// <summary>
        /// All five parameters are strings, so only their order maps them to Admin, Code, Error,
        /// State and Power.
        /// </summary>
        public Pairing(string admin, string code, string error, string state, string power)
            : base(Descs.R_PAIRING)
        {
            Admin = admin;
            Code = code;
            Error = error;
            State = state;
            Power = power;
        }

        /// <summary>
        /// StatusReply carries a Pairing at slot 23.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Admin);
            v[1] = Slot.Of(Code);
            v[2] = Slot.Of(Error);
            v[3] = Slot.Of(State);
            v[4] = Slot.Of(Power);
        }
    }

    /// <summary>
    /// Two strings, Addr and Device. PeerListReply.Peers lists these records, while
    /// StatusReply.Peers is a plain string list.
    /// </summary>
    public sealed class Peer : WireRecord
    {
        public readonly string Addr;
        public readonly string Device;

        /// <summary>
        /// Both parameters are strings, so a swap compiles.
        /// </summary>
        public Peer(string addr, string device)
            : base(Descs.R_PEER)
        {
            Addr = addr;
            Device = device;
        }

        /// <summary>
        /// Addr goes to slot 0 and Device to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Addr);
            v[1] = Slot.Of(Device);
        }
    }

    /// <summary>
    /// Four slots: Kind, Name, then the byte arrays Who and Group. FilesReply nests one at slot 2.
    /// </summary>
    public sealed class Place : WireRecord
    {
        public readonly string Kind;
        public readonly string Name;
        public readonly byte[] Who;
        public readonly byte[] Group;

        /// <summary>
        /// who and group are both byte arrays at the end of the list, so a swap between them
        /// compiles.
        /// </summary>
        public Place(string kind, string name, byte[] who, byte[] group)
            : base(Descs.R_PLACE)
        {
            Kind = kind;
            Name = name;
            Who = who;
            Group = group;
        }

        /// <summary>
        /// Kind goes to slot 0 and Group, last, to slot 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Kind);
            v[1] = Slot.Of(Name);
            v[2] = Slot.Of(Who);
            v[3] = Slot.Of(Group);
        }
    }

    /// <summary>
    /// Six slots, nested as StatusReply.Progress at slot 26.
    /// </summary>
    public sealed class Progress : WireRecord
    {
        public readonly long BytesFetched;
        public readonly long BytesPending;
        public readonly long BytesWanted;
        public readonly long FilesPending;
        public readonly string LastError;
        public readonly long Rate;

        /// <summary>
        /// bytesFetched, bytesPending, bytesWanted, filesPending and rate are long, so only their
        /// position ties each one to a slot.
        /// </summary>
        public Progress(long bytesFetched, long bytesPending, long bytesWanted, long filesPending, string lastError, long rate)
            : base(Descs.R_PROGRESS)
        {
            BytesFetched = bytesFetched;
            BytesPending = bytesPending;
            BytesWanted = bytesWanted;
            FilesPending = filesPending;
            LastError = lastError;
            Rate = rate;
        }

        /// <summary>
        /// LastError, a string at slot 4, sits between the counts FilesPending and Rate because the
        /// order is alphabetical.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(BytesFetched);
            v[1] = Slot.Of(BytesPending);
            v[2] = Slot.Of(BytesWanted);
            v[3] = Slot.Of(FilesPending);
            v[4] = Slot.Of(LastError);
            v[5] = Slot.Of(Rate);
        }
    }

    /// <summary>
    /// Five slots. Endpoints nests Endpoint records.
    /// </summary>
    public sealed class ReachSeen : WireRecord
    {
        /// <summary>
        /// Device and Host are byte arrays at slots 0 and 2.
        /// </summary>
        public readonly byte[] Device;
        public readonly IReadOnlyList<Endpoint> Endpoints;
        public readonly byte[] Host;
        public readonly bool Session;
        public readonly bool ThisDevice;

        /// <summary>
        /// device and host share the type byte[], and session and thisDevice the type bool, so
        /// swaps within each pair compile.
        /// </summary>
        public ReachSeen(byte[] device, IReadOnlyList<Endpoint> endpoints, byte[] host, bool session, bool thisDevice)
            : base(Descs.R_REACH_SEEN)
        {
            Device = device;
            Endpoints = endpoints;
            Host = host;
            Session = session;
            ThisDevice = thisDevice;
        }

        /// <summary>
        /// ContactStatusReply carries two lists of this record, TheirReach and YourReach.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Device);
            v[1] = Slot.Of(Endpoints);
            v[2] = Slot.Of(Host);
            v[3] = Slot.Of(Session);
            v[4] = Slot.Of(ThisDevice);
        }
    }

    /// <summary>
    /// Three slots, and the element type of Message.Reactions.
    /// </summary>
    public sealed class Reaction : WireRecord
    {
        public readonly long Count;
        public readonly bool Mine;
        public readonly string Text;

        /// <summary>
        /// count is a plain long, mine a bool and text a string.
        /// </summary>
        public Reaction(long count, bool mine, string text)
            : base(Descs.R_REACTION)
        {
            Count = count;
            Mine = mine;
            Text = text;
        }

        /// <summary>
        /// Count at slot 0 is a plain long and has no absent state.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Count);
            v[1] = Slot.Of(Mine);
            v[2] = Slot.Of(Text);
        }
    }

    /// <summary>
    /// Twelve slots, used in the Recoveries lists of Guarded and GuardiansReply. Nullable bools
    /// keep a third state apart from false.
    /// </summary>
    public sealed class Recovery : WireRecord
    {
        public readonly string Caution;
        public readonly long? ConfirmFromMs;
        public readonly long Confirmed;
        public readonly bool? ConfirmedByMe;
        public readonly long Endorsed;
        public readonly bool? EndorsedByMe;
        public readonly string Fingerprint;
        public readonly byte[] Id;
        /// <summary>
        /// InEffect is a plain bool here, unlike GuardianChange.InEffect, which is nullable.
        /// </summary>
        public readonly bool InEffect;
        public readonly bool? KeepsKeys;
        public readonly bool Objected;
        public readonly bool? Pending;

        /// <summary>
        /// confirmedByMe, endorsedByMe, keepsKeys and pending are bool?, so a swap among them
        /// compiles.
        /// </summary>
        public Recovery(string caution, long? confirmFromMs, long confirmed, bool? confirmedByMe, long endorsed, bool? endorsedByMe, string fingerprint, byte[] id, bool inEffect, bool? keepsKeys, bool objected, bool? pending)
            : base(Descs.R_RECOVERY)
        {
            Caution = caution;
            ConfirmFromMs = confirmFromMs;
            Confirmed = confirmed;
            ConfirmedByMe = confirmedByMe;
            Endorsed = endorsed;
            EndorsedByMe = endorsedByMe;
            Fingerprint = fingerprint;
            Id = id;
            InEffect = inEffect;
            KeepsKeys = keepsKeys;
            Objected = objected;
            Pending = pending;
        }

        /// <summary>
        /// Alphabetical from Caution at 0 to Pending at 11. Confirmed and Endorsed are plain
        /// counts, while their ByMe partners are nullable flags.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Caution);
            v[1] = Slot.Of(ConfirmFromMs);
            v[2] = Slot.Of(Confirmed);
            v[3] = Slot.Of(ConfirmedByMe);
            v[4] = Slot.Of(Endorsed);
            v[5] = Slot.Of(EndorsedByMe);
            v[6] = Slot.Of(Fingerprint);
            v[7] = Slot.Of(Id);
            v[8] = Slot.Of(InEffect);
            v[9] = Slot.Of(KeepsKeys);
            v[10] = Slot.Of(Objected);
            v[11] = Slot.Of(Pending);
        }
    }

    /// <summary>
    /// Nested in StatusReply. Sparing is itself a record.
    /// </summary>
    public sealed class Redial : WireRecord
    {
        /// <summary>
        /// Alone and Helps are plain bools.
        /// </summary>
        public readonly bool Alone;
        public readonly bool Helps;
        public readonly Sparing Sparing;

        /// <summary>
        /// sparing is a nested record and may be null as given.
        /// </summary>
        public Redial(bool alone, bool helps, Sparing sparing)
            : base(Descs.R_REDIAL)
        {
            Alone = alone;
            Helps = helps;
            Sparing = sparing;
        }

        /// <summary>
        /// Alone goes to slot 0, Helps to 1 and Sparing to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Alone);
            v[1] = Slot.Of(Helps);
            v[2] = Slot.Of(Sparing);
        }
    }

    /// <summary>
    /// Three slots. GroupsReply carries a list of these in its field also named Rejoin.
    /// </summary>
    public sealed class Rejoin : WireRecord
    {
        public readonly byte[] Group;
        public readonly long Members;
        public readonly string Name;

        /// <summary>
        /// group is a byte array, members a long and name a string.
        /// </summary>
        public Rejoin(byte[] group, long members, string name)
            : base(Descs.R_REJOIN)
        {
            Group = group;
            Members = members;
            Name = name;
        }

        /// <summary>
        /// Group goes to slot 0, Members to 1 and Name to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Members);
            v[2] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Two parties, each given as a string A or B followed by its byte array AId or BId, in slots 0
    /// to 3.
    /// </summary>
    public sealed class RelayedFor : WireRecord
    {
        public readonly string A;
        public readonly byte[] AId;
        public readonly string B;
        public readonly byte[] BId;

        /// <summary>
        /// a and b are both strings, and aId and bId both byte arrays. Swapping the two parties
        /// compiles and changes which side each slot reports.
        /// </summary>
        public RelayedFor(string a, byte[] aId, string b, byte[] bId)
            : base(Descs.R_RELAYED_FOR)
        {
            A = a;
            AId = aId;
            B = b;
            BId = bId;
        }

        /// <summary>
        /// A goes to slot 0, AId to 1, B to 2 and BId to 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(A);
            v[1] = Slot.Of(AId);
            v[2] = Slot.Of(B);
            v[3] = Slot.Of(BId);
        }
    }

    /// <summary>
    /// Three strings, From, Name and To. GroupChange.Roles and KeptChange.Roles are lists of these.
    /// </summary>
    public sealed class RoleChange : WireRecord
    {
        public readonly string From;
        public readonly string Name;
        public readonly string To;

        /// <summary>
        /// All three parameters are strings, so any order compiles.
        /// </summary>
        public RoleChange(string from, string name, string to)
            : base(Descs.R_ROLE_CHANGE)
        {
            From = from;
            Name = name;
            To = to;
        }

        /// <summary>
        /// From goes to slot 0, Name to 1 and To to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(From);
            v[1] = Slot.Of(Name);
            v[2] = Slot.Of(To);
        }
    }

    /// <summary>
    /// Nine slots, alphabetical. Network nests a Network record at slot 4.
    /// </summary>
    public sealed class Router : WireRecord
    {
        public readonly string Error;
        public readonly bool Everywhere;
        public readonly string External;
        public readonly IReadOnlyList<string> Named;
        /// <summary>
        /// A field named like its record type Network, at slot 4.
        /// </summary>
        public readonly Network Network;
        public readonly bool On;
        public readonly string Protocol;
        /// <summary>
        /// SecondsLeft is the only nullable value in this record.
        /// </summary>
        public readonly long? SecondsLeft;
        public readonly bool ThisDevice;

        /// <summary>
        /// error, external and protocol are strings, and everywhere, on and thisDevice bools. Swaps
        /// within each group compile.
        /// </summary>
        public Router(string error, bool everywhere, string external, IReadOnlyList<string> named, Network network, bool on, string protocol, long? secondsLeft, bool thisDevice)
            : base(Descs.R_ROUTER)
        {
            Error = error;
            Everywhere = everywhere;
            External = external;
            Named = named;
            Network = network;
            On = on;
            Protocol = protocol;
            SecondsLeft = secondsLeft;
            ThisDevice = thisDevice;
        }

        /// <summary>
        /// StatusReply.Router at slot 30 and ContactStatusReply.Router at slot 17 both hold this
        /// record.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Error);
            v[1] = Slot.Of(Everywhere);
            v[2] = Slot.Of(External);
            v[3] = Slot.Of(Named);
            v[4] = Slot.Of(Network);
            v[5] = Slot.Of(On);
            v[6] = Slot.Of(Protocol);
            v[7] = Slot.Of(SecondsLeft);
            v[8] = Slot.Of(ThisDevice);
        }
    }

    /// <summary>
    /// Three slots. KeepWorkReply.SetAside is a list of these.
    /// </summary>
    public sealed class SetAside : WireRecord
    {
        public readonly byte[] Entry;
        public readonly byte[] Space;
        /// <summary>
        /// TimeMs is nullable, in milliseconds by its suffix.
        /// </summary>
        public readonly long? TimeMs;

        /// <summary>
        /// entry and space are both byte arrays, so a swap between them compiles.
        /// </summary>
        public SetAside(byte[] entry, byte[] space, long? timeMs)
            : base(Descs.R_SET_ASIDE)
        {
            Entry = entry;
            Space = space;
            TimeMs = timeMs;
        }

        /// <summary>
        /// Entry goes to slot 0, Space to 1 and TimeMs to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Entry);
            v[1] = Slot.Of(Space);
            v[2] = Slot.Of(TimeMs);
        }
    }

    /// <summary>
    /// Five slots. Entries, SetAside and Valid are plain counts, always written.
    /// </summary>
    public sealed class Space : WireRecord
    {
        public readonly long Entries;
        /// <summary>
        /// Id is a byte array at slot 1.
        /// </summary>
        public readonly byte[] Id;
        public readonly string Kind;
        public readonly long SetAside;
        public readonly long Valid;

        /// <summary>
        /// entries, setAside and valid are plain longs at positions 0, 3 and 4.
        /// </summary>
        public Space(long entries, byte[] id, string kind, long setAside, long valid)
            : base(Descs.R_SPACE)
        {
            Entries = entries;
            Id = id;
            Kind = kind;
            SetAside = setAside;
            Valid = valid;
        }

        /// <summary>
        /// StatusReply.Spaces holds a list of this record. It is unrelated to the byte-array fields
        /// named Space elsewhere.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Entries);
            v[1] = Slot.Of(Id);
            v[2] = Slot.Of(Kind);
            v[3] = Slot.Of(SetAside);
            v[4] = Slot.Of(Valid);
        }
    }

    /// <summary>
    /// Eight slots, alphabetical. HistoryDays is the only nullable value.
    /// </summary>
    public sealed class SpaceUsage : WireRecord
    {
        public readonly bool Full;
        public readonly long HistoryBytes;
        public readonly long? HistoryDays;
        public readonly long LiveBytes;
        public readonly long LogBytes;
        public readonly string Name;
        public readonly string Retention;
        /// <summary>
        /// Space is a byte array here, not the Space record.
        /// </summary>
        public readonly byte[] Space;

        /// <summary>
        /// historyBytes, liveBytes and logBytes are long, and name and retention strings, so swaps
        /// within each group compile.
        /// </summary>
        public SpaceUsage(bool full, long historyBytes, long? historyDays, long liveBytes, long logBytes, string name, string retention, byte[] space)
            : base(Descs.R_SPACE_USAGE)
        {
            Full = full;
            HistoryBytes = historyBytes;
            HistoryDays = historyDays;
            LiveBytes = liveBytes;
            LogBytes = logBytes;
            Name = name;
            Retention = retention;
            Space = space;
        }

        /// <summary>
        /// SpaceUsageReply.Spaces is a list of these. Unlike StatusReply.Spaces, it holds
        /// SpaceUsage, not Space.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Full);
            v[1] = Slot.Of(HistoryBytes);
            v[2] = Slot.Of(HistoryDays);
            v[3] = Slot.Of(LiveBytes);
            v[4] = Slot.Of(LogBytes);
            v[5] = Slot.Of(Name);
            v[6] = Slot.Of(Retention);
            v[7] = Slot.Of(Space);
        }
    }

    /// <summary>
    /// Two plain numbers, nested in Redial.
    /// </summary>
    public sealed class Sparing : WireRecord
    {
        public readonly long NextS;
        public readonly long WaitS;

        /// <summary>
        /// nextS and waitS are both long, so swapping them compiles.
        /// </summary>
        public Sparing(long nextS, long waitS)
            : base(Descs.R_SPARING)
        {
            NextS = nextS;
            WaitS = waitS;
        }

        /// <summary>
        /// NextS goes to slot 0 and WaitS to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(NextS);
            v[1] = Slot.Of(WaitS);
        }
    }

    /// <summary>
    /// Three slots: At as a plain long, Ok as a nullable bool, Text as a string.
    /// ContactStatusReply's LastLook, NearbyTries and Sessions lists hold these.
    /// </summary>
    public sealed class Step : WireRecord
    {
        public readonly long At;
        public readonly bool? Ok;
        public readonly string Text;

        /// <summary>
        /// at is a plain long here, while most At values in this file are long?.
        /// </summary>
        public Step(long at, bool? ok, string text)
            : base(Descs.R_STEP)
        {
            At = at;
            Ok = ok;
            Text = text;
        }

        /// <summary>
        /// At goes to slot 0, Ok to 1 and Text to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(At);
            v[1] = Slot.Of(Ok);
            v[2] = Slot.Of(Text);
        }
    }

    /// <summary>
    /// Two string slots, Id and Space. Other records hold Id and Space as byte arrays, but both are
    /// strings here.
    /// </summary>
    public sealed class Succession : WireRecord
    {
        public readonly string Id;
        public readonly string Space;

        /// <summary>
        /// Both parameters are strings, so a swap compiles.
        /// </summary>
        public Succession(string id, string space)
            : base(Descs.R_SUCCESSION)
        {
            Id = id;
            Space = space;
        }

        /// <summary>
        /// Id goes to slot 0 and Space to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Id);
            v[1] = Slot.Of(Space);
        }
    }

    /// <summary>
    /// Six slots. RetryInS and Since are plain longs, so the record cannot carry an absent value
    /// for them.
    /// </summary>
    public sealed class Unreadable : WireRecord
    {
        public readonly string Reason;
        public readonly long RetryInS;
        public readonly string Says;
        public readonly long Since;
        public readonly bool Theirs;
        /// <summary>
        /// Version is a string field here. Inside Unreadable, the simple name Version in an
        /// expression reads this field.
        /// </summary>
        public readonly string Version;

        /// <summary>
        /// retryInS and since are both plain longs at positions 1 and 3.
        /// </summary>
        public Unreadable(string reason, long retryInS, string says, long since, bool theirs, string version)
            : base(Descs.R_UNREADABLE)
        {
            Reason = reason;
            RetryInS = retryInS;
            Says = says;
            Since = since;
            Theirs = theirs;
            Version = version;
        }

        /// <summary>
        /// Device.Unreadable and ContactsDevice.Unreadable nest this record.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Reason);
            v[1] = Slot.Of(RetryInS);
            v[2] = Slot.Of(Says);
            v[3] = Slot.Of(Since);
            v[4] = Slot.Of(Theirs);
            v[5] = Slot.Of(Version);
        }
    }

    /// <summary>
    /// Inside Records this nested type hides System.Version, which the using System directive would
    /// otherwise bring in. Code in this file that needs the framework type must write
    /// System.Version in full.
    /// </summary>
    public sealed class Version : WireRecord
    {
        /// <summary>
        /// Current and Here are nullable flags, and Size, Time and Version_ nullable numbers.
        /// </summary>
        public readonly bool? Current;
        public readonly string Device;
        public readonly bool? Here;
        public readonly long? Size;
        public readonly long? Time;
        /// <summary>
        /// Named with an underscore because a member may not share its class's name. It is
        /// nullable, unlike the long Version in RestoreReply.
        /// </summary>
        public readonly long? Version_;
        /// <summary>
        /// By is a string at slot 6.
        /// </summary>
        public readonly string By;

        /// <summary>
        /// The version parameter needs no underscore. Only the field carries one, because a member
        /// cannot share the class name.
        /// </summary>
        public Version(bool? current, string device, bool? here, long? size, long? time, long? version, string by)
            : base(Descs.R_VERSION)
        {
            Current = current;
            Device = device;
            Here = here;
            Size = size;
            Time = time;
            Version_ = version;
            By = by;
        }

        /// <summary>
        /// Conflict.Versions and HistoryReply.Versions both hold lists of this record.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Current);
            v[1] = Slot.Of(Device);
            v[2] = Slot.Of(Here);
            v[3] = Slot.Of(Size);
            v[4] = Slot.Of(Time);
            v[5] = Slot.Of(Version_);
            // By comes after Version_ at slot 6, out of alphabetical order.
            v[6] = Slot.Of(By);
        }
    }

    /// <summary>
    /// Seven slots, and the element type of Call.Voices.
    /// </summary>
    public sealed class Voice : WireRecord
    {
        /// <summary>
        /// Contact is a plain bool here, though Contact is also a record type in Records. Within
        /// Voice, the field wins in expressions.
        /// </summary>
        public readonly bool Contact;
        public readonly byte[] Identity;
        public readonly string Name;
        public readonly string Picture;
        /// <summary>
        /// The underscore avoids a member named like its enclosing class Voice, which C# rejects.
        /// </summary>
        public readonly byte[] Voice_;
        public readonly bool You;
        public readonly bool Camera;

        /// <summary>
        /// identity and voice are both byte arrays, and contact, you and camera bools, so swaps
        /// within each group compile.
        /// </summary>
        public Voice(bool contact, byte[] identity, string name, string picture, byte[] voice, bool you, bool camera)
            : base(Descs.R_VOICE)
        {
            Contact = contact;
            Identity = identity;
            Name = name;
            Picture = picture;
            Voice_ = voice;
            You = you;
            Camera = camera;
        }

        /// <summary>
        /// Contact goes to slot 0 and Voice_ to slot 4.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Contact);
            v[1] = Slot.Of(Identity);
            v[2] = Slot.Of(Name);
            v[3] = Slot.Of(Picture);
            v[4] = Slot.Of(Voice_);
            v[5] = Slot.Of(You);
            // Camera comes after You at slot 6, out of alphabetical order.
            v[6] = Slot.Of(Camera);
        }
    }

    /// <summary>
    /// Two slots: the API number, then the version string.
    /// </summary>
    public sealed class HelloReply : WireRecord
    {
        /// <summary>
        /// Api is a plain long, so it always carries a number.
        /// </summary>
        public readonly long Api;
        /// <summary>
        /// Version here is a string. Inside HelloReply, an expression that says Version reads this
        /// field. The record type is still reachable where a type name is expected.
        /// </summary>
        public readonly string Version;

        /// <summary>
        /// api is a plain long and version a string, so the two cannot be swapped without a compile
        /// error.
        /// </summary>
        public HelloReply(long api, string version)
            : base(Descs.Q_HELLO_REPLY)
        {
            Api = api;
            Version = version;
        }

        /// <summary>
        /// Api goes to slot 0 and Version to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Api);
            v[1] = Slot.Of(Version);
        }
    }

    /// <summary>
    /// The largest record here, with 37 fields in slots 0 through 36. Several fields share their
    /// type's name: Bluetooth, Conditions, Copies, Network, Progress, Router and Redial. C# accepts
    /// this, and inside the class each simple name means the field in expressions and the type
    /// where a type is expected.
    /// </summary>
    public sealed class StatusReply : WireRecord
    {
        public readonly Bluetooth Bluetooth;
        public readonly long CarryingCalls;
        public readonly Conditions Conditions;
        public readonly long Conflicts;
        public readonly Copies Copies;
        public readonly IReadOnlyList<Device> Devices;
        public readonly bool FilesReady;
        public readonly string Home;
        /// <summary>
        /// Hosts is a nullable count here, while HostReply, HostOffReply and RecoverySheetReply
        /// carry Hosts as a list of Host records.
        /// </summary>
        public readonly long? Hosts;
        /// <summary>
        /// Identity and IdentityId are both byte arrays in adjacent slots 9 and 10, so swapped
        /// arguments compile.
        /// </summary>
        public readonly byte[] Identity;
        public readonly byte[] IdentityId;
        public readonly Inspection Inspection;
        public readonly IReadOnlyList<string> LeftBehind;
        public readonly string Listen;
        /// <summary>
        /// Mount, MountUnavailable and Mounted are three separate strings in slots 14 to 16.
        /// Nothing here derives one from another.
        /// </summary>
        public readonly string Mount;
        public readonly string MountUnavailable;
        public readonly string Mounted;
        /// <summary>
        /// MovedFrom is nullable, so it can be left without a value.
        /// </summary>
        public readonly long? MovedFrom;
        public readonly string Name;
        public readonly Network Network;
        /// <summary>
        /// NotSaved and NotSavedUndone are plain counts in slots 20 and 21.
        /// </summary>
        public readonly long NotSaved;
        public readonly long NotSavedUndone;
        /// <summary>
        /// The field is named Old, not OldVersions, so unlike Bluetooth or Router its name differs
        /// from its type. It sorts under O at slot 22.
        /// </summary>
        public readonly OldVersions Old;
        public readonly Pairing Pairing;
        public readonly IReadOnlyList<string> Peers;
        public readonly bool PendingChanges;
        public readonly Progress Progress;
        public readonly bool ReadMarkers;
        public readonly bool Removed;
        public readonly string Retention;
        public readonly Router Router;
        public readonly IReadOnlyList<Space> Spaces;
        public readonly long UptimeS;
        /// <summary>
        /// More and Next give StatusReply the same paging pair as the list replies, but here they
        /// sit before Redial and AlwaysOn rather than at the end.
        /// </summary>
        public readonly bool More;
        public readonly long? Next;
        public readonly Redial Redial;
        public readonly IReadOnlyList<string> AlwaysOn;

        /// <summary>
        /// Thirty-seven positional parameters. The strings home, listen, mount, mountUnavailable,
        /// mounted, name and retention are easy to misorder, and the compiler cannot notice.
        /// </summary>
        public StatusReply(Bluetooth bluetooth, long carryingCalls, Conditions conditions, long conflicts, Copies copies, IReadOnlyList<Device> devices, bool filesReady, string home, long? hosts, byte[] identity, byte[] identityId, Inspection inspection, IReadOnlyList<string> leftBehind, string listen, string mount, string mountUnavailable, string mounted, long? movedFrom, string name, Network network, long notSaved, long notSavedUndone, OldVersions old, Pairing pairing, IReadOnlyList<string> peers, bool pendingChanges, Progress progress, bool readMarkers, bool removed, string retention, Router router, IReadOnlyList<Space> spaces, long uptimeS, bool more, long? next, Redial redial, IReadOnlyList<string> alwaysOn)
            : base(Descs.Q_STATUS_REPLY)
        {
            Bluetooth = bluetooth;
            CarryingCalls = carryingCalls;
            Conditions = conditions;
            Conflicts = conflicts;
            Copies = copies;
            Devices = devices;
            FilesReady = filesReady;
            Home = home;
            Hosts = hosts;
            Identity = identity;
            IdentityId = identityId;
            Inspection = inspection;
            LeftBehind = leftBehind;
            Listen = listen;
            Mount = mount;
            MountUnavailable = mountUnavailable;
            Mounted = mounted;
            MovedFrom = movedFrom;
            Name = name;
            Network = network;
            NotSaved = notSaved;
            NotSavedUndone = notSavedUndone;
            Old = old;
            Pairing = pairing;
            Peers = peers;
            PendingChanges = pendingChanges;
            Progress = progress;
            ReadMarkers = readMarkers;
            Removed = removed;
            Retention = retention;
            Router = router;
            Spaces = spaces;
            UptimeS = uptimeS;
            More = more;
            Next = next;
            Redial = redial;
            AlwaysOn = alwaysOn;
        }

        /// <summary>
        /// The array needs at least 37 slots. With 36 the final write to v[36] throws after
        /// everything else is written.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            // The nested records here reach Slot.Of as objects at slots 0, 2, 4, 11, 19, 22, 23,
            // 26, 30 and 35. Lists of records sit at slots 5 and 31.
            v[0] = Slot.Of(Bluetooth);
            v[1] = Slot.Of(CarryingCalls);
            v[2] = Slot.Of(Conditions);
            v[3] = Slot.Of(Conflicts);
            v[4] = Slot.Of(Copies);
            v[5] = Slot.Of(Devices);
            v[6] = Slot.Of(FilesReady);
            v[7] = Slot.Of(Home);
            v[8] = Slot.Of(Hosts);
            v[9] = Slot.Of(Identity);
            v[10] = Slot.Of(IdentityId);
            v[11] = Slot.Of(Inspection);
            v[12] = Slot.Of(LeftBehind);
            v[13] = Slot.Of(Listen);
            v[14] = Slot.Of(Mount);
            v[15] = Slot.Of(MountUnavailable);
            v[16] = Slot.Of(Mounted);
            v[17] = Slot.Of(MovedFrom);
            v[18] = Slot.Of(Name);
            v[19] = Slot.Of(Network);
            v[20] = Slot.Of(NotSaved);
            v[21] = Slot.Of(NotSavedUndone);
            v[22] = Slot.Of(Old);
            v[23] = Slot.Of(Pairing);
            v[24] = Slot.Of(Peers);
            v[25] = Slot.Of(PendingChanges);
            v[26] = Slot.Of(Progress);
            v[27] = Slot.Of(ReadMarkers);
            v[28] = Slot.Of(Removed);
            v[29] = Slot.Of(Retention);
            v[30] = Slot.Of(Router);
            v[31] = Slot.Of(Spaces);
            v[32] = Slot.Of(UptimeS);
            // The order stops being alphabetical here. More, Next, Redial and AlwaysOn follow
            // UptimeS at slots 33 to 36. Sorting these lines would move them and shift every slot
            // in between.
            v[33] = Slot.Of(More);
            v[34] = Slot.Of(Next);
            v[35] = Slot.Of(Redial);
            v[36] = Slot.Of(AlwaysOn);
        }
    }

    /// <summary>
    /// Mirrors Conditions field for field and slot for slot. It differs only in the descriptor
    /// passed to the base. A field added to one is not added to the other automatically.
    /// </summary>
    public sealed class ConditionsReply : WireRecord
    {
        public readonly bool Helps;
        public readonly bool Metered;
        public readonly bool? PluggedIn;

        /// <summary>
        /// helps and metered are plain bools and pluggedIn is bool?.
        /// </summary>
        public ConditionsReply(bool helps, bool metered, bool? pluggedIn)
            : base(Descs.Q_CONDITIONS_REPLY)
        {
            Helps = helps;
            Metered = metered;
            PluggedIn = pluggedIn;
        }

        /// <summary>
        /// Helps goes to slot 0, Metered to 1 and PluggedIn to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Helps);
            v[1] = Slot.Of(Metered);
            v[2] = Slot.Of(PluggedIn);
        }
    }

    /// <summary>
    /// One slot holding the plain long Checking. WakeReply has the same shape under its own
    /// descriptor.
    /// </summary>
    public sealed class NetworkChangedReply : WireRecord
    {
        public readonly long Checking;

        /// <summary>
        /// checking is a plain long, so it cannot be absent.
        /// </summary>
        public NetworkChangedReply(long checking)
            : base(Descs.Q_NETWORK_CHANGED_REPLY)
        {
            Checking = checking;
        }

        /// <summary>
        /// Checking goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Checking);
        }
    }

    /// <summary>
    /// Two slots: Ask, a list of longs, and Words, a list of strings. Ask is the only list of
    /// numbers among these records.
    /// </summary>
    public sealed class SetupBeginReply : WireRecord
    {
        public readonly IReadOnlyList<long> Ask;
        public readonly IReadOnlyList<string> Words;

        /// <summary>
        /// ask and words are lists of different element types, so a swap does not compile.
        /// </summary>
        public SetupBeginReply(IReadOnlyList<long> ask, IReadOnlyList<string> words)
            : base(Descs.Q_SETUP_BEGIN_REPLY)
        {
            Ask = ask;
            Words = words;
        }

        /// <summary>
        /// Ask goes to slot 0 and Words to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Ask);
            v[1] = Slot.Of(Words);
        }
    }

    /// <summary>
    /// Two strings, Device then Name.
    /// </summary>
    public sealed class SetupFinishReply : WireRecord
    {
        public readonly string Device;
        public readonly string Name;

        /// <summary>
        /// Both parameters are strings, so a swap compiles.
        /// </summary>
        public SetupFinishReply(string device, string name)
            : base(Descs.Q_SETUP_FINISH_REPLY)
        {
            Device = device;
            Name = name;
        }

        /// <summary>
        /// Device goes to slot 0 and Name to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Device);
            v[1] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Two slots, the Name string and the Set flag.
    /// </summary>
    public sealed class MeReply : WireRecord
    {
        public readonly string Name;
        public readonly bool Set;

        /// <summary>
        /// set is only a contextual keyword, so the @ here is accepted but not required.
        /// </summary>
        public MeReply(string name, bool @set)
            : base(Descs.Q_ME_REPLY)
        {
            Name = name;
            Set = @set;
        }

        /// <summary>
        /// Name goes to slot 0 and Set to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
            v[1] = Slot.Of(Set);
        }
    }

    /// <summary>
    /// Paged reply of Device records: Devices at slot 0, then More and Next.
    /// </summary>
    public sealed class DevicesReply : WireRecord
    {
        public readonly IReadOnlyList<Device> Devices;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// more and next are independent. Nothing here requires next to be null when more is false,
        /// or set when it is true.
        /// </summary>
        public DevicesReply(IReadOnlyList<Device> devices, bool more, long? next)
            : base(Descs.Q_DEVICES_REPLY)
        {
            Devices = devices;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Devices goes to slot 0, More to 1 and Next to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Devices);
            v[1] = Slot.Of(More);
            v[2] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Key, a byte array, and Name, a string, in slots 0 and 1.
    /// </summary>
    public sealed class DeviceRenameReply : WireRecord
    {
        public readonly byte[] Key;
        public readonly string Name;

        /// <summary>
        /// key and name differ in type, so a swap does not compile.
        /// </summary>
        public DeviceRenameReply(byte[] key, string name)
            : base(Descs.Q_DEVICE_RENAME_REPLY)
        {
            Key = key;
            Name = name;
        }

        /// <summary>
        /// Key goes to slot 0 and Name to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Key);
            v[1] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// A plain count, Dropped, at slot 0 and a Name string at slot 1.
    /// </summary>
    public sealed class RemoveDeviceReply : WireRecord
    {
        public readonly long Dropped;
        public readonly string Name;

        /// <summary>
        /// dropped is a long and name a string.
        /// </summary>
        public RemoveDeviceReply(long dropped, string name)
            : base(Descs.Q_REMOVE_DEVICE_REPLY)
        {
            Dropped = dropped;
            Name = name;
        }

        /// <summary>
        /// Dropped goes to slot 0 and Name to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Dropped);
            v[1] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Addrs, a string list, at slot 0 and Code at slot 1.
    /// </summary>
    public sealed class PairShowReply : WireRecord
    {
        public readonly IReadOnlyList<string> Addrs;
        public readonly string Code;

        /// <summary>
        /// addrs is a list and code a string, so a swap does not compile.
        /// </summary>
        public PairShowReply(IReadOnlyList<string> addrs, string code)
            : base(Descs.Q_PAIR_SHOW_REPLY)
        {
            Addrs = addrs;
            Code = code;
        }

        /// <summary>
        /// Addrs goes to slot 0 and Code to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Addrs);
            v[1] = Slot.Of(Code);
        }
    }

    /// <summary>
    /// Like Pairing, but with Files inserted at slot 3. State and Power therefore sit one slot
    /// later here, at 4 and 5, against 3 and 4 in Pairing. Code reading one by index cannot reuse
    /// the other's positions.
    /// </summary>
    public sealed class PairStatusReply : WireRecord
    {
        public readonly string Admin;
        public readonly string Code;
        public readonly string Error;
        /// <summary>
        /// Files is a nullable flag, so null, false and true stay distinct at slot 3.
        /// </summary>
        public readonly bool? Files;
        public readonly string State;
        public readonly string Power;

        /// <summary>
        /// admin, code, error, state and power are strings, so only their position maps each one to
        /// a slot.
        /// </summary>
        public PairStatusReply(string admin, string code, string error, bool? files, string state, string power)
            : base(Descs.Q_PAIR_STATUS_REPLY)
        {
            Admin = admin;
            Code = code;
            Error = error;
            Files = files;
            State = state;
            Power = power;
        }

        /// <summary>
        /// Six writes. Slot 3 holds Files, which separates the strings Error and State.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Admin);
            v[1] = Slot.Of(Code);
            v[2] = Slot.Of(Error);
            v[3] = Slot.Of(Files);
            v[4] = Slot.Of(State);
            v[5] = Slot.Of(Power);
        }
    }

    /// <summary>
    /// A single Name string in slot 0.
    /// </summary>
    public sealed class PairTypeReply : WireRecord
    {
        public readonly string Name;

        /// <summary>
        /// name is stored as given.
        /// </summary>
        public PairTypeReply(string name)
            : base(Descs.Q_PAIR_TYPE_REPLY)
        {
            Name = name;
        }

        /// <summary>
        /// Name goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Paged reply: More and Next close the record at slots 1 and 2.
    /// </summary>
    public sealed class ContactsReply : WireRecord
    {
        public readonly IReadOnlyList<Contact> Contacts;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// next is long?, so the paging cursor can be left absent.
        /// </summary>
        public ContactsReply(IReadOnlyList<Contact> contacts, bool more, long? next)
            : base(Descs.Q_CONTACTS_REPLY)
        {
            Contacts = contacts;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Contacts goes to slot 0, More to 1 and Next to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Contacts);
            v[1] = Slot.Of(More);
            v[2] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Named follows Suggested at slot 6, not in alphabetical place.
    /// </summary>
    public sealed class ContactReply : WireRecord
    {
        public readonly string Category;
        public readonly string Name;
        /// <summary>
        /// Own is a nullable bool here, while Contact.Own and Conversation.Own are plain bools.
        /// </summary>
        public readonly bool? Own;
        public readonly string Picture;
        /// <summary>
        /// Reach is a list of GroupShown records, not a GroupReach.
        /// </summary>
        public readonly IReadOnlyList<GroupShown> Reach;
        public readonly string Suggested;
        public readonly string Named;

        /// <summary>
        /// category, name, picture, suggested and named are all strings, so the compiler cannot
        /// catch a swap among them.
        /// </summary>
        public ContactReply(string category, string name, bool? own, string picture, IReadOnlyList<GroupShown> reach, string suggested, string named)
            : base(Descs.Q_CONTACT_REPLY)
        {
            Category = category;
            Name = name;
            Own = own;
            Picture = picture;
            Reach = reach;
            Suggested = suggested;
            Named = named;
        }

        /// <summary>
        /// Seven writes, v[0] through v[6].
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Category);
            v[1] = Slot.Of(Name);
            v[2] = Slot.Of(Own);
            v[3] = Slot.Of(Picture);
            v[4] = Slot.Of(Reach);
            v[5] = Slot.Of(Suggested);
            v[6] = Slot.Of(Named);
        }
    }

    /// <summary>
    /// Twenty-five fields in slots 0 through 24. Three lists of Step and two of ReachSeen nest
    /// records. Router is the full Router record.
    /// </summary>
    public sealed class ContactStatusReply : WireRecord
    {
        public readonly IReadOnlyList<ContactsDevice> Devices;
        public readonly bool DirectSessions;
        public readonly byte[] Identity;
        /// <summary>
        /// InUseForS, LookedSAgo and LookingSince are nullable numbers.
        /// </summary>
        public readonly long? InUseForS;
        public readonly bool Introductions;
        public readonly IReadOnlyList<Step> LastLook;
        /// <summary>
        /// LookEveryS and LooksWithoutSession are plain longs that always carry a value.
        /// </summary>
        public readonly long LookEveryS;
        public readonly string LookedFor;
        public readonly long? LookedSAgo;
        public readonly bool Looking;
        public readonly long? LookingSince;
        public readonly long LooksWithoutSession;
        public readonly string Name;
        public readonly Nearby Nearby;
        public readonly IReadOnlyList<Step> NearbyTries;
        public readonly bool Own;
        public readonly bool Refused;
        public readonly Router Router;
        public readonly IReadOnlyList<Step> Sessions;
        public readonly string Suggested;
        public readonly IReadOnlyList<ReachSeen> TheirReach;
        public readonly bool Trusted;
        public readonly IReadOnlyList<ReachSeen> YourReach;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// Twenty-five positional parameters in slot order, ending with more and next.
        /// </summary>
        public ContactStatusReply(IReadOnlyList<ContactsDevice> devices, bool directSessions, byte[] identity, long? inUseForS, bool introductions, IReadOnlyList<Step> lastLook, long lookEveryS, string lookedFor, long? lookedSAgo, bool looking, long? lookingSince, long looksWithoutSession, string name, Nearby nearby, IReadOnlyList<Step> nearbyTries, bool own, bool refused, Router router, IReadOnlyList<Step> sessions, string suggested, IReadOnlyList<ReachSeen> theirReach, bool trusted, IReadOnlyList<ReachSeen> yourReach, bool more, long? next)
            : base(Descs.Q_CONTACT_STATUS_REPLY)
        {
            Devices = devices;
            DirectSessions = directSessions;
            Identity = identity;
            InUseForS = inUseForS;
            Introductions = introductions;
            LastLook = lastLook;
            LookEveryS = lookEveryS;
            LookedFor = lookedFor;
            LookedSAgo = lookedSAgo;
            Looking = looking;
            LookingSince = lookingSince;
            LooksWithoutSession = looksWithoutSession;
            Name = name;
            Nearby = nearby;
            NearbyTries = nearbyTries;
            Own = own;
            Refused = refused;
            Router = router;
            Sessions = sessions;
            Suggested = suggested;
            TheirReach = theirReach;
            Trusted = trusted;
            YourReach = yourReach;
            More = more;
            Next = next;
        }

        internal override void WireValues(Slot[] v)
        {
            // Devices at slot 0 is a list of ContactsDevice records, each of which nests its own
            // Unreadable and KnownPath records.
            v[0] = Slot.Of(Devices);
            v[1] = Slot.Of(DirectSessions);
            v[2] = Slot.Of(Identity);
            v[3] = Slot.Of(InUseForS);
            v[4] = Slot.Of(Introductions);
            v[5] = Slot.Of(LastLook);
            v[6] = Slot.Of(LookEveryS);
            v[7] = Slot.Of(LookedFor);
            v[8] = Slot.Of(LookedSAgo);
            v[9] = Slot.Of(Looking);
            v[10] = Slot.Of(LookingSince);
            v[11] = Slot.Of(LooksWithoutSession);
            v[12] = Slot.Of(Name);
            v[13] = Slot.Of(Nearby);
            v[14] = Slot.Of(NearbyTries);
            v[15] = Slot.Of(Own);
            v[16] = Slot.Of(Refused);
            v[17] = Slot.Of(Router);
            v[18] = Slot.Of(Sessions);
            v[19] = Slot.Of(Suggested);
            v[20] = Slot.Of(TheirReach);
            v[21] = Slot.Of(Trusted);
            v[22] = Slot.Of(YourReach);
            // More and Next close the record at slots 23 and 24, after the alphabetical run that
            // ends with YourReach.
            v[23] = Slot.Of(More);
            v[24] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Paged list of Conversation records, with More and Next at slots 1 and 2.
    /// </summary>
    public sealed class ConversationsReply : WireRecord
    {
        public readonly IReadOnlyList<Conversation> Conversations;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// conversations, more and next differ in type, so a swap does not compile.
        /// </summary>
        public ConversationsReply(IReadOnlyList<Conversation> conversations, bool more, long? next)
            : base(Descs.Q_CONVERSATIONS_REPLY)
        {
            Conversations = conversations;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Conversations goes to slot 0, More to 1 and Next to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Conversations);
            v[1] = Slot.Of(More);
            v[2] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Next is a byte array here, while the other paged replies carry a long? Next. Code that walks
    /// pages across reply types cannot assume a single cursor type.
    /// </summary>
    public sealed class MessagesReply : WireRecord
    {
        /// <summary>
        /// Group is a byte array at slot 0.
        /// </summary>
        public readonly byte[] Group;
        public readonly IReadOnlyList<Message> Messages;
        public readonly string Name;
        public readonly bool More;
        public readonly byte[] Next;

        /// <summary>
        /// group and next are both byte arrays, at positions 0 and 4, so passing them swapped
        /// compiles.
        /// </summary>
        public MessagesReply(byte[] group, IReadOnlyList<Message> messages, string name, bool more, byte[] next)
            : base(Descs.Q_MESSAGES_REPLY)
        {
            Group = group;
            Messages = messages;
            Name = name;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Group goes to slot 0, Messages to 1, Name to 2, More to 3 and Next to 4.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Messages);
            v[2] = Slot.Of(Name);
            v[3] = Slot.Of(More);
            v[4] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// One nullable flag, Reachable, at slot 0.
    /// </summary>
    public sealed class SayReply : WireRecord
    {
        public readonly bool? Reachable;

        /// <summary>
        /// reachable is bool?, so null is accepted.
        /// </summary>
        public SayReply(bool? reachable)
            : base(Descs.Q_SAY_REPLY)
        {
            Reachable = reachable;
        }

        /// <summary>
        /// Reachable goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Reachable);
        }
    }

    /// <summary>
    /// Path and a plain Size. SaveReply has the same two fields under its own descriptor.
    /// </summary>
    public sealed class SaveAttachmentReply : WireRecord
    {
        public readonly string Path;
        public readonly long Size;

        /// <summary>
        /// path is a string and size a long.
        /// </summary>
        public SaveAttachmentReply(string path, long size)
            : base(Descs.Q_SAVE_ATTACHMENT_REPLY)
        {
            Path = path;
            Size = size;
        }

        /// <summary>
        /// Path goes to slot 0 and Size to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
            v[1] = Slot.Of(Size);
        }
    }

    /// <summary>
    /// Two flags and a Why string in slots 0 to 2.
    /// </summary>
    public sealed class MarkReadReply : WireRecord
    {
        public readonly bool Kept;
        public readonly bool Marked;
        public readonly string Why;

        /// <summary>
        /// kept and marked are both bools, so a swap compiles.
        /// </summary>
        public MarkReadReply(bool kept, bool marked, string why)
            : base(Descs.Q_MARK_READ_REPLY)
        {
            Kept = kept;
            Marked = marked;
            Why = why;
        }

        /// <summary>
        /// Kept goes to slot 0, Marked to 1 and Why to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Kept);
            v[1] = Slot.Of(Marked);
            v[2] = Slot.Of(Why);
        }
    }

    /// <summary>
    /// One flag, On, at slot 0.
    /// </summary>
    public sealed class ReadMarkersReply : WireRecord
    {
        public readonly bool On;

        /// <summary>
        /// on is a plain bool.
        /// </summary>
        public ReadMarkersReply(bool on)
            : base(Descs.Q_READ_MARKERS_REPLY)
        {
            On = on;
        }

        /// <summary>
        /// On goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(On);
        }
    }

    /// <summary>
    /// One Code string at slot 0.
    /// </summary>
    public sealed class InviteReply : WireRecord
    {
        public readonly string Code;

        /// <summary>
        /// code is stored as given.
        /// </summary>
        public InviteReply(string code)
            : base(Descs.Q_INVITE_REPLY)
        {
            Code = code;
        }

        /// <summary>
        /// Code goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Code);
        }
    }

    /// <summary>
    /// Three slots. Again is nullable.
    /// </summary>
    public sealed class AcceptReply : WireRecord
    {
        public readonly string Name;
        /// <summary>
        /// RecoveryOf is a byte array and may be null as given.
        /// </summary>
        public readonly byte[] RecoveryOf;
        public readonly bool? Again;

        /// <summary>
        /// name, recoveryOf and again differ in type, so a swap does not compile.
        /// </summary>
        public AcceptReply(string name, byte[] recoveryOf, bool? again)
            : base(Descs.Q_ACCEPT_REPLY)
        {
            Name = name;
            RecoveryOf = recoveryOf;
            Again = again;
        }

        /// <summary>
        /// IntroductionAcceptReply shares Name and RecoveryOf at slots 0 and 1 but has no Again
        /// slot.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
            v[1] = Slot.Of(RecoveryOf);
            v[2] = Slot.Of(Again);
        }
    }

    /// <summary>
    /// Paged list of Invitation records, with More and Next at slots 1 and 2.
    /// </summary>
    public sealed class InvitationsReply : WireRecord
    {
        public readonly IReadOnlyList<Invitation> Invitations;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// next is long?, so the paging cursor can be left absent.
        /// </summary>
        public InvitationsReply(IReadOnlyList<Invitation> invitations, bool more, long? next)
            : base(Descs.Q_INVITATIONS_REPLY)
        {
            Invitations = invitations;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Invitations goes to slot 0, More to 1 and Next to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Invitations);
            v[1] = Slot.Of(More);
            v[2] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Paged list of Introduction records, with More and Next at slots 1 and 2.
    /// </summary>
    public sealed class IntroductionsReply : WireRecord
    {
        public readonly IReadOnlyList<Introduction> Introductions;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// next is long?, so the paging cursor can be left absent.
        /// </summary>
        public IntroductionsReply(IReadOnlyList<Introduction> introductions, bool more, long? next)
            : base(Descs.Q_INTRODUCTIONS_REPLY)
        {
            Introductions = introductions;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Introductions goes to slot 0, More to 1 and Next to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Introductions);
            v[1] = Slot.Of(More);
            v[2] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Name and RecoveryOf, the same first two slots as AcceptReply.
    /// </summary>
    public sealed class IntroductionAcceptReply : WireRecord
    {
        public readonly string Name;
        public readonly byte[] RecoveryOf;

        /// <summary>
        /// name is a string and recoveryOf a byte array.
        /// </summary>
        public IntroductionAcceptReply(string name, byte[] recoveryOf)
            : base(Descs.Q_INTRODUCTION_ACCEPT_REPLY)
        {
            Name = name;
            RecoveryOf = recoveryOf;
        }

        /// <summary>
        /// Name goes to slot 0 and RecoveryOf to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
            v[1] = Slot.Of(RecoveryOf);
        }
    }

    /// <summary>
    /// Rejoin follows the More and Next pair at slot 4. So the paging fields are not the last two
    /// slots here, as they are in most paged replies.
    /// </summary>
    public sealed class GroupsReply : WireRecord
    {
        public readonly IReadOnlyList<Group> Groups;
        /// <summary>
        /// Offers is a list of Offer records at slot 1.
        /// </summary>
        public readonly IReadOnlyList<Offer> Offers;
        public readonly bool More;
        public readonly long? Next;
        /// <summary>
        /// Rejoin is a list despite its singular name, and shares its name with the Rejoin record
        /// type it holds.
        /// </summary>
        public readonly IReadOnlyList<Rejoin> Rejoin;

        /// <summary>
        /// groups, offers and rejoin are lists of different record types, so a swap among them does
        /// not compile.
        /// </summary>
        public GroupsReply(IReadOnlyList<Group> groups, IReadOnlyList<Offer> offers, bool more, long? next, IReadOnlyList<Rejoin> rejoin)
            : base(Descs.Q_GROUPS_REPLY)
        {
            Groups = groups;
            Offers = offers;
            More = more;
            Next = next;
            Rejoin = rejoin;
        }

        /// <summary>
        /// Groups goes to slot 0, Offers to 1, More to 2, Next to 3 and Rejoin to 4.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Groups);
            v[1] = Slot.Of(Offers);
            v[2] = Slot.Of(More);
            v[3] = Slot.Of(Next);
            v[4] = Slot.Of(Rejoin);
        }
    }

    /// <summary>
    /// A Group byte array and a Name. GroupRejoinReply has the same two fields.
    /// </summary>
    public sealed class GroupCreateReply : WireRecord
    {
        public readonly byte[] Group;
        public readonly string Name;

        /// <summary>
        /// group is a byte array and name a string.
        /// </summary>
        public GroupCreateReply(byte[] group, string name)
            : base(Descs.Q_GROUP_CREATE_REPLY)
        {
            Group = group;
            Name = name;
        }

        /// <summary>
        /// Group goes to slot 0 and Name to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Four slots. Shared and Waiting are nullable flags here, while GroupReach and ContactReach
    /// hold them as plain bools.
    /// </summary>
    public sealed class GroupJoinReply : WireRecord
    {
        public readonly byte[] Group;
        public readonly string Name;
        public readonly bool? Shared;
        public readonly bool? Waiting;

        /// <summary>
        /// shared and waiting are both bool?, so a swap compiles.
        /// </summary>
        public GroupJoinReply(byte[] group, string name, bool? shared, bool? waiting)
            : base(Descs.Q_GROUP_JOIN_REPLY)
        {
            Group = group;
            Name = name;
            Shared = shared;
            Waiting = waiting;
        }

        /// <summary>
        /// Group goes to slot 0, Name to 1, Shared to 2 and Waiting to 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Name);
            v[2] = Slot.Of(Shared);
            v[3] = Slot.Of(Waiting);
        }
    }

    /// <summary>
    /// One slot, Admins, a string list. GroupLeavingReply also starts with an Admins string list at
    /// slot 0.
    /// </summary>
    public sealed class GroupLeaveReply : WireRecord
    {
        public readonly IReadOnlyList<string> Admins;

        /// <summary>
        /// admins is stored as given.
        /// </summary>
        public GroupLeaveReply(IReadOnlyList<string> admins)
            : base(Descs.Q_GROUP_LEAVE_REPLY)
        {
            Admins = admins;
        }

        /// <summary>
        /// Admins goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Admins);
        }
    }

    /// <summary>
    /// Three nullable flags, Shared, Waiting and TakenOut, not sorted by name.
    /// </summary>
    public sealed class GroupReachReply : WireRecord
    {
        public readonly bool? Shared;
        public readonly bool? Waiting;
        public readonly bool? TakenOut;

        /// <summary>
        /// All three parameters are bool?, so only their order links each one to its slot.
        /// </summary>
        public GroupReachReply(bool? shared, bool? waiting, bool? takenOut)
            : base(Descs.Q_GROUP_REACH_REPLY)
        {
            Shared = shared;
            Waiting = waiting;
            TakenOut = takenOut;
        }

        /// <summary>
        /// Shared goes to slot 0, Waiting to 1 and TakenOut to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Shared);
            v[1] = Slot.Of(Waiting);
            v[2] = Slot.Of(TakenOut);
        }
    }

    /// <summary>
    /// Group and Was are byte arrays at slots 0 and 2, with LeftOut, a list of byte arrays, between
    /// them.
    /// </summary>
    public sealed class GroupRemoveReply : WireRecord
    {
        public readonly byte[] Group;
        public readonly IReadOnlyList<byte[]> LeftOut;
        public readonly byte[] Was;

        /// <summary>
        /// group and was are both byte arrays, so a swap between them compiles.
        /// </summary>
        public GroupRemoveReply(byte[] group, IReadOnlyList<byte[]> leftOut, byte[] was)
            : base(Descs.Q_GROUP_REMOVE_REPLY)
        {
            Group = group;
            LeftOut = leftOut;
            Was = was;
        }

        /// <summary>
        /// Group goes to slot 0, LeftOut to 1 and Was to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(LeftOut);
            v[2] = Slot.Of(Was);
        }
    }

    /// <summary>
    /// More and Next close the record at slots 3 and 4, after Name.
    /// </summary>
    public sealed class GroupMembersReply : WireRecord
    {
        public readonly byte[] Group;
        public readonly IReadOnlyList<Member> Members;
        public readonly string Name;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// group is a byte array and members a list of Member records.
        /// </summary>
        public GroupMembersReply(byte[] group, IReadOnlyList<Member> members, string name, bool more, long? next)
            : base(Descs.Q_GROUP_MEMBERS_REPLY)
        {
            Group = group;
            Members = members;
            Name = name;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Group goes to slot 0, Members to 1 and Name to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Members);
            v[2] = Slot.Of(Name);
            v[3] = Slot.Of(More);
            v[4] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// One nullable flag, Asked.
    /// </summary>
    public sealed class GroupConnectReply : WireRecord
    {
        public readonly bool? Asked;

        /// <summary>
        /// asked is bool?, so null is accepted.
        /// </summary>
        public GroupConnectReply(bool? asked)
            : base(Descs.Q_GROUP_CONNECT_REPLY)
        {
            Asked = asked;
        }

        /// <summary>
        /// Asked goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Asked);
        }
    }

    /// <summary>
    /// Two byte arrays, Group and Was.
    /// </summary>
    public sealed class GroupRoleReply : WireRecord
    {
        public readonly byte[] Group;
        public readonly byte[] Was;

        /// <summary>
        /// Both parameters are byte arrays, so swapped arguments compile.
        /// </summary>
        public GroupRoleReply(byte[] group, byte[] was)
            : base(Descs.Q_GROUP_ROLE_REPLY)
        {
            Group = group;
            Was = was;
        }

        /// <summary>
        /// Group goes to slot 0 and Was to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Was);
        }
    }

    /// <summary>
    /// One plain count, Posted.
    /// </summary>
    public sealed class GroupPostAgainReply : WireRecord
    {
        public readonly long Posted;

        /// <summary>
        /// posted is a plain long.
        /// </summary>
        public GroupPostAgainReply(long posted)
            : base(Descs.Q_GROUP_POST_AGAIN_REPLY)
        {
            Posted = posted;
        }

        /// <summary>
        /// Posted goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Posted);
        }
    }

    /// <summary>
    /// One plain count, Kept. MarkReadReply.Kept is a bool, not a count.
    /// </summary>
    public sealed class GroupConfirmMoveReply : WireRecord
    {
        public readonly long Kept;

        /// <summary>
        /// kept is a plain long.
        /// </summary>
        public GroupConfirmMoveReply(long kept)
            : base(Descs.Q_GROUP_CONFIRM_MOVE_REPLY)
        {
            Kept = kept;
        }

        /// <summary>
        /// Kept goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Kept);
        }
    }

    /// <summary>
    /// Five slots. RelayedFor nests records of the same name, and inside this class the simple name
    /// RelayedFor in an expression means the field.
    /// </summary>
    public sealed class GroupLeavingReply : WireRecord
    {
        public readonly IReadOnlyList<string> Admins;
        /// <summary>
        /// ChooseAdmin is a plain bool at slot 1.
        /// </summary>
        public readonly bool ChooseAdmin;
        public readonly byte[] Group;
        public readonly string Name;
        public readonly IReadOnlyList<RelayedFor> RelayedFor;

        /// <summary>
        /// admins is a string list and relayedFor a list of records, so a swap does not compile.
        /// </summary>
        public GroupLeavingReply(IReadOnlyList<string> admins, bool chooseAdmin, byte[] group, string name, IReadOnlyList<RelayedFor> relayedFor)
            : base(Descs.Q_GROUP_LEAVING_REPLY)
        {
            Admins = admins;
            ChooseAdmin = chooseAdmin;
            Group = group;
            Name = name;
            RelayedFor = relayedFor;
        }

        /// <summary>
        /// Admins goes to slot 0, ChooseAdmin to 1, Group to 2, Name to 3 and RelayedFor to 4.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Admins);
            v[1] = Slot.Of(ChooseAdmin);
            v[2] = Slot.Of(Group);
            v[3] = Slot.Of(Name);
            v[4] = Slot.Of(RelayedFor);
        }
    }

    /// <summary>
    /// Group byte array and Name, like GroupCreateReply.
    /// </summary>
    public sealed class GroupRejoinReply : WireRecord
    {
        public readonly byte[] Group;
        public readonly string Name;

        /// <summary>
        /// group is a byte array and name a string.
        /// </summary>
        public GroupRejoinReply(byte[] group, string name)
            : base(Descs.Q_GROUP_REJOIN_REPLY)
        {
            Group = group;
            Name = name;
        }

        /// <summary>
        /// Group goes to slot 0 and Name to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Carries both a Call and a CallEnded. Nothing here requires either to be set or forbids
    /// setting both.
    /// </summary>
    public sealed class CallReply : WireRecord
    {
        /// <summary>
        /// A field named like its type Call. Inside CallReply, Call in an expression means this
        /// field.
        /// </summary>
        public readonly Call Call;
        public readonly CallEnded Ended;

        /// <summary>
        /// call and ended differ in type, so a swap does not compile.
        /// </summary>
        public CallReply(Call call, CallEnded ended)
            : base(Descs.Q_CALL_REPLY)
        {
            Call = call;
            Ended = ended;
        }

        /// <summary>
        /// Slot 0 takes the whole Call, which has twenty slots of its own, and slot 1 takes the
        /// CallEnded.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Call);
            v[1] = Slot.Of(Ended);
        }
    }

    /// <summary>
    /// One plain count, Devices. Other records use the name Devices for lists of records or
    /// strings.
    /// </summary>
    public sealed class ClipCopyReply : WireRecord
    {
        public readonly long Devices;

        /// <summary>
        /// devices is a plain long.
        /// </summary>
        public ClipCopyReply(long devices)
            : base(Descs.Q_CLIP_COPY_REPLY)
        {
            Devices = devices;
        }

        /// <summary>
        /// Devices goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Devices);
        }
    }

    /// <summary>
    /// Four slots: From, the nullable Here flag, the nullable Seconds count, and Text.
    /// </summary>
    public sealed class ClipReply : WireRecord
    {
        public readonly string From;
        public readonly bool? Here;
        public readonly long? Seconds;
        public readonly string Text;

        /// <summary>
        /// from and text are both strings, so a swap compiles.
        /// </summary>
        public ClipReply(string from, bool? here, long? seconds, string text)
            : base(Descs.Q_CLIP_REPLY)
        {
            From = from;
            Here = here;
            Seconds = seconds;
            Text = text;
        }

        /// <summary>
        /// From goes to slot 0, Here to 1, Seconds to 2 and Text to 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(From);
            v[1] = Slot.Of(Here);
            v[2] = Slot.Of(Seconds);
            v[3] = Slot.Of(Text);
        }
    }

    /// <summary>
    /// Files, Path and Place come first, and More and Next close at slots 3 and 4.
    /// </summary>
    public sealed class FilesReply : WireRecord
    {
        public readonly IReadOnlyList<File> Files;
        public readonly string Path;
        /// <summary>
        /// A field named like its type Place, at slot 2.
        /// </summary>
        public readonly Place Place;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// files is a list of File records, and place a single Place.
        /// </summary>
        public FilesReply(IReadOnlyList<File> files, string path, Place place, bool more, long? next)
            : base(Descs.Q_FILES_REPLY)
        {
            Files = files;
            Path = path;
            Place = place;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Files goes to slot 0, Path to 1, Place to 2, More to 3 and Next to 4.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Files);
            v[1] = Slot.Of(Path);
            v[2] = Slot.Of(Place);
            v[3] = Slot.Of(More);
            v[4] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// One Path string. MoveReply, RemoveReply, CopyReply, PutReply, WriteReply and MountReply
    /// share this shape with their own descriptors.
    /// </summary>
    public sealed class MkdirReply : WireRecord
    {
        public readonly string Path;

        /// <summary>
        /// path is stored as given.
        /// </summary>
        public MkdirReply(string path)
            : base(Descs.Q_MKDIR_REPLY)
        {
            Path = path;
        }

        /// <summary>
        /// Path goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// One Path string at slot 0.
    /// </summary>
    public sealed class MoveReply : WireRecord
    {
        public readonly string Path;

        /// <summary>
        /// path is stored as given.
        /// </summary>
        public MoveReply(string path)
            : base(Descs.Q_MOVE_REPLY)
        {
            Path = path;
        }

        /// <summary>
        /// Path goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// One Path string at slot 0.
    /// </summary>
    public sealed class RemoveReply : WireRecord
    {
        public readonly string Path;

        /// <summary>
        /// path is stored as given.
        /// </summary>
        public RemoveReply(string path)
            : base(Descs.Q_REMOVE_REPLY)
        {
            Path = path;
        }

        /// <summary>
        /// Path goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// One Path string at slot 0.
    /// </summary>
    public sealed class CopyReply : WireRecord
    {
        public readonly string Path;

        /// <summary>
        /// path is stored as given.
        /// </summary>
        public CopyReply(string path)
            : base(Descs.Q_COPY_REPLY)
        {
            Path = path;
        }

        /// <summary>
        /// Path goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// One Path string at slot 0.
    /// </summary>
    public sealed class PutReply : WireRecord
    {
        public readonly string Path;

        /// <summary>
        /// path is stored as given.
        /// </summary>
        public PutReply(string path)
            : base(Descs.Q_PUT_REPLY)
        {
            Path = path;
        }

        /// <summary>
        /// Path goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// Path and a plain Size, like SaveAttachmentReply.
    /// </summary>
    public sealed class SaveReply : WireRecord
    {
        public readonly string Path;
        public readonly long Size;

        /// <summary>
        /// path is a string and size a long.
        /// </summary>
        public SaveReply(string path, long size)
            : base(Descs.Q_SAVE_REPLY)
        {
            Path = path;
            Size = size;
        }

        /// <summary>
        /// Path goes to slot 0 and Size to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
            v[1] = Slot.Of(Size);
        }
    }

    /// <summary>
    /// One Path string at slot 0.
    /// </summary>
    public sealed class WriteReply : WireRecord
    {
        public readonly string Path;

        /// <summary>
        /// path is stored as given.
        /// </summary>
        public WriteReply(string path)
            : base(Descs.Q_WRITE_REPLY)
        {
            Path = path;
        }

        /// <summary>
        /// Path goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// Message is a bool here, though Message is also a record type in Records. Inside ShareReply,
    /// the field wins in expressions.
    /// </summary>
    public sealed class ShareReply : WireRecord
    {
        public readonly bool Message;
        public readonly string Path;

        /// <summary>
        /// message is a bool and path a string.
        /// </summary>
        public ShareReply(bool message, string path)
            : base(Descs.Q_SHARE_REPLY)
        {
            Message = message;
            Path = path;
        }

        /// <summary>
        /// Message goes to slot 0 and Path to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Message);
            v[1] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// One Path string at slot 0.
    /// </summary>
    public sealed class MountReply : WireRecord
    {
        public readonly string Path;

        /// <summary>
        /// path is stored as given.
        /// </summary>
        public MountReply(string path)
            : base(Descs.Q_MOUNT_REPLY)
        {
            Path = path;
        }

        /// <summary>
        /// Path goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// One plain count, Entries. Space.Entries is also a long.
    /// </summary>
    public sealed class FlushReply : WireRecord
    {
        public readonly long Entries;

        /// <summary>
        /// entries is a plain long.
        /// </summary>
        public FlushReply(long entries)
            : base(Descs.Q_FLUSH_REPLY)
        {
            Entries = entries;
        }

        /// <summary>
        /// Entries goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Entries);
        }
    }

    /// <summary>
    /// Paged list of Conflict records, with More and Next at slots 1 and 2.
    /// </summary>
    public sealed class ConflictsReply : WireRecord
    {
        public readonly IReadOnlyList<Conflict> Conflicts;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// next is long?, so the paging cursor can be left absent.
        /// </summary>
        public ConflictsReply(IReadOnlyList<Conflict> conflicts, bool more, long? next)
            : base(Descs.Q_CONFLICTS_REPLY)
        {
            Conflicts = conflicts;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Conflicts goes to slot 0, More to 1 and Next to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Conflicts);
            v[1] = Slot.Of(More);
            v[2] = Slot.Of(Next);
        }
    }

    public sealed class HistoryReply : WireRecord
    {
        /// <summary>
        /// Path is a string at slot 0, ahead of the Versions list.
        /// </summary>
        public readonly string Path;
        /// <summary>
        /// Versions holds the nested Version record, the same type Conflict uses. It is not
        /// System.Version.
        /// </summary>
        public readonly IReadOnlyList<Version> Versions;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// versions names the nested Version record, so a caller outside Records qualifies it.
        /// </summary>
        public HistoryReply(string path, IReadOnlyList<Version> versions, bool more, long? next)
            : base(Descs.Q_HISTORY_REPLY)
        {
            Path = path;
            Versions = versions;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Path goes to slot 0, Versions to 1, More to 2 and Next to 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
            v[1] = Slot.Of(Versions);
            v[2] = Slot.Of(More);
            v[3] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Two slots, Path then the plain Version number.
    /// </summary>
    public sealed class RestoreReply : WireRecord
    {
        public readonly string Path;
        /// <summary>
        /// Here Version is a plain number. Inside RestoreReply, the simple name Version used in an
        /// expression means this field, not the nested record type.
        /// </summary>
        public readonly long Version;

        /// <summary>
        /// path is a string and version a long.
        /// </summary>
        public RestoreReply(string path, long version)
            : base(Descs.Q_RESTORE_REPLY)
        {
            Path = path;
            Version = version;
        }

        /// <summary>
        /// Path goes to slot 0 and Version to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Path);
            v[1] = Slot.Of(Version);
        }
    }

    /// <summary>
    /// An OnDemand flag and a Path. UnpinReply has the same fields and slots.
    /// </summary>
    public sealed class PinReply : WireRecord
    {
        public readonly bool OnDemand;
        public readonly string Path;

        /// <summary>
        /// onDemand is a bool and path a string.
        /// </summary>
        public PinReply(bool onDemand, string path)
            : base(Descs.Q_PIN_REPLY)
        {
            OnDemand = onDemand;
            Path = path;
        }

        /// <summary>
        /// OnDemand goes to slot 0 and Path to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(OnDemand);
            v[1] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// An OnDemand flag and a Path, as in PinReply.
    /// </summary>
    public sealed class UnpinReply : WireRecord
    {
        public readonly bool OnDemand;
        public readonly string Path;

        /// <summary>
        /// onDemand is a bool and path a string.
        /// </summary>
        public UnpinReply(bool onDemand, string path)
            : base(Descs.Q_UNPIN_REPLY)
        {
            OnDemand = onDemand;
            Path = path;
        }

        /// <summary>
        /// OnDemand goes to slot 0 and Path to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(OnDemand);
            v[1] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// One Retention string. StatusReply and SpaceUsage also carry a string named Retention.
    /// </summary>
    public sealed class RetentionReply : WireRecord
    {
        public readonly string Retention;

        /// <summary>
        /// retention is stored as given.
        /// </summary>
        public RetentionReply(string retention)
            : base(Descs.Q_RETENTION_REPLY)
        {
            Retention = retention;
        }

        /// <summary>
        /// Retention goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Retention);
        }
    }

    /// <summary>
    /// One Keep string. OldVersions.Keep is also a string.
    /// </summary>
    public sealed class KeepOldReply : WireRecord
    {
        public readonly string Keep;

        /// <summary>
        /// keep is stored as given.
        /// </summary>
        public KeepOldReply(string keep)
            : base(Descs.Q_KEEP_OLD_REPLY)
        {
            Keep = keep;
        }

        /// <summary>
        /// Keep goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Keep);
        }
    }

    /// <summary>
    /// Seven slots, alphabetical. Bytes and Objects are plain counts, Left is a nullable one, and
    /// Deleted and Unchecked are nullable flags.
    /// </summary>
    public sealed class FreeSpaceReply : WireRecord
    {
        public readonly long Bytes;
        public readonly bool? Deleted;
        public readonly long? Left;
        public readonly long Objects;
        /// <summary>
        /// A field named after its record type, OnlyHere, at slot 4.
        /// </summary>
        public readonly OnlyHere OnlyHere;
        public readonly bool? Unchecked;
        public readonly IReadOnlyList<string> Unsure;

        public FreeSpaceReply(long bytes, bool? deleted, long? left, long objects, OnlyHere onlyHere, bool? @unchecked, IReadOnlyList<string> unsure)
            : base(Descs.Q_FREE_SPACE_REPLY)
        {
            Bytes = bytes;
            Deleted = deleted;
            Left = left;
            Objects = objects;
            OnlyHere = onlyHere;
            Unchecked = @unchecked;
            Unsure = unsure;
        }

        /// <summary>
        /// Bytes goes to slot 0 and Unsure, last, to slot 6.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Bytes);
            v[1] = Slot.Of(Deleted);
            v[2] = Slot.Of(Left);
            v[3] = Slot.Of(Objects);
            v[4] = Slot.Of(OnlyHere);
            v[5] = Slot.Of(Unchecked);
            v[6] = Slot.Of(Unsure);
        }
    }

    /// <summary>
    /// More and Next follow Spaces at slots 1 and 2.
    /// </summary>
    public sealed class SpaceUsageReply : WireRecord
    {
        public readonly IReadOnlyList<SpaceUsage> Spaces;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// spaces is a list of SpaceUsage records.
        /// </summary>
        public SpaceUsageReply(IReadOnlyList<SpaceUsage> spaces, bool more, long? next)
            : base(Descs.Q_SPACE_USAGE_REPLY)
        {
            Spaces = spaces;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Spaces goes to slot 0, More to 1 and Next to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Spaces);
            v[1] = Slot.Of(More);
            v[2] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Three plain counts, Bytes, Left and Objects. Left is a plain long here, unlike
    /// FreeSpaceReply.Left.
    /// </summary>
    public sealed class HistoryEmptyReply : WireRecord
    {
        public readonly long Bytes;
        public readonly long Left;
        public readonly long Objects;

        /// <summary>
        /// All three parameters are long, so only their order maps each one to a slot.
        /// </summary>
        public HistoryEmptyReply(long bytes, long left, long objects)
            : base(Descs.Q_HISTORY_EMPTY_REPLY)
        {
            Bytes = bytes;
            Left = left;
            Objects = objects;
        }

        /// <summary>
        /// Bytes goes to slot 0, Left to 1 and Objects to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Bytes);
            v[1] = Slot.Of(Left);
            v[2] = Slot.Of(Objects);
        }
    }

    /// <summary>
    /// Twelve slots, alphabetical throughout.
    /// </summary>
    public sealed class GuardiansReply : WireRecord
    {
        public readonly IReadOnlyList<string> Asked;
        public readonly IReadOnlyList<GuardianChange> Changes;
        public readonly IReadOnlyList<string> CopyFull;
        /// <summary>
        /// Data and Frozen are plain bools at slots 3 and 6.
        /// </summary>
        public readonly bool Data;
        public readonly long Delay;
        public readonly string DelayText;
        public readonly bool Frozen;
        public readonly long Guardians;
        public readonly IReadOnlyList<string> Names;
        public readonly IReadOnlyList<string> Ready;
        public readonly IReadOnlyList<Recovery> Recoveries;
        public readonly long Threshold;

        /// <summary>
        /// asked, copyFull, names and ready are all string lists, so a swap among them compiles.
        /// </summary>
        public GuardiansReply(IReadOnlyList<string> asked, IReadOnlyList<GuardianChange> changes, IReadOnlyList<string> copyFull, bool data, long delay, string delayText, bool frozen, long guardians, IReadOnlyList<string> names, IReadOnlyList<string> ready, IReadOnlyList<Recovery> recoveries, long threshold)
            : base(Descs.Q_GUARDIANS_REPLY)
        {
            Asked = asked;
            Changes = changes;
            CopyFull = copyFull;
            Data = data;
            Delay = delay;
            DelayText = delayText;
            Frozen = frozen;
            Guardians = guardians;
            Names = names;
            Ready = ready;
            Recoveries = recoveries;
            Threshold = threshold;
        }

        /// <summary>
        /// Asked goes to slot 0 and Threshold to slot 11.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Asked);
            v[1] = Slot.Of(Changes);
            v[2] = Slot.Of(CopyFull);
            v[3] = Slot.Of(Data);
            v[4] = Slot.Of(Delay);
            v[5] = Slot.Of(DelayText);
            v[6] = Slot.Of(Frozen);
            v[7] = Slot.Of(Guardians);
            v[8] = Slot.Of(Names);
            v[9] = Slot.Of(Ready);
            v[10] = Slot.Of(Recoveries);
            v[11] = Slot.Of(Threshold);
        }
    }

    /// <summary>
    /// Five slots: Delay, DelayText, the Names list, the Pending flag and Threshold.
    /// </summary>
    public sealed class GuardiansSetReply : WireRecord
    {
        public readonly long Delay;
        public readonly string DelayText;
        public readonly IReadOnlyList<string> Names;
        public readonly bool Pending;
        public readonly long Threshold;

        /// <summary>
        /// delay and threshold are both long, at positions 0 and 4.
        /// </summary>
        public GuardiansSetReply(long delay, string delayText, IReadOnlyList<string> names, bool pending, long threshold)
            : base(Descs.Q_GUARDIANS_SET_REPLY)
        {
            Delay = delay;
            DelayText = delayText;
            Names = names;
            Pending = pending;
            Threshold = threshold;
        }

        /// <summary>
        /// Delay goes to slot 0 and Threshold to slot 4.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Delay);
            v[1] = Slot.Of(DelayText);
            v[2] = Slot.Of(Names);
            v[3] = Slot.Of(Pending);
            v[4] = Slot.Of(Threshold);
        }
    }

    /// <summary>
    /// One Name string at slot 0.
    /// </summary>
    public sealed class GuardiansAskReply : WireRecord
    {
        public readonly string Name;

        /// <summary>
        /// name is stored as given.
        /// </summary>
        public GuardiansAskReply(string name)
            : base(Descs.Q_GUARDIANS_ASK_REPLY)
        {
            Name = name;
        }

        /// <summary>
        /// Name goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Six slots: four lists, the NowMs number and the NoLongerNeeded list.
    /// GuardingConfirmChangeReply, GuardingNeverReply, GuardingEndorseReply and
    /// GuardingConfirmReply repeat this layout exactly and differ only in descriptor.
    /// </summary>
    public sealed class GuardingReply : WireRecord
    {
        public readonly IReadOnlyList<string> Accepted;
        public readonly IReadOnlyList<string> Asked;
        public readonly IReadOnlyList<Guarded> Guarding;
        public readonly IReadOnlyList<string> NamedInChange;
        public readonly long NowMs;
        /// <summary>
        /// A field named like its record type, NoLongerNeeded, at slot 5.
        /// </summary>
        public readonly IReadOnlyList<NoLongerNeeded> NoLongerNeeded;

        /// <summary>
        /// accepted, asked and namedInChange are all string lists, at positions 0, 1 and 3, so a
        /// swap among them compiles.
        /// </summary>
        public GuardingReply(IReadOnlyList<string> accepted, IReadOnlyList<string> asked, IReadOnlyList<Guarded> guarding, IReadOnlyList<string> namedInChange, long nowMs, IReadOnlyList<NoLongerNeeded> noLongerNeeded)
            : base(Descs.Q_GUARDING_REPLY)
        {
            Accepted = accepted;
            Asked = asked;
            Guarding = guarding;
            NamedInChange = namedInChange;
            NowMs = nowMs;
            NoLongerNeeded = noLongerNeeded;
        }

        /// <summary>
        /// Accepted goes to slot 0 and NoLongerNeeded to slot 5.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Accepted);
            v[1] = Slot.Of(Asked);
            v[2] = Slot.Of(Guarding);
            v[3] = Slot.Of(NamedInChange);
            v[4] = Slot.Of(NowMs);
            v[5] = Slot.Of(NoLongerNeeded);
        }
    }

    /// <summary>
    /// Code and Name, both strings. RecoverInviteReply likewise pairs Code with a second string,
    /// Fingerprint.
    /// </summary>
    public sealed class GuardingInviteReply : WireRecord
    {
        public readonly string Code;
        public readonly string Name;

        /// <summary>
        /// Both parameters are strings, so a swap compiles.
        /// </summary>
        public GuardingInviteReply(string code, string name)
            : base(Descs.Q_GUARDING_INVITE_REPLY)
        {
            Code = code;
            Name = name;
        }

        /// <summary>
        /// Code goes to slot 0 and Name to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Code);
            v[1] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Three slots: the Already flag, Name and the Persona byte array.
    /// </summary>
    public sealed class GuardingAcceptReply : WireRecord
    {
        public readonly bool Already;
        public readonly string Name;
        public readonly byte[] Persona;

        /// <summary>
        /// already is a bool, name a string and persona a byte array.
        /// </summary>
        public GuardingAcceptReply(bool already, string name, byte[] persona)
            : base(Descs.Q_GUARDING_ACCEPT_REPLY)
        {
            Already = already;
            Name = name;
            Persona = persona;
        }

        /// <summary>
        /// Already goes to slot 0, Name to 1 and Persona to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Already);
            v[1] = Slot.Of(Name);
            v[2] = Slot.Of(Persona);
        }
    }

    /// <summary>
    /// Same fields and slots as GuardingReply, built with its own descriptor.
    /// </summary>
    public sealed class GuardingConfirmChangeReply : WireRecord
    {
        public readonly IReadOnlyList<string> Accepted;
        public readonly IReadOnlyList<string> Asked;
        public readonly IReadOnlyList<Guarded> Guarding;
        public readonly IReadOnlyList<string> NamedInChange;
        public readonly long NowMs;
        public readonly IReadOnlyList<NoLongerNeeded> NoLongerNeeded;

        /// <summary>
        /// The parameter list matches GuardingReply's one for one.
        /// </summary>
        public GuardingConfirmChangeReply(IReadOnlyList<string> accepted, IReadOnlyList<string> asked, IReadOnlyList<Guarded> guarding, IReadOnlyList<string> namedInChange, long nowMs, IReadOnlyList<NoLongerNeeded> noLongerNeeded)
            : base(Descs.Q_GUARDING_CONFIRM_CHANGE_REPLY)
        {
            Accepted = accepted;
            Asked = asked;
            Guarding = guarding;
            NamedInChange = namedInChange;
            NowMs = nowMs;
            NoLongerNeeded = noLongerNeeded;
        }

        /// <summary>
        /// Accepted goes to slot 0 and NoLongerNeeded to slot 5.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Accepted);
            v[1] = Slot.Of(Asked);
            v[2] = Slot.Of(Guarding);
            v[3] = Slot.Of(NamedInChange);
            v[4] = Slot.Of(NowMs);
            v[5] = Slot.Of(NoLongerNeeded);
        }
    }

    /// <summary>
    /// Same fields and slots as GuardingReply, built with its own descriptor.
    /// </summary>
    public sealed class GuardingNeverReply : WireRecord
    {
        public readonly IReadOnlyList<string> Accepted;
        public readonly IReadOnlyList<string> Asked;
        public readonly IReadOnlyList<Guarded> Guarding;
        public readonly IReadOnlyList<string> NamedInChange;
        public readonly long NowMs;
        public readonly IReadOnlyList<NoLongerNeeded> NoLongerNeeded;

        /// <summary>
        /// The parameter list matches GuardingReply's one for one.
        /// </summary>
        public GuardingNeverReply(IReadOnlyList<string> accepted, IReadOnlyList<string> asked, IReadOnlyList<Guarded> guarding, IReadOnlyList<string> namedInChange, long nowMs, IReadOnlyList<NoLongerNeeded> noLongerNeeded)
            : base(Descs.Q_GUARDING_NEVER_REPLY)
        {
            Accepted = accepted;
            Asked = asked;
            Guarding = guarding;
            NamedInChange = namedInChange;
            NowMs = nowMs;
            NoLongerNeeded = noLongerNeeded;
        }

        /// <summary>
        /// Accepted goes to slot 0 and NoLongerNeeded to slot 5.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Accepted);
            v[1] = Slot.Of(Asked);
            v[2] = Slot.Of(Guarding);
            v[3] = Slot.Of(NamedInChange);
            v[4] = Slot.Of(NowMs);
            v[5] = Slot.Of(NoLongerNeeded);
        }
    }

    /// <summary>
    /// Caution and Name, both strings, so their arguments can be swapped without a compile error.
    /// </summary>
    public sealed class GuardingCautionReply : WireRecord
    {
        public readonly string Caution;
        public readonly string Name;

        /// <summary>
        /// Both parameters are strings.
        /// </summary>
        public GuardingCautionReply(string caution, string name)
            : base(Descs.Q_GUARDING_CAUTION_REPLY)
        {
            Caution = caution;
            Name = name;
        }

        /// <summary>
        /// Caution goes to slot 0 and Name to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Caution);
            v[1] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// Same fields and slots as GuardingReply, built with its own descriptor.
    /// </summary>
    public sealed class GuardingEndorseReply : WireRecord
    {
        public readonly IReadOnlyList<string> Accepted;
        public readonly IReadOnlyList<string> Asked;
        public readonly IReadOnlyList<Guarded> Guarding;
        public readonly IReadOnlyList<string> NamedInChange;
        public readonly long NowMs;
        public readonly IReadOnlyList<NoLongerNeeded> NoLongerNeeded;

        /// <summary>
        /// The parameter list matches GuardingReply's one for one.
        /// </summary>
        public GuardingEndorseReply(IReadOnlyList<string> accepted, IReadOnlyList<string> asked, IReadOnlyList<Guarded> guarding, IReadOnlyList<string> namedInChange, long nowMs, IReadOnlyList<NoLongerNeeded> noLongerNeeded)
            : base(Descs.Q_GUARDING_ENDORSE_REPLY)
        {
            Accepted = accepted;
            Asked = asked;
            Guarding = guarding;
            NamedInChange = namedInChange;
            NowMs = nowMs;
            NoLongerNeeded = noLongerNeeded;
        }

        /// <summary>
        /// Accepted goes to slot 0 and NoLongerNeeded to slot 5.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Accepted);
            v[1] = Slot.Of(Asked);
            v[2] = Slot.Of(Guarding);
            v[3] = Slot.Of(NamedInChange);
            v[4] = Slot.Of(NowMs);
            v[5] = Slot.Of(NoLongerNeeded);
        }
    }

    /// <summary>
    /// Same fields and slots as GuardingReply, built with its own descriptor.
    /// </summary>
    public sealed class GuardingConfirmReply : WireRecord
    {
        public readonly IReadOnlyList<string> Accepted;
        public readonly IReadOnlyList<string> Asked;
        public readonly IReadOnlyList<Guarded> Guarding;
        public readonly IReadOnlyList<string> NamedInChange;
        public readonly long NowMs;
        public readonly IReadOnlyList<NoLongerNeeded> NoLongerNeeded;

        /// <summary>
        /// The parameter list matches GuardingReply's one for one.
        /// </summary>
        public GuardingConfirmReply(IReadOnlyList<string> accepted, IReadOnlyList<string> asked, IReadOnlyList<Guarded> guarding, IReadOnlyList<string> namedInChange, long nowMs, IReadOnlyList<NoLongerNeeded> noLongerNeeded)
            : base(Descs.Q_GUARDING_CONFIRM_REPLY)
        {
            Accepted = accepted;
            Asked = asked;
            Guarding = guarding;
            NamedInChange = namedInChange;
            NowMs = nowMs;
            NoLongerNeeded = noLongerNeeded;
        }

        /// <summary>
        /// Accepted goes to slot 0 and NoLongerNeeded to slot 5.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Accepted);
            v[1] = Slot.Of(Asked);
            v[2] = Slot.Of(Guarding);
            v[3] = Slot.Of(NamedInChange);
            v[4] = Slot.Of(NowMs);
            v[5] = Slot.Of(NoLongerNeeded);
        }
    }

    /// <summary>
    /// Nineteen fields in slots 0 through 18. Most counts are nullable here, while UnderWay is a
    /// plain bool.
    /// </summary>
    public sealed class RecoverReply : WireRecord
    {
        public readonly bool? Asked;
        public readonly long? Confirmed;
        public readonly long? Endorsed;
        public readonly string Fingerprint;
        public readonly long? Guardians;
        public readonly long? Held;
        public readonly bool? Helper;
        public readonly byte[] Identity;
        public readonly bool? InEffect;
        public readonly long? LostAt;
        public readonly IReadOnlyList<LostDevice> LostDevices;
        /// <summary>
        /// PairAgain is a list that shares its name with the PairAgain record type it holds.
        /// </summary>
        public readonly IReadOnlyList<PairAgain> PairAgain;
        public readonly long? Proposed;
        public readonly long? Threshold;
        public readonly bool UnderWay;
        public readonly bool? Finished;
        /// <summary>
        /// Words is a string at slot 16.
        /// </summary>
        public readonly string Words;
        /// <summary>
        /// KeptChanges nests KeptChange records at slot 17.
        /// </summary>
        public readonly IReadOnlyList<KeptChange> KeptChanges;
        public readonly IReadOnlyList<string> NotHeard;

        /// <summary>
        /// confirmed, endorsed, guardians, held, lostAt, proposed and threshold are all long?, so a
        /// swap among them compiles.
        /// </summary>
        public RecoverReply(bool? asked, long? confirmed, long? endorsed, string fingerprint, long? guardians, long? held, bool? helper, byte[] identity, bool? inEffect, long? lostAt, IReadOnlyList<LostDevice> lostDevices, IReadOnlyList<PairAgain> pairAgain, long? proposed, long? threshold, bool underWay, bool? finished, string words, IReadOnlyList<KeptChange> keptChanges, IReadOnlyList<string> notHeard)
            : base(Descs.Q_RECOVER_REPLY)
        {
            Asked = asked;
            Confirmed = confirmed;
            Endorsed = endorsed;
            Fingerprint = fingerprint;
            Guardians = guardians;
            Held = held;
            Helper = helper;
            Identity = identity;
            InEffect = inEffect;
            LostAt = lostAt;
            LostDevices = lostDevices;
            PairAgain = pairAgain;
            Proposed = proposed;
            Threshold = threshold;
            UnderWay = underWay;
            Finished = finished;
            Words = words;
            KeptChanges = keptChanges;
            NotHeard = notHeard;
        }

        /// <summary>
        /// Asked goes to slot 0 and NotHeard, last, to slot 18.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Asked);
            v[1] = Slot.Of(Confirmed);
            v[2] = Slot.Of(Endorsed);
            v[3] = Slot.Of(Fingerprint);
            v[4] = Slot.Of(Guardians);
            v[5] = Slot.Of(Held);
            v[6] = Slot.Of(Helper);
            v[7] = Slot.Of(Identity);
            v[8] = Slot.Of(InEffect);
            v[9] = Slot.Of(LostAt);
            v[10] = Slot.Of(LostDevices);
            v[11] = Slot.Of(PairAgain);
            v[12] = Slot.Of(Proposed);
            v[13] = Slot.Of(Threshold);
            v[14] = Slot.Of(UnderWay);
            // Alphabetical through UnderWay at slot 14. Finished, Words, KeptChanges and NotHeard
            // follow at 15 to 18.
            v[15] = Slot.Of(Finished);
            v[16] = Slot.Of(Words);
            v[17] = Slot.Of(KeptChanges);
            v[18] = Slot.Of(NotHeard);
        }
    }

    /// <summary>
    /// A Fingerprint string and an Identity byte array.
    /// </summary>
    public sealed class RecoverStartReply : WireRecord
    {
        public readonly string Fingerprint;
        public readonly byte[] Identity;

        /// <summary>
        /// fingerprint is a string and identity a byte array.
        /// </summary>
        public RecoverStartReply(string fingerprint, byte[] identity)
            : base(Descs.Q_RECOVER_START_REPLY)
        {
            Fingerprint = fingerprint;
            Identity = identity;
        }

        /// <summary>
        /// Fingerprint goes to slot 0 and Identity to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Fingerprint);
            v[1] = Slot.Of(Identity);
        }
    }

    /// <summary>
    /// Code and Fingerprint, both strings.
    /// </summary>
    public sealed class RecoverInviteReply : WireRecord
    {
        public readonly string Code;
        public readonly string Fingerprint;

        /// <summary>
        /// Both parameters are strings, so a swap compiles.
        /// </summary>
        public RecoverInviteReply(string code, string fingerprint)
            : base(Descs.Q_RECOVER_INVITE_REPLY)
        {
            Code = code;
            Fingerprint = fingerprint;
        }

        /// <summary>
        /// Code goes to slot 0 and Fingerprint to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Code);
            v[1] = Slot.Of(Fingerprint);
        }
    }

    /// <summary>
    /// One slot, a LostDevices list.
    /// </summary>
    public sealed class RecoverLostAtReply : WireRecord
    {
        public readonly IReadOnlyList<LostDevice> LostDevices;

        /// <summary>
        /// lostDevices is stored as given.
        /// </summary>
        public RecoverLostAtReply(IReadOnlyList<LostDevice> lostDevices)
            : base(Descs.Q_RECOVER_LOST_AT_REPLY)
        {
            LostDevices = lostDevices;
        }

        /// <summary>
        /// LostDevices goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(LostDevices);
        }
    }

    /// <summary>
    /// One Fingerprint string.
    /// </summary>
    public sealed class RecoverCancelReply : WireRecord
    {
        public readonly string Fingerprint;

        /// <summary>
        /// fingerprint is stored as given.
        /// </summary>
        public RecoverCancelReply(string fingerprint)
            : base(Descs.Q_RECOVER_CANCEL_REPLY)
        {
            Fingerprint = fingerprint;
        }

        /// <summary>
        /// Fingerprint goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Fingerprint);
        }
    }

    /// <summary>
    /// Five slots. NotHeard follows Words at slot 4, out of alphabetical order.
    /// </summary>
    public sealed class RecoverFinishReply : WireRecord
    {
        public readonly bool Account;
        public readonly IReadOnlyList<LostDevice> LostDevices;
        public readonly IReadOnlyList<PairAgain> PairAgain;
        public readonly string Words;
        public readonly IReadOnlyList<string> NotHeard;

        /// <summary>
        /// account is a bool, and notHeard a string list distinct in type from lostDevices and
        /// pairAgain.
        /// </summary>
        public RecoverFinishReply(bool account, IReadOnlyList<LostDevice> lostDevices, IReadOnlyList<PairAgain> pairAgain, string words, IReadOnlyList<string> notHeard)
            : base(Descs.Q_RECOVER_FINISH_REPLY)
        {
            Account = account;
            LostDevices = lostDevices;
            PairAgain = pairAgain;
            Words = words;
            NotHeard = notHeard;
        }

        /// <summary>
        /// Account goes to slot 0 and LostDevices to 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Account);
            v[1] = Slot.Of(LostDevices);
            v[2] = Slot.Of(PairAgain);
            v[3] = Slot.Of(Words);
            // NotHeard sits at slot 4 after Words. Sorting would swap these last two slots.
            v[4] = Slot.Of(NotHeard);
        }
    }

    /// <summary>
    /// A Kept count and a SetAside list. The list field shares the name of the SetAside record type
    /// it holds.
    /// </summary>
    public sealed class KeepWorkReply : WireRecord
    {
        public readonly long Kept;
        public readonly IReadOnlyList<SetAside> SetAside;

        /// <summary>
        /// kept is a plain long.
        /// </summary>
        public KeepWorkReply(long kept, IReadOnlyList<SetAside> setAside)
            : base(Descs.Q_KEEP_WORK_REPLY)
        {
            Kept = kept;
            SetAside = setAside;
        }

        /// <summary>
        /// Kept goes to slot 0 and SetAside to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Kept);
            v[1] = Slot.Of(SetAside);
        }
    }

    /// <summary>
    /// One slot, a list of Host records.
    /// </summary>
    public sealed class RecoverySheetReply : WireRecord
    {
        public readonly IReadOnlyList<Host> Hosts;

        /// <summary>
        /// hosts is stored as given.
        /// </summary>
        public RecoverySheetReply(IReadOnlyList<Host> hosts)
            : base(Descs.Q_RECOVERY_SHEET_REPLY)
        {
            Hosts = hosts;
        }

        /// <summary>
        /// Hosts goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Hosts);
        }
    }

    /// <summary>
    /// At is a string here, while GroupChange, KeptChange and CallEnded hold At as long?.
    /// </summary>
    public sealed class RestoreFromHostReply : WireRecord
    {
        public readonly string At;

        /// <summary>
        /// at is stored as given.
        /// </summary>
        public RestoreFromHostReply(string at)
            : base(Descs.Q_RESTORE_FROM_HOST_REPLY)
        {
            At = at;
        }

        /// <summary>
        /// At goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(At);
        }
    }

    /// <summary>
    /// A Group byte array and a KeptChanges list.
    /// </summary>
    public sealed class RecoverUndoReply : WireRecord
    {
        public readonly byte[] Group;
        public readonly IReadOnlyList<KeptChange> KeptChanges;

        /// <summary>
        /// group is a byte array and keptChanges a list.
        /// </summary>
        public RecoverUndoReply(byte[] group, IReadOnlyList<KeptChange> keptChanges)
            : base(Descs.Q_RECOVER_UNDO_REPLY)
        {
            Group = group;
            KeptChanges = keptChanges;
        }

        /// <summary>
        /// Group goes to slot 0 and KeptChanges to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Group);
            v[1] = Slot.Of(KeptChanges);
        }
    }

    /// <summary>
    /// One slot, a list of KeptChange records.
    /// </summary>
    public sealed class RecoverKeptSeenReply : WireRecord
    {
        public readonly IReadOnlyList<KeptChange> KeptChanges;

        /// <summary>
        /// keptChanges is stored as given.
        /// </summary>
        public RecoverKeptSeenReply(IReadOnlyList<KeptChange> keptChanges)
            : base(Descs.Q_RECOVER_KEPT_SEEN_REPLY)
        {
            KeptChanges = keptChanges;
        }

        /// <summary>
        /// KeptChanges goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(KeptChanges);
        }
    }

    /// <summary>
    /// Two string lists, NotHeard then Stopped.
    /// </summary>
    public sealed class RecoverStopWaitingReply : WireRecord
    {
        public readonly IReadOnlyList<string> NotHeard;
        public readonly IReadOnlyList<string> Stopped;

        /// <summary>
        /// Both parameters are string lists, so a swap compiles.
        /// </summary>
        public RecoverStopWaitingReply(IReadOnlyList<string> notHeard, IReadOnlyList<string> stopped)
            : base(Descs.Q_RECOVER_STOP_WAITING_REPLY)
        {
            NotHeard = notHeard;
            Stopped = stopped;
        }

        /// <summary>
        /// NotHeard goes to slot 0 and Stopped to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(NotHeard);
            v[1] = Slot.Of(Stopped);
        }
    }

    /// <summary>
    /// Same nine fields and slots as Router, which also travels nested inside StatusReply and
    /// ContactStatusReply. Only the descriptor differs.
    /// </summary>
    public sealed class RouterReply : WireRecord
    {
        public readonly string Error;
        public readonly bool Everywhere;
        public readonly string External;
        public readonly IReadOnlyList<string> Named;
        public readonly Network Network;
        public readonly bool On;
        public readonly string Protocol;
        public readonly long? SecondsLeft;
        public readonly bool ThisDevice;

        /// <summary>
        /// The parameters match Router's in type and order.
        /// </summary>
        public RouterReply(string error, bool everywhere, string external, IReadOnlyList<string> named, Network network, bool on, string protocol, long? secondsLeft, bool thisDevice)
            : base(Descs.Q_ROUTER_REPLY)
        {
            Error = error;
            Everywhere = everywhere;
            External = external;
            Named = named;
            Network = network;
            On = on;
            Protocol = protocol;
            SecondsLeft = secondsLeft;
            ThisDevice = thisDevice;
        }

        /// <summary>
        /// Error goes to slot 0 and ThisDevice to slot 8.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Error);
            v[1] = Slot.Of(Everywhere);
            v[2] = Slot.Of(External);
            v[3] = Slot.Of(Named);
            v[4] = Slot.Of(Network);
            v[5] = Slot.Of(On);
            v[6] = Slot.Of(Protocol);
            v[7] = Slot.Of(SecondsLeft);
            v[8] = Slot.Of(ThisDevice);
        }
    }

    /// <summary>
    /// Same twelve fields and slot order as Bluetooth, including TooOld out of alphabetical order
    /// at slot 11. Only the descriptor differs.
    /// </summary>
    public sealed class BluetoothReply : WireRecord
    {
        public readonly bool? Available;
        public readonly long ChannelsIn;
        public readonly string Error;
        public readonly string Mode;
        public readonly bool On;
        public readonly long? Psm;
        public readonly string Radio;
        public readonly long Recognized;
        public readonly long Seen;
        public readonly string WhyNot;
        public readonly long Windows;
        public readonly bool? TooOld;

        /// <summary>
        /// The parameters match Bluetooth's in type and order.
        /// </summary>
        public BluetoothReply(bool? available, long channelsIn, string error, string mode, bool on, long? psm, string radio, long recognized, long seen, string whyNot, long windows, bool? tooOld)
            : base(Descs.Q_BLUETOOTH_REPLY)
        {
            Available = available;
            ChannelsIn = channelsIn;
            Error = error;
            Mode = mode;
            On = on;
            Psm = psm;
            Radio = radio;
            Recognized = recognized;
            Seen = seen;
            WhyNot = whyNot;
            Windows = windows;
            TooOld = tooOld;
        }

        /// <summary>
        /// Available goes to slot 0 and TooOld to slot 11.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Available);
            v[1] = Slot.Of(ChannelsIn);
            v[2] = Slot.Of(Error);
            v[3] = Slot.Of(Mode);
            v[4] = Slot.Of(On);
            v[5] = Slot.Of(Psm);
            v[6] = Slot.Of(Radio);
            v[7] = Slot.Of(Recognized);
            v[8] = Slot.Of(Seen);
            v[9] = Slot.Of(WhyNot);
            v[10] = Slot.Of(Windows);
            v[11] = Slot.Of(TooOld);
        }
    }

    /// <summary>
    /// Same seven fields and slots as Network. Only the descriptor passed to the base differs.
    /// </summary>
    public sealed class NetworkReply : WireRecord
    {
        public readonly bool? Answered;
        public readonly bool Ask;
        public readonly bool Known;
        public readonly bool Mine;
        public readonly string Name;
        public readonly string Router;
        public readonly bool Routers;

        /// <summary>
        /// The parameters match Network's in type and order.
        /// </summary>
        public NetworkReply(bool? answered, bool ask, bool known, bool mine, string name, string router, bool routers)
            : base(Descs.Q_NETWORK_REPLY)
        {
            Answered = answered;
            Ask = ask;
            Known = known;
            Mine = mine;
            Name = name;
            Router = router;
            Routers = routers;
        }

        /// <summary>
        /// Answered goes to slot 0 and Routers to slot 6.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Answered);
            v[1] = Slot.Of(Ask);
            v[2] = Slot.Of(Known);
            v[3] = Slot.Of(Mine);
            v[4] = Slot.Of(Name);
            v[5] = Slot.Of(Router);
            v[6] = Slot.Of(Routers);
        }
    }

    /// <summary>
    /// Hosts nests Host records, and Warnings is a string list.
    /// </summary>
    public sealed class HostReply : WireRecord
    {
        public readonly IReadOnlyList<Host> Hosts;
        public readonly IReadOnlyList<string> Warnings;

        /// <summary>
        /// hosts and warnings are lists of different element types, so a swap does not compile.
        /// </summary>
        public HostReply(IReadOnlyList<Host> hosts, IReadOnlyList<string> warnings)
            : base(Descs.Q_HOST_REPLY)
        {
            Hosts = hosts;
            Warnings = warnings;
        }

        /// <summary>
        /// Hosts goes to slot 0 and Warnings to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Hosts);
            v[1] = Slot.Of(Warnings);
        }
    }

    /// <summary>
    /// One slot, a list of Host records.
    /// </summary>
    public sealed class HostOffReply : WireRecord
    {
        public readonly IReadOnlyList<Host> Hosts;

        /// <summary>
        /// hosts is stored as given.
        /// </summary>
        public HostOffReply(IReadOnlyList<Host> hosts)
            : base(Descs.Q_HOST_OFF_REPLY)
        {
            Hosts = hosts;
        }

        /// <summary>
        /// Hosts goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Hosts);
        }
    }

    /// <summary>
    /// One Addr string.
    /// </summary>
    public sealed class PeerAddReply : WireRecord
    {
        public readonly string Addr;

        /// <summary>
        /// addr is stored as given.
        /// </summary>
        public PeerAddReply(string addr)
            : base(Descs.Q_PEER_ADD_REPLY)
        {
            Addr = addr;
        }

        /// <summary>
        /// Addr goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Addr);
        }
    }

    /// <summary>
    /// Paged list of Peer records, with More and Next at slots 1 and 2.
    /// </summary>
    public sealed class PeerListReply : WireRecord
    {
        public readonly IReadOnlyList<Peer> Peers;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// next is long?, so the paging cursor can be left absent.
        /// </summary>
        public PeerListReply(IReadOnlyList<Peer> peers, bool more, long? next)
            : base(Descs.Q_PEER_LIST_REPLY)
        {
            Peers = peers;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Peers goes to slot 0, More to 1 and Next to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Peers);
            v[1] = Slot.Of(More);
            v[2] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Three slots: Devices, Sees, then On, not sorted.
    /// </summary>
    public sealed class HostOfferReply : WireRecord
    {
        public readonly IReadOnlyList<string> Devices;
        public readonly string Sees;
        /// <summary>
        /// On holds Hostable records despite its name, which Bluetooth, Router and Inspection use
        /// for a plain bool.
        /// </summary>
        public readonly IReadOnlyList<Hostable> On;

        /// <summary>
        /// devices is a string list and on a list of Hostable, so a swap does not compile.
        /// </summary>
        public HostOfferReply(IReadOnlyList<string> devices, string sees, IReadOnlyList<Hostable> on)
            : base(Descs.Q_HOST_OFFER_REPLY)
        {
            Devices = devices;
            Sees = sees;
            On = on;
        }

        /// <summary>
        /// Devices goes to slot 0, Sees to 1 and On to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Devices);
            v[1] = Slot.Of(Sees);
            v[2] = Slot.Of(On);
        }
    }

    /// <summary>
    /// One Sees string.
    /// </summary>
    public sealed class HostAcceptReply : WireRecord
    {
        public readonly string Sees;

        /// <summary>
        /// sees is stored as given.
        /// </summary>
        public HostAcceptReply(string sees)
            : base(Descs.Q_HOST_ACCEPT_REPLY)
        {
            Sees = sees;
        }

        /// <summary>
        /// Sees goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Sees);
        }
    }

    /// <summary>
    /// One plain flag, Ended.
    /// </summary>
    public sealed class HostEndReply : WireRecord
    {
        public readonly bool Ended;

        /// <summary>
        /// ended is a plain bool.
        /// </summary>
        public HostEndReply(bool ended)
            : base(Descs.Q_HOST_END_REPLY)
        {
            Ended = ended;
        }

        /// <summary>
        /// Ended goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Ended);
        }
    }

    /// <summary>
    /// Devices sits last at slot 3, after WhyNot, out of alphabetical order.
    /// </summary>
    public sealed class HostingReply : WireRecord
    {
        public readonly IReadOnlyList<string> Can;
        /// <summary>
        /// Hosting is a list that shares its name with the Hosting record type it holds.
        /// </summary>
        public readonly IReadOnlyList<Hosting> Hosting;
        public readonly string WhyNot;
        public readonly IReadOnlyList<Hostable> Devices;

        /// <summary>
        /// can is a string list, and hosting and devices are lists of different records.
        /// </summary>
        public HostingReply(IReadOnlyList<string> can, IReadOnlyList<Hosting> hosting, string whyNot, IReadOnlyList<Hostable> devices)
            : base(Descs.Q_HOSTING_REPLY)
        {
            Can = can;
            Hosting = hosting;
            WhyNot = whyNot;
            Devices = devices;
        }

        /// <summary>
        /// Can goes to slot 0 and Devices to slot 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Can);
            v[1] = Slot.Of(Hosting);
            v[2] = Slot.Of(WhyNot);
            v[3] = Slot.Of(Devices);
        }
    }

    /// <summary>
    /// Paged list of AppQuestion records, with More and Next at slots 1 and 2.
    /// </summary>
    public sealed class AppQuestionsReply : WireRecord
    {
        public readonly IReadOnlyList<AppQuestion> Questions;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// next is long?, so the paging cursor can be left absent.
        /// </summary>
        public AppQuestionsReply(IReadOnlyList<AppQuestion> questions, bool more, long? next)
            : base(Descs.Q_APP_QUESTIONS_REPLY)
        {
            Questions = questions;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Questions goes to slot 0, More to 1 and Next to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Questions);
            v[1] = Slot.Of(More);
            v[2] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Paged list of Approval records, with More and Next at slots 1 and 2.
    /// </summary>
    public sealed class ApprovalsReply : WireRecord
    {
        public readonly IReadOnlyList<Approval> Approvals;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// next is long?, so the paging cursor can be left absent.
        /// </summary>
        public ApprovalsReply(IReadOnlyList<Approval> approvals, bool more, long? next)
            : base(Descs.Q_APPROVALS_REPLY)
        {
            Approvals = approvals;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Approvals goes to slot 0, More to 1 and Next to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Approvals);
            v[1] = Slot.Of(More);
            v[2] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Paged list of AppOffer records, with More and Next at slots 1 and 2.
    /// </summary>
    public sealed class AppOffersReply : WireRecord
    {
        public readonly IReadOnlyList<AppOffer> Offers;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// next is long?, so the paging cursor can be left absent.
        /// </summary>
        public AppOffersReply(IReadOnlyList<AppOffer> offers, bool more, long? next)
            : base(Descs.Q_APP_OFFERS_REPLY)
        {
            Offers = offers;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Offers goes to slot 0, More to 1 and Next to 2.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Offers);
            v[1] = Slot.Of(More);
            v[2] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// Space comes first at slot 0 and Name at slot 1.
    /// </summary>
    public sealed class AppJoinReply : WireRecord
    {
        public readonly byte[] Space;
        public readonly string Name;

        /// <summary>
        /// space is a byte array and name a string.
        /// </summary>
        public AppJoinReply(byte[] space, string name)
            : base(Descs.Q_APP_JOIN_REPLY)
        {
            Space = space;
            Name = name;
        }

        /// <summary>
        /// Space goes to slot 0 and Name to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Space);
            v[1] = Slot.Of(Name);
        }
    }

    /// <summary>
    /// One plain count, Checking, like NetworkChangedReply.
    /// </summary>
    public sealed class WakeReply : WireRecord
    {
        public readonly long Checking;

        /// <summary>
        /// checking is a plain long.
        /// </summary>
        public WakeReply(long checking)
            : base(Descs.Q_WAKE_REPLY)
        {
            Checking = checking;
        }

        /// <summary>
        /// Checking goes to slot 0.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Checking);
        }
    }

    /// <summary>
    /// More and Next close the record at slots 2 and 3, after Path.
    /// </summary>
    public sealed class DeletedReply : WireRecord
    {
        public readonly IReadOnlyList<DeletedFile> Files;
        public readonly string Path;
        public readonly bool More;
        public readonly long? Next;

        /// <summary>
        /// files is a list of DeletedFile records.
        /// </summary>
        public DeletedReply(IReadOnlyList<DeletedFile> files, string path, bool more, long? next)
            : base(Descs.Q_DELETED_REPLY)
        {
            Files = files;
            Path = path;
            More = more;
            Next = next;
        }

        /// <summary>
        /// Files goes to slot 0, Path to 1, More to 2 and Next to 3.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Files);
            v[1] = Slot.Of(Path);
            v[2] = Slot.Of(More);
            v[3] = Slot.Of(Next);
        }
    }

    /// <summary>
    /// An Id byte array and a Path string.
    /// </summary>
    public sealed class UndeleteReply : WireRecord
    {
        public readonly byte[] Id;
        public readonly string Path;

        /// <summary>
        /// id is a byte array and path a string.
        /// </summary>
        public UndeleteReply(byte[] id, string path)
            : base(Descs.Q_UNDELETE_REPLY)
        {
            Id = id;
            Path = path;
        }

        /// <summary>
        /// Id goes to slot 0 and Path to slot 1.
        /// </summary>
        internal override void WireValues(Slot[] v)
        {
            v[0] = Slot.Of(Id);
            v[1] = Slot.Of(Path);
        }
    }

    /// <summary>
    /// Static container for the seven records built with F_ descriptors. Code outside Records
    /// reaches them as Records.CallMedia.Audio and so on.
    /// </summary>
    public static class CallMedia
    {
        /// <summary>
        /// Lists the descriptors of the seven nested call media records, in the same order the
        /// classes are declared below. readonly fixes only the array reference: any code in the
        /// assembly can still replace an element. Adding a record here without adding its
        /// descriptor leaves it out of this list.
        /// </summary>
        internal static readonly MessageDesc[] Kinds = new MessageDesc[]
            { Descs.F_AUDIO, Descs.F_FRAME, Descs.F_VIEWPORT, Descs.F_LEVEL, Descs.F_ASKED, Descs.F_KEY, Descs.F_CAMERA };

        /// <summary>
        /// Two byte arrays: the Audio_ bytes at slot 0 and From at slot 1.
        /// </summary>
        public sealed class Audio : WireRecord
        {
            /// <summary>
            /// The underscore exists only because the class is also called Audio.
            /// </summary>
            public readonly byte[] Audio_;
            /// <summary>
            /// From is a byte array, as in every CallMedia record except Asked and Camera.
            /// </summary>
            public readonly byte[] From;

            /// <summary>
            /// audio and from are both byte arrays, so a swap compiles.
            /// </summary>
            public Audio(byte[] audio, byte[] from)
                : base(Descs.F_AUDIO)
            {
                Audio_ = audio;
                From = from;
            }

            /// <summary>
            /// Audio_ goes to slot 0 and From to slot 1.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
                v[0] = Slot.Of(Audio_);
                v[1] = Slot.Of(From);
            }
        }

        /// <summary>
        /// Frame_ takes slot 0 ahead of Format, so the order is not alphabetical. Size is nullable
        /// here, while Key.Size is a plain long.
        /// </summary>
        public sealed class Frame : WireRecord
        {
            /// <summary>
            /// The underscore exists only because the class is also called Frame.
            /// </summary>
            public readonly byte[] Frame_;
            /// <summary>
            /// Format is a byte array rather than a string.
            /// </summary>
            public readonly byte[] Format;
            public readonly byte[] From;
            public readonly long? Size;

            /// <summary>
            /// frame, format and from are all byte arrays, so passing them in the wrong order
            /// compiles.
            /// </summary>
            public Frame(byte[] frame, byte[] format, byte[] from, long? size)
                : base(Descs.F_FRAME)
            {
                Frame_ = frame;
                Format = format;
                From = from;
                Size = size;
            }

            /// <summary>
            /// Frame_ goes to slot 0 and Size to slot 3.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
                v[0] = Slot.Of(Frame_);
                v[1] = Slot.Of(Format);
                v[2] = Slot.Of(From);
                v[3] = Slot.Of(Size);
            }
        }

        /// <summary>
        /// Width, Height, From in that order, slots 0 to 2.
        /// </summary>
        public sealed class Viewport : WireRecord
        {
            public readonly long Width;
            public readonly long Height;
            public readonly byte[] From;

            /// <summary>
            /// width and height are both long, so a swap compiles.
            /// </summary>
            public Viewport(long width, long height, byte[] from)
                : base(Descs.F_VIEWPORT)
            {
                Width = width;
                Height = height;
                From = from;
            }

            /// <summary>
            /// Width goes to slot 0, Height to 1 and From to 2.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
                v[0] = Slot.Of(Width);
                v[1] = Slot.Of(Height);
                v[2] = Slot.Of(From);
            }
        }

        /// <summary>
        /// The level value goes in slot 0 and the sender in slot 1.
        /// </summary>
        public sealed class Level : WireRecord
        {
            /// <summary>
            /// The underscore exists only because the class is also called Level.
            /// </summary>
            public readonly long Level_;
            /// <summary>
            /// From is a byte array at slot 1.
            /// </summary>
            public readonly byte[] From;

            /// <summary>
            /// level is a long and from a byte array.
            /// </summary>
            public Level(long level, byte[] from)
                : base(Descs.F_LEVEL)
            {
                Level_ = level;
                From = from;
            }

            /// <summary>
            /// Level_ goes to slot 0 and From to slot 1.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
                v[0] = Slot.Of(Level_);
                v[1] = Slot.Of(From);
            }
        }

        /// <summary>
        /// Two flags in slots 0 and 1.
        /// </summary>
        public sealed class Asked : WireRecord
        {
            public readonly bool Small;
            public readonly bool Large;

            /// <summary>
            /// small and large are both bools, so a swap compiles.
            /// </summary>
            public Asked(bool small, bool large)
                : base(Descs.F_ASKED)
            {
                Small = small;
                Large = large;
            }

            /// <summary>
            /// Small goes to slot 0 and Large to slot 1.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
                v[0] = Slot.Of(Small);
                v[1] = Slot.Of(Large);
            }
        }

        /// <summary>
        /// Slot 0 is From and slot 1 is Size, a plain long that is always written.
        /// </summary>
        public sealed class Key : WireRecord
        {
            public readonly byte[] From;
            public readonly long Size;

            /// <summary>
            /// from is a byte array and size a long.
            /// </summary>
            public Key(byte[] from, long size)
                : base(Descs.F_KEY)
            {
                From = from;
                Size = size;
            }

            /// <summary>
            /// From goes to slot 0 and Size to slot 1.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
                v[0] = Slot.Of(From);
                v[1] = Slot.Of(Size);
            }
        }

        /// <summary>
        /// A single flag in slot 0.
        /// </summary>
        public sealed class Camera : WireRecord
        {
            /// <summary>
            /// The underscore exists only because the class is also called Camera.
            /// </summary>
            public readonly bool Camera_;

            /// <summary>
            /// camera is a plain bool.
            /// </summary>
            public Camera(bool camera)
                : base(Descs.F_CAMERA)
            {
                Camera_ = camera;
            }

            /// <summary>
            /// Camera_ goes to slot 0.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
                v[0] = Slot.Of(Camera_);
            }
        }
    }

    /// <summary>
    /// Static container for the three records built with E_ descriptors.
    /// </summary>
    public static class Watch
    {
        /// <summary>
        /// Lists the descriptors of the three nested watch records, in declaration order. As with
        /// CallMedia.Kinds, readonly guards the reference, not the elements.
        /// </summary>
        internal static readonly MessageDesc[] Kinds = new MessageDesc[]
            { Descs.E_CHANGED, Descs.E_REACHED, Descs.E_NEW_CONTACT };

        /// <summary>
        /// One number in slot 0.
        /// </summary>
        public sealed class Changed : WireRecord
        {
            /// <summary>
            /// Seq is a plain long, so it always carries a number.
            /// </summary>
            public readonly long Seq;

            /// <summary>
            /// seq is stored as given.
            /// </summary>
            public Changed(long seq)
                : base(Descs.E_CHANGED)
            {
                Seq = seq;
            }

            /// <summary>
            /// Seq goes to slot 0.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
                v[0] = Slot.Of(Seq);
            }
        }

        /// <summary>
        /// An Identity byte array and a Name string.
        /// </summary>
        public sealed class Reached : WireRecord
        {
            public readonly byte[] Identity;
            public readonly string Name;

            /// <summary>
            /// identity is a byte array and name a string.
            /// </summary>
            public Reached(byte[] identity, string name)
                : base(Descs.E_REACHED)
            {
                Identity = identity;
                Name = name;
            }

            /// <summary>
            /// Identity goes to slot 0 and Name to slot 1.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
                v[0] = Slot.Of(Identity);
                v[1] = Slot.Of(Name);
            }
        }

        /// <summary>
        /// Four slots. MeantFor is last, after Suggested.
        /// </summary>
        public sealed class NewContact : WireRecord
        {
            public readonly byte[] Identity;
            public readonly string Name;
            public readonly string Suggested;
            public readonly string MeantFor;

            /// <summary>
            /// name, suggested and meantFor are all strings, so a swap among them compiles.
            /// </summary>
            public NewContact(byte[] identity, string name, string suggested, string meantFor)
                : base(Descs.E_NEW_CONTACT)
            {
                Identity = identity;
                Name = name;
                Suggested = suggested;
                MeantFor = meantFor;
            }

            /// <summary>
            /// Identity goes to slot 0 and MeantFor to slot 3.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
                v[0] = Slot.Of(Identity);
                v[1] = Slot.Of(Name);
                v[2] = Slot.Of(Suggested);
                v[3] = Slot.Of(MeantFor);
            }
        }
    }

    /// <summary>
    /// Groups the records built with P_ descriptors. Unlike CallMedia and Watch, it declares no
    /// Kinds list.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Holds nests a DataHeld record at slot 0.
        /// </summary>
        public sealed class Store : WireRecord
        {
            public readonly DataHeld Holds;
            /// <summary>
            /// Refusal, Store_ and WrittenBy are strings in slots 1 to 3.
            /// </summary>
            public readonly string Refusal;
            /// <summary>
            /// The underscore exists only because the class is also called Store.
            /// </summary>
            public readonly string Store_;
            public readonly string WrittenBy;

            /// <summary>
            /// refusal, store and writtenBy are all strings, so a swap among them compiles.
            /// </summary>
            public Store(DataHeld holds, string refusal, string store, string writtenBy)
                : base(Descs.P_STORE)
            {
                Holds = holds;
                Refusal = refusal;
                Store_ = store;
                WrittenBy = writtenBy;
            }

            /// <summary>
            /// Holds goes to slot 0 and WrittenBy to slot 3.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
                v[0] = Slot.Of(Holds);
                v[1] = Slot.Of(Refusal);
                v[2] = Slot.Of(Store_);
                v[3] = Slot.Of(WrittenBy);
            }
        }

        /// <summary>
        /// A record with no fields. Only its descriptor identifies it.
        /// </summary>
        public sealed class Clear : WireRecord
        {
            /// <summary>
            /// Takes no arguments and only passes P_CLEAR to the base.
            /// </summary>
            public Clear()
                : base(Descs.P_CLEAR)
            {
            }

            /// <summary>
            /// Writes no slots at all. An array handed in is returned exactly as it was, so any
            /// leftover values in it stay.
            /// </summary>
            internal override void WireValues(Slot[] v)
            {
            }
        }
    }
}
