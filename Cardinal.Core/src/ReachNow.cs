using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>
/// How a person is being reached right now — the plain-language lines the daemon derives from
/// <c>ctrl.contact_status</c>'s per-device rollup (<i>16.22</i>). Pure text building with no store:
/// <see cref="Of"/> carries the few fields each line reads, so the strings are tested directly.
/// </summary>
public static class ReachNow
{
        public const string Reachable = "Reachable now";

        /// <summary>One device's view, reduced to the fields the lines read.</summary>
        internal sealed record Seen(
                bool Online, string Route, bool HasPath, long? ConfirmedSAgo, bool Checking,
                bool Neighbour);

        /// <summary>
        /// A null status means no devices and not looking. A missing route becomes "", so the
        /// "relay" comparison never meets null. Without a path, Checking is false and ConfirmedSAgo
        /// is null.
        /// </summary>
        static (List<Seen> Devices, bool Looking) Of(ContactStatusReply? status) =>
                (status?.Devices.Select(d => new Seen(d.Online, d.Route ?? "", d.Path is not null,
                        d.Path?.ConfirmedSAgo, d.Path?.Checking ?? false, d.Neighbour)).ToList()
                        ?? [], status?.Looking ?? false);

        /// <summary>
        /// The headline in <i>Your people</i>: "Reachable now", "Reachable now, through an
        /// always-on device", "Last seen…", "Looking for them now…", "Not reachable now". An online
        /// device always wins — under multidevice (<i>16.21</i>) "online" means the
        /// device is serving this household, so it is reachable whatever the ownership table says.
        /// </summary>
        public static string Line(ContactStatusReply? status) => Line(Of(status));

        internal static string Line((List<Seen> Devices, bool Looking) status)
        {
                var devices = status.Devices;
                var online = devices.Where(d => d.Online).ToList();
                // Any online device wins over path details. The always-on wording appears only
                // when every online device's route is "relay".
                if (online.Count > 0)
                        return online.Any(d => d.Route != "relay")
                                ? Reachable : "Reachable now, through an always-on device";
                var paths = devices.Where(p => p.HasPath).ToList();
                // Min over nullable longs gives null when nothing has a confirmed time. The
                // smallest seconds-ago value is the freshest sighting.
                var last = paths.Select(p => p.ConfirmedSAgo).Where(s => s.HasValue).Min();
                var trying = status.Looking || paths.Any(p => p.Checking);
                string? seen = last is { } s ? "last seen " + Ago(s) : null;
                // The "last seen" text is capitalised only when it stands alone. "Not reached yet"
                // means no devices are known at all, while "Not reachable now" means devices exist
                // but none answer.
                return trying
                        ? seen is null ? "Looking for them now" : $"Looking for them now, {seen}"
                        : seen is not null ? char.ToUpperInvariant(seen[0]) + seen[1..]
                                : devices.Count == 0 ? "Not reached yet" : "Not reachable now";
        }

        /// <summary>
        /// The short status under the name in the header: "Online" beats any path info; otherwise the
        /// freshest confirmed path ("active moments ago"), otherwise "Connecting…" while something
        /// is being tried, otherwise "Not connected".
        /// </summary>
        public static string Presence(ContactStatusReply? status, bool connected, DateTime now) =>
                Presence(Of(status), connected, now);

        internal static string Presence((List<Seen> Devices, bool Looking) status, bool connected,
                DateTime now)
        {
                var devices = status.Devices;
                // The caller's own connection flag outranks anything in the status.
                if (connected || devices.Any(d => d.Online)) return "Online";
                var live = devices.Where(d => d.HasPath).ToList();
                var last = live.Select(p => p.ConfirmedSAgo).Where(s => s.HasValue).Min();
                if (last is not null)
                {
                        // This turns seconds-ago into epoch milliseconds. For example, now at
                        // 1,000,000 ms with 90 s ago gives 910,000.
                        var before = new DateTimeOffset(now).ToUnixTimeMilliseconds() - last.Value * 1000L;
                        return Words.LastSeen(before, now);
                }
                // A daemon-wide search or any path being checked both count as trying.
                return status.Looking || live.Any(p => p.Checking) ? "Connecting…" : "Not connected";
        }

        /// <summary>
        /// The <i>6.1.1</i> keeping-in-touch sentence, when this daemon is someone's trusted peer: this
        /// device keeps in touch with <paramref name="name"/>'s, so the line says that; empty when no
        /// device of theirs is a neighbour. The daemon knows no names, so the view passes the one it shows.
        /// </summary>
        public static string Neighbour(ContactStatusReply? status, string name) => Neighbour(Of(status).Devices, name);

        /// <summary>
        /// This returns an empty string when no device is a neighbour, so the caller can skip the
        /// line.
        /// </summary>
        internal static string Neighbour(List<Seen> devices, string name) =>
                devices.Any(d => d.Neighbour)
                        ? $"This device keeps in touch with {name}'s, so that news reaches you both."
                        : "";

        /// <summary>"5 minutes ago" / "1 hour ago" / "just now" for a span in seconds (<i>6.4</i>).</summary>
        public static string Ago(long secs) => secs switch
        {
                < 60 => "just now",
                < 3600 => Part(secs / 60, "minute"),
                < 86400 => Part(secs / 3600, "hour"),
                _ => Part(secs / 86400, "day"),
        };

        /// <summary>
        /// Only n == 1 stays singular. For example, 90 s gives "1 minute ago", 150 s gives "2
        /// minutes ago", and 86,399 s gives "23 hours ago".
        /// </summary>
        static string Part(long n, string unit) => n == 0 ? "just now" : $"{n} {unit}{(n == 1 ? "" : "s")} ago";
}
