/*
 * Exceptions for a service's error answers, with details set through init-only properties, plus a
 * subclass for when another account on the computer holds the channel.
 */
namespace Cardinal.Core;

/// <summary>An error a service answered with.</summary>
public class ServiceError : Exception
{
    public ServiceError(string message) : base(message)
    {
    }

    /// <summary>
    /// Stays 1 unless the thrower sets it in an object initializer.
    /// </summary>
    public long Status { get; init; } = 1;
    public bool NeedsWords { get; init; }
    public bool NeedsFor { get; init; }
    public long? At { get; init; }
    public byte[]? ItemId { get; init; }
}

/// <summary>Another account on this computer holds the channel.</summary>
public sealed class ChannelTaken : ServiceError
{
    public ChannelTaken(string says) : base(says)
    {
    }

    /// <summary>
    /// Chains to the message constructor with a fixed explanation.
    /// </summary>
    public ChannelTaken() : this("Another account on this computer is using Cardinal's channel, so nothing is sent to it and Cardinal cannot start here. Cardinal will start once that account stops.")
    {
    }
}
