namespace Cardinal.Core;

/// <summary>
/// What a call's media hands on to this device: sound, pictures, viewports, requests and key presses.
/// </summary>
public sealed class MediaHeard
{
    /// <summary>A request about this device's own sound and pictures.</summary>
    public Action<bool, bool> Asked { get; init; }
    /// <summary>A key press reported on the call.</summary>
    public Action<int> Key { get; init; }

    /// <summary>A person's decoded sound.</summary>
    public Action<Id, short[]> Sound { get; init; }
    /// <summary>A picture out of a person's: who, which one, and the picture's bytes as they came, untouched.</summary>
    public Action<Id, int, byte[]> Video { get; init; }
    /// <summary>A person's viewport.</summary>
    public Action<Id, long, long> Viewport { get; init; }
}
