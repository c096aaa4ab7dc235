namespace Cardinal.Core;

/// <summary>
/// What a call's media hands on to this device: sound, pictures, viewports, the sizes asked for and key frames asked for.
/// </summary>
public sealed class MediaHeard
{
    /// <summary>Which sizes of this device's pictures are asked for, small and large.</summary>
    public Action<bool, bool> Asked { get; init; }
    /// <summary>A key frame asked for, at a picture size.</summary>
    public Action<int> Key { get; init; }

    /// <summary>A person's decoded sound.</summary>
    public Action<Id, short[]> Sound { get; init; }
    /// <summary>A picture out of a person's: who, which one, and the picture's bytes as they came, untouched.</summary>
    public Action<Id, int, byte[]> Video { get; init; }
    /// <summary>A person's viewport.</summary>
    public Action<Id, long, long> Viewport { get; init; }
}
