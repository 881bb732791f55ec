/*
 * Runs the two processes the job tests drive. BackendFixture starts the backend on a free loopback
 * port and waits until it has written its CA file and answers on the operator log endpoint; one
 * instance is shared through the App collection. Each AppSession starts the device process with
 * the backend as its HTTP and HTTPS proxy, that CA as its trusted roots and a fresh storage
 * directory, and collects the device's standard output. Tests read the last printed screen through
 * Screen and WaitFor. They act by finding a numbered control line and writing tap, type or set
 * commands to the device's standard input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace SELDENOR.Mobile.Tests
{
    /// <summary>
    /// The backend stand-in, started once for the job tests; every app talks to it as its proxy.
    /// </summary>
    public sealed class BackendFixture : IDisposable
    {
        private readonly Process _process;

        public BackendFixture()
        {
            // Binding to port 0 lets the OS pick a free port. The listener is stopped at once so
            // the backend can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            CaFile = Path.Combine(Directory.CreateTempSubdirectory("backend").FullName, "ca.pem");
            _process = AppSession.Run(AppSession.Built("stubs/Backend", "Backend.dll"), $"--port {Port} --ca {CaFile}", null);
            _process.BeginOutputReadLine();
            var deadline = DateTime.UtcNow.AddSeconds(30);
            // The backend counts as ready once the CA file exists and the operator log answers;
            // Log returns null on any failure.
            while (!File.Exists(CaFile) || Log() == null)
            {
                if (DateTime.UtcNow > deadline) { throw new TimeoutException("backend did not start"); }
                Thread.Sleep(200);
            }
        }

        public int Port { get; }

        public string CaFile { get; }

        public string Operator(string path, string body = null, HttpMethod method = null)
        {
            // UseProxy is off so operator calls go straight to loopback rather than through any
            // proxy settings of the test process.
            using var http = new HttpClient(new HttpClientHandler { UseProxy = false });
            // When no method is given, a body makes a POST and no body makes a GET. The
            // AccountJobTests constructor passes DELETE explicitly.
            var request = new HttpRequestMessage(method ?? (body == null ? HttpMethod.Get : HttpMethod.Post), $"http://127.0.0.1:{Port}/operator/{path}");
            if (body != null) { request.Content = new StringContent(body, Encoding.UTF8, "application/json"); }
            return http.Send(request).Content.ReadAsStringAsync().Result;
        }

        public string Log()
        {
            try { return Operator("log"); } catch (Exception) { return null; }
        }

        /// <summary>
        /// Waits until a request whose log line holds all the texts has reached the backend.
        /// </summary>
        public string WaitForRequest(params string[] texts)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                // Each log line is one request. The first line containing every given fragment is
                // returned as raw JSON text.
                var line = Log()?.Split('\n').FirstOrDefault(l => texts.All(l.Contains));
                if (line != null) { return line; }
                if (DateTime.UtcNow > deadline) { throw new TimeoutException("no request with " + string.Join(", ", texts) + "\n" + Log()); }
                Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            try { _process.Kill(true); } catch (InvalidOperationException) { }
        }
    }

    /// <summary>
    /// Test classes marked with Collection("App") share the one BackendFixture. Because xUnit runs
    /// a collection's tests one after another, they never use its log at the same time.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<BackendFixture>
    {
    }

    /// <summary>
    /// One run of the app on the device stand-in, as its launcher starts it, with a fresh device
    /// storage; the screen is read from what the device prints.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly Process _process;
        /// <summary>
        /// Filled from the output event on another thread, so every read and write takes this lock.
        /// </summary>
        private readonly StringBuilder _output = new StringBuilder();

        public AppSession(BackendFixture backend, string intentData = null)
        {
            var storage = Directory.CreateTempSubdirectory("device").FullName;
            _process = Run(Built("stubs/Android/Device", "Device.dll"), intentData ?? string.Empty, psi =>
            {
                // All app traffic, HTTP and HTTPS, goes through the backend, except the loopback
                // addresses listed in NO_PROXY.
                psi.Environment["HTTPS_PROXY"] = psi.Environment["HTTP_PROXY"] = $"http://127.0.0.1:{backend.Port}";
                psi.Environment["NO_PROXY"] = "127.0.0.1,localhost";
                // SSL_CERT_FILE makes the backend's CA trusted, so the app accepts the backend on
                // intercepted HTTPS connections.
                psi.Environment["SSL_CERT_FILE"] = backend.CaFile;
                // Data and temporary files both go to this session's own directory, so no state
                // carries over from an earlier session.
                psi.Environment["XDG_DATA_HOME"] = psi.Environment["TMPDIR"] = storage;
                psi.RedirectStandardInput = true;
            });
            _process.OutputDataReceived += (s, e) => { lock (_output) { _output.AppendLine(e.Data); } };
            _process.BeginOutputReadLine();
        }

        public string Output { get { lock (_output) { return _output.ToString(); } } }

        /// <summary>
        /// The last screen the device printed.
        /// </summary>
        public string Screen
        {
            get
            {
                var output = Output;
                // A screen runs from the last "=== " header to the next line starting with ===.
                // For example, lines "=== GalleryPage", "[1] (button) BELÉPÉS", "===" give the
                // first two lines. A screen whose closing line has not arrived yet reads as empty.
                var start = output.LastIndexOf("=== ", StringComparison.Ordinal);
                var end = start < 0 ? -1 : output.IndexOf("\n===", start, StringComparison.Ordinal);
                return end < 0 ? string.Empty : output.Substring(start, end - start);
            }
        }

        public string WaitFor(string text, int seconds = 30) => WaitFor(screen => screen.Contains(text), text, seconds);

        public string WaitFor(Func<string, bool> condition, string what, int seconds = 30)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                var screen = Screen;
                if (condition(screen)) { return screen; }
                // Also fails early when the device process has exited, putting its whole output in
                // the message.
                if (DateTime.UtcNow > deadline || _process.HasExited) { throw new TimeoutException($"no screen with {what}\n{Output}"); }
                Thread.Sleep(100);
            }
        }

        public void Send(string command)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.Flush();
        }

        /// <summary>
        /// The number of the first control on the screen whose line holds the text.
        /// </summary>
        public int Control(string text)
        {
            // Multiline makes ^ match at each line start, so a line "[3] (button) Weboldalunk"
            // yields 3 for the text Weboldalunk. The text is escaped and matched literally, not as
            // a pattern.
            var screen = WaitFor(s => Regex.IsMatch(s, @"^\[\d+\] .*" + Regex.Escape(text), RegexOptions.Multiline), text);
            return int.Parse(Regex.Match(screen, @"^\[(\d+)\] .*" + Regex.Escape(text), RegexOptions.Multiline).Groups[1].Value);
        }

        public void Tap(string text) => Send($"tap {Control(text)}");

        public void Type(string text, string value) => Send($"type {Control(text)} {value}");

        public void Set(string text, string value) => Send($"set {Control(text)} {value}");

        internal static string Built(string project, string file)
        {
            var root = AppContext.BaseDirectory;
            // Walks up from the test output folder to the folder that holds the solution file.
            while (!File.Exists(Path.Combine(root, "SELDENOR.Mobile.sln"))) { root = Path.GetDirectoryName(root.TrimEnd('/')); }
            // Of all matching builds under the project's bin folder, the most recently written one
            // is used.
            return Directory.GetFiles(Path.Combine(root, project, "bin"), file, SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
        }

        internal static Process Run(string dll, string arguments, Action<ProcessStartInfo> configure)
        {
            var psi = new ProcessStartInfo("dotnet", $"\"{dll}\" {arguments}") { RedirectStandardOutput = true, UseShellExecute = false };
            configure?.Invoke(psi);
            return Process.Start(psi);
        }

        public void Dispose()
        {
            try { _process.Kill(true); } catch (InvalidOperationException) { }
        }
    }
}
