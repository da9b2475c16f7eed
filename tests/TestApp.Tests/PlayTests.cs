using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace TestApp.Tests;

// Playing a level of pack 1 as a user does: level grid → tile → drag monsters from the queue and drop them.
public class PlayTests
{
	// Main menu → Play → ORIGINAL+: the level grid of pack 1 (tile of level N at 80+80*((N-1)%5), 212+80*((N-1)/5)).
	const string ToGrid = "wait 90\ntap 240 350\nwait 40\ntap 240 100\nwait 40\n";

	// Runs the script from the level grid, in a HOME whose file.storage holds the given items ("stars1.1=1": levels played).
	// Returns the printed screens (screens[1] is the first "screen").
	static string[] Play(string script, out string home, params string[] items)
	{
		home = Directory.CreateTempSubdirectory().FullName;
		// "stars1.1=1" splits into key "stars1.1" and value "1". With no items the file still
		// exists, holding an empty storage element.
		new XElement("storage", items.Select(i => new XElement("item", new XAttribute("key", i.Split('=')[0]), i.Split('=')[1]))).Save(Path.Combine(home, "file.storage"));
		// No Skip: screens[0] is the text before the first `screen`.
		return StartTests.RunHost(ToGrid + script + "quit\n", home).Split("screen 480x800");
	}

	static string Stored(string home, string file, string key)
	{
		string path = Path.Combine(home, file);
		// Null both when the file is missing and when the key is absent, so Assert.Null covers
		// either case.
		return File.Exists(path) ? XElement.Load(path).Elements("item").FirstOrDefault(i => i.Attribute("key").Value == key)?.Value : null;
	}

	[Fact]
	public void LevelOneShowsTheComicAndSkipStartsIt()
	{
		// 80 212 is level 1's tile; 370 740 is Skip on the comic.
		string[] screens = Play("tap 80 212\nwait 60\nscreen\ntap 370 740\nwait 60\nscreen\n", out _);
		Assert.Contains("overlay ComicOverlay\n  button ui/skip_small", screens[1]);
		Assert.DoesNotContain("ComicOverlay", screens[2]);
		Assert.Contains("overlay MainGameScreen\n  button ui/button_pause_small 420,10,50,50\n  entity MetalBox 240,620\n  entity MeatEntity 230,565\n", screens[2]);
	}

	// Level 2's tutorial: a touch away from the hand brings no monster; the five drops it shows win the level (Let's Rock).
	[Fact]
	public void TutorialGuidesTheDropsOfLevelTwo()
	{
		// 160 212 is level 2's tile. The touch at 360 300 is away from the hand, so no monster may
		// appear in screens[1].
		string[] screens = Play("tap 160 212\nwait 30\ndown 360 300\nwait 2\nscreen\nup 360 300\nwait 2\n"
			+ "tap 120 432\nwait 45\ntap 160 402\nwait 45\ndown 320 572\nwait 2\nmove 245 442\nwait 2\nup 245 442\nwait 45\n"
			+ "tap 300 392\nwait 45\ntap 160 372\nwait 300\nscreen\n", out string home, "stars1.1=1");
		Assert.DoesNotContain("entity Box", screens[1]);
		Assert.Contains("button ui/button_next_level", screens[2]);
		// The trailing space keeps other entity names from matching, e.g. "entity BoxX". Five
		// drops, five boxes.
		Assert.Equal(5, Regex.Matches(screens[2], "entity Box ").Count);
		Assert.Equal("1", Stored(home, "file.storage", "stars2.1"));
		Assert.NotNull(Stored(home, "network.storage", "achievement_hpg_ms2_lets_rock"));
	}

	// Level 3: a monster held over the metal is red and its release keeps it queued; two quick drops beside the meat
	// win without it (stars 0, Monster Stack, Bullet Time); Back on the success screen (twice, the second during the
	// slide-out) shows the grid once, with level 3 done.
	[Fact]
	public void DroppingEveryMonsterWinsTheLevel()
	{
		// 240 212 is level 3's tile; holding at 240 680 keeps the monster over the metal.
		string[] screens = Play("tap 240 212\nwait 30\ndown 240 680\nwait 3\nscreen\nup 240 680\nwait 3\nscreen\n"
			+ "tap 360 300\nwait 2\ntap 100 300\nwait 300\nscreen\nback\nwait 3\nback\nwait 60\nscreen\n", out string home, "stars1.1=1", "stars2.1=1");
		Assert.Matches("entity Box \\d+,\\d+ red", screens[1]);
		Assert.DoesNotContain("entity Box", screens[2]);
		Assert.Contains("button ui/button_next_level", screens[3]);
		// The meat stays where it was (215,545) and both dropped monsters come to rest at y
		// 500–599.
		Assert.Matches("entity MeatEntity 215,545\n  entity Box \\d+,5\\d\\d\n  entity Circle \\d+,5\\d\\d\n", screens[3]);
		Assert.Equal("0", Stored(home, "file.storage", "stars3.1"));
		Assert.NotNull(Stored(home, "network.storage", "achievement_hpg_ms2_monster_stack"));
		Assert.NotNull(Stored(home, "network.storage", "achievement_hpg_ms2_bullet_time"));
		Assert.DoesNotContain("MainGameScreen", screens[4]);
		Assert.DoesNotContain("pack_select_edit", screens[4]);
		// Exactly one grid, with level 3 (208,180) done, though Back was pressed twice.
		Assert.Single(Regex.Matches(screens[4], "button level_pick_done 208,180,64,64"));
	}

