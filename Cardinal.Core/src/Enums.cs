/*
 * Declares the enumerations for card states, face layouts, heed choices, leave and setup steps,
 * note actions, notice kinds and pages. Every member has an explicit number, so reordering members
 * never changes the underlying values.
 */
namespace Cardinal.Core;

public enum CardState
{
    Offered = 0,
    Accepted = 1,
    Declined = 2,
    Ended = 3,
}

public enum FacesMode
{
    Speaker = 0,
    Grid = 1,
}

public enum Heed
{
    Endorse = 0,
    Confirm = 1,
    Change = 2,
}

public enum LeaveStep
{
    None = 0,
    Choose = 1,
    Warn = 2,
    Confirm = 3,
}

public enum NoteAct
{
    None = 0,
    PostAgain = 1,
    Seen = 2,
    Confirm = 3,
}

public enum NoticeKind
{
    Withdraw = 0,
    Leave = 1,
    Show = 2,
}

/// <summary>
/// Nobody is 0, which is also the default value of any Page field that was never assigned.
/// </summary>
public enum Page
{
    Nobody = 0,
    Chat = 1,
    Files = 2,
    Devices = 3,
    Add = 4,
    Away = 5,
    Setup = 6,
    Call = 7,
    Refused = 8,
    Settings = 9,
    Pairing = 10,
    Removing = 11,
}

public enum SetupStep
{
    Start = 0,
    Words = 1,
    Check = 2,
    Device = 3,
    Pairing = 4,
    Recover = 5,
    Reading = 6,
    Back = 7,
    PairAgain = 8,
    Name = 9,
    NameTaken = 10,
    AskSource = 11,
}
