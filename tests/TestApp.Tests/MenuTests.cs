/*
 * Drives the game host with scripted input (waits, taps, drags, back, pause and resume) through
 * StartTests.RunHost, then checks the menu screens it prints and the storage it writes. Each
 * `screen` command in a script prints a dump of the current overlays, and Screens cuts the output
 * into those dumps so assertions can index them in script order. Home gives a test its own
 * temporary HOME, optionally seeded with a file.storage, so seeded or saved progress can be read
 * back per test.
 */
using Xunit;

namespace TestApp.Tests;

public class MenuTests
{
	// Main menu → Play (pack list) → Original+ (level grid of pack 1).
	const string ToGrid = "wait 90\ntap 240 390\nwait 60\ntap 240 80\nwait 60\n";

	// What each `screen` command printed, in order.
	static string[] Screens(string output)
	{
		// Every dump starts with the "screen 480x800" header, so splitting on it and skipping the
		// first piece drops whatever was printed before the first dump; "boot screen 480x800 A
		// screen 480x800 B" gives ["A", "B"], so screens[0] is the script's first `screen`.
		return output.Split("screen 480x800").Skip(1).ToArray();
	}

	static string Home(string storage = null)
	{
		// CreateTempSubdirectory makes a new directory on each call; with storage null no
		// file.storage is written, so the game starts with nothing stored.
		string home = Directory.CreateTempSubdirectory().FullName;
		if (storage != null)
			File.WriteAllText(Path.Combine(home, "file.storage"), "<storage>" + storage + "</storage>");
		return home;
	}

	[Fact]
	public void PlayShowsPacksAndLevelsAndStartsTheComic()
	{
		string home = Home();
		// After the pack list and the grid, the taps at (115, 90) and (365, 90) expect the pack
		// title to change to HALLOWEEN and then back to ORIGINAL; the tap on the locked tile at
		// (400, 210) opens SharePopup, which back closes before the first tile opens the comic.
		string[] screens = Screens(StartTests.RunHost("wait 90\ntap 240 390\nwait 60\nscreen\ntap 240 80\nwait 60\nscreen\ntap 115 90\nwait 40\nscreen\n"
			+ "tap 365 90\nwait 40\nscreen\ntap 400 210\nwait 30\nscreen\nback\nwait 30\ntap 80 210\nwait 60\nscreen\nquit\n", home));
		Assert.Contains("overlay NewPackScreen", screens[0]);
		Assert.Contains("text \"ORIGINAL+\"", screens[0]);
		Assert.Contains("text \"NETWORK\"", screens[0]);
		Assert.Contains("text \"ORIGINAL\"", screens[1]);
		Assert.Contains("button level_pick 48,180,64,64", screens[1]);
		Assert.Contains("button lock 128,180,64,64", screens[1]);
		Assert.Contains("text \"HALLOWEEN\"", screens[2]);
		Assert.Contains("text \"ORIGINAL\"", screens[3]);
		Assert.Contains("overlay SharePopup", screens[4]);
		Assert.Contains("overlay ComicOverlay", screens[5]);
		// Opening level 1 stores background 0, while opening level 6 in the next test stores 1.
		Assert.Contains("<item key=\"background\">0</item>", File.ReadAllText(Path.Combine(home, "file.storage")));
	}

	// Played levels stay open and the first 3 unplayed ones open; "meats" counts the levels won with the meat.
	[Fact]
	public void LevelGridUnlocksAfterPlayedLevels()
	{
		string home = Home("<item key=\"stars1.1\">1</item><item key=\"stars2.1\">0</item><item key=\"stars4.1\">0</item>");
		string[] screens = Screens(StartTests.RunHost("wait 90\ntap 240 390\nwait 60\nscreen\ntap 240 80\nwait 60\nscreen\ntap 80 290\nwait 60\nscreen\nquit\n", home));
		// 3/325 matches the three stored levels out of 13 packs of 25, while the grid's 1/25
		// counts only stars1.1, the one level stored with 1.
		Assert.Contains("text \"3/325\"", screens[0]);
		// Tiles sit at 48+80*col, 180+80*row: levels 1, 2 and 4 are stored, levels 3, 5 and 6 are
		// the first three unstored ones and stay open, and level 7 at (128, 260) is the first
		// lock; the tap at (80, 290) lands on level 6 and opens MainGameScreen with no comic.
		Assert.Contains("button level_pick_star 48,180,64,64", screens[1]);
		Assert.Contains("button level_pick_done 128,180,64,64", screens[1]);
		Assert.Contains("button level_pick 208,180,64,64", screens[1]);
		Assert.Contains("button level_pick_done 288,180,64,64", screens[1]);
		Assert.Contains("button level_pick 368,180,64,64", screens[1]);
		Assert.Contains("button level_pick 48,260,64,64", screens[1]);
		Assert.Contains("button lock 128,260,64,64", screens[1]);
		Assert.Contains("text \"1/25\"", screens[1]);
		Assert.Contains("overlay MainGameScreen", screens[2]);
		Assert.Contains("<item key=\"background\">1</item>", File.ReadAllText(Path.Combine(home, "file.storage")));
	}

