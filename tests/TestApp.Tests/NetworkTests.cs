/*
 * Runs the game host against a ZalviRelServer.Server started on port 0, whose address reaches the
 * game through the ZALVIREL_SERVER environment variable, then checks the hub, achievement, scores,
 * games, level sharing, rating, reporting and offline screens. Send acts as another client over
 * HTTP to seed the server with online players and published levels, or to query it. User, Total
 * and Sent read back the player id and the achievement counts the game left behind. Output is
 * split without skipping, so screens[1] is the first dump.
 */
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace TestApp.Tests;

// The network jobs, each against its own game server stand-in on a free loopback port.
public class NetworkTests
{
	/// <summary>
	/// The 260 of waiting equals the 60 and 200 the hub test spends before its tap at (40, 36),
	/// which opens the network hub.
	/// </summary>
	const string OpenHub = "wait 260\ntap 40 36\nwait 60\n";
	// Pack screen → Network → Yes: the server's next level, then (once it shows) its transitions.
	const string AskForLevel = "wait 120\ntap 240 390\nwait 60\ntap 240 290\nwait 40\ntap 170 440\n";
	const string FindLevel = AskForLevel + "until overlay MainGameScreen\nwait 60\n";
	/// <summary>
	/// One press and release at (240, 595), then a long wait; the rating tests and the editor test
	/// play both expect this to win with the meat.
	/// </summary>
	const string WinWithMeat = "down 240 595\nwait 3\nup 240 595\nwait 360\n";
	// Four metal boxes, the meat on them and one monster, as the editor saves it.
	const string Level = "<level clicks=\"2\">"
		+ "<entity id=\"0\" type=\"TestApp.Classes.Game.Enities.Metal.MetalBox\" x=\"165\" y=\"570\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"0\" />"
		+ "<entity id=\"1\" type=\"TestApp.Classes.Game.Enities.Metal.MetalBox\" x=\"215\" y=\"570\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"0\" />"
		+ "<entity id=\"2\" type=\"TestApp.Classes.Game.Enities.Metal.MetalBox\" x=\"265\" y=\"570\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"0\" />"
		+ "<entity id=\"3\" type=\"TestApp.Classes.Game.Enities.Metal.MetalBox\" x=\"315\" y=\"570\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"0\" />"
		+ "<entity id=\"4\" type=\"TestApp.Classes.Game.Enities.Custom.MeatEntity\" x=\"240\" y=\"510\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"0\" />"
		+ "<entity id=\"5\" type=\"TestApp.Classes.Game.Enities.Box\" x=\"240\" y=\"200\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"1\" /></level>";

