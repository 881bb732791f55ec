// Stand-in of the app's outside servers for local runs: in-memory state.
// Served data files (disk plus operator overrides), the arrival log, the current second-screen frame per show
// with its open SSE streams, and the tallies computed from what the app sent (votes, check-ins, clicker
// counts, quiz stakes, comments, issued SAS tokens).
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;

namespace Backend;

public sealed record TokenInfo(string User, string Mode, string Id, uint? GameId);

public sealed class QuizInfo
{
    public uint? GameId;
    public DateTime? PlannedCloseUtc;
    public HashSet<uint> WrongIds; // known once a Result frame (s=3) was pushed
    public readonly Dictionary<string, Dictionary<uint, uint>> Stakes = new(); // user -> answer -> credit
}

public sealed class State
{
    public const uint InitialQuizCredit = 1000;
    public static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonDocumentOptions JsonIn = new() { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

    public readonly string DataDir;
    public readonly object Gate = new();
    readonly Dictionary<string, byte[]> _overlay = new();
    readonly List<string> _log = new();
    readonly Dictionary<string, string> _frames = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, List<ChannelWriter<string>>> _streams = new(StringComparer.OrdinalIgnoreCase);
    long _messageId;

    public readonly Dictionary<uint, Dictionary<uint, int>> Votes = new();
    public readonly Dictionary<uint, SortedSet<uint>> VoteAnswers = new();
    public readonly Dictionary<uint, int> CheckIns = new();
    public readonly Dictionary<uint, Dictionary<string, uint>> ClickerLatest = new();
    public readonly Dictionary<uint, List<(DateTime At, uint Delta)>> ClickerHits = new();
    public readonly Dictionary<uint, QuizInfo> Quizzes = new();
    public readonly Dictionary<string, TokenInfo> Tokens = new();
    public readonly List<string> Comments = new();

    public State(string dataDir)
    {
        DataDir = Path.GetFullPath(dataDir);
        if (!Directory.Exists(DataDir)) throw new DirectoryNotFoundException(DataDir);
        foreach (var f in Directory.EnumerateFiles(DataDir, "*.json", SearchOption.AllDirectories))
            Learn(File.ReadAllText(f), live: false);
    }

    // ---- data files ----
    string Full(string rel)
    {
        var full = Path.GetFullPath(Path.Combine(DataDir, rel.TrimStart('/')));
        return full.StartsWith(DataDir + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
    }

    public byte[] Read(string rel)
    {
        lock (Gate) if (_overlay.TryGetValue(rel.TrimStart('/'), out var b)) return b;
        var full = Full(rel);
        return full != null && File.Exists(full) ? File.ReadAllBytes(full) : null;
    }

    public void Override(string rel, byte[] content)
    {
        lock (Gate) _overlay[rel.TrimStart('/')] = content;
        if (rel.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) Learn(Encoding.UTF8.GetString(content), live: false);
    }

    /// <summary>Data JSON may start with a comment; the app gets it compact and without comments.</summary>
    public static string Compact(string json) => JsonNode.Parse(json, null, JsonIn)!.ToJsonString(JsonOut);

    public static JsonNode Parse(string json) => JsonNode.Parse(json, null, JsonIn);

    /// <summary>Encrypted the way the app's crypto service decrypts: AES-CBC, PasswordDeriveBytes(key,null) key, fixed IV.</summary>
    public static byte[] EncryptQuizDb(string json, string key = "Random")
    {
        using var aes = Aes.Create();
        aes.Key = new PasswordDeriveBytes(key, null).GetBytes(32);
        return aes.EncryptCbc(Encoding.UTF8.GetBytes(json), Encoding.UTF8.GetBytes("IV_PLACEHOLDER16"), PaddingMode.PKCS7);
    }

    // ---- arrival log ----
    public void Log(string method, string host, string path, string body, string authorization = null)
    {
        var line = JsonSerializer.Serialize(new { time = DateTime.UtcNow.ToString("o"), method, host, path, body, authorization }, JsonOut);
        lock (Gate) _log.Add(line);
        var shown = body.Length > 300 ? body[..300] + "…" : body;
        Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {method} {host}{path} {shown.ReplaceLineEndings(" ")}".TrimEnd());
    }

    public string LogText() { lock (Gate) return string.Concat(_log.Select(l => l + "\n")); }
    public void ClearLog() { lock (Gate) _log.Clear(); }

    // ---- second screen ----
    public string CurrentFrame(string app) { lock (Gate) return _frames.GetValueOrDefault(app); }

    public string NextMessageId() => "d-" + Interlocked.Increment(ref _messageId);

    public void Subscribe(string app, ChannelWriter<string> w)
    {
        lock (Gate) { if (!_streams.TryGetValue(app, out var l)) _streams[app] = l = new(); l.Add(w); }
    }

    public void Unsubscribe(string app, ChannelWriter<string> w) { lock (Gate) _streams.GetValueOrDefault(app)?.Remove(w); }

    /// <summary>Sets the show's current frame and pushes it to its open streams; returns the frame as sent.</summary>
    public (string Frame, int Streams) SetFrame(string app, string json)
    {
        var frame = Parse(json) as JsonObject ?? throw new JsonException("frame must be a JSON object");
        if ((int?)frame["t"] == 9 && frame["d"] is JsonObject q && (int?)q["s"] == 1)
        {
            // An open quiz needs a planned close in the future: the quiz SAS TTL and the countdown follow it.
            var close = q["c"] is JsonValue v && v.TryGetValue(out DateTime c) ? c.ToUniversalTime() : DateTime.MinValue;
            if (close < DateTime.UtcNow.AddSeconds(5)) q["c"] = DateTime.UtcNow.AddSeconds(30).ToString("yyyy-MM-ddTHH:mm:ssZ");
        }
        lock (Gate)
        {
            var text = frame.ToJsonString(JsonOut);
            if (text == _frames.GetValueOrDefault(app))
            {
                // The client drops a message equal to the previous one, so a repeated frame gets the next "i".
                frame["i"] = ((uint?)frame["i"] ?? 0) + 1;
                text = frame.ToJsonString(JsonOut);
            }
            _frames[app] = text;
            Learn(text, live: true);
            var message = $"data: {{\"C\":\"{NextMessageId()}\",\"M\":[{JsonSerializer.Serialize(text, JsonOut)}]}}\n\n";
            var streams = _streams.GetValueOrDefault(app) ?? new();
            foreach (var w in streams) w.TryWrite(message);
            return (text, streams.Count);
        }
    }

    /// <summary>Learns vote answers (poll configs and vote frames) and, from live frames, quiz games, close times and wrong doors.</summary>
    void Learn(string json, bool live)
    {
        JsonObject root;
        try { root = Parse(json) as JsonObject; } catch (JsonException) { return; }
        if (root == null) return;
        var t = root["t"] is JsonValue tv && tv.TryGetValue(out int ti) ? ti : -1;
        var vote = t == 6 ? root["d"] as JsonObject : root["v"] != null && root["a"] is JsonArray ? root : null;
        lock (Gate)
        {
            if (vote?["v"] is JsonValue vv && vv.TryGetValue(out uint voteId) && vote["a"] is JsonArray answers)
            {
                if (!VoteAnswers.TryGetValue(voteId, out var set)) VoteAnswers[voteId] = set = new();
                foreach (var a in answers.OfType<JsonObject>()) if (a["i"] is JsonValue iv && iv.TryGetValue(out uint id)) set.Add(id);
            }
            if (live && t == 9 && root["d"] is JsonObject q && q["i"] is JsonValue qv && qv.TryGetValue(out uint quizId))
            {
                var info = Quiz(quizId);
                if (q["g"] is JsonValue gv && gv.TryGetValue(out uint g)) info.GameId = g;
                if (q["c"] is JsonValue cv && cv.TryGetValue(out DateTime c)) info.PlannedCloseUtc = c.ToUniversalTime();
                if ((int?)q["s"] == 3) info.WrongIds = (q["w"] as JsonArray)?.Select(w => (uint)w).ToHashSet() ?? new();
            }
        }
    }

    public QuizInfo Quiz(uint quizId)
    {
        lock (Gate) { if (!Quizzes.TryGetValue(quizId, out var q)) Quizzes[quizId] = q = new(); return q; }
    }

    /// <summary>Starting credit, minus every stake the user placed in this game, plus the stakes on doors that proved right.</summary>
    public uint QuizCredit(string user, uint gameId)
    {
        lock (Gate)
        {
            long credit = InitialQuizCredit;
            foreach (var q in Quizzes.Values.Where(q => q.GameId == gameId))
            {
                if (!q.Stakes.TryGetValue(user, out var stakes)) continue;
                credit -= stakes.Values.Sum(c => (long)c);
                if (q.WrongIds != null) credit += stakes.Where(s => !q.WrongIds.Contains(s.Key)).Sum(s => (long)s.Value);
            }
            return (uint)Math.Max(0, credit);
        }
    }
}
