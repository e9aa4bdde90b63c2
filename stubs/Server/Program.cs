// Stand-in for the game's account server, as a program: serves the loopback prefix given as the
// first argument (default http://127.0.0.1:5080/) until killed, printing one line per request.
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            AccountServer server = new AccountServer(prefix);
            server.RequestLogged = (method, path, status) => Console.WriteLine(method + " " + path + " " + status);
            server.Start();
            Console.WriteLine("Account server listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