	[Fact]
	public void BackKeyLeavesEachMenuScreen()
	{
		// On a fresh HOME level 2 is locked, so the tap at (160, 210) opens the share popup; the
		// first back closes only that popup, and each later back leaves one screen: grid, pack
		// list, then options back to the main menu.
		string[] screens = Screens(StartTests.RunHost(ToGrid + "tap 160 210\nwait 30\nback\nwait 30\nscreen\nback\nwait 60\nscreen\nback\nwait 60\nscreen\n"
			+ "tap 240 640\nwait 60\nscreen\nback\nwait 60\nscreen\nquit\n"));
		Assert.DoesNotContain("overlay SharePopup", screens[0]);
		Assert.Contains("text \"ORIGINAL\"", screens[0]);
		Assert.Contains("text \"ORIGINAL+\"", screens[1]);
		Assert.Contains("overlay MainMenuScreen", screens[2]);
		Assert.Contains("overlay OptionsMenuScreen", screens[3]);
		Assert.Contains("overlay MainMenuScreen", screens[4]);
		Assert.DoesNotContain("OptionsMenuScreen", screens[4]);
	}

	// Music knob dragged to the left edge (snaps to 0), sound knob to the middle; the next start reads them back:
	// moving only the sound knob then writes the music volume it read (0), not the default 1.
	[Fact]
	public void VolumeSlidersAreSavedAndReadAtTheNextStart()
	{
		string home = Home();
		const string options = "wait 90\ntap 240 640\nwait 60\n";
		// Releasing the sound knob, pressed at (380, 455), at x 240 stores 0.5; in the second run,
		// moving it from 300 to 440 stores 1.
		StartTests.RunHost(options + "down 380 305\nwait 2\nmove 95 305\nwait 2\nup 95 305\nwait 2\ndown 380 455\nwait 2\nmove 240 455\nwait 2\nup 240 455\nwait 5\nquit\n", home);
		// Read before the second run, which rewrites the same file.
		string first = File.ReadAllText(Path.Combine(home, "file.storage"));
		StartTests.RunHost(options + "down 300 455\nwait 2\nmove 440 455\nwait 2\nup 440 455\nwait 5\nquit\n", home);
		string second = File.ReadAllText(Path.Combine(home, "file.storage"));
		Assert.Contains("<item key=\"volume\">0</item>", first);
		Assert.Contains("<item key=\"sound_volume\">0.5</item>", first);
		Assert.Contains("<item key=\"volume\">0</item>", second);
		Assert.Contains("<item key=\"sound_volume\">1</item>", second);
	}

	// LC_ALL too: it outranks LANG where the machine sets it.
	[Fact]
	public void GermanDeviceShowsGermanTexts()
	{
		string[] screens = Screens(StartTests.RunHost("wait 90\nscreen\ntap 240 390\nwait 60\nscreen\nquit\n", null, "LANG=de_DE.UTF-8", "LC_ALL=de_DE.UTF-8"));
		Assert.Contains("text \"SPIELEN\"", screens[0]);
		Assert.Contains("text \"NETZWERK\"", screens[1]);
	}

	// Held: the tooltip shows; released 120 px away: no tooltip and no click.
	[Fact]
	public void HeldButtonShowsItsTooltip()
	{
		string[] screens = Screens(StartTests.RunHost("wait 90\ndown 240 640\nwait 10\nscreen\nmove 240 760\nup 240 760\nwait 30\nscreen\nquit\n"));
		Assert.Contains("  text \"Options\"", screens[0]);
		Assert.DoesNotContain("text \"Options\"", screens[1]);
		// The main menu is still showing after the release at (240, 760), so releasing off the
		// button did not open the options screen that a tap at (240, 640) opens in the other
		// tests.
		Assert.Contains("overlay MainMenuScreen", screens[1]);
	}

	[Fact]
	public void GameRunsOnAfterBackgroundAndForeground()
	{
		string[] screens = Screens(StartTests.RunHost("wait 150\npause\nscreen\nresume\nwait 5\ntap 240 390\nwait 60\nscreen\nquit\n"));
		// While paused, the dump opens with "loaded paused" and the music marked paused; after
		// resume both lines report playing again, and the Play tap still reaches the pack screen.
		Assert.StartsWith(" loaded paused\nmusic main.mp3 paused", screens[0]);
		Assert.StartsWith(" loaded\nmusic main.mp3 playing", screens[1]);
		Assert.Contains("overlay NewPackScreen", screens[1]);
	}
}
