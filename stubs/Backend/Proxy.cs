// Stand-in of the app's outside servers for local runs: the front proxy and its certificates.
// The app is pointed at it through HTTPS_PROXY/HTTP_PROXY. CONNECT host:443 gets "200", then TLS with a
// certificate for that host signed by a CA made at start; the decrypted bytes, plain absolute-form proxy
// requests and direct requests are all piped to the internal Kestrel app, which routes by Host and path.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Backend;

public sealed class CertStore
{
    readonly X509Certificate2 _ca;
    readonly RSA _leafKey = RSA.Create(2048);
    readonly ConcurrentDictionary<string, SslStreamCertificateContext> _leaves = new(StringComparer.OrdinalIgnoreCase);

    public CertStore()
    {
        using var key = RSA.Create(2048);
        var req = new CertificateRequest("CN=Backend stand-in local CA", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.DigitalSignature, true));
        req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
        _ca = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        CaPem = _ca.ExportCertificatePem() + "\n";
    }

    public string CaPem { get; }

    public SslStreamCertificateContext For(string host) => _leaves.GetOrAdd(host, h =>
    {
        var req = new CertificateRequest($"CN={h}", _leafKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        if (IPAddress.TryParse(h, out var ip)) san.AddIpAddress(ip); else san.AddDnsName(h);
        req.CertificateExtensions.Add(san.Build());
        req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
        req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
        req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        req.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(_ca, true, false));
        var serial = RandomNumberGenerator.GetBytes(12);
        serial[0] &= 0x7f;
        using var cert = req.Create(_ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), serial);
        using var withKey = cert.CopyWithPrivateKey(_leafKey);
        var leaf = X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pfx), null);
        return SslStreamCertificateContext.Create(leaf, new X509Certificate2Collection(_ca), offline: true);
    });
}

public sealed class FrontProxy(int port, int innerPort, CertStore certs)
{
    public async Task RunAsync(CancellationToken stop)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        try
        {
            while (!stop.IsCancellationRequested)
            {
                var client = await listener.AcceptTcpClientAsync(stop);
                _ = Task.Run(() => HandleAsync(client, stop));
            }
        }
        catch (OperationCanceledException) { }
        finally { listener.Stop(); }
    }

    async Task HandleAsync(TcpClient client, CancellationToken stop)
    {
        Stream front = null;
        TcpClient upstream = null;
        try
        {
            client.NoDelay = true;
            var ns = client.GetStream();
            front = ns;
            var head = new MemoryStream();
            var buf = new byte[8192];
            // Read the request line; for CONNECT read the whole header block.
            while (true)
            {
                int n = await ns.ReadAsync(buf, stop);
                if (n == 0) return;
                head.Write(buf, 0, n);
                var text = Encoding.ASCII.GetString(head.GetBuffer(), 0, (int)head.Length);
                int eol = text.IndexOf("\r\n", StringComparison.Ordinal);
                if (eol < 0) { if (head.Length > 65536) return; continue; }
                if (!text.StartsWith("CONNECT ", StringComparison.OrdinalIgnoreCase)) break;
                if (!text.Contains("\r\n\r\n")) continue;
                string target = text[8..eol].Split(' ')[0];
                int colon = target.LastIndexOf(':');
                string host = (colon > 0 && !target.EndsWith(']') ? target[..colon] : target).Trim('[', ']');
                await ns.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"), stop);
                var ssl = new SslStream(ns, false);
                front = ssl;
                await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions { ServerCertificateContext = certs.For(host) }, stop);
                head.SetLength(0);
                break;
            }
            upstream = new TcpClient { NoDelay = true };
            await upstream.ConnectAsync(IPAddress.Loopback, innerPort, stop);
            var up = upstream.GetStream();
            if (head.Length > 0) await up.WriteAsync(head.ToArray(), stop);
            await Task.WhenAny(PumpAsync(front, up, stop), PumpAsync(up, front, stop));
        }
        catch (Exception e) when (e is IOException or SocketException or OperationCanceledException or System.Security.Authentication.AuthenticationException or ObjectDisposedException) { }
        finally
        {
            upstream?.Dispose();
            front?.Dispose();
            client.Dispose();
        }
    }

    static async Task PumpAsync(Stream from, Stream to, CancellationToken stop)
    {
        var buf = new byte[16384];
        try
        {
            int n;
            while ((n = await from.ReadAsync(buf, stop)) > 0)
            {
                await to.WriteAsync(buf.AsMemory(0, n), stop);
                await to.FlushAsync(stop);
            }
        }
        catch (Exception e) when (e is IOException or SocketException or OperationCanceledException or ObjectDisposedException) { }
    }
}
