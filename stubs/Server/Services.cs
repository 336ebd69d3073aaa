// The game server's stand-in: bug reports, telemetry, the ad lists and a UXML page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public partial class GameServer
    {
        public class Ad
        {
            public string Url;
            public string Title;
            public string Text;
            public string Image; // null: this server's blank image
        }

        /// <summary>Bug reports received, in order (the bug id is "BUG-" and its position from 1).</summary>
        public readonly List<JObject> BugReports = new List<JObject>();

        /// <summary>Telemetry received: the path it came on and its body.</summary>
        public readonly List<KeyValuePair<string, string>> Telemetry = new List<KeyValuePair<string, string>>();

        /// <summary>The ads served; "#..." links are handled inside the game, an empty Url means this server's own page.</summary>
        public readonly List<Ad> AdList = new List<Ad>
        {
            new Ad { Url = "#fullversion", Title = "Full version", Text = "Unlock the campaign and online play" },
            new Ad { Url = string.Empty, Title = "Message board", Text = "Read what other players wrote" },
        };

        private readonly HashSet<string> telemetryAuth = new HashSet<string>();
        private readonly List<string> boardPosts = new List<string>();

        // a 1x1 transparent PNG: the blank placeholder for ad images
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private void AddServiceRoutes()
        {
            routes["/bugs"] = ReportBug;
            routes["/telemetry/token"] = TelemetryToken;
            routes["/telemetry/send"] = TelemetrySend;
            routes["/telemetry/event"] = TelemetryStore;
            routes["/telemetry/trace"] = TelemetryStore;
            routes["/uxml/board"] = Board;
        }

        private object ReportBug(Call call)
        {
            if (call.Json == null)
            {
                return new JObject { { "result", "err" }, { "message", "The report is not JSON" } };
            }
            if (string.IsNullOrWhiteSpace(call.Str("issuedescription")))
            {
                return new JObject { { "result", "err" }, { "message", "Please describe the issue" } };
            }
            BugReports.Add(call.Json);
            return new JObject { { "result", "ok" }, { "bugid", "BUG-" + BugReports.Count } };
        }

        // POST " " -> {"token":{"sendUrl":..,"auth":..}}; the events then go to sendUrl with "Authorization: auth".
        private object TelemetryToken(Call call)
        {
            var auth = NewToken();
            telemetryAuth.Add(auth);
            return new JObject { { "token", new JObject { { "sendUrl", Url + "telemetry/send" }, { "auth", auth } } } };
        }

        private object TelemetrySend(Call call)
        {
            if (!telemetryAuth.Contains(call.Headers["Authorization"] ?? string.Empty))
            {
                call.Status = 401;
                return Err("Unknown telemetry key");
            }
            return TelemetryStore(call);
        }

        private object TelemetryStore(Call call)
        {
            if (call.Json == null)
            {
                call.Status = 400;
                return Err("The event is not JSON");
            }
            Telemetry.Add(new KeyValuePair<string, string>(call.Path, call.Body));
            return Ok(new { Count = Telemetry.Count });
        }

        // GET /ads/<name>.xml -> <ads><ad url image title>text</ad></ads>
        // GET /ads/data.xml   -> <Data><Advertisement><Image/><Url/></Advertisement></Data>
        // GET /ads/<n>.png    -> the blank image of ad n
        private object Ads(Call call)
        {
            if (call.Path.EndsWith(".png"))
            {
                call.ContentType = "image/png";
                return BlankPng;
            }
            if (!call.Path.EndsWith(".xml"))
            {
                call.Status = 404;
                return Err("Not found");
            }
            call.ContentType = "text/xml";
            var ads = AdList.Select((a, i) => new
            {
                Url = SecurityElement.Escape(string.IsNullOrEmpty(a.Url) ? Url + "uxml/board" : a.Url),
                Image = a.Image ?? Url + "ads/" + i + ".png",
                Title = SecurityElement.Escape(a.Title),
                Text = SecurityElement.Escape(a.Text),
            }).ToList();
            if (call.Path == "/ads/data.xml")
            {
                return "<Data>" + string.Concat(ads.Select(a =>
                    "<Advertisement><Image>" + a.Image + "</Image><Url>" + a.Url + "</Url></Advertisement>")) + "</Data>";
            }
            return "<ads>" + string.Concat(ads.Select(a =>
                "<ad url=\"" + a.Url + "\" image=\"" + a.Image + "\" title=\"" + a.Title + "\">" + a.Text + "</ad>")) + "</ads>";
        }

        // A message board as a UXML page: GET shows the posts, a form post (field "message") adds one.
        private object Board(Call call)
        {
            if (call.Method == "POST")
            {
                var form = (call.Body ?? string.Empty).Split('&')
                    .Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                    .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p[1]));
                string text;
                if (form.TryGetValue("message", out text) && !string.IsNullOrWhiteSpace(text))
                {
                    boardPosts.Add(text);
                }
            }
            call.ContentType = "text/xml";
            var page = "<page>" +
                "<text text=\"" + boardPosts.Count + " messages\"/>" +
                string.Concat(boardPosts.Select(p => "<text text=\"" + SecurityElement.Escape(p) + "\"/>")) +
                "<input name=\"message\" placeholder=\"Your message\"/>" +
                "<button text=\"Post\" onclick=\"post:" + Url + "uxml/board\"/>" +
                "<button text=\"Refresh\" onclick=\"go:" + Url + "uxml/board\"/>" +
                "<button text=\"Back\" onclick=\"popscreen\"/>" +
                "</page>";
            return page;
        }
    }
}
