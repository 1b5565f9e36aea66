// Stand-in for the product's update server: command line of Server.cs.
using System;
using System.Threading;

namespace UpdateServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: UpdateServer PORT INSTALLER [VERSION]");
                return 2;
            }
            using (var server = new Server(port, args[1], args.Length > 2 ? args[2] : null))
            {
                server.Start();
                Console.WriteLine("Update server on http://127.0.0.1:" + port + "/ (Ctrl+C ends it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
