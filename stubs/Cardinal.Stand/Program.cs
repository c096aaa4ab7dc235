// A stand-in for Cardinal's backend service, which is not in this repository and is not rebuilt
// here. It serves the Core's wire protocol on Unix seqpacket sockets, one for each device named
// on its command line, all of them in one world held in memory, so that the devices of different
// people can meet. Its answers come from what the devices asked before; requests the Core never
// sends are refused as unknown.
//
//   Cardinal.Stand <socket> [<socket> …] [--ask …]   serve, one device on each socket; a socket
//                                          given as --always-on <socket> is an always-on device's,
//                                          which can keep messages for its person's contacts and groups
//   Cardinal.Stand --store                 say what its store holds, as the window asks the backend
//   Cardinal.Stand --clear                 remove its store, unless it is serving
//
// A program's question to the person of one device is given after the sockets, each as
//
//   --ask <socket> <program> space|new-space|share <what> [<space> …]
//
// that is: the device's socket, the program's path (its name is the file's), what it asks (to use
// one of the spaces offered, to start something new, or to share something), what it says it is
// for or would make or share, and the names of the spaces it offers. Several --ask may follow.
//
// Its store is the folder that CARDINAL_STAND_HOME names (else "cardinal-stand" in the temporary
// folder): the file "store" there says who wrote it, and "serving" is held open while it serves.
using Cardinal.Core.Typed;
using Cardinal.Stand;

var home = Environment.GetEnvironmentVariable("CARDINAL_STAND_HOME") is { Length: > 0 } h
    ? h : Path.Combine(Path.GetTempPath(), "cardinal-stand");
var store = new Home(home);
using var output = Console.OpenStandardOutput();
switch (args)
{
    case ["--store"]:
        output.Write(Wire.EncodeReply(store.Says()));
        return 0;
    case ["--clear"]:
        output.Write(store.Clear() is { } why ? Requests.Error(Statuses.Failed, why) : Wire.EncodeReply(new Records.Program.Clear()));
        return 0;
}
var world = new World();
var sockets = new List<string>();
var at = 0;
for (; at < args.Length && args[at] != "--ask"; at++)
{
    if (args[at] == "--always-on" && at + 1 < args.Length) world.DeviceAt(args[++at]).AlwaysOn = true;
    sockets.Add(args[at]);
}
var usable = sockets.Count > 0;
while (usable && at < args.Length)
{
    var next = Array.IndexOf(args, "--ask", at + 1) is var n and >= 0 ? n : args.Length;
    usable = next - at >= 5 && sockets.Contains(args[at + 1]) && args[at + 3] is "space" or "new-space" or "share";
    if (usable) world.Ask(args[at + 1], args[at + 2], args[at + 3], args[at + 4], args[(at + 5)..next]);
    at = next;
}
if (!usable)
{
    Console.Error.WriteLine("Cardinal.Stand [--always-on] <socket> [[--always-on] <socket> …] [--ask <socket> <program> space|new-space|share <what> [<space> …]] … | --store | --clear");
    return 2;
}
if (store.Serve() is { } refused)
{
    Console.Error.WriteLine(refused);
    return 1;
}
await Server.ServeAsync(world, sockets, CancellationToken.None);
return 0;
