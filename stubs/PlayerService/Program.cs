// Stand-in for the player's web service: the program.
//   dotnet run --project stubs/PlayerService -- --data DIR [--port N] [--xap FILE]
// prints "listening on http://127.0.0.1:N/" first (N picked when --port is 0 or left out), then one
// line for each thing the player sends, and runs until it is stopped (Ctrl+C or a TERM signal).
using System;

namespace PlayerService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null, xap = null;
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--xap": xap = args[i + 1]; break;
                    default: data = null; i = args.Length; break;
                }
            }
            if (data == null || args.Length % 2 != 0)
            {
                Console.Error.WriteLine("usage: PlayerService --data DIR [--port N] [--xap FILE]");
                return 2;
            }

            using PlayerServiceHost host = PlayerServiceHost.Start(data, port, xap, Console.Out);
            Console.WriteLine("listening on " + host.BaseUri);
            host.WaitForShutdown();
            return 0;
        }
    }
}
