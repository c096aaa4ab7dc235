/*
 * Turns a numeric record id and an array of decoded slot values into one typed record object. The
 * single override of Make matches the id against the cases 0 through 69. Each case builds one
 * record type, reading its constructor arguments from the slots by position. A slot gives a
 * reference value through O, which is cast to a string, a byte array, a read-only list or another
 * record. It gives numbers and flags through N, OptN, Bool and OptBool. Nested records must
 * already be built and sitting in a slot before the outer record is made.
 */
using System.Collections.Generic;

namespace Cardinal.Core.Typed
{
    /// <summary>
    /// Holds no fields, so its result depends only on the id and the slots passed in. Every caller
    /// can share one instance.
    /// </summary>
    internal sealed class RecordMaker : Maker
    {
        /// <summary>
        /// A shared stateless instance, so callers don't need a new RecordMaker for each record.
        /// </summary>
        internal static readonly RecordMaker One = new RecordMaker();

        /// <summary>
        /// Chooses the constructor by id and passes the slots in fixed order: slot k always feeds
        /// the constructor's k-th parameter. For example, id 21 reads v[0].N and v[1].N and returns
        /// new Frames with those two numbers. Any slot past the last one a case reads is ignored.
        /// An array shorter than a case needs throws IndexOutOfRangeException. A slot whose O holds
        /// an object of the wrong type throws InvalidCastException at the cast. A null O passes
        /// these reference casts and reaches the constructor as null. Record-valued slots rely on
        /// inner records made earlier. For example, Call's slot 0 must already hold a Frames (id
        /// 21), and Group's slot 19 a CallEnded (id 7). Ids run in ordinal order of the type names,
        /// from AppOffer at 0 to Voice at 69. Any id outside 0 to 69 falls to the default arm and
        /// throws InvalidOperationException naming it, such as "no record 70". Where a case reads
        /// OptN or OptBool instead of N or Bool, that parameter takes the optional form of the
        /// value.
        /// </summary>
        internal override WireRecord Make(int id, Slot[] v) => id switch
        {
            0 => new Records.AppOffer(
                (string)v[0].O, (string)v[1].O, (string)v[2].O, (string)v[3].O, (byte[])v[4].O),
            1 => new Records.AppQuestion(
                (string)v[0].O, v[1].N, (string)v[2].O, (string)v[3].O, (string)v[4].O, (string)v[5].O, (IReadOnlyList<Records.AppSpace>)v[6].O),
            2 => new Records.AppSpace(
                (string)v[0].O, (byte[])v[1].O),
            3 => new Records.Approval(
                v[0].Bool, (string)v[1].O, (string)v[2].O, (byte[])v[3].O, (string)v[4].O, (string)v[5].O, v[6].Bool, v[7].Bool, (byte[])v[8].O),
            4 => new Records.Attachment(
                (string)v[0].O, v[1].OptN, (string)v[2].O),
            5 => new Records.Bluetooth(
                v[0].OptBool, v[1].N, (string)v[2].O, (string)v[3].O, v[4].Bool, v[5].OptN, (string)v[6].O, v[7].N, v[8].N, (string)v[9].O, v[10].N, v[11].OptBool),
            6 => new Records.Call(
                (Records.Frames)v[0].O, (byte[])v[1].O, (byte[])v[2].O, v[3].OptN, (string)v[4].O, (IReadOnlyList<byte[]>)v[5].O, v[6].OptN, (string)v[7].O, v[8].OptN, (string)v[9].O, (IReadOnlyList<byte[]>)v[10].O, (byte[])v[11].O, (IReadOnlyList<Records.Voice>)v[12].O, (IReadOnlyList<byte[]>)v[13].O, v[14].OptBool, (Records.Member)v[15].O, (IReadOnlyList<Records.Member>)v[16].O, v[17].OptBool, (Records.GroupReach)v[18].O, v[19].OptBool),
            7 => new Records.CallEnded(
                (byte[])v[0].O, (string)v[1].O, (byte[])v[2].O, (string)v[3].O, (byte[])v[4].O, v[5].OptN),
            8 => new Records.Conditions(
                v[0].Bool, v[1].Bool, v[2].OptBool),
            9 => new Records.Conflict(
                (IReadOnlyList<string>)v[0].O, v[1].Bool, (string)v[2].O, (IReadOnlyList<Records.Version>)v[3].O),
            10 => new Records.Contact(
                (string)v[0].O, v[1].Bool, (byte[])v[2].O, v[3].Bool, (Records.Met)v[4].O, (string)v[5].O, v[6].Bool, v[7].Bool, (string)v[8].O, (string)v[9].O, v[10].Bool, v[11].Bool, (string)v[12].O, v[13].Bool, v[14].OptN, v[15].OptBool, v[16].OptN, (string)v[17].O),
            11 => new Records.ContactReach(
                (IReadOnlyList<string>)v[0].O, v[1].Bool, v[2].Bool, v[3].Bool),
            12 => new Records.ContactsDevice(
                (string)v[0].O, v[1].OptN, v[2].OptN, (string)v[3].O, v[4].OptN, v[5].Bool, (byte[])v[6].O, v[7].Bool, v[8].OptN, (string)v[9].O, v[10].OptN, v[11].OptN, (string)v[12].O, v[13].OptN, (string)v[14].O, (string)v[15].O, (Records.Unreadable)v[16].O, v[17].OptN, (Records.KnownPath)v[18].O, v[19].Bool),
            13 => new Records.Conversation(
                v[0].Bool, (byte[])v[1].O, v[2].Bool, (Records.LastMessage)v[3].O, (string)v[4].O, v[5].Bool, v[6].Bool, (string)v[7].O, (Records.ContactReach)v[8].O, v[9].Bool, (string)v[10].O, v[11].Bool, v[12].N),
            14 => new Records.Copies(
                v[0].N, v[1].N, v[2].N, (IReadOnlyList<Records.Holder>)v[3].O, v[4].N, v[5].N, v[6].N),
            15 => new Records.DataHeld(
                v[0].N, v[1].Bool, v[2].N, v[3].N, v[4].N, v[5].Bool, v[6].N, v[7].N, v[8].N),
            16 => new Records.DeletedFile(
                (string)v[0].O, v[1].Bool, (byte[])v[2].O, v[3].OptBool, (string)v[4].O, v[5].OptN, v[6].OptN),
            17 => new Records.Device(
                (string)v[0].O, (string)v[1].O, (Records.Fetch)v[2].O, (byte[])v[3].O, (string)v[4].O, v[5].Bool, (string)v[6].O, v[7].Bool, (string)v[8].O, (Records.Unreadable)v[9].O, v[10].OptN, v[11].OptN, v[12].OptBool),
            18 => new Records.Endpoint(
                (string)v[0].O, v[1].Bool, v[2].Bool, (string)v[3].O),
            19 => new Records.Fetch(
                v[0].N, v[1].N, v[2].N, v[3].N),
            20 => new Records.File(
                (string)v[0].O, v[1].OptBool, v[2].Bool, v[3].OptBool, (string)v[4].O, v[5].OptN, v[6].OptN, v[7].OptN, (byte[])v[8].O, (byte[])v[9].O),
            21 => new Records.Frames(
                v[0].N, v[1].N),
            22 => new Records.Group(
                v[0].Bool, (IReadOnlyList<byte[]>)v[1].O, (IReadOnlyList<Records.GroupChange>)v[2].O, (string)v[3].O, (byte[])v[4].O, v[5].N, v[6].Bool, (Records.LastMessage)v[7].O, v[8].N, (Records.GroupChange)v[9].O, (string)v[10].O, v[11].N, (Records.GroupReach)v[12].O, (string)v[13].O, v[14].N, (byte[])v[15].O, (IReadOnlyList<byte[]>)v[16].O, (IReadOnlyList<Records.GroupChange>)v[17].O, v[18].OptBool, (Records.CallEnded)v[19].O),
            23 => new Records.GroupChange(
                v[0].OptN, (string)v[1].O, (byte[])v[2].O, (IReadOnlyList<Records.RoleChange>)v[3].O, v[4].OptN, (IReadOnlyList<string>)v[5].O, (string)v[6].O, (byte[])v[7].O),
            24 => new Records.GroupReach(
                (IReadOnlyList<string>)v[0].O, v[1].Bool, v[2].Bool, v[3].Bool, v[4].Bool, v[5].Bool, (IReadOnlyList<string>)v[6].O, (IReadOnlyList<string>)v[7].O),
            25 => new Records.GroupShown(
                (byte[])v[0].O, (string)v[1].O, (IReadOnlyList<string>)v[2].O),
            26 => new Records.Guarded(
                v[0].Bool, (IReadOnlyList<Records.GuardianChange>)v[1].O, v[2].N, (string)v[3].O, v[4].N, v[5].N, (byte[])v[6].O, (string)v[7].O, (IReadOnlyList<string>)v[8].O, (byte[])v[9].O, (string)v[10].O, (IReadOnlyList<Records.Recovery>)v[11].O, v[12].N, v[13].N, (string)v[14].O),
            27 => new Records.GuardianChange(
                (string)v[0].O, v[1].N, (string)v[2].O, v[3].OptN, v[4].N, v[5].OptBool, v[6].N, (string)v[7].O, (string)v[8].O, v[9].N, (byte[])v[10].O, v[11].OptBool, (IReadOnlyList<string>)v[12].O, v[13].OptN, v[14].OptBool, v[15].Bool, v[16].N, v[17].OptN),
            28 => new Records.Holder(
                v[0].Bool, v[1].Bool, (byte[])v[2].O, v[3].OptN, v[4].OptN, v[5].OptN, v[6].N, (string)v[7].O, v[8].Bool, (string)v[9].O, (string)v[10].O, v[11].Bool),
            29 => new Records.Host(
                (IReadOnlyList<string>)v[0].O, (string)v[1].O, (byte[])v[2].O),
            30 => new Records.Hostable(
                (string)v[0].O, v[1].Bool, (string)v[2].O, (IReadOnlyList<string>)v[3].O),
            31 => new Records.Hosting(
                v[0].Bool, (IReadOnlyList<string>)v[1].O, v[2].Bool, v[3].OptN, v[4].Bool, (string)v[5].O, v[6].OptN, (string)v[7].O, v[8].OptN, (byte[])v[9].O, (IReadOnlyList<Records.Hostable>)v[10].O, v[11].OptN, (byte[])v[12].O, v[13].OptN, v[14].OptN, (byte[])v[15].O, v[16].Bool),
            32 => new Records.Inspection(
                v[0].Bool, v[1].OptN),
            33 => new Records.Introduction(
                (string)v[0].O, (string)v[1].O, (byte[])v[2].O, (string)v[3].O, (string)v[4].O, (string)v[5].O),
            34 => new Records.Invitation(
                v[0].Bool, v[1].Bool, v[2].Bool, (byte[])v[3].O, v[4].OptN, (string)v[5].O, v[6].Bool, v[7].N, v[8].N, (string)v[9].O),
            35 => new Records.KeptChange(
                v[0].OptN, (string)v[1].O, v[2].Bool, (string)v[3].O, (byte[])v[4].O, (string)v[5].O, (string)v[6].O, (IReadOnlyList<Records.RoleChange>)v[7].O, (IReadOnlyList<string>)v[8].O, (byte[])v[9].O, (string)v[10].O, (byte[])v[11].O),
            36 => new Records.KnownPath(
                (string)v[0].O, v[1].Bool, v[2].OptN, v[3].N, v[4].N, v[5].N, v[6].N),
            37 => new Records.LastMessage(
                (string)v[0].O, v[1].Bool, (string)v[2].O, v[3].OptN),
            38 => new Records.LostDevice(
                (byte[])v[0].O, (string)v[1].O, v[2].OptN),
            39 => new Records.Member(
                v[0].Bool, (byte[])v[1].O, v[2].Bool, v[3].Bool, (string)v[4].O, v[5].OptBool, (string)v[6].O, (string)v[7].O, (string)v[8].O, (string)v[9].O, v[10].OptBool, v[11].Bool, (string)v[12].O, v[13].OptBool, (string)v[14].O),
            40 => new Records.Message(
                (IReadOnlyList<Records.Attachment>)v[0].O, v[1].Bool, (string)v[2].O, (byte[])v[3].O, v[4].Bool, (string)v[5].O, (IReadOnlyList<Records.Reaction>)v[6].O, v[7].OptN, (byte[])v[8].O, (string)v[9].O, (string)v[10].O, v[11].OptN),
            41 => new Records.Met(
                (string)v[0].O, (string)v[1].O, (string)v[2].O, (string)v[3].O),
            42 => new Records.Nearby(
                v[0].Bool, v[1].Bool),
            43 => new Records.Network(
                v[0].OptBool, v[1].Bool, v[2].Bool, v[3].Bool, (string)v[4].O, (string)v[5].O, v[6].Bool),
            44 => new Records.NoLongerNeeded(
                v[0].N, (byte[])v[1].O, (string)v[2].O, (string)v[3].O),
            45 => new Records.Offer(
                (string)v[0].O, (byte[])v[1].O, v[2].N, (string)v[3].O, (Records.GroupReach)v[4].O, v[5].OptBool, (Records.CallEnded)v[6].O),
            46 => new Records.OldVersions(
                v[0].OptN, v[1].OptN, (string)v[2].O, (Records.OnlyHere)v[3].O, v[4].OptBool),
            47 => new Records.OnlyHere(
                v[0].N, v[1].N),
            48 => new Records.PairAgain(
                (byte[])v[0].O, (string)v[1].O),
            49 => new Records.Pairing(
                (string)v[0].O, (string)v[1].O, (string)v[2].O, (string)v[3].O, (string)v[4].O),
            50 => new Records.Peer(
                (string)v[0].O, (string)v[1].O),
            51 => new Records.Place(
                (string)v[0].O, (string)v[1].O, (byte[])v[2].O, (byte[])v[3].O),
            52 => new Records.Progress(
                v[0].N, v[1].N, v[2].N, v[3].N, (string)v[4].O, v[5].N),
            53 => new Records.ReachSeen(
                (byte[])v[0].O, (IReadOnlyList<Records.Endpoint>)v[1].O, (byte[])v[2].O, v[3].Bool, v[4].Bool),
            54 => new Records.Reaction(
                v[0].N, v[1].Bool, (string)v[2].O),
            55 => new Records.Recovery(
                (string)v[0].O, v[1].OptN, v[2].N, v[3].OptBool, v[4].N, v[5].OptBool, (string)v[6].O, (byte[])v[7].O, v[8].Bool, v[9].OptBool, v[10].Bool, v[11].OptBool),
            56 => new Records.Redial(
                v[0].Bool, v[1].Bool, (Records.Sparing)v[2].O),
            57 => new Records.Rejoin(
                (byte[])v[0].O, v[1].N, (string)v[2].O),
            58 => new Records.RelayedFor(
                (string)v[0].O, (byte[])v[1].O, (string)v[2].O, (byte[])v[3].O),
            59 => new Records.RoleChange(
                (string)v[0].O, (string)v[1].O, (string)v[2].O),
            60 => new Records.Router(
                (string)v[0].O, v[1].Bool, (string)v[2].O, (IReadOnlyList<string>)v[3].O, (Records.Network)v[4].O, v[5].Bool, (string)v[6].O, v[7].OptN, v[8].Bool),
            61 => new Records.SetAside(
                (byte[])v[0].O, (byte[])v[1].O, v[2].OptN),
            62 => new Records.Space(
                v[0].N, (byte[])v[1].O, (string)v[2].O, v[3].N, v[4].N),
            63 => new Records.SpaceUsage(
                v[0].Bool, v[1].N, v[2].OptN, v[3].N, v[4].N, (string)v[5].O, (string)v[6].O, (byte[])v[7].O),
            64 => new Records.Sparing(
                v[0].N, v[1].N),
            65 => new Records.Step(
                v[0].N, v[1].OptBool, (string)v[2].O),
            66 => new Records.Succession(
                (string)v[0].O, (string)v[1].O),
            67 => new Records.Unreadable(
                (string)v[0].O, v[1].N, (string)v[2].O, v[3].N, v[4].Bool, (string)v[5].O),
            68 => new Records.Version(
                v[0].OptBool, (string)v[1].O, v[2].OptBool, v[3].OptN, v[4].OptN, v[5].OptN, (string)v[6].O),
            69 => new Records.Voice(
                v[0].Bool, (byte[])v[1].O, (string)v[2].O, (string)v[3].O, (byte[])v[4].O, v[5].Bool, v[6].Bool),
            _ => throw new System.InvalidOperationException($"no record {id}")
        };
    }
}
