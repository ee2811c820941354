// Stand-in for the commerce service: an HTTP server on 127.0.0.1, at the port its starter gives, serving the ownership
// endpoint and the claims. A claim is fulfilled when the GOG store stand-in confirms every product id in it, with their
// archetype ids from the shipped catalog; else it is denied. A fulfilled claim's archetype ids are its player's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Gog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Commerce
{
	public class CommerceService : IDisposable
	{
		private const string AnonymousTokenType = "DWDv1-ANON-BASIC";
		private readonly HttpListener listener = new HttpListener();
		private readonly Dictionary<string, string> archetypeIds;
		private readonly Dictionary<string, (string player, string[] productIds)> claims = new Dictionary<string, (string, string[])>();
		private readonly Dictionary<string, HashSet<string>> owned = new Dictionary<string, HashSet<string>>();

		public CommerceService(int port)
		{
			archetypeIds = JArray.Parse(Resources.Load<TextAsset>("gog_catalog").text)
				.ToDictionary(product => (string)product["product_id"], product => (string)product["archetype_id"]);
			URL = $"http://127.0.0.1:{port}/";
			listener.Prefixes.Add(URL);
			listener.Start();
			Task.Run(serve);
		}

		public string URL { get; }

		// the product ids of every claim submitted so far
		public List<string[]> Claims
		{
			get { lock (claims) return claims.Values.Select(claim => claim.productIds).ToList(); }
		}

		private async Task serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception) when (!listener.IsListening)
				{
					return;
				}
				var body = new StreamReader(context.Request.InputStream).ReadToEnd();
				object answer;
				lock (claims) answer = this.answer(context.Request, body);
				context.Response.StatusCode = answer == null ? 404 : 200;
				var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
				context.Response.OutputStream.Write(bytes);
				context.Response.Close();
			}
		}

		private object answer(HttpListenerRequest request, string body)
		{
			var path = request.Url.AbsolutePath.Trim('/');
			if (path == "ownership")
				return owned.GetValueOrDefault((string)JObject.Parse(body)["player"]) ?? new HashSet<string>();
			if (path == "claims")
			{
				var id = Guid.NewGuid().ToString("N");
				claims[id] = (player(request.Headers["Authorization"]), JObject.Parse(body)["product_ids"].ToObject<string[]>());
				return new { id, status = "pending", archetype_ids = new string[0] };
			}
			if (path.StartsWith("claims/") && claims.TryGetValue(path.Substring("claims/".Length), out var claim))
			{
				var id = path.Substring("claims/".Length);
				if (!claim.productIds.All(product => archetypeIds.ContainsKey(product) && GogStore.IsPaid(product)))
					return new { id, status = "denied", archetype_ids = new string[0] };
				var fulfilled = claim.productIds.Select(product => archetypeIds[product]).ToList();
				if (!owned.ContainsKey(claim.player)) owned[claim.player] = new HashSet<string>();
				owned[claim.player].UnionWith(fulfilled);
				return new { id, status = "fulfilled", archetype_ids = fulfilled };
			}
			return null;
		}

		// the player is the platform token, or for an anonymous claim the anonymous claim token after "client:"
		private static string player(string authorization)
		{
			var parts = (authorization ?? "").Split(' ', 2);
			if (parts.Length < 2) return "";
			if (parts[0] != AnonymousTokenType) return parts[1];
			var basic = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
			return basic.Substring(basic.IndexOf(':') + 1);
		}

		public void Dispose() => listener.Close();
	}
}
