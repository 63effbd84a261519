// Stand-in for the Silverlight browser plug-in: the console program. It starts the application
// package named by its arguments (PluginHost), then carries out the commands read from its input, one
// a line, running the application's posted work (network replies) while it waits for the next one.
// The end of the input closes the page. A fatal error is printed and ends the program with code 1.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace SilverlightHost
{
    public static class Program
    {
        const string Usage =
@"usage: SilverlightHost <package.xap | http://.../package.xap> [--initParams ""id=...,manifest=...,playerservice=...""]
         [--page URL] [--storage DIR] [--size 1280x720] [--screen 1920x1080] [--manifest FILE] [--options FILE]";

        public static int Main(string[] args)
        {
            PluginHost host;
            try
            {
                host = PluginHost.FromArguments(args, Console.Out);
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }

            try
            {
                host.Start();
                var lines = new BlockingCollection<string>();
                var reader = new Thread(() =>
                {
                    string line;
                    while ((line = Console.In.ReadLine()) != null)
                        lines.Add(line);
                    lines.CompleteAdding();
                }) { IsBackground = true, Name = "input" };
                reader.Start();

                bool echo = Console.IsInputRedirected;
                while (!host.IsClosed)
                {
                    if (lines.TryTake(out string line))
                    {
                        if (echo)
                            Console.Out.WriteLine("> " + line);
                        host.Execute(line);
                    }
                    else if (lines.IsCompleted)
                        host.Close();
                    else
                        host.RunUntil(() => lines.Count > 0 || lines.IsCompleted, TimeSpan.FromMilliseconds(250));
                }
                host.Dispose();
                return 0;
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine("fatal: " + ex.GetType().Name + ": " + ex.Message);
                Console.Error.WriteLine(ex);
                return 1;
            }
        }
    }
}
