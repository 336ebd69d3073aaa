// The game server's stand-in: the matchmaker, real-time games (HTTP moves, game socket), turn-by-turn games,
// the informer socket and the notifications socket.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public partial class GameServer
    {
        public class MatchEntry
        {
            public string Id;
            public User User;
            public string Avatar;
            public DateTime Since;
            public DateTime LastPoll;
            public WsClient Socket;
            public RtGame Game;
        }

        public class RtGame
        {
            public string Id;
            public MatchEntry[] Players;
            public int Seed;
            public int CurrentPlayerIdx;
            public int LastSender = -1;
            public string MoveToken;
            public DateTime TurnEnd;
            public bool Ended;
            public readonly List<string> History = new List<string>();
            public readonly List<WsClient> Sockets = new List<WsClient>();
        }

        public class AsyncGame
        {
            public int Id;
            public User P1;
            public User P2;
            public string MmData;
            public string ClientData;
            public string EndReason = "InProgress";
            public int WinnerIdx;
            public int CurrentPlayerIdx = 1;
            public string MoveToken;
            public DateTime LastMove;
            public readonly List<string> Moves = new List<string>();
        }

        private readonly Dictionary<string, MatchEntry> matches = new Dictionary<string, MatchEntry>();
        private readonly Dictionary<string, RtGame> rtGames = new Dictionary<string, RtGame>();
        private readonly Dictionary<int, AsyncGame> asyncGames = new Dictionary<int, AsyncGame>();
        private readonly List<double> waits = new List<double>();
        private readonly List<WsClient> informers = new List<WsClient>();
        private readonly List<WsClient> notifySockets = new List<WsClient>();

        private void AddGameRoutes()
        {
            routes["/match"] = Match;
            routes["/game"] = RtMove;
            routes["/games/moves"] = ListMoves;
            routes["/games/move"] = AsyncMove;
            routes["/notify/register"] = RegisterDevice;
            sockets["/matchws"] = MatchSocket;
            sockets["/gamews"] = GameSocket;
            sockets["/informer"] = InformerSocket;
            sockets["/notify"] = NotifySocket;
        }

        // ---- matchmaker: pairs two waiting players ----

        private MatchEntry Enqueue(User user, string avatar, string matchid, WsClient socket)
        {
            var now = DateTime.UtcNow;
            foreach (var stale in matches.Values.Where(m => m.Game == null && m.Socket == null && (now - m.LastPoll).TotalSeconds > 30).ToList())
            {
                matches.Remove(stale.Id);
            }
            MatchEntry entry;
            if (matchid != null && matches.TryGetValue(matchid, out entry) && entry.User == user && (entry.Game == null || !entry.Game.Ended))
            {
                entry.LastPoll = now;
                return entry;
            }
            foreach (var old in matches.Values.Where(m => m.User == user && m.Game == null).ToList())
            {
                matches.Remove(old.Id);
            }
            entry = new MatchEntry { Id = "m" + ++nextId, User = user, Avatar = avatar ?? user.Avatar, Since = now, LastPoll = now, Socket = socket };
            matches[entry.Id] = entry;
            var other = matches.Values.Where(m => m.Game == null && m.User != user).OrderBy(m => m.Since).FirstOrDefault();
            if (other != null)
            {
                var game = new RtGame
                {
                    Id = "rt" + ++nextId,
                    Players = new[] { other, entry },
                    Seed = random.Next(),
                    CurrentPlayerIdx = random.Next(2),
                    MoveToken = NewToken(),
                    TurnEnd = now.AddSeconds(TurnSeconds),
                };
                rtGames[game.Id] = game;
                other.Game = entry.Game = game;
                waits.Add((now - other.Since).TotalSeconds);
                if (other.Socket != null) other.Socket.Send(GameDetails(game).ToString(Formatting.None));
                if (entry.Socket != null) entry.Socket.Send(GameDetails(game).ToString(Formatting.None));
            }
            InformAll();
            return entry;
        }

        private JObject GameDetails(RtGame g)
        {
            return JObject.FromObject(new
            {
                g.Id,
                g.MoveToken,
                g.CurrentPlayerIdx,
                TimerValue = TurnSeconds,
                g.Seed,
                P1 = g.Players[0].User.Name,
                P2 = g.Players[1].User.Name,
                A1 = g.Players[0].Avatar,
                A2 = g.Players[1].Avatar,
                HttpUrl = Url.TrimEnd('/'),
                WsUrl = WsUrl + "gamews",
            });
        }

        private object Match(Call call)
        {
            var user = call.User;
            var token = call.Str("token");
            if (token != null && tokens.ContainsKey(token)) user = tokens[token];
            if (user == null) return NotLoggedIn(call);
            var entry = Enqueue(user, call.Str("avatar"), call.Str("matchid"), null);
            var reply = Ok(new { Matchid = entry.Id, EstimatedTime = waits.Count == 0 ? 0 : (int)Math.Ceiling(waits.Average()) });
            if (entry.Game != null)
            {
                reply["GameDetails"] = GameDetails(entry.Game);
            }
            return reply;
        }

        // {"login":token,"avatar":..} queues; the game details follow once paired; "logout" leaves the queue.
        private void MatchSocket(WsClient client, string message)
        {
            if (message == null) return;
            var entry = client.Tag as MatchEntry;
            if (message == "logout")
            {
                if (entry != null && entry.Game == null) matches.Remove(entry.Id);
                client.Tag = null;
                InformAll();
                return;
            }
            var json = JObject.Parse(message);
            User user;
            if (!tokens.TryGetValue((string)json["login"] ?? string.Empty, out user))
            {
                client.Send("{\"error\":\"Not logged in\"}");
                return;
            }
            client.Tag = Enqueue(user, (string)json["avatar"], null, client);
        }

        // ---- real-time game: moves posted over HTTP, relayed over the game socket ----

        private double TimeLeft(RtGame g)
        {
            return Math.Max(0, (g.TurnEnd - DateTime.UtcNow).TotalSeconds);
        }

        private JObject GameMessage(RtGame g, int sender)
        {
            return new JObject { { "token", g.MoveToken }, { "timer", TimeLeft(g) }, { "senderIdx", sender } };
        }

        // {"game":id,"start_seq":n} -> the history from n as "initial"; then each accepted move as "payload".
        private void GameSocket(WsClient client, string message)
        {
            if (message == null) return;
            var json = JObject.Parse(message);
            RtGame g;
            if (!rtGames.TryGetValue((string)json["game"] ?? string.Empty, out g))
            {
                client.Send("{\"error\":\"Game not found\"}");
                return;
            }
            if (!g.Sockets.Contains(client)) g.Sockets.Add(client);
            client.Tag = g;
            int start = json["start_seq"] == null ? 0 : (int)json["start_seq"];
            var reply = GameMessage(g, g.LastSender);
            reply["initial"] = new JArray(g.History.Skip(start).Select(p => new JObject { { "payload", p } }));
            client.Send(reply.ToString(Formatting.None));
        }

        // POST {HttpUrl}/game?gameid=&MoveToken=&PlayerIdx= {MoveData, TimerDelta, ServerAction, ClientData}
        private object RtMove(Call call)
        {
            RtGame g;
            if (!rtGames.TryGetValue(call.Query["gameid"] ?? string.Empty, out g))
            {
                return Err("Game not found");
            }
            if (g.Ended || call.Query["MoveToken"] != g.MoveToken || call.Json == null)
            {
                return Err("outofsync");
            }
            int sender;
            int.TryParse(call.Query["PlayerIdx"], out sender);
            var action = call.Str("ServerAction") ?? string.Empty;
            double delta;
            if (double.TryParse(call.Str("TimerDelta"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out delta))
            {
                g.TurnEnd = g.TurnEnd.AddSeconds(delta);
            }
            if (action == "NextTurn" || action == "ForcedNextTurn")
            {
                g.CurrentPlayerIdx = 1 - g.CurrentPlayerIdx;
                g.TurnEnd = DateTime.UtcNow.AddSeconds(TurnSeconds);
            }
            g.MoveToken = NewToken();
            g.LastSender = sender;
            Relay(g, sender, call.Body);
            if (action.StartsWith("Win"))
            {
                // the result follows the move as its own payload, "Win1" or "Win2" as the client sent it
                g.Ended = true;
                int winner = action == "Win1" ? 0 : 1;
                for (int i = 0; i < 2; i++)
                {
                    g.Players[i].User.Realtime.TotalGames++;
                    if (i == winner) g.Players[i].User.Realtime.Wins++;
                }
                Relay(g, sender, action);
            }
            return Ok();
        }

        private void Relay(RtGame g, int sender, string payload)
        {
            g.History.Add(payload);
            var msg = GameMessage(g, sender);
            msg["payload"] = payload;
            var text = msg.ToString(Formatting.None);
            foreach (var s in g.Sockets) s.Send(text);
        }

        // ---- turn-by-turn games ----

        private AsyncGame NewAsyncGame(User p1, User p2, string mmData)
        {
            var g = new AsyncGame { Id = ++nextId, P1 = p1, P2 = p2, MmData = mmData, MoveToken = NewToken(), LastMove = DateTime.UtcNow };
            asyncGames[g.Id] = g;
            return g;
        }

        private object GameItem(AsyncGame g)
        {
            return new
            {
                GameId = g.Id,
                PhotonGameId = (string)null,
                P1 = g.P1.Name,
                P2 = g.P2.Name,
                P1Avatar = g.P1.Avatar,
                P2Avatar = g.P2.Avatar,
                g.MmData,
                g.ClientData,
                g.EndReason,
                g.WinnerIdx,
                g.CurrentPlayerIdx,
                Timing = "async",
                Source = "challenge",
                Ago = (int)(DateTime.UtcNow - g.LastMove).TotalSeconds,
                g.MoveToken,
            };
        }

        private AsyncGame FindAsyncGame(Call call)
        {
            AsyncGame g;
            int id = call.Json != null && call.Json["GameId"] != null ? (int)call.Json["GameId"] : 0;
            return asyncGames.TryGetValue(id, out g) && (g.P1 == call.User || g.P2 == call.User) ? g : null;
        }

        private object ListMoves(Call call)
        {
            if (call.User == null) return NotLoggedIn(call);
            var g = FindAsyncGame(call);
            if (g == null)
            {
                return Err("Game not found");
            }
            return Ok(new { Moves = g.Moves, Game = GameItem(g) });
        }

        // {MoveData, GameId, Token, ServerAction, ClientData} -> {"Result":"OK","SubmitToken":next}
        private object AsyncMove(Call call)
        {
            if (call.User == null) return NotLoggedIn(call);
            var g = FindAsyncGame(call);
            if (g == null)
            {
                return Err("Game not found");
            }
            if (g.EndReason != "InProgress" || call.Str("Token") != g.MoveToken || call.Str("MoveData") == null)
            {
                return Err("outofsync");
            }
            g.Moves.Add(call.Str("MoveData"));
            g.ClientData = call.Str("ClientData") ?? g.ClientData;
            g.MoveToken = NewToken();
            g.LastMove = DateTime.UtcNow;
            var action = call.Str("ServerAction") ?? string.Empty;
            if (action == "NextTurn")
            {
                g.CurrentPlayerIdx = 3 - g.CurrentPlayerIdx;
                var next = g.CurrentPlayerIdx == 1 ? g.P1 : g.P2;
                Notify(next, "Your turn against " + call.User.Name, g.Id);
            }
            else if (action.StartsWith("Win"))
            {
                g.EndReason = "Win";
                g.WinnerIdx = action == "Win1" ? 1 : 2;
                g.P1.Async.TotalGames++;
                g.P2.Async.TotalGames++;
                (g.WinnerIdx == 1 ? g.P1 : g.P2).Async.Wins++;
                Notify(call.User == g.P1 ? g.P2 : g.P1, "Game against " + call.User.Name + " has ended", g.Id);
            }
            return Ok(new { SubmitToken = g.MoveToken });
        }

        // ---- informer: who is searching for a real-time game ----

        private void InformerSocket(WsClient client, string message)
        {
            if (message == null)
            {
                informers.Add(client);
                InformAll();
            }
        }

        private void InformAll()
        {
            var msg = new JObject
            {
                { "Message", new JObject { { "searching", matches.Values.Any(m => m.Game == null) } } },
            }.ToString(Formatting.None);
            foreach (var s in informers) s.Send(msg);
        }

        // ---- notifications: socket per ?userid=, and device registration ----

        private void NotifySocket(WsClient client, string message)
        {
            if (message == null)
            {
                notifySockets.Add(client);
            }
        }

        private void Notify(User user, string message, int? gameId)
        {
            var userData = new JObject();
            if (gameId != null) userData["GameId"] = gameId.Value;
            var text = new JObject { { "message", message }, { "ShowAlert", true }, { "userData", userData } }.ToString(Formatting.None);
            foreach (var s in notifySockets.Where(s => string.Equals(s.Query["userid"], user.Name, StringComparison.OrdinalIgnoreCase)))
            {
                s.Send(text);
            }
        }

        private object RegisterDevice(Call call)
        {
            var user = call.User ?? FindUser(call.Headers["userid"]);
            var id = NewToken();
            if (user != null) user.RegistrationId = id;
            return Ok(new { RegistrationId = id });
        }

        private void SocketClosed(WsClient client)
        {
            var entry = client.Tag as MatchEntry;
            if (entry != null && entry.Game == null) matches.Remove(entry.Id);
            var g = client.Tag as RtGame;
            if (g != null) g.Sockets.Remove(client);
            notifySockets.Remove(client);
            if (informers.Remove(client) || entry != null) InformAll();
        }
    }
}
