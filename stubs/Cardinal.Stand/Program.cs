// A stand-in for Cardinal's backend service, which is not in this repository and is not rebuilt
// here. It serves the Core's wire protocol on Unix seqpacket sockets, one for each device named
// on its command line, all of them in one world held in memory, so that the devices of different
// people can meet. Its answers come from what the devices asked before; requests the Core never
// sends are refused as unknown.
//
//   Cardinal.Stand <socket> [<socket> …]   serve, one device on each socket; a socket given as
//                                          --always-on <socket> is an always-on device's, which
//                                          can keep messages for its person's contacts and groups
//   Cardinal.Stand --store                 say what its store holds, as the window asks the backend
//   Cardinal.Stand --clear                 remove its store, unless it is serving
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
    case []:
        Console.Error.WriteLine("Cardinal.Stand [--always-on] <socket> [[--always-on] <socket> …] | --store | --clear");
        return 2;
}
if (store.Serve() is { } refused)
{
    Console.Error.WriteLine(refused);
    return 1;
}
var world = new World();
var sockets = new List<string>();
for (var i = 0; i < args.Length; i++)
{
    if (args[i] == "--always-on" && i + 1 < args.Length) world.DeviceAt(args[++i]).AlwaysOn = true;
    sockets.Add(args[i]);
}
await Server.ServeAsync(world, sockets, CancellationToken.None);
return 0;
