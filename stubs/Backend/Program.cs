// Stand-in of the app's outside servers for local runs: entry point.
// One process on 127.0.0.1: a front proxy (HTTP_PROXY/HTTPS_PROXY target, TLS for CONNECT) that hands every
// request to an internal Kestrel app on another loopback port, which answers for all the app's hosts.
using System.Net;
using Backend;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

string projectDir = FindProjectDir();
int port = 5080;
string caPath = Path.Combine(projectDir, "out", "ca.pem");
string dataDir = Path.Combine(projectDir, "data");
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--port": port = int.Parse(args[i + 1]); break;
        case "--ca": caPath = Path.GetFullPath(args[i + 1]); break;
        case "--data": dataDir = Path.GetFullPath(args[i + 1]); break;
        default: Console.Error.WriteLine($"unknown option {args[i]}"); return 2;
    }
}

var certs = new CertStore();
Directory.CreateDirectory(Path.GetDirectoryName(caPath)!);
File.WriteAllText(caPath, certs.CaPem);

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = projectDir });
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(3));
builder.WebHost.ConfigureKestrel(k =>
{
    k.Listen(IPAddress.Loopback, 0);
    k.AllowHostHeaderOverride = true; // absolute-form proxy requests carry their own authority
    k.Limits.MaxRequestBodySize = 4 * 1024 * 1024;
});

var app = builder.Build();
var state = new State(dataDir);
Routes.Map(app, state);
await app.StartAsync();

var inner = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
var proxy = new FrontProxy(port, inner.Port, certs);
var proxyTask = proxy.RunAsync(app.Lifetime.ApplicationStopping);
Console.WriteLine($"backend stand-in: proxy and operator on http://127.0.0.1:{port}, CA at {caPath}, data from {dataDir}");
await app.WaitForShutdownAsync();
await proxyTask;
return 0;

static string FindProjectDir()
{
    for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        if (File.Exists(Path.Combine(d.FullName, "Backend.csproj"))) return d.FullName;
    var fromRoot = Path.Combine(Directory.GetCurrentDirectory(), "stubs", "Backend");
    return Directory.Exists(fromRoot) ? fromRoot : Directory.GetCurrentDirectory();
}
