// Stand-in for the game's server (the game API, the config and stats hosts, the hot-update CDN and the time
// check), answering on this machine only. It is not the real server: load and save keep, per id, the state
// that was sent; lists answer with what has been stored or empty; coupons that were not stored answer as an
// unknown code; the stored gifts are every player's until that player takes each; purchase validation always
// answers false.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStandIn
{
    public sealed class GameServer : IDisposable
    {
        readonly HttpListener m_listener = new HttpListener();
        readonly string m_file;
        readonly JsonObject m_db;
        readonly object m_lock = new object();

        /// <summary>Every request's method name and query, in order (what the game sent).</summary>
        public readonly List<string> Requests = new List<string>();

        /// <param name="prefix">http://127.0.0.1:PORT/ — only loopback addresses are accepted.</param>
        /// <param name="dataFolder">where the stored players, coupons and events are kept between runs.</param>
        public GameServer(string prefix, string dataFolder)
        {
            var uri = new Uri(prefix);
            if (!IPAddress.TryParse(uri.Host, out IPAddress ip) || !IPAddress.IsLoopback(ip))
                throw new ArgumentException("the server stand-in answers on this machine only: " + prefix);
            Directory.CreateDirectory(dataFolder);
            m_file = Path.Combine(dataFolder, "server.json");
            m_db = File.Exists(m_file) ? JsonNode.Parse(File.ReadAllText(m_file)).AsObject() : new JsonObject();
            foreach (string table in new[] { "players", "coupons", "events", "levels", "gifts" })
                if (m_db[table] == null) m_db[table] = table == "events" || table == "gifts" ? (JsonNode)new JsonArray() : new JsonObject();
            m_listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            m_listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public void Dispose() { try { m_listener.Stop(); m_listener.Close(); } catch (ObjectDisposedException) { } }

        void Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = m_listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            try
            {
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = ctx.Request.Url.AbsolutePath.Trim('/');
                var query = Parse(ctx.Request.Url.Query.TrimStart('?'));
                var form = Parse(body);
                string answer;
                lock (m_lock)
                {
                    Requests.Add(path + ctx.Request.Url.Query);
                    answer = ctx.Request.HttpMethod == "HEAD" ? "" : Answer(path, query, form);
                    File.WriteAllText(m_file + ".tmp", m_db.ToJsonString());
                    File.Move(m_file + ".tmp", m_file, true);   // whole: a reader never sees it half-written
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                ctx.Response.Headers["Date"] = DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture);
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                if (ctx.Request.HttpMethod != "HEAD") ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception e)
            {
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
                System.Console.Error.WriteLine("GameServer: " + e.Message);
            }
        }

        static Dictionary<string, string> Parse(string s)
        {
            var d = new Dictionary<string, string>();
            foreach (string pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                d[k] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return d;
        }

        JsonObject Players { get { return m_db["players"].AsObject(); } }

        JsonObject Player(string id, bool create)
        {
            if (string.IsNullOrEmpty(id)) return null;
            if (Players[id] is JsonObject p) return p;
            if (!create) return null;
            p = new JsonObject { ["id"] = id, ["name"] = "", ["deviceid"] = "", ["level"] = 1, ["prestige"] = 0 };
            Players[id] = p;
            return p;
        }

        static string Get(Dictionary<string, string> d, string key) { return d.TryGetValue(key, out string v) ? v : null; }
        static int Int(string s) { return int.TryParse(s, out int i) ? i : 0; }
        static string Json(JsonNode n) { return n.ToJsonString(); }
        static string Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture); } }

        string Answer(string path, Dictionary<string, string> q, Dictionary<string, string> form)
        {
            // The hot-update CDN: no bundle differs, so the file list is empty.
            if (path.EndsWith("filelist.txt")) return "[]";
            // The publisher's statistics log.
            if (path.EndsWith("alonedudailog")) return "ok";
            string id = Get(q, "id") ?? Get(q, "gameid") ?? Get(q, "game_state_id");
            switch (path)
            {
                case "load":
                {
                    JsonObject p = Player(id, false);
                    var r = new JsonObject { ["id"] = id, ["name"] = (string)p?["name"] ?? "", ["deviceid"] = (string)p?["deviceid"] ?? "",
                        ["services"] = new JsonObject(), ["resources"] = new JsonArray(), ["guests"] = new JsonArray(), ["time"] = Now, ["version"] = new JsonObject() };
                    if (p?["state"] != null) r["state"] = (string)p["state"];
                    if (p?["resources"] is JsonArray res) r["resources"] = res.DeepClone();
                    return Json(r);
                }
                case "save":
                {
                    JsonObject p = Player(id, true);
                    if (p == null) return "{\"error\":\"no id\"}";
                    foreach (string k in new[] { "name", "deviceid", "language" }) if (Get(q, k) != null) p[k] = Get(q, k);
                    foreach (string k in new[] { "level", "helpgiven", "helpreceived" }) if (Get(q, k) != null) p[k] = Int(Get(q, k));
                    // The game escapes its Base64 state with its own ServerUtils.EscapeURL, which leaves '+' as it is: the form
                    // reads it as a space, put back here (Base64 holds no spaces).
                    if (Get(form, "state") != null) p["state"] = Get(form, "state").Replace(' ', '+');
                    if (Get(form, "resources") != null) p["resources"] = new JsonArray(Get(form, "resources").Split(',').Select(x => (JsonNode)x).ToArray());
                    return "{\"result\":\"ok\"}";
                }
                case "ping":
                    return Json(new JsonObject { ["deviceid"] = (string)Player(id, false)?["deviceid"] ?? "" });
                case "get_activity_list":
                    return Json(new JsonObject { ["act_list"] = m_db["events"].DeepClone() });
                case "add_activity":
                    m_db["events"].AsArray().Add(new JsonObject { ["code"] = Get(form, "id") ?? "", ["name"] = Get(form, "name") ?? "",
                        ["start_time"] = Get(form, "start_time") ?? "", ["end_time"] = Get(form, "end_time") ?? "" });
                    return "{\"errcode\":0}";
                case "get_channel":
                    return "{\"errcode\":0,\"channel\":{}}";
                case "get_gift_info":
                {
                    string code = Get(form, "code") ?? "";
                    if (m_db["coupons"][code] is JsonNode reward) return Json(new JsonObject { ["errcode"] = 0, ["res"] = reward.DeepClone() });
                    return "{\"errcode\":1,\"errmsg\":\"unknown code\"}";
                }
                case "check_ab_testing":
                    return "{\"result\":{\"key\":\"no_test\"}}";
                case "load_ab_file":
                    return "";
                case "get_ab_test_status":
                    return "{\"status\":\"DISCARD\"}";
                case "get_bonus_resource":
                {
                    // Each gift (bonus_type, bonus_count, create_bonus_at), active once the player has taken it.
                    var taken = Player(id, false)?["gifts_taken"]?.AsArray().Select(t => (string)t).ToList() ?? new List<string>();
                    var gifts = new JsonArray(m_db["gifts"].AsArray().Select(g => (JsonNode)new JsonObject { ["bonus_type"] = (string)g["bonus_type"],
                        ["bonus_count"] = (int)g["bonus_count"], ["create_bonus_at"] = (string)g["create_bonus_at"],
                        ["is_active"] = taken.Contains((string)g["create_bonus_at"]) ? 1 : 0 }).ToArray());
                    return Json(new JsonObject { ["complete"] = true, ["resources"] = gifts });
                }
                case "activate_bonus_resource":
                {
                    JsonObject p = Player(id, true);
                    if (p == null) return "{\"error\":\"no id\"}";
                    if (p["gifts_taken"] == null) p["gifts_taken"] = new JsonArray();
                    p["gifts_taken"].AsArray().Add(Get(q, "create_at_bonus") ?? "");
                    return "{\"complete\":true}";
                }
                case "prestige":
                {
                    JsonObject p = Player(id, true);
                    if (Get(q, "name") != null) p["name"] = Get(q, "name");
                    p["prestige"] = Int(Get(q, "prestige"));
                    p["level"] = Int(Get(q, "level"));
                    int rank = 1 + Players.Count(e => (int)e.Value["prestige"] > (int)p["prestige"]);
                    return Json(new JsonObject { ["rank"] = rank });
                }
                case "leaderboards":
                case "prestigeboards":
                {
                    var rows = new JsonArray();
                    int rank = 0;
                    foreach (var e in Players.Where(e => !string.IsNullOrEmpty((string)e.Value["name"])).OrderByDescending(e => (int)e.Value["prestige"]))
                        rows.Add(new JsonObject { ["name"] = (string)e.Value["name"], ["gameid"] = e.Key, ["rank"] = ++rank, ["level"] = (int)e.Value["level"],
                            ["score"] = (int)e.Value["prestige"], ["prestige"] = (int)e.Value["prestige"], ["category"] = 0, ["startInterval"] = 0, ["endInterval"] = 0,
                            ["helpgiven"] = (int?)e.Value["helpgiven"] ?? 0, ["helpreceived"] = (int?)e.Value["helpreceived"] ?? 0 });
                    return Json(new JsonObject { [path == "leaderboards" ? "scores" : "prestige"] = rows });
                }
                case "get_friends":
                    return "{\"friends\":[]}";
                case "loadgamestatesbytype":
                {
                    string social = Get(q, "social_id");
                    var found = Players.FirstOrDefault(e => social != null && (string)e.Value["social_id"] == social);
                    if (found.Value == null) return "{}";
                    var p = found.Value;
                    var info = new JsonObject { ["game_state_id"] = found.Key, ["name"] = (string)p["name"], ["device_id"] = (string)p["deviceid"], ["level"] = (int)p["level"] };
                    if (p["state"] != null) info["state"] = (string)p["state"];
                    return Json(new JsonObject { ["state_by_social_id"] = info });
                }
                case "social_connect":
                case "replacesocialid":
                {
                    JsonObject p = Player(id, true);
                    p["social_id"] = Get(q, "social_id");
                    return "{\"successful\":true,\"result\":\"ok\"}";
                }
                case "social_disconnect":
                    Player(id, true)?.Remove("social_id");
                    return "{\"successful\":true}";
                case "validateiap":
                    return "false";
                case "save_levels":
                    if (Get(form, "state") != null) m_db["levels"][Get(q, "level") ?? ""] = Get(form, "state");
                    return "{\"result\":\"ok\"}";
                case "load_level":
                {
                    string state = (string)m_db["levels"][Get(q, "level") ?? ""];
                    return state == null ? "{\"error\":\"no such level\"}" : Json(new JsonObject { ["state"] = state });
                }
                case "load_levels":
                    return Json(new JsonObject { ["result"] = new JsonArray(m_db["levels"].AsObject().Select(e => (JsonNode)e.Key).ToArray()) });
                case "":
                    return "";
                default:
                    return "{\"error\":\"unknown method " + path + "\"}";
            }
        }
    }
}
