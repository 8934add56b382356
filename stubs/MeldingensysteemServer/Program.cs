// Stand-in for the Meldingensysteem ticket service: MeldingensysteemServer.exe PORT SEED.json serves the
// seeded service on http://127.0.0.1:PORT/ until it is stopped.
using System;
using System.Threading;

namespace Stubs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new MeldingensysteemServer(args[1]);
            server.Start(int.Parse(args[0]));
            Console.WriteLine(server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
