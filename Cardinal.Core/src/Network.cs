namespace Cardinal.Core;

// The network this device is on, as the service tells it, and whether it asks if it is yours.
public sealed record Network(bool Ask, string? Name, string? Router, bool Known, bool Mine, bool? Answered, bool Routers)
{
    public static Network From(Typed.Records.Network? n) => n is null
        ? new(false, null, null, false, false, null, false)
        : new(n.Ask, n.Name, n.Router, n.Known, n.Mine, n.Answered, n.Routers);
}

// Whether devices ask the network's router to let others reach them: on, from this device, and everywhere.
public sealed record Routers(bool On, bool ThisDevice, bool Everywhere)
{
    public static Routers From(Typed.Records.Router? r) => r is null ? new(false, false, false) : new(r.On, r.ThisDevice, r.Everywhere);

    public static Routers From(Typed.Records.RouterReply r) => new(r.On, r.ThisDevice, r.Everywhere);
}
