// Stand-in for the player's web service: the server itself (Kestrel on 127.0.0.1 only), which the
// program runs and tests start in-process. POSTs are SOAP calls to the player service, at whatever
// address the page gives the player (the README uses /PlayerService.svc); GETs are files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace PlayerService
{
    public sealed class PlayerServiceHost : IDisposable
    {
        private readonly WebApplication app;

        private PlayerServiceHost(WebApplication app, PlayerServiceOperations operations, Uri baseUri)
        {
            this.app = app;
            Operations = operations;
            BaseUri = baseUri;
        }

        /// <summary>http://127.0.0.1:port/</summary>
        public Uri BaseUri { get; }

        /// <summary>The service's address as the README gives it to the player.</summary>
        public Uri ServiceUri => new Uri(BaseUri, "PlayerService.svc");

        /// <summary>The operations, with what the player has sent (Questions, Invites, Reports, Output).</summary>
        public PlayerServiceOperations Operations { get; }

        /// <summary>
        /// Starts the service on 127.0.0.1:<paramref name="port"/> (0: a free port) over the data folder;
        /// what the player sends is printed to <paramref name="output"/> (none when null).
        /// </summary>
        public static PlayerServiceHost Start(string dataDirectory, int port = 0, string xapFile = null, TextWriter output = null)
        {
            string root = Path.GetFullPath(dataDirectory).TrimEnd(Path.DirectorySeparatorChar);
            if (!Directory.Exists(root))
                throw new DirectoryNotFoundException("No data folder " + root);
            if (xapFile != null && !File.Exists(xapFile))
                throw new FileNotFoundException("No application package " + xapFile, xapFile);

            WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions { ContentRootPath = root });
            builder.WebHost.UseKestrelCore().ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
            WebApplication app = builder.Build();

            var store = new PresentationStore(root, DateTime.UtcNow);
            var operations = new PlayerServiceOperations(store, output ?? TextWriter.Null);
            var files = new FileEndpoint(store, xapFile == null ? null : Path.GetFullPath(xapFile));
            app.Run(context =>
            {
                if (HttpMethods.IsPost(context.Request.Method))
                    return SoapEndpoint.Handle(context, operations);
                if (HttpMethods.IsGet(context.Request.Method) || HttpMethods.IsHead(context.Request.Method))
                    return files.Handle(context);
                context.Response.StatusCode = 405;
                return System.Threading.Tasks.Task.CompletedTask;
            });
            app.StartAsync().GetAwaiter().GetResult();

            ICollection<string> addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;
            var baseUri = new Uri(addresses.First().TrimEnd('/') + "/");
            operations.BaseUri = baseUri;
            return new PlayerServiceHost(app, operations, baseUri);
        }

        /// <summary>Blocks until the program is asked to stop (Ctrl+C or a TERM signal).</summary>
        public void WaitForShutdown() => app.Lifetime.ApplicationStopping.WaitHandle.WaitOne();

        public void Stop()
        {
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public void Dispose() => Stop();
    }
}
