/*
 * Builds WWW requests for one configured endpoint. The Generate overloads put a URL, headers and
 * body into a WWWGenerator, adding an Auth header from the login token when the user is logged in.
 * The CreateWWW overloads turn that generator into a request. The base URL comes from
 * GetServerUrl, which uses the dev URL in debug builds and otherwise falls back to the static
 * default. The overload taking a WsGameItem ignores the endpoint; it targets the game's own HTTP
 * address and puts the game id, move token and player index in the query.
 */
using System;
using System.Collections.Generic;
using System.Text;
using com.belvaro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

	public class ServerWwwCall : MonoBehaviour
	{
		/// <summary>
		/// Fallback used when no instance URL is set.
		/// </summary>
		public static string ServerUrl = "https://api.game-server.example/";

		public string serverUrl;

		public string devServerUrl;

		/// <summary>
		/// Appended to the base URL after dropping one leading slash, so a base URL that ends in a
		/// slash does not end up with two.
		/// </summary>
		public string endpoint;

		public bool noLog;

		/// <summary>
		/// Only Generate(string) reads this; it adds a ts query value with the local time.
		/// </summary>
		public bool addTimestamp = true;

		public bool IsLogging
		{
			get
			{
				// Logs in the editor or in debug builds, unless noLog is set.
				return !noLog && (Application.isEditor || Debug.isDebugBuild);
			}
		}

		public WWWGenerator Generate(string post = null)
		{
			var headers = new Dictionary<string, string>();
			if (LoginInfo.Instance.IsLoggedIn)
			{
				headers["Auth"] = LoginInfo.Instance.UserToken;
			}

			string url = GetServerUrl() + (this.endpoint.StartsWith("/") ? this.endpoint.Substring(1) : this.endpoint);
			if (addTimestamp)
			{
				// Uses & when the URL already has a query and ? otherwise, then appends ts with
				// the local time formatted as yyyyMMddHHmmss.
				if (url.IndexOf('?') > 0)
				{
					url += "&";
				}
				else
				{
					url += "?";
				}
				url += "ts=" + DateTime.Now.ToString("yyyyMMddHHmmss");
			}
			if (IsLogging)
			{
				Debug.Log("ServerCall " + url);
			}

			// A null post gives a request with no body.
			return new WWWGenerator()
			{
				url = url,
				headers = headers,
				data = post == null ? null : Encoding.UTF8.GetBytes(post),
			};
		}
		
		public WWW CreateWWW()
		{
			return this.Generate().CreateWWW();
		}

		/// <summary>
		/// JSON variant: serialises the dictionary into a UTF-8 body and sets JSON Accept and
		/// Content-Type headers; it adds no timestamp.
		/// </summary>
		public WWWGenerator Generate(Dictionary<string, object> jsoncall)
		{
			var headers = new Dictionary<string, string>();
			headers["Accept"] = "application/json";
			headers["Content-Type"] = "application/json";
			if (LoginInfo.Instance.IsLoggedIn)
			{
				headers["Auth"] = LoginInfo.Instance.UserToken;
			}
			string url = GetServerUrl() + (this.endpoint.StartsWith("/") ? this.endpoint.Substring(1) : this.endpoint);
			string postString = JsonConvert.SerializeObject(jsoncall);
			byte[] data = System.Text.Encoding.UTF8.GetBytes(postString);
			if (IsLogging)
			{
				Debug.Log("ServerCall " + url + "\n" + postString);
			}

			return new WWWGenerator()
			{
				url = url,
				headers = headers,
				data = data
			};
		}

		public WWW CreateWWW(Dictionary<string, object> jsoncall)
		{
			return this.Generate(jsoncall).CreateWWW();
		}

		public WWW CreateWWW(WsGameItem game, Dictionary<string, object> jsoncall)
		{
			return this.Generate(game, jsoncall).CreateWWW();
		}

		public WWWGenerator Generate(WsGameItem game, Dictionary<string, object> jsoncall)
		{
			var headers = new Dictionary<string, string>();
			headers["Accept"] = "application/json";
			headers["Content-Type"] = "application/json";
			if (LoginInfo.Instance.IsLoggedIn)
			{
				headers["Auth"] = LoginInfo.Instance.UserToken;
			}
			// Index 0 when this client is the first player, 1 otherwise.
			int playerIdx = game.isIP1 ? 0 : 1;

			// Example: with HttpUrl H, game id 7, token t and the second player, the URL is
			// H/game?gameid=7&MoveToken=t&PlayerIdx=1.
			string url = game.HttpUrl + "/game?gameid=" + game.WsGameId + "&MoveToken=" + game.MoveToken + "&PlayerIdx=" + playerIdx;
			string postString = JsonConvert.SerializeObject(jsoncall);
			byte[] data = System.Text.Encoding.UTF8.GetBytes(postString);
			if (IsLogging)
			{
				Debug.Log("ServerCall " + url + "\n" + postString);
			}

			return new WWWGenerator()
			{
				url = url,
				headers = headers,
				data = data
			};
		}

		/// <summary>
		/// Writes the chosen URL back into serverUrl, so once the dev URL is picked the instance
		/// keeps it for later calls.
		/// </summary>
		private string GetServerUrl()
		{
			if (Debug.isDebugBuild && !string.IsNullOrEmpty(devServerUrl))
			{
				serverUrl = devServerUrl;
			}

			if (string.IsNullOrEmpty(serverUrl))
			{
				serverUrl = ServerUrl;
			}

			return serverUrl;
		}
	}