	// A win brings Bullet Time, then Monster Stack: the first banner, tapped, opens its own achievement.
	[Fact]
	public void TappingTheBannerOpensItsAchievement()
	{
		string[] screens = Play("tap 240 212\nwait 30\ntap 360 300\nwait 2\ntap 100 300\nuntil Bullet Time +15HP\nuntil top_notification 90,4,\ntap 240 30\nwait 60\nscreen\n", out _, "stars1.1=1", "stars2.1=1");
		Assert.Contains("  text \"- Achievements -\"\n  text \"Bullet Time\"\n", screens[1]);
	}

	// Level 3 again (done before): the box dropped on the meat eats it (stars 1, Full Cycle); Next loads level 4.
	// The 25 meats of pack 13 (HALLOWEEN) earn Halloween on the win.
	[Fact]
	public void ReplayingWithTheMeatWritesOneStarAndNextLoadsLevelFour()
	{
		string[] screens = Play("tap 240 212\nwait 30\ntap 215 300\nwait 2\ntap 360 300\nwait 300\nscreen\ntap 240 600\nwait 60\nscreen\n",
			out string home, new[] { "stars1.1=1", "stars2.1=1", "stars3.1=0" }.Concat(Enumerable.Range(1, 25).Select(i => "stars" + i + ".13=1")).ToArray());
		Assert.Contains("button ui/button_next_level", screens[1]);
		Assert.DoesNotContain("entity MeatEntity", screens[1]);
		Assert.Equal("1", Stored(home, "file.storage", "stars3.1"));
		Assert.NotNull(Stored(home, "network.storage", "achievement_hpg_ms2_full_cycle"));
		Assert.NotNull(Stored(home, "network.storage", "achievement_hpg_ms2_halloween"));
		// Monster Stack is not earned when the meat was eaten.
		Assert.Null(Stored(home, "network.storage", "achievement_hpg_ms2_monster_stack"));
		// Level 4's layout, not level 3's.
		Assert.Contains("  entity MetalBox 240,635\n  entity MeatEntity 280,570\n", screens[2]);
		Assert.DoesNotContain("button ui/button_next_level", screens[2]);
	}

	// A monster dropped beside the metal falls off the screen: fail screen, no stars. Dropped first: Do Not Want;
	// dropped last, after the meat was eaten, while the bar fills: So Close and Pipe Dream.
	[Theory]
	[InlineData("tap 470 300\nwait 120\n", "do_not_want", "so_close")]
	[InlineData("tap 215 300\nwait 70\ntap 470 300\nwait 120\n", "so_close pipe_dream", "do_not_want")]
	public void MonsterFallingOffTheScreenFails(string drops, string earned, string not_earned)
	{
		string[] screens = Play("tap 240 212\nwait 30\n" + drops + "screen\n", out string home, "stars1.1=1", "stars2.1=1");
		Assert.Contains("button ui/button_restart_large 150,510,180,180", screens[1]);
		Assert.DoesNotContain("button ui/button_next_level", screens[1]);
		Assert.Null(Stored(home, "file.storage", "stars3.1"));
		foreach (string id in earned.Split(' '))
			Assert.NotNull(Stored(home, "network.storage", "achievement_hpg_ms2_" + id));
		Assert.Null(Stored(home, "network.storage", "achievement_hpg_ms2_" + not_earned));
	}

	// The menu button pauses (pause menu), Back resumes, Restart takes the dropped monster back, Levels shows the grid.
	[Fact]
	public void PauseResumeRestartAndLevels()
	{
		// 445 35 is the pause button. 410 620 is inside Restart (360–460, 570–670), 70 620 inside
		// Levels (20–120, 570–670).
		string[] screens = Play("tap 240 212\nwait 30\ntap 360 300\nwait 30\ntap 445 35\nwait 40\nscreen\nback\nwait 40\nscreen\n"
			+ "tap 445 35\nwait 40\ntap 410 620\nwait 40\nscreen\ntap 445 35\nwait 40\ntap 70 620\nwait 60\nscreen\n", out _, "stars1.1=1", "stars2.1=1");
		Assert.Contains("overlay MainGameScreen\n  button paused 90,100,300,100\n  button ui/button_levels_small 20,570,100,100\n  button ui/button_restart_small 360,570,100,100\n  button ui/button_play_large 150,510,180,180\n", screens[1]);
		Assert.Contains("entity Box", screens[1]);
		Assert.DoesNotContain("button paused", screens[2]);
		Assert.Contains("button ui/button_pause_small", screens[2]);
		Assert.DoesNotContain("entity Box", screens[3]);
		Assert.Contains("overlay MainGameScreen\n  button ui/button_pause_small 420,10,50,50\n  entity MetalBox 240,620\n", screens[3]);
		Assert.Contains("overlay NewPackScreen", screens[4]);
		Assert.Contains("button level_pick 208,180,64,64", screens[4]);
	}
}
