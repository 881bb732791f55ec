// Stand-in of the app's outside servers for local runs: the HTTP routes of the internal app.
// Routes go by path (the hosts' paths do not overlap): Mobile Apps login and custom APIs (vote-backend,
// token-service, status-service), event hub / rating hub / notification hub posts (*.servicebus.example),
// the SignalR 2 persistent connection and its /api/signal fallback, Gemius pings, the operator commands
// (direct requests to 127.0.0.1 only) and, for every other GET, the data folder.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Channels;
using Microsoft.AspNetCore.Http.Features;

namespace Backend;

public static class Routes
{
    const string EventHubHost = "https://eventhub.servicebus.example";
    static readonly byte[] BlankPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

    static IResult Json(object o, int status = 200) =>
        Results.Text(JsonSerializer.Serialize(o, State.JsonOut), "application/json; charset=utf-8", Encoding.UTF8, status);

    static string Body(HttpContext c) => c.Items["body"] as string ?? "";
    static bool Direct(HttpContext c) => c.Request.Host.Host is "127.0.0.1" or "localhost";
    static uint? U(string s) => uint.TryParse(s, out var v) ? v : null;

    public static void Map(WebApplication app, State s)
    {
        var stopping = app.Lifetime.ApplicationStopping;

        // Every arrival is logged (operator log reads excepted) and printed as one line.
        app.Use(async (ctx, next) =>
        {
            string body = "";
            if (ctx.Request.ContentLength > 0 || ctx.Request.Headers.TransferEncoding.Count > 0)
            {
                ctx.Request.EnableBuffering();
                body = await new StreamReader(ctx.Request.Body, Encoding.UTF8, leaveOpen: true).ReadToEndAsync();
                ctx.Request.Body.Position = 0;
            }
            ctx.Items["body"] = body;
            if (!(Direct(ctx) && ctx.Request.Path.StartsWithSegments("/operator/log")))
                s.Log(ctx.Request.Method, ctx.Request.Host.Value, ctx.Request.Path + ctx.Request.QueryString, body, ctx.Request.Headers.Authorization.FirstOrDefault());
            await next();
        });

        // ---- Mobile Apps: login (token flow POST, server flow GET ?device=...), refresh ----
        app.MapPost("/.auth/login/{provider}", (string provider, HttpContext c) =>
        {
            string token = null;
            try { var o = State.Parse(Body(c)) as JsonObject; token = (string)(o?["access_token"] ?? o?["id_token"] ?? o?["authorization_code"]); }
            catch (Exception) { }
            // Any non-empty provider token is accepted without asking the provider to validate it,
            // unlike App Service authentication. The user id is a hash of the provider name and
            // the token, so the same token always maps to the same user.
            return string.IsNullOrWhiteSpace(token) ? Json(new { error = "empty token" }, 401) : Json(Login(provider, token));
        });
        // The server flow returns a token as JSON at once for the given device, instead of
        // redirecting the browser to the provider's login page as App Service does.
        app.MapGet("/.auth/login/{provider}", (string provider, string device) =>
            string.IsNullOrWhiteSpace(device) ? Json(new { error = "device missing" }, 401) : Json(Login(provider, "device:" + device)));
        app.MapGet("/.auth/refresh", (HttpContext c) =>
        {
            // Refresh only reissues a token from the sub and idp of the presented one. It keeps no
            // provider tokens and contacts no provider.
            var p = JwtPayload(c.Request.Headers["X-ZUMO-AUTH"]);
            return p == null ? Json(new { error = "X-ZUMO-AUTH missing or invalid" }, 401)
                : Json(Issue((string)p["sub"], (string)p["idp"]));
        });

        // ---- Mobile Apps custom APIs ----
        app.MapPost("/api/userregistration", (HttpContext c) => Json(new { registered = true, user = User(c) }));

        app.MapGet("/api/voteresult", (string voteid) =>
        {
            if (U(voteid) is not uint v) return Json(new { error = "voteid" }, 400);
            lock (s.Gate)
            {
                var counts = new SortedDictionary<uint, int>(s.Votes.GetValueOrDefault(v) ?? new());
                foreach (var a in s.VoteAnswers.GetValueOrDefault(v) ?? new()) counts.TryAdd(a, 0);
                int total = counts.Values.Sum();
                return Json(counts.Select(kv => new { i = kv.Key, p = total == 0 ? 0 : (int)Math.Round(100.0 * kv.Value / total), c = kv.Value }));
            }
        });

        app.MapGet("/api/sas", (HttpContext c) =>
        {
            var q = c.Request.Query;
            string mode = ((string)q["mode"] ?? "").ToLowerInvariant();
            string id = mode switch { "comment" => q["appid"], "quiz" => q["quizId"], _ => q["id"] };
            if (mode is not ("checkin" or "vote" or "comment" or "clicker" or "quiz") || string.IsNullOrEmpty(id) || id.Contains('/'))
                return Json(new { error = "mode and id required" }, 400);
            uint? game = U(q["gameId"]);
            long ttl = 3600;
            if (mode == "quiz")
            {
                var quiz = U(id) is uint qid ? s.Quiz(qid) : new QuizInfo();
                lock (s.Gate) { quiz.GameId ??= game; }
                // Seconds until the quiz frame's planned close, plus the 10 s the app takes off.
                var left = quiz.PlannedCloseUtc is DateTime close ? Math.Ceiling((close - DateTime.UtcNow).TotalSeconds) : 60;
                ttl = (long)Math.Max(0, left) + 10;
            }
            // The sig is random hex kept in Tokens so that later hub posts can be tied to the
            // user, mode and game. A real SAS signature is an HMAC computed with a shared key.
            var sig = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            lock (s.Gate) s.Tokens[sig] = new TokenInfo(User(c), mode, id, game);
            var sr = Uri.EscapeDataString($"{EventHubHost}/{mode}/{Uri.EscapeDataString(id)}/messages");
            var se = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ttl;
            return Json(new { SASToken = $"SharedAccessSignature sr={sr}&sig={sig}&se={se}&skn=send", PublisherName = id, TTL = ttl });
        });

        app.MapGet("/api/clicker", (string id) =>
        {
            if (U(id) is not uint cid) return Json(new { error = "id" }, 400);
            lock (s.Gate)
            {
                long total = s.ClickerLatest.GetValueOrDefault(cid)?.Values.Sum(v => (long)v) ?? 0;
                var since = DateTime.UtcNow.AddSeconds(-10);
                long recent = s.ClickerHits.GetValueOrDefault(cid)?.Where(h => h.At >= since).Sum(h => (long)h.Delta) ?? 0;
                return Json(new { c = total, t = (long)Math.Round(recent / 10.0) });
            }
        });

        app.MapGet("/api/quizcredit", (HttpContext c, string gameId, string quizId) =>
            U(gameId) is uint g ? Json(s.QuizCredit(User(c), g)) : Json(new { error = "gameId" }, 400));

        app.MapGet("/api/quizstatistics", (string gameId, string quizId) =>
        {
            if (U(quizId) is not uint qid) return Json(new { error = "quizId" }, 400);
            lock (s.Gate)
            {
                var sums = new SortedDictionary<uint, long>();
                foreach (var stakes in s.Quiz(qid).Stakes.Values)
                    foreach (var (a, cr) in stakes) sums[a] = sums.GetValueOrDefault(a) + cr;
                long total = sums.Values.Sum();
                return Json(sums.Select(kv => new { i = kv.Key, p = total == 0 ? 0m : Math.Round(100m * kv.Value / total, 1), c = kv.Value }));
            }
        });

        app.MapPost("/api/StandaloneGSResult", (HttpContext c) =>
        {
            try { _ = State.Parse(Body(c)) as JsonObject ?? throw new JsonException(); }
            catch (Exception) { return Json(new { error = "result JSON expected" }, 400); }
            return Json(true);
        });

        // ---- Event hub (SAS from /api/sas), rating hub, notification hub ----
        app.MapPost("/{mode}/{id}/messages", (string mode, string id, HttpContext c) =>
        {
            if (!SasOk(c, out var sig)) return Results.Text("SAS Authorization required", statusCode: 401);
            TokenInfo tok;
            lock (s.Gate) tok = s.Tokens.GetValueOrDefault(sig);
            string user = tok?.User ?? "anonymous", body = Body(c);
            mode = mode.ToLowerInvariant();
            try
            {
                lock (s.Gate)
                {
                    switch (mode)
                    {
                        case "vote":
                        {
                            var o = (JsonObject)State.Parse(body);
                            uint v = (uint?)o["v"] ?? U(id) ?? 0;
                            if (!s.Votes.TryGetValue(v, out var t)) s.Votes[v] = t = new();
                            foreach (var a in (JsonArray)o["a"]) t[(uint)a] = t.GetValueOrDefault((uint)a) + 1;
                            break;
                        }
                        case "checkin":
                        {
                            var o = (JsonObject)State.Parse(body);
                            uint v = (uint?)o["bi"] ?? U(id) ?? 0;
                            s.CheckIns[v] = s.CheckIns.GetValueOrDefault(v) + 1;
                            break;
                        }
                        case "clicker":
                        {
                            uint n = (uint)State.Parse(body)["ClickerResult"], cid = U(id) ?? 0;
                            if (!s.ClickerLatest.TryGetValue(cid, out var perUser)) s.ClickerLatest[cid] = perUser = new();
                            uint old = perUser.GetValueOrDefault(user);
                            perUser[user] = Math.Max(old, n);
                            if (n > old)
                            {
                                if (!s.ClickerHits.TryGetValue(cid, out var hits)) s.ClickerHits[cid] = hits = new();
                                hits.Add((DateTime.UtcNow, n - old));
                            }
                            break;
                        }
                        case "quiz":
                        {
                            var o = (JsonObject)State.Parse(body);
                            var quiz = s.Quiz(U(id) ?? 0);
                            quiz.GameId ??= tok?.GameId;
                            quiz.Stakes[user] = ((JsonArray)o["d"]).OfType<JsonObject>()
                                .GroupBy(d => (uint)d["i"]).ToDictionary(g => g.Key, g => g.Aggregate(0u, (x, d) => x + (uint)d["c"]));
                            break;
                        }
                        case "comment":
                            s.Comments.Add($"{id}: {body}");
                            break;
                        default:
                            return Results.NotFound();
                    }
                }
            }
            catch (Exception e) when (e is JsonException or InvalidCastException or InvalidOperationException or NullReferenceException or FormatException)
            {
                return Results.Text("malformed message: " + e.Message, statusCode: 400);
            }
            return Results.StatusCode(201);
        });
        // Rating hub messages are only SAS-checked and answered 201. The body is not stored,
        // unlike a real event hub, though the logging middleware still records it.
        app.MapPost("/ratinghub/messages", (HttpContext c) => SasOk(c, out _) ? Results.StatusCode(201) : Results.Text("SAS Authorization required", statusCode: 401));
        // Installation PUT and DELETE only check the SAS and answer 200. Nothing is validated or
        // stored, unlike a real notification hub.
        app.MapMethods("/push-hub/installations/{id}", ["PUT", "DELETE"], (HttpContext c) =>
            SasOk(c, out _) ? Results.Ok() : Results.Text("SAS Authorization required", statusCode: 401));

        // ---- SignalR 2 persistent connection, per show at /signalr/{app}, and its HTTP fallback ----
        app.MapMethods("/signalr/{app}/{action}", ["GET", "POST"], async (string app, string action, HttpContext c) =>
        {
            switch (action)
            {
                case "negotiate":
                    // Negotiate turns off WebSockets, and only serverSentEvents connect or
                    // reconnect is served; other transports get 400. An ASP.NET SignalR 2 server
                    // also offers WebSockets, long polling and forever frame.
                    return Results.Text("{\"Url\":\"/signalr/" + app + "\",\"ConnectionToken\":\"" + Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)) +
                        "\",\"ConnectionId\":\"" + Guid.NewGuid() + "\",\"KeepAliveTimeout\":20.0,\"DisconnectTimeout\":30.0,\"ConnectionTimeout\":110.0," +
                        "\"TryWebSockets\":false,\"ProtocolVersion\":\"1.5\",\"TransportConnectTimeout\":5.0,\"LongPollDelay\":0.0}", "application/json; charset=utf-8");
                case "connect" or "reconnect" when c.Request.Query["transport"] == "serverSentEvents":
                    await EventStream(c, s, app, action == "connect", stopping);
                    return Results.Empty;
                case "start":
                    return Results.Text("{\"Response\":\"started\"}", "application/json; charset=utf-8");
                case "ping":
                    return Results.Text("{\"Response\":\"pong\"}", "application/json; charset=utf-8");
                case "abort":
                    // As the server does, an abort ends the connection's event stream, which the client's Stop waits for.
                    if (Streams.TryRemove(c.Request.Query["connectionToken"].ToString(), out var stream)) stream.Cancel();
                    return Results.Text("", "application/json");
                default:
                    return Results.Text("only serverSentEvents is served", statusCode: 400);
            }
        });
        app.MapGet("/api/signal/signalr/{app}", (string app) => Results.Text(s.CurrentFrame(app) ?? "", "application/json; charset=utf-8"));

        // ---- Operator (direct requests to 127.0.0.1:<port> only) ----
        var op = app.MapGroup("/operator").AddEndpointFilter(async (ctx, next) =>
            Direct(ctx.HttpContext) ? await next(ctx) : Results.NotFound());
        op.MapPost("/{app}/frame", (string app, HttpContext c) => PushFrame(s, app, Body(c)));
        op.MapPost("/{app}/frame/{name}", (string app, string name) =>
        {
            var bytes = s.Read($"{app}/frames/{name}.json");
            return bytes == null ? Results.NotFound($"no data/{app}/frames/{name}.json") : PushFrame(s, app, Encoding.UTF8.GetString(bytes));
        });
        op.MapGet("/log", () => Results.Text(s.LogText(), "application/x-ndjson; charset=utf-8"));
        op.MapDelete("/log", () => { s.ClearLog(); return Results.Ok(); });
        op.MapPost("/data/{**path}", (string path, HttpContext c) =>
        {
            s.Override(path, Encoding.UTF8.GetBytes(Body(c)));
            return Results.Text($"replaced {path}\n");
        });

        // ---- Gemius pings and the data folder (any other GET, any host) ----
        app.MapGet("/{**path}", (string path, HttpContext c) =>
        {
            if (c.Request.Host.Host.Contains("gemius", StringComparison.OrdinalIgnoreCase))
                return Results.Bytes(Array.Empty<byte>(), "image/gif");
            path = Regex.Replace(path ?? "", @"^(.*)/startconfig\d*-(qa|production)\.json$", "$1/startconfig-$2.json");
            var ext = Path.GetExtension(path).ToLowerInvariant();
            var bytes = s.Read(path);
            if (bytes == null && ext == ".bin" && s.Read(Path.ChangeExtension(path, ".json")) is byte[] plain)
                return Results.Bytes(State.EncryptQuizDb(State.Compact(Encoding.UTF8.GetString(plain))), "application/octet-stream");
            if (ext is ".png" or ".jpg" or ".jpeg" or ".gif")
                c.Response.Headers.CacheControl = "max-age=60";
            if (bytes == null)
                return ext is ".png" or ".jpg" or ".jpeg" or ".gif" ? Results.Bytes(BlankPng, "image/png") : Results.NotFound();
            if (ext == ".json")
            {
                var text = Encoding.UTF8.GetString(bytes);
                try { text = State.Compact(text); } catch (JsonException) { }
                return Results.Text(text, "application/json; charset=utf-8");
            }
            return Results.Bytes(bytes, ext switch
            {
                ".xml" => "application/xml; charset=utf-8", ".html" => "text/html; charset=utf-8", ".png" => "image/png",
                ".mp4" => "video/mp4", ".mp3" => "audio/mpeg", _ => "application/octet-stream",
            });
        });
    }

    static IResult PushFrame(State s, string app, string json)
    {
        try
        {
            var (frame, streams) = s.SetFrame(app, json);
            return Results.Text($"{{\"streams\":{streams},\"frame\":{frame}}}\n", "application/json; charset=utf-8");
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException or FormatException)
        {
            return Results.Text("frame JSON expected: " + e.Message, statusCode: 400);
        }
    }

    static readonly System.Collections.Concurrent.ConcurrentDictionary<string, CancellationTokenSource> Streams = new();

    static async Task EventStream(HttpContext c, State s, string app, bool init, CancellationToken stopping)
    {
        c.Features.Get<IHttpResponseBodyFeature>()?.DisableBuffering();
        c.Response.ContentType = "text/event-stream";
        c.Response.Headers.CacheControl = "no-cache";
        var channel = Channel.CreateUnbounded<string>();
        s.Subscribe(app, channel.Writer);
        using var end = CancellationTokenSource.CreateLinkedTokenSource(c.RequestAborted, stopping);
        Streams[c.Request.Query["connectionToken"].ToString()] = end;
        try
        {
            async Task Send(string text) { await c.Response.WriteAsync(text, end.Token); await c.Response.Body.FlushAsync(end.Token); }
            await Send("data: initialized\n\n");
            if (init) await Send($"data: {{\"C\":\"{s.NextMessageId()}\",\"S\":1,\"M\":[]}}\n\n");
            while (true)
            {
                using var wait = CancellationTokenSource.CreateLinkedTokenSource(end.Token);
                wait.CancelAfter(TimeSpan.FromSeconds(10));
                string message;
                try { message = await channel.Reader.ReadAsync(wait.Token); }
                catch (OperationCanceledException) when (!end.IsCancellationRequested) { message = "data: {}\n\n"; }
                await Send(message);
            }
        }
        catch (Exception e) when (e is OperationCanceledException or IOException) { }
        finally { s.Unsubscribe(app, channel.Writer); Streams.TryRemove(new(c.Request.Query["connectionToken"].ToString(), end)); }
    }

    // ---- Mobile Apps tokens: unsigned JWTs whose user id is derived from the token the provider gave ----
    static object Login(string provider, string providerToken)
    {
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(provider.ToLowerInvariant() + ":" + providerToken)))[..24].ToLowerInvariant();
        return Issue($"sid:{provider.ToLowerInvariant()}-{hash}", provider);
    }

    static object Issue(string userId, string provider)
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string B64(object o) => Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(o)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        // Each token has alg "none" and an empty signature part, unlike App Service
        // authentication, which issues signed tokens. JwtPayload likewise reads the payload
        // without checking any signature, so any well-formed token with a sub claim is accepted as
        // that user.
        var jwt = B64(new { alg = "none", typ = "JWT" }) + "." + B64(new { sub = userId, idp = provider, iat = now, nbf = now, exp = now + 30 * 24 * 3600, ver = "3" }) + ".";
        return new { authenticationToken = jwt, user = new { userId } };
    }

    static JsonObject JwtPayload(string jwt)
    {
        try
        {
            var part = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
            var o = State.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(part.PadRight((part.Length + 3) / 4 * 4, '=')))) as JsonObject;
            return o?["sub"] != null ? o : null;
        }
        catch (Exception) { return null; }
    }

    static string User(HttpContext c) => (string)JwtPayload(c.Request.Headers["X-ZUMO-AUTH"])?["sub"] ?? "anonymous";

    /// <summary>Authorization must be a SAS: "SharedAccessSignature sr=...&amp;sig=...&amp;se=...&amp;skn=..." with se in the future.</summary>
    static bool SasOk(HttpContext c, out string sig)
    {
        sig = null;
        string h = c.Request.Headers.Authorization;
        if (h == null || !h.StartsWith("SharedAccessSignature ", StringComparison.Ordinal)) return false;
        var parts = h["SharedAccessSignature ".Length..].Split('&').Select(p => p.Split('=', 2)).Where(p => p.Length == 2)
            .GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.First()[1]);
        if (!parts.ContainsKey("sr") || !parts.ContainsKey("skn") || !parts.TryGetValue("sig", out sig) || string.IsNullOrEmpty(sig)) return false;
        return parts.TryGetValue("se", out var se) && long.TryParse(se, out var exp) && exp > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
