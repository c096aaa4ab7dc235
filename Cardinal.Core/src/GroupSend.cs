namespace Cardinal.Core;

/// <summary>What a party sends, and how.</summary>
/// <remarks>
/// <c>Picture</c> sends a coded picture at a size, <c>Level</c> a voice's level,
/// and <c>Key</c> asks a voice for a keyframe at a size.
/// </remarks>
public sealed record GroupSend(
    Func<byte[], int, CancellationToken, Task> Picture,
    Func<Id, int, CancellationToken, Task> Level,
    Func<Id, int, CancellationToken, Task> Key);