	// The requests the game's client sends, as player `user`: a GET of `path`, or (with a body) a login then a POST.
	static XElement Send(string server, string user, string path, string body = null)
	{
		using HttpClient http = new HttpClient();
		// Only posts log in first, with a fixed user element; the login answer is ignored, and the
		// user also goes in the query string of the request itself.
		if (body != null)
			http.Send(new HttpRequestMessage(HttpMethod.Post, server + "login?user=" + user) { Content = new StringContent("<user game=\"monster_stack2\" name=\"Monster Stack 2\" />", Encoding.UTF8, "text/xml") });
		HttpRequestMessage request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, server + path + "?user=" + user);
		if (body != null)
			request.Content = new StringContent(body, Encoding.UTF8, "text/xml");
		// The answer is parsed as XML, so a reply that is not XML throws here.
		return XElement.Load(http.Send(request).Content.ReadAsStream());
	}

	static string Storage(string home, string file)
	{
		return File.ReadAllText(Path.Combine(home, file));
	}

	// The player id the game keeps in HOME.
	public static string User(string home)
	{
		return XElement.Parse(Storage(home, "network.storage")).Elements().Single(i => (string)i.Attribute("key") == "user_id").Value;
	}

	static string Total(string server, string home, string achievement)
	{
		// Single throws when the list lacks the achievement; a missing total attribute casts to
		// null.
		return (string)Send(server, User(home), "achievements").Elements().Single(a => (string)a.Attribute("id") == achievement).Attribute("total");
	}

	// Whether the server counts the player's unlock of the achievement (no answer yet: not).
	static bool Sent(string server, string home, string achievement)
	{
		// Used as the condition of the Scores run: until the game has written its user id and the
		// server lists the achievement, reading the file or the list may throw, and that counts as
		// not sent.
		try
		{
			return Total(server, home, achievement) == "1";
		}
		catch (Exception)
		{
			return false;
		}
	}

	static (ZalviRelServer.Server server, string address) Server()
	{
		ZalviRelServer.Server server = new ZalviRelServer.Server();
		return (server, server.Start(0));
	}

	[Fact]
	public void HubHomeShowsPointsAndPlayersOnline()
	{
		var (server, address) = Server();
		// A second player is marked online, so together with the game itself the hub reports 2
		// players online.
		Send(address, "other", "online");
		string output = StartTests.RunHost("wait 60\nscreen\nwait 200\ntap 40 36\nwait 60\nscreen\ntap 389 88\nwait 40\nscreen\n", null, "ZALVIREL_SERVER=" + address);
		server.Stop();
		string[] screens = output.Split("screen 480x800");
		Assert.Contains("text \"2 players online\"", screens[1]);
		// The regex leaves the button rectangles open and fixes only the order of the buttons and
		// labels, the 0HP of a new player and the count 2; the tap at (389, 88) closes the hub
		// before screens[3].
		Assert.Matches("button network/network_achievements [0-9,]+\n    text \"Achievements\"\n  button network/network_games [0-9,]+\n    text \"Games\"\n  button network/network_scores [0-9,]+\n    text \"Scores\"\n  text \"- Network -\"\n  text \"0HP\"\n  text \"2\"", screens[2]);
		Assert.DoesNotContain("- Network -", screens[3]);
	}

	[Fact]
	public void AchievementsListOpensOneAchievement()
	{
		var (server, address) = Server();
		string output = StartTests.RunHost(OpenHub + "tap 175 230\nwait 60\nscreen\ntap 200 250\nwait 60\nscreen\n", null, "ZALVIREL_SERVER=" + address);
		server.Stop();
		string[] screens = output.Split("screen 480x800");
		// The list runs past the 800-pixel screen, with Halloween at y 1900; the tap at (200, 250)
		// falls below the first entry and opens Let's Rock.
		Assert.Contains("text \"- Achievements -\"\n  button achievements/hpg_ms2_vip 109,150,176,64\n    text \"VIP Member\"\n    text \"In Progress\"", screens[1]);
		Assert.Contains("button achievements/hpg_ms2_halloween 109,1900,176,64", screens[1]);
		Assert.Contains("text \"Let's Rock\"\n  text \"In Progress\"\n  text \"Complete both tutorial levels\n(+20HP)\"\n  text \"Earned by 0 Players\"", screens[2]);
	}

	// Opening Scores unlocks Happy Cat: its banner, its count on the server; the charts switch between achievements and medals.
	[Fact]
	public void ScoresShowChartsAndUnlockHappyCat()
	{
		var (server, address) = Server();
		string home = Directory.CreateTempSubdirectory().FullName;
		// This RunHost overload takes the host and a condition, here Sent; the test creates HOME
		// itself so Sent can read the user id the game saves there.
		string output = StartTests.RunHost(StartTests.Host, OpenHub + "tap 325 230\nwait 60\nscreen\ntap 320 410\nwait 40\nscreen\n", () => Sent(address, home, "hpg_ms2_happy_cat"), home, "ZALVIREL_SERVER=" + address);
		string total = Total(address, home, "hpg_ms2_happy_cat");
		server.Stop();
		string[] screens = output.Split("screen 480x800");
		Assert.Contains("text \"- Scores -\"", screens[1]);
		// The point (320, 410) lies inside the medals button at 288,348 (64x133), so that tap
		// switches to the chart read in screens[2].
		Assert.Contains("text \"830\"\n  button network/medals/1 121,348,119,133\n    text \"1%\"\n    text \"Achievements\"\n  button network/medals/1 288,348,64,133\n    text \"0%\"\n    text \"Medals\"", screens[1]);
		Assert.Contains("text \"15HP\"", screens[1]);
		Assert.Contains("button network/top_notification 90,", screens[1]);
		Assert.Contains("text \"Happy Cat +15HP\"", screens[1]);
		Assert.Contains("text \"0\"\n  text \"100\"", screens[2]);
		Assert.Contains("<item key=\"achievement_hpg_ms2_happy_cat\">", Storage(home, "network.storage"));
		Assert.Equal(20, XElement.Parse(Storage(home, "file.storage")).Descendants("medal_stat").Count());
		Assert.Equal("1", total);
	}

	[Fact]
	public void GamesPageOpensTheGameWebsite()
	{
		var (server, address) = Server();
		string output = StartTests.RunHost(OpenHub + "tap 175 380\nwait 60\nscreen\ntap 200 180\nwait 30\n", null, "ZALVIREL_SERVER=" + address);
		server.Stop();
		// The tap at (200, 180) hits this game entry, and the host prints the VIEW intent the game
		// starts for the site.
		Assert.Contains("button network/loading_image 104,150,218,64\n    text \"Monster Stack 2\"\n    text \"1 Games played\"", output);
		Assert.Contains("StartActivity: android.intent.action.VIEW data=http://www.arcadeportal.example/monster_stack2", output);
	}

	[Fact]
	public void PackScreenShowsPlayersOnline()
	{
		var (server, address) = Server();
		// Two other players plus the game make up the 3 shown on the NETWORK button.
		Send(address, "other1", "online");
		Send(address, "other2", "online");
		string output = StartTests.RunHost("wait 120\ntap 240 390\nwait 60\nscreen\n", null, "ZALVIREL_SERVER=" + address);
		server.Stop();
		Assert.Contains("button network/medals/1 30,202,420,180\n    text \"NETWORK\"\n    text \"3\"", output);
	}

	// Player A builds a level in the editor, beats it with its meat and publishes it; player B finds it from the pack screen.
	[Fact]
	public void PublishedLevelIsFoundByAnotherPlayer()
	{
		var (server, address) = Server();
		// Presses the tray at (50, 730), moves up out of it, then drops at the formatted point;
		// the meat dropped at (240, 560) is asserted stored at (240, 510), 50 pixels higher.
		string drag = "down 50 730\nwait 2\nmove 50 650\nmove {0} {1}\nup {0} {1}\nwait 3\n";
		string publish = "wait 200\ntap 90 640\nwait 60\ntap 310 411\nwait 40\n"
			+ "tap 50 730\nwait 20\ntap 87 162\nwait 20\n" + string.Format(drag, 165, 620) + string.Format(drag, 215, 620) + string.Format(drag, 265, 620) + string.Format(drag, 315, 620)
			+ "tap 50 730\nwait 20\ntap 287 322\nwait 20\n" + string.Format(drag, 240, 560)
			+ "tap 50 730\nwait 20\ntap 87 82\nwait 20\n" + string.Format(drag, 240, 250)
			+ "tap 210 730\nwait 60\n" + WinWithMeat + "tap 443 210\nwait 40\ntap 240 570\nwait 40\n"
			+ "tap 290 730\nwait 40\ntap 310 385\nwait 40\ntap 170 412\nuntil - Level Published -\nscreen\n";
		string home_a = Directory.CreateTempSubdirectory().FullName;
		string published = StartTests.RunHost(publish, home_a, "ZALVIREL_SERVER=" + address);
		string home_b = Directory.CreateTempSubdirectory().FullName;
		string found = StartTests.RunHost(FindLevel + "screen\n", home_b, "ZALVIREL_SERVER=" + address);
		server.Stop();
		Assert.Contains("text \"- Level Published -\"", published);
		Assert.Contains("type=\"TestApp.Classes.Game.Enities.Custom.MeatEntity\" x=\"240\" y=\"510\"", Storage(home_a, "levels.storage"));
		Assert.Contains("overlay MainGameScreen\n  button ui/button_pause_small", found);
		// network.levels.storage keeps the downloaded level as the only child under key level1; as
		// the server's first published level, its id is 1.
		XElement level = XElement.Parse(Storage(home_b, "network.levels.storage")).Elements("xml").Single(x => (string)x.Attribute("key") == "level1").Elements().Single();
		Assert.Equal("1", (string)level.Attribute("id"));
		// Entity XML must match what player A saved, string for string.
		Assert.Equal(XElement.Parse(Storage(home_a, "levels.storage")).Descendants("entity").Select(e => e.ToString()), level.Elements().Select(e => e.ToString()));
	}

	// Like adds the meat's 2 medal points; Dislike adds none (the "+ 2" shows either way: S18).
	[Theory]
	[InlineData(155, 572, "2")]
	[InlineData(325, 608, "0")]
	public void LikeOrDislikeAPlayedLevel(int x, int y, string medals)
	{
		var (server, address) = Server();
		Send(address, "author", "level", Level);
		string home = Directory.CreateTempSubdirectory().FullName;
		// The tap points are the centres of the rating icons in screens[1]: like at (123+32,
		// 540+32) = (155, 572), dislike at (293+32, 576+32) = (325, 608).
		string output = StartTests.RunHost(FindLevel + WinWithMeat + "screen\ntap " + x + " " + y + "\nuntil text \"+ 2\"\nwait 30\nscreen\n", home, "ZALVIREL_SERVER=" + address);
		server.Stop();
		string[] screens = output.Split("screen 480x800");
		Assert.Contains("button network/icon_like 123,540,64,64\n  button network/icon_dislike 293,576,64,64", screens[1]);
		Assert.Contains("button network/medals/1 130,578,91,64\n    text \"+ 2\"\n  button editor/icon_browse_online 245,560,100,100", screens[2]);
		// Both choices store 2 under level_complete_1; only medal_current_points tells like from
		// dislike.
		Assert.Contains("<item key=\"level_complete_1\">2</item>", Storage(home, "network.levels.storage"));
		Assert.Contains("medal_current_points=\"" + medals + "\"", Storage(home, "file.storage"));
	}

	[Fact]
	public void ReportAnOnlineLevel()
	{
		var (server, address) = Server();
		Send(address, "author", "level", Level);
		// The pause button at (445, 35) shows the report button, whose centre (240, 450) opens the
		// dialog; (170, 440), the same point as Yes in AskForLevel, confirms it.
		string output = StartTests.RunHost(FindLevel + "tap 445 35\nwait 40\nscreen\ntap 240 450\nwait 40\nscreen\ntap 170 440\nwhile network/report\nscreen\n", null, "ZALVIREL_SERVER=" + address);
		server.Stop();
		string[] screens = output.Split("screen 480x800");
		Assert.Contains("button network/report 190,400,100,100", screens[1]);
		Assert.Contains("text \"- Report -\"", screens[2]);
		Assert.Contains("button ui/button_play_large", screens[3]);
		Assert.DoesNotContain("network/report", screens[3]);
	}

	[Fact]
	public void ReplayAPreviousLevel()
	{
		var (server, address) = Server();
		Send(address, "author", "level", Level);
		// On the pause menu (110, 450) opens the load dialog, and (239, 519) is the centre of its
		// open icon at 220,500 (39x39); the loaded level runs unpaused.
		string output = StartTests.RunHost(FindLevel + "tap 445 35\nwait 40\ntap 110 450\nwait 40\nscreen\ntap 239 519\nwait 60\nscreen\n", null, "ZALVIREL_SERVER=" + address);
		server.Stop();
		string[] screens = output.Split("screen 480x800");
		Assert.Contains("overlay SaveLoadDialog\n  button network/close 359,50,40,40\n  button editor/icon_open 220,500,39,39\n  text \"- Load Level -\"", screens[1]);
		Assert.DoesNotContain("SaveLoadDialog", screens[2]);
		Assert.DoesNotContain("button paused", screens[2]);
		Assert.Contains("overlay MainGameScreen\n  button ui/button_pause_small 420,10,50,50", screens[2]);
	}

	// Without a server: offline mode, no stats, the Network button fails; Happy Cat earned offline reaches the server at the next start.
	[Fact]
	public void OfflineModeThenAchievementsSentAtNextStart()
	{
		// Starting and then stopping a server leaves an address nothing listens on, so the first
		// run goes offline; the second server starts empty and learns of Happy Cat only from the
		// short second run.
		var (server, address) = Server();
		server.Stop();
		string home = Directory.CreateTempSubdirectory().FullName;
		// screens[1] is the start with its offline notice, screens[2] the Scores page, which shows
		// no stats but still grants Happy Cat, and screens[3] the failed level request.
		string offline = StartTests.RunHost("wait 60\nscreen\nwait 200\ntap 40 36\nwait 60\ntap 325 230\nwait 60\nscreen\ntap 389 88\nwait 40\n" + AskForLevel + "until Can't connect\nscreen\n", home, "ZALVIREL_SERVER=" + address);
		(server, address) = Server();
		StartTests.RunHost("wait 30\n", home, "ZALVIREL_SERVER=" + address);
		string total = Total(address, home, "hpg_ms2_happy_cat");
		server.Stop();
		string[] screens = offline.Split("screen 480x800");
		Assert.Contains("text \"Offline Mode Engaged\"", screens[1]);
		Assert.Contains("text \"...\"", screens[2]);
		Assert.Contains("text \"Happy Cat +15HP\"", screens[2]);
		Assert.Contains("text \"Can't connect to the server.\nPlease connect online to play\nuser created levels.\"", screens[3]);
		Assert.Equal("1", total);
	}
}
