// Stand-in for the networking SDK's hosted room server: the console entry point.
// Usage: dotnet run --project stubs/RoomServer -- [port]   (default 7777, loopback only)
using System;
using System.Threading;

namespace RoomServer {
    public static class Program {
        public static void Main(string[] args) {
            int port = args.Length > 0 ? int.Parse(args[0]) : 7777;
            var server = new Server(port);
            server.Start();
            Console.WriteLine($"room server listening on 127.0.0.1:{server.Port}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
