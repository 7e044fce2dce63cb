/*
 * Runs the API stub as a child dotnet process on a free loopback port and exposes its URL and
 * console output to the tests. xUnit creates one instance for every class in the "Mvx" collection
 * and disposes it when the collection ends, which kills the process.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace Soltanix.Tests
{
    /// <summary>Starts stubs/SoltanixApi on 127.0.0.1 for the test run, with its example seed.</summary>
    public class ServerFixture : IDisposable
    {
        private readonly Process _server;

        public ServerFixture()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so the server can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";

            var dir = AppContext.BaseDirectory;
            // The repository root is the base directory up to its first tests folder; with no such
            // folder IndexOf gives -1 and Substring throws.
            var root = dir.Substring(0, dir.IndexOf(Path.DirectorySeparatorChar + "tests" + Path.DirectorySeparatorChar, StringComparison.Ordinal));
            var server = Path.Combine(root, "stubs", "SoltanixApi", "bin", "Debug", "net10.0", "SoltanixApi.dll");
            var seed = Path.Combine(root, "stubs", "SoltanixApi", "seed.json");
            // Paths are quoted for spaces, and the URL is passed without its trailing slash.
            _server = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" --urls {1} --seed \"{2}\"", server, Url.TrimEnd('/'), seed))
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
            // Output lines are queued as they arrive; a null line marks the end of the stream.
            _server.OutputDataReceived += (s, e) => { if (e.Data != null) Output.Enqueue(e.Data); };
            _server.BeginOutputReadLine();

            using (var client = new HttpClient())
                for (var i = 0; i < 100; i++)
                {
                    // Polls up to 100 times at 100 ms; any HTTP response, even an error status,
                    // means the server is up, since GetAsync only throws when it cannot connect.
                    try { client.GetAsync(Url).Wait(); return; }
                    catch (AggregateException) { Thread.Sleep(100); }
                }
            throw new InvalidOperationException("The backend stand-in did not start at " + Url);
        }

        public string Url { get; private set; }

        /// <summary>The server's console lines: one for each mail, contact, abuse or share it records.</summary>
        public readonly ConcurrentQueue<string> Output = new ConcurrentQueue<string>();

        public void Dispose()
        {
            // Kills the whole process tree, not only the dotnet host.
            _server.Kill(true);
        }
    }

    /// <summary>
    /// Ties ServerFixture to the "Mvx" collection so its classes share one server and do not run in
    /// parallel.
    /// </summary>
    [CollectionDefinition("Mvx")]
    public class MvxCollection : ICollectionFixture<ServerFixture>
    {
    }
}
