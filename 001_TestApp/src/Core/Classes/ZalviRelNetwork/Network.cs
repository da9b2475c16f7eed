/*
 * Talks to an HTTP server in XML. Each request goes to path?user=<id>, as a GET when there is no
 * body or as a POST of the element, and the reply is parsed as XML. init runs synchronously and
 * sets online to false if any of its requests or attribute reads throws. The other calls go
 * through Call on the thread pool, so their callbacks run off the calling thread. storage must be
 * set before init, and requests sent before init carry an empty user id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Core.Classes.Game;
using Core.Classes.Logic;
using Core.Classes.Platform;
using TestApp.Classes.Languages;

namespace Core.Classes.ZalviRelNetwork
{
	public class Network
	{
		public delegate void NetworkCall(XElement data);
		public delegate void ErrorNetworkCall();

		public static FileStorage storage;
		/// <summary>
		/// The server address comes from the ZALVIREL_SERVER variable when it is set, and every
		/// request gives up after 5 seconds.
		/// </summary>
		static HttpClient http = new HttpClient() { BaseAddress = new Uri(Environment.GetEnvironmentVariable("ZALVIREL_SERVER") ?? "http://127.0.0.1:8420/"), Timeout = TimeSpan.FromSeconds(5) };
		static string user_id = "";

		public bool? online;
		public int users_online;
		public List<NetworkGame> games = new List<NetworkGame>();
		public string tutorial_link;
		public NetworkUser user;

		public void init(string gameId)
		{
			user_id = storage.get("user_id", "");
			if (user_id == "")
			{
				// Made once and kept in storage, so later runs send the same 32-digit id.
				user_id = Guid.NewGuid().ToString("N");
				storage.set("user_id", user_id);
			}
			XElement player = new XElement("user", new XAttribute("game", gameId), new XAttribute("name", Config.GameName));
			int points = 0;
			foreach (NetworkAchievement achievement in GameBase.achievements.Values)
			{
				XElement element = new XElement("achievement", new XAttribute("id", achievement.id), new XAttribute("points", achievement.points));
				// An achievement counts as earned locally when its key exists, and its stored
				// count then fills both num and total.
				if (storage.ContainsKey("achievement_" + achievement.id))
				{
					achievement.num = achievement.total = int.Parse(storage.get("achievement_num_" + achievement.id, "0"), CultureInfo.InvariantCulture);
					element.Add(new XAttribute("earned", storage["achievement_" + achievement.id]));
					// Local sum of earned points, kept only if login fails; a successful login
					// replaces it with the server's value.
					points += achievement.points;
				}
				player.Add(element);
			}
			try
			{
				XElement reply = Request("login", player);
				// A missing int attribute throws, which lands in the catch and marks the network
				// offline.
				points = (int)reply.Attribute("points");
				tutorial_link = (string)reply.Attribute("tutorial");
				users_online = (int)Request("online", null).Attribute("users");
				foreach (XElement game in Request("games", null).Elements("game"))
					games.Add(new NetworkGame() { code = (string)game.Attribute("code"), name = (string)game.Attribute("name"), plays = (int)game.Attribute("plays") });
				foreach (XElement element in Request("achievements", null).Elements("achievement"))
				{
					NetworkAchievement achievement;
					if (!GameBase.achievements.TryGetValue((string)element.Attribute("id"), out achievement))
						continue;
					achievement.total = (int)element.Attribute("total");
					// A count is stored only when the server reports one above zero.
					if ((int)element.Attribute("num") > 0)
					{
						achievement.num = (int)element.Attribute("num");
						storage.set("achievement_num_" + achievement.id, achievement.num.ToString(CultureInfo.InvariantCulture));
					}
				}
				// The stats document goes to MainGame.storage, not Network.storage.
				MainGame.storage.WriteXML("stats", Request("stats", null), true);
				online = true;
			}
			catch (Exception)
			{
				online = false;
			}
			// A user is created whether or not the network answered.
			user = new NetworkUser() { points = points };
		}

		public void unlock(string id)
		{
			NetworkAchievement achievement = GameBase.achievements[id];
			Call("unlock", new XElement("achievement", new XAttribute("id", id), new XAttribute("points", achievement.points)), delegate(XElement reply)
			{
				achievement.total = (int)reply.Attribute("total");
				achievement.num = (int)reply.Attribute("num");
			}, delegate { });
		}

		public void updateUsersOnline()
		{
			Call("online", null, delegate(XElement reply) { users_online = (int)reply.Attribute("users"); }, delegate { });
		}

		public void nextFunLevel(NetworkCall callback, ErrorNetworkCall error)
		{
			Call("next", null, callback, error);
		}

		public void vote(int level_id, bool has_bonus, bool up, NetworkCall callback, ErrorNetworkCall error)
		{
			Call("vote", new XElement("vote", new XAttribute("level", level_id), new XAttribute("bonus", has_bonus), new XAttribute("up", up)), callback, error);
		}

		public void ReportLevel(int level_id, NetworkCall callback)
		{
			// With no error callback, a failed request reaches the callback as a reply element
			// whose error attribute holds the no-connection text.
			Call("report", new XElement("report", new XAttribute("level", level_id)), callback, null);
		}

		public void saveLevel(XElement level, NetworkCall callback)
		{
			Call("level", level, callback, null);
		}

		public static void SendError(string tag, string details, string userMessage)
		{
			Console.WriteLine(userMessage);
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					// Failures while sending the report are ignored.
					Request("error", new XElement("error", new XAttribute("tag", tag), details));
				}
				catch (Exception) { }
			});
		}

		// A request on the thread pool; the reply (or the failure) goes to the callbacks from there.
		void Call(string path, XElement body, NetworkCall callback, ErrorNetworkCall error)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				XElement reply;
				try
				{
					reply = Request(path, body);
					// Set from a pool thread, so readers on other threads may see it change at any
					// time.
					online = true;
				}
				catch (Exception)
				{
					online = false;
					if (error != null)
						error();
					else
						callback(new XElement("reply", new XAttribute("error", Strings.Current.NO_CONNECTION)));
					return;
				}
				callback(reply);
			});
		}

		static XElement Request(string path, XElement body)
		{
			HttpRequestMessage request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, path + "?user=" + user_id);
			if (body != null)
				request.Content = new StringContent(body.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "text/xml");
			// Send blocks until the reply arrives, and the response is disposed after its body is
			// parsed.
			using (HttpResponseMessage response = http.Send(request))
				return XElement.Load(response.Content.ReadAsStream());
		}
	}
}
