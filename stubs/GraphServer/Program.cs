// Stand-in for the Microsoft Graph service: GraphServer.exe PORT SEED.json serves the seeded tenant
// on http://127.0.0.1:PORT/v1.0 until it is stopped.
using System;
using System.Threading;

namespace Stubs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new GraphServer(args[1]);
            server.Start(int.Parse(args[0]));
            Console.WriteLine(server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
