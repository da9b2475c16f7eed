// Stand-in for the game's server (the "ZalviRel network"): keeps in memory what the game clients send and answers from it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ZalviRelServer
{
	public class Program
	{
		// Argument: a port (0 = any free one) or an address; else the game's setting ZALVIREL_SERVER; else the default.
		public static void Main(string[] args)
		{
			string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("ZALVIREL_SERVER") ?? "http://127.0.0.1:8420/";
			int port = setting.Contains(":") ? new Uri(setting).Port : int.Parse(setting);
			Console.WriteLine("ZalviRel server listening on " + new Server().Start(port));
			Thread.Sleep(Timeout.Infinite);
		}
	}

	public class Server
	{
		class User
		{
			public string id;
			public string game = "";
			public DateTime seen;
			public Dictionary<string, int[]> unlocks = new Dictionary<string, int[]>(); // achievement id -> { points, rank }
			public HashSet<int> had = new HashSet<int>();
		}
		class Level
		{
			public int id;
			public string user;
			public string game;
			public XElement xml;
		}

		HttpListener listener = new HttpListener();
		Dictionary<string, User> users = new Dictionary<string, User>();
		Dictionary<string, string> names = new Dictionary<string, string>();
		Dictionary<string, int> plays = new Dictionary<string, int>();
		Dictionary<string, Dictionary<string, int>> catalogue = new Dictionary<string, Dictionary<string, int>>(); // game -> achievement id -> points
		List<Level> levels = new List<Level>();
		Dictionary<(int level, string user), (bool up, bool bonus)> votes = new Dictionary<(int level, string user), (bool up, bool bonus)>();
		HashSet<(int level, string user)> reports = new HashSet<(int level, string user)>();
		List<XElement> errors = new List<XElement>();

		// Serves on 127.0.0.1:port (0 = a free port) from a background thread; answers the address.
		public string Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			string address = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(address);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
			return address;
		}

		public void Stop()
		{
			listener.Close();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				XElement reply;
				try
				{
					reply = Answer(context.Request);
				}
				catch (Exception)
				{
					context.Response.StatusCode = 400;
					reply = new XElement("reply", new XAttribute("error", "BAD_REQUEST"));
				}
				byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
				try
				{
					// No keep-alive: HttpListener drops a connection left idle for 15 s, and a client reusing it then would fail.
					context.Response.KeepAlive = false;
					context.Response.ContentType = "text/xml; charset=utf-8";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
				catch (Exception)
				{
					// the client went away, or Stop closed the listener
				}
			}
		}

		XElement Answer(HttpListenerRequest request)
		{
			User user = Find(request.QueryString["user"] ?? "");
			user.seen = DateTime.Now;
			XElement body = request.HasEntityBody ? XElement.Load(request.InputStream) : null;
			switch (request.Url.AbsolutePath)
			{
				case "/login":
					user.game = (string)body.Attribute("game");
					names[user.game] = (string)body.Attribute("name");
					plays[user.game] = plays.GetValueOrDefault(user.game) + 1;
					catalogue[user.game] = body.Elements("achievement").ToDictionary(a => (string)a.Attribute("id"), a => (int)a.Attribute("points"));
					foreach (XElement a in body.Elements("achievement").Where(a => a.Attribute("earned") != null))
						Unlock(user, (string)a.Attribute("id"), (int)a.Attribute("points"));
					return new XElement("user", new XAttribute("id", user.id), new XAttribute("points", Points(user)), new XAttribute("tutorial", "http://www.arcadeportal.example/" + user.game + "/tutorial"));
				case "/online":
					return new XElement("online", new XAttribute("users", users.Values.Count(u => DateTime.Now - u.seen < TimeSpan.FromMinutes(10))));
				case "/games":
					return new XElement("games", names.Select(g => new XElement("game", new XAttribute("code", g.Key), new XAttribute("name", g.Value), new XAttribute("plays", plays[g.Key]))));
				case "/achievements":
					return new XElement("achievements", Catalogue(user.game).Keys.Select(id => new XElement("achievement", new XAttribute("id", id), new XAttribute("total", Total(id)), new XAttribute("num", user.unlocks.ContainsKey(id) ? user.unlocks[id][1] : 0))));
				case "/stats":
					int max = Math.Max(Catalogue(user.game).Values.Sum(), 1);
					List<User> players = users.Values.Where(u => u.game == user.game).ToList();
					XElement stats = new XElement("stats", new XAttribute("ach_current_points", Points(user)), new XAttribute("medal_current_points", Medals(user)));
					for (int i = 0; i < 20; i++)
						stats.Add(new XElement("ach_stat", new XAttribute("count", players.Count(u => Math.Min(Points(u) * 20 / max, 19) == i)), new XAttribute("max", max)));
					for (int i = 0; i < 20; i++)
						stats.Add(new XElement("medal_stat", new XAttribute("count", players.Count(u => Math.Min(Medals(u) * 20 / 100, 19) == i)), new XAttribute("max", 100)));
					return stats;
				case "/unlock":
					string achievement = (string)body.Attribute("id");
					Unlock(user, achievement, (int)body.Attribute("points"));
					return new XElement("achievement", new XAttribute("id", achievement), new XAttribute("total", Total(achievement)), new XAttribute("num", user.unlocks[achievement][1]));
				case "/next":
					Level level = levels.Where(l => l.game == user.game && l.user != user.id && !user.had.Contains(l.id) && !reports.Any(r => r.level == l.id)).OrderByDescending(l => Score(l.id)).ThenBy(l => l.id).FirstOrDefault();
					if (level == null)
						return new XElement("level", new XAttribute("id", ""));
					user.had.Add(level.id);
					XElement xml = new XElement(level.xml);
					xml.SetAttributeValue("id", level.id);
					return xml;
				case "/level":
					level = new Level() { id = levels.Count + 1, user = user.id, game = user.game, xml = body };
					levels.Add(level);
					return new XElement("level", new XAttribute("id", level.id));
				case "/vote":
					int level_id = (int)body.Attribute("level");
					votes[(level_id, user.id)] = ((bool)body.Attribute("up"), (bool)body.Attribute("bonus"));
					return new XElement("vote", new XAttribute("level", level_id), new XAttribute("likes", votes.Count(v => v.Key.level == level_id && v.Value.up)), new XAttribute("dislikes", votes.Count(v => v.Key.level == level_id && !v.Value.up)));
				case "/report":
					level_id = (int)body.Attribute("level");
					reports.Add((level_id, user.id));
					return new XElement("report", new XAttribute("level", level_id), new XAttribute("reports", reports.Count(r => r.level == level_id)));
				case "/error":
					body.SetAttributeValue("user", user.id);
					errors.Add(body);
					Console.WriteLine("Error report from " + user.id + ": " + (string)body.Attribute("tag"));
					return new XElement("ok");
			}
			return new XElement("reply", new XAttribute("error", "UNKNOWN_REQUEST"));
		}

		// A request without a player (e.g. a look with curl) is answered for a passing visitor who is not kept.
		User Find(string id)
		{
			User user;
			return users.TryGetValue(id, out user) ? user : id == "" ? new User() { id = id } : (users[id] = new User() { id = id });
		}

		void Unlock(User user, string id, int points)
		{
			if (!user.unlocks.ContainsKey(id))
				user.unlocks[id] = new int[] { points, Total(id) + 1 };
		}

		Dictionary<string, int> Catalogue(string game)
		{
			return catalogue.GetValueOrDefault(game) ?? new Dictionary<string, int>();
		}

		int Total(string id)
		{
			return users.Values.Count(u => u.unlocks.ContainsKey(id));
		}

		int Points(User user)
		{
			return user.unlocks.Values.Sum(u => u[0]);
		}

		int Medals(User user)
		{
			return votes.Where(v => v.Key.user == user.id && v.Value.up).Sum(v => v.Value.bonus ? 2 : 1);
		}

		int Score(int level_id)
		{
			return votes.Count(v => v.Key.level == level_id && v.Value.up) - votes.Count(v => v.Key.level == level_id && !v.Value.up);
		}
	}
}
