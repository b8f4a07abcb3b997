// Plain stand-in for the game's master server: serves on UDP port 14343 until Ctrl+C.
using System;
using System.Threading;

namespace MasterServer
{
    static class Program
    {
        static void Main()
        {
            var server = new MasterServerCore();
            server.Start();
            Console.WriteLine("Master server listening on UDP port {0}", server.Port);

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            server.Stop();
        }
    }
}
