// The game server's stand-in: HTTP and websocket plumbing, accounts, the online hub and the billing answers.
// Plain and in memory: every reply is computed from what was sent before. The endpoint list is in README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// <summary>One HTTP request as the handlers see it.</summary>
    public class Call
    {
        public string Method;
        public string Path;
        public System.Collections.Specialized.NameValueCollection Query;
        public WebHeaderCollection Headers;
        public string Body;
        public JObject Json;
        public User User;
        public int Status = 200;
        public string ContentType = "application/json";

        public string Str(string key)
        {
            return Json == null || Json[key] == null || Json[key].Type == JTokenType.Null ? null : Json[key].ToString();
        }
    }

    /// <summary>A websocket peer; sends go out one after another in order.</summary>
    public class WsClient
    {
        public WebSocket Socket;
        public string Path;
        public System.Collections.Specialized.NameValueCollection Query;
        public object Tag;
        private Task sending = Task.CompletedTask;
        private readonly object sendLock = new object();

        public void Send(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            lock (sendLock)
            {
                sending = sending.ContinueWith(_ =>
                {
                    if (Socket.State == WebSocketState.Open)
                        Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                });
            }
        }
    }

    public class Stats
    {
        public int TotalGames;
        public int Wins;
    }

    public class User
    {
        public string Name;
        public string Password;
        public string Email;
        public string Avatar = "follower";
        public readonly HashSet<string> Purchases = new HashSet<string>();
        public readonly HashSet<string> Missions = new HashSet<string>();
        public readonly HashSet<string> Achievements = new HashSet<string>();
        public readonly Stats Async = new Stats();
        public readonly Stats Realtime = new Stats();
        public string RegistrationId;
    }

    public partial class GameServer
    {
        private HttpListener listener;
        private readonly object sync = new object();
        private readonly Random random = new Random();
        private readonly Dictionary<string, Func<Call, object>> routes = new Dictionary<string, Func<Call, object>>();
        private readonly Dictionary<string, Action<WsClient, string>> sockets = new Dictionary<string, Action<WsClient, string>>();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        private readonly List<Challenge> challenges = new List<Challenge>();
        private readonly List<WsClient> clients = new List<WsClient>();
        private int nextId;

        /// <summary>Checks a store receipt (source, receipt). The stand-in refuses every receipt; only tests may set it to pay.</summary>
        internal Func<string, string, bool> ReceiptValidator = (source, receipt) => false;

        /// <summary>Length of a real-time turn in seconds.</summary>
        public float TurnSeconds = 30;

        public Action<string> Log = s => { };

        /// <summary>Milliseconds each HTTP reply waits before it goes out, as over a real network.</summary>
        public int LatencyMs = 50;

        /// <summary>Base address, e.g. http://127.0.0.1:5000/ (with the trailing slash the client's settings expect).</summary>
        public string Url { get; private set; }

        public string WsUrl
        {
            get { return "ws" + Url.Substring(4); }
        }

        public int Port { get; private set; }

        public GameServer()
        {
            routes["/register"] = Register;
            routes["/login"] = Login;
            routes["/changepassword"] = ChangePassword;
            routes["/avatars/list"] = ListAvatars;
            routes["/avatars/set"] = SetAvatar;
            routes["/progress/sync"] = SyncProgress;
            routes["/games/list"] = ListGames;
            routes["/challenges/start"] = StartChallenge;
            routes["/challenges/accept"] = c => AnswerChallenge(c, true);
            routes["/challenges/reject"] = c => AnswerChallenge(c, false);
            routes["/purchases/receipt"] = SaveReceipt;
            routes["/purchases/sync"] = SyncPurchases;
            AddGameRoutes();
            AddServiceRoutes();
        }

        /// <summary>Starts listening on 127.0.0.1:port; port 0 takes a free one.</summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            Url = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (l != null)
            {
                l.Close();
            }
            lock (sync)
            {
                clients.ForEach(c => c.Socket.Abort());
            }
        }

        private async Task AcceptLoop()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await l.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        private async Task Handle(HttpListenerContext ctx)
        {
            var path = ctx.Request.Url.AbsolutePath;
            try
            {
                Action<WsClient, string> onMessage;
                if (ctx.Request.IsWebSocketRequest && sockets.TryGetValue(path, out onMessage))
                {
                    var wsctx = await ctx.AcceptWebSocketAsync(null);
                    await RunSocket(new WsClient { Socket = wsctx.WebSocket, Path = path, Query = ctx.Request.QueryString }, onMessage);
                    return;
                }
                var call = new Call
                {
                    Method = ctx.Request.HttpMethod,
                    Path = path,
                    Query = ctx.Request.QueryString,
                    Headers = (WebHeaderCollection)ctx.Request.Headers,
                };
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    call.Body = reader.ReadToEnd();
                }
                try
                {
                    call.Json = JToken.Parse(call.Body) as JObject;
                }
                catch (JsonException)
                {
                }
                Log(call.Method + " " + ctx.Request.Url.PathAndQuery + " " + call.Body);
                object reply;
                lock (sync)
                {
                    var auth = ctx.Request.Headers["Auth"];
                    call.User = auth != null && tokens.ContainsKey(auth) ? tokens[auth] : null;
                    reply = Dispatch(call);
                }
                if (LatencyMs > 0)
                {
                    await Task.Delay(LatencyMs);
                }
                byte[] bytes = reply as byte[] ?? Encoding.UTF8.GetBytes(reply as string ?? JsonConvert.SerializeObject(reply));
                ctx.Response.StatusCode = call.Status;
                ctx.Response.ContentType = call.ContentType;
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception e)
            {
                Log("error " + path + ": " + e.Message);
                try
                {
                    ctx.Response.StatusCode = 500;
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private object Dispatch(Call call)
        {
            Func<Call, object> handler;
            if (routes.TryGetValue(call.Path, out handler))
            {
                return handler(call);
            }
            if (call.Path.StartsWith("/ads/"))
            {
                return Ads(call);
            }
            call.Status = 404;
            return Err("Not found: " + call.Path);
        }

        private async Task RunSocket(WsClient client, Action<WsClient, string> onMessage)
        {
            var buffer = new byte[8192];
            var text = new MemoryStream();
            lock (sync)
            {
                clients.Add(client);
                onMessage(client, null);
            }
            try
            {
                while (client.Socket.State == WebSocketState.Open)
                {
                    var r = await client.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        await client.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        break;
                    }
                    text.Write(buffer, 0, r.Count);
                    if (r.EndOfMessage)
                    {
                        var message = Encoding.UTF8.GetString(text.ToArray());
                        text.SetLength(0);
                        Log("WS " + client.Path + " " + message);
                        lock (sync)
                        {
                            onMessage(client, message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log("WS " + client.Path + " closed: " + e.Message);
            }
            lock (sync)
            {
                clients.Remove(client);
                SocketClosed(client);
            }
        }

        // ---- helpers ----

        private static JObject Ok(object fields = null)
        {
            var o = fields == null ? new JObject() : JObject.FromObject(fields);
            o.AddFirst(new JProperty("Result", "OK"));
            return o;
        }

        private static JObject Err(string message)
        {
            return new JObject { { "Result", "Err" }, { "Message", message } };
        }

        private static object NotLoggedIn(Call call)
        {
            call.Status = 401;
            return Err("Not logged in");
        }

        private string NewToken()
        {
            var bytes = new byte[16];
            RandomNumberGenerator.Fill(bytes);
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private User FindUser(string name)
        {
            User u;
            return name != null && users.TryGetValue(name.ToLowerInvariant(), out u) ? u : null;
        }

        private static JObject StatsJson(Stats s)
        {
            // level points: two for a win, one for a loss; ten points a level
            int points = s.Wins * 2 + (s.TotalGames - s.Wins);
            return JObject.FromObject(new
            {
                totalGames = s.TotalGames,
                wins = s.Wins,
                Level = new { Level = 1 + points / 10, LevelPart = points % 10, LevelTotal = 10, CanLosePoints = false },
            });
        }

        // ---- accounts ----

        private object Register(Call call)
        {
            string name = call.Str("UserName"), password = call.Str("Password");
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrEmpty(password))
            {
                return Err("User name and password are required");
            }
            if (FindUser(name) != null)
            {
                return Err("User name is already taken");
            }
            users[name.ToLowerInvariant()] = new User { Name = name, Password = password, Email = call.Str("Email") };
            return Ok();
        }

        private object Login(Call call)
        {
            var user = FindUser(call.Str("UserName"));
            if (user == null || user.Password != call.Str("Password"))
            {
                return Err("Wrong user name or password");
            }
            var token = NewToken();
            tokens[token] = user;
            return Ok(new { UserName = user.Name, Token = token, Purchases = user.Purchases.ToList() });
        }

        private object ChangePassword(Call call)
        {
            if (call.User == null) return NotLoggedIn(call);
            if (call.User.Password != call.Str("oldPassword"))
            {
                return Err("Current password is wrong");
            }
            if (string.IsNullOrEmpty(call.Str("newPassword")))
            {
                return Err("New password is empty");
            }
            call.User.Password = call.Str("newPassword");
            return Ok();
        }

        // ---- avatars and campaign progress ----

        /// <summary>Avatar ids (as online_avatars lists them, in lower case) and what unlocks each.</summary>
        private static readonly Dictionary<string, Func<User, bool>> AvatarRules = new Dictionary<string, Func<User, bool>>
        {
            { "follower", u => true },
            { "initiate", u => u.Missions.Count >= 1 },
            { "occultist", u => u.Missions.Count >= 5 },
            { "yithian", u => u.Achievements.Count >= 1 },
            { "ghoul", u => u.Async.Wins + u.Realtime.Wins >= 1 },
        };

        private object ListAvatars(Call call)
        {
            if (call.User == null) return NotLoggedIn(call);
            return Ok(new { avatars = AvatarRules.Where(r => r.Value(call.User)).Select(r => r.Key).ToList() });
        }

        private object SetAvatar(Call call)
        {
            if (call.User == null) return NotLoggedIn(call);
            var id = (call.Str("avatar") ?? string.Empty).ToLowerInvariant();
            Func<User, bool> rule;
            if (!AvatarRules.TryGetValue(id, out rule))
            {
                return Err("Unknown avatar");
            }
            if (!rule(call.User))
            {
                return Err("Avatar is locked");
            }
            call.User.Avatar = id;
            return Ok();
        }

        private object SyncProgress(Call call)
        {
            if (call.User == null) return NotLoggedIn(call);
            foreach (var m in Strings(call.Json, "missions")) call.User.Missions.Add(m);
            foreach (var a in Strings(call.Json, "achievements")) call.User.Achievements.Add(a);
            return Ok(new { Progress = call.User.Missions.ToList(), Achievements = call.User.Achievements.ToList() });
        }

        private static IEnumerable<string> Strings(JObject json, string key)
        {
            var arr = json == null ? null : json[key] as JArray;
            return arr == null ? Enumerable.Empty<string>() : arr.Select(t => t.ToString());
        }

        // ---- the hub: games and challenges ----

        public class Challenge
        {
            public int Id;
            public User From;
            public User To;
            public string MmData;
            public DateTime Created;
            public string Status = "Pending";
        }

        private object ListGames(Call call)
        {
            if (call.User == null) return NotLoggedIn(call);
            var u = call.User;
            return Ok(new
            {
                inqueue = matches.Values.Any(m => m.User == u && m.Game == null),
                avatar = u.Avatar,
                disabledMessage = (string)null,
                Purchases = u.Purchases.ToList(),
                games = asyncGames.Values.Where(g => g.P1 == u || g.P2 == u).Select(GameItem).ToList(),
                // a rejected challenge stays in the challenger's list only
                challenges = challenges.Where(c => c.From == u || (c.To == u && c.Status == "Pending")).Select(c => new
                {
                    ChallengeId = c.Id,
                    ChallengerName = c.From.Name,
                    ChallengerAvatar = c.From.Avatar,
                    ChallengerUserData = StatsJson(c.From.Async),
                    OpponentName = c.To.Name,
                    OpponentAvatar = c.To.Avatar,
                    OpponentUserData = StatsJson(c.To.Async),
                    c.MmData,
                    DateCreated = c.Created,
                    c.Status,
                }).ToList(),
                asynchronousdata = StatsJson(u.Async),
                realtimedata = StatsJson(u.Realtime),
            });
        }

        private object StartChallenge(Call call)
        {
            if (call.User == null) return NotLoggedIn(call);
            var opponent = FindUser(call.Str("Opponent"));
            if (opponent == null)
            {
                return Err("Player not found");
            }
            if (opponent == call.User)
            {
                return Err("You cannot challenge yourself");
            }
            var c = new Challenge { Id = ++nextId, From = call.User, To = opponent, MmData = call.Str("MmData"), Created = DateTime.UtcNow };
            challenges.Add(c);
            Notify(opponent, call.User.Name + " challenged you", null);
            return Ok(new { ChallengeId = c.Id });
        }

        private object AnswerChallenge(Call call, bool accept)
        {
            if (call.User == null) return NotLoggedIn(call);
            int id = call.Json != null && call.Json["ChallengeId"] != null ? (int)call.Json["ChallengeId"] : 0;
            var c = challenges.FirstOrDefault(x => x.Id == id && x.To == call.User && x.Status == "Pending");
            if (c == null)
            {
                return Err("Challenge not found");
            }
            if (!accept)
            {
                c.Status = "Rejected";
                return Ok();
            }
            challenges.Remove(c);
            var game = NewAsyncGame(c.From, c.To, c.MmData);
            Notify(c.From, c.To.Name + " accepted your challenge: your turn", game.Id);
            return Ok(new { GameId = game.Id });
        }

        // ---- billing: receipts are checked by ReceiptValidator (refusing by default) ----

        private object SaveReceipt(Call call)
        {
            if (call.User == null) return NotLoggedIn(call);
            if (!ReceiptValidator(call.Str("source"), call.Str("receipt")))
            {
                return Err("Receipt refused");
            }
            call.User.Purchases.Add("fullversion");
            return Ok(new { purchase = "fullversion" });
        }

        private object SyncPurchases(Call call)
        {
            if (call.User == null) return NotLoggedIn(call);
            return Ok(new { purchases = call.User.Purchases.ToList() });
        }
    }
}
