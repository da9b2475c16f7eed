/*
 * Drives the level editor end to end: each test builds a newline-separated script of host commands
 * (wait, tap, down, move, up, back, screen, quit), runs it through StartTests.RunHost with a home
 * folder and a ZALVIREL_SERVER setting, and asserts on the printed text. Splitting the output on
 * "screen 480x800" makes screens[1] the first screen dump, screens[2] the next, and so on, so each
 * assertion reads the dump taken at one point of the script. The constants and helpers compose the
 * scripts: OpenEditor reaches the editor, LoadFirst opens level1 from a folder that Home seeded,
 * and DragOut and Pick place entities and choose palette buttons. Storage then reads what the game
 * wrote into that home folder during the run.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace TestApp.Tests;

// The level editor (jobs J27-J32, J34), run through the host example. Stage coordinates at 480x800: the bottom bar's slots
// Entity (50,730), Tool (130,730), Go (210,730), Save (290,730), Load (370,730); a palette button's centre is 32 px into its
// rectangle; a dragged entity sits 50 px above the finger.
public class EditorTests
{
	// No game server answers here (offline mode, no tutorial popup), whatever runs on the default port.
	const string Offline = "ZALVIREL_SERVER=http://127.0.0.1:1/";
	/// <summary>
	/// Every test starts its script with this; after the tap at (90,640) the dumps show overlay
	/// EditScreen.
	/// </summary>
	const string OpenEditor = "wait 90\ntap 90 640\nwait 60\n";
	/// <summary>
	/// Taps Load, then the first slot's open icon: editor/icon_open lies at 220,500,39,39, so its
	/// centre is (239.5,519.5), which rounds to the tapped (239,519). After this, the level saved
	/// under level1 is on the stage.
	/// </summary>
	const string LoadFirst = "tap 370 730\nwait 30\ntap 239 519\nwait 30\n";
	// Go, drop the queued monster onto the meat, let the check run to the win, close the vote popup, back to the editor.
	const string PlayAndWin = "tap 210 730\nwait 40\ndown 240 580\nwait 3\nup 240 580\nwait 360\nback\nwait 30\ntap 240 570\nwait 40\n";
	// A beatable level: a metal platform, the meat on it and one monster (queued in play).
	const string Level = "<entity id=\"0\" type=\"TestApp.Classes.Game.Enities.Metal.MetalBox\" x=\"165\" y=\"600\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"0\" />"
		+ "<entity id=\"1\" type=\"TestApp.Classes.Game.Enities.Metal.MetalBox\" x=\"215\" y=\"600\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"0\" />"
		+ "<entity id=\"2\" type=\"TestApp.Classes.Game.Enities.Metal.MetalBox\" x=\"265\" y=\"600\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"0\" />"
		+ "<entity id=\"3\" type=\"TestApp.Classes.Game.Enities.Metal.MetalBox\" x=\"315\" y=\"600\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"0\" />"
		+ "<entity id=\"4\" type=\"TestApp.Classes.Game.Enities.Custom.MeatEntity\" x=\"240\" y=\"560\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"0\" />"
		+ "<entity id=\"5\" type=\"TestApp.Classes.Game.Enities.Box\" x=\"240\" y=\"300\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"1\" />";

	// A scratch HOME whose levels.storage holds the given level as level1.
	static string Home(string level)
	{
		// A new temporary folder on each call, so no two runs read each other's saved levels.
		string home = Directory.CreateTempSubdirectory().FullName;
		// One saved slot: total_levels is 1 and the XML sits under key level1, the slot that
		// LoadFirst opens.
		File.WriteAllText(Path.Combine(home, "levels.storage"), "<storage><item key=\"total_levels\">1</item><xml key=\"level1\"><level clicks=\"2\">" + level + "</level></xml></storage>");
		return home;
	}

	// Press the Entity slot and drag a new entity out of it to (x,y).
	static string DragOut(int x, int y)
	{
		// Worked example: DragOut(240,300) presses at (50,730), moves to (50,690), then moves to
		// and releases at (240,350); with the 50 px offset the entity ends at (240,300).
		return "down 50 730\nmove 50 690\nmove " + x + " " + (y + 50) + "\nup " + x + " " + (y + 50) + "\nwait 2\n";
	}

	// Open the Entity (slot 50) or Tool (slot 130) palette and pick the button at (x,y).
	static string Pick(int slot, int x, int y)
	{
		// Example: Pick(130,387,82) taps the Tool slot, waits for the palette, then taps (387,82),
		// the centre of a button whose rectangle starts at (355,50).
		return "tap " + slot + " 730\nwait 20\ntap " + x + " " + y + "\nwait 10\n";
	}

	static string Storage(string home, string file)
	{
		return File.ReadAllText(Path.Combine(home, file));
	}

	[Fact]
	public void EditorOpensWithTutorialHelp()
	{
		// A real server on a free port answers the login here, so the editor shows the tutorial
		// help button (network/question), which the Offline runs lack.
		ZalviRelServer.Server server = new ZalviRelServer.Server();
		string home = Directory.CreateTempSubdirectory().FullName;
		// The first dump shows the tutorial popup; (170,412) follows its link, printed as a VIEW
		// intent to the address from the server's login reply; (25,25) is the centre of the
		// question button at 5,5,40,40 and brings the tutorial back for the second dump.
		string output = StartTests.RunHost(OpenEditor + "screen\ntap 170 412\nwait 30\ntap 25 25\nwait 30\nscreen\nquit\n", home, "ZALVIREL_SERVER=" + server.Start(0));
		server.Stop();
		Assert.Contains("overlay EditScreen\n  button network/question 5,5,40,40\n  button ui/button_back_small 420,10,50,50\n", output);
		Assert.Contains("  text \"- Tutorial -\"", output);
		Assert.Contains("StartActivity: android.intent.action.VIEW data=http://www.arcadeportal.example/monster_stack2/tutorial", output);
		// The editor records in levels.storage that the intro tutorial was shown.
		Assert.Contains("<item key=\"tutorial_intro\">1</item>", Storage(home, "levels.storage"));
		// One "- Tutorial -" per dump: shown on entering the editor and again after the question
		// button.
		Assert.Equal(2, Regex.Matches(output, "text \"- Tutorial -\"").Count);
	}

	[Fact]
	public void PaletteAndDragOutPlaceEntities()
	{
		// The first drag, with no pick, places a Box at (240,300); then the Entity palette is
		// opened and dumped, (87,162) picks steel_box (its rectangle starts at 55,130), and the
		// second drag places a MetalBox at (165,600).
		string output = StartTests.RunHost(OpenEditor + DragOut(240, 300) + "tap 50 730\nwait 20\nscreen\ntap 87 162\nwait 10\n" + DragOut(165, 600) + "screen\nquit\n", null, Offline);
		string[] screens = output.Split("screen 480x800");
		string[] palette = { "box1-body", "triangle6-body", "circle6-body", "star6-body", "steel_box", "steel_triangle", "steel_circle", "steel_cross", "steel_cross2",
			"wooden_box", "wooden_triangle", "wooden-circle", "wooden_cross", "wooden_cross2", "meat_steak", "meat_chicken", "halloween1", "halloween2", "halloween3" };
		// Reads only the EditScreen overlay of the first dump, up to where MainGameScreen begins,
		// and compares its button textures in order, leaving out the back button.
		Assert.Equal(palette, Regex.Matches(screens[1].Split("overlay EditScreen")[1].Split("overlay MainGameScreen")[0], @"  button (\S+) ").Select(match => match.Groups[1].Value).Where(texture => texture != "ui/button_back_small"));
		Assert.Contains("  button steel_box 55,130,64,64\n", screens[1]);
		Assert.Contains("overlay MainGameScreen\n  entity Box 240,300\n  entity MetalBox 165,600\n", screens[2]);
		// Picking closes the palette, so the second dump no longer lists steel_box.
		Assert.DoesNotContain("steel_box", screens[2]);
	}

	[Fact]
	public void ToolsEditPlacedEntities()
	{
		string home = Home(Level);
		string output = StartTests.RunHost(OpenEditor + LoadFirst
			+ Pick(130, 387, 82) + "tap 240 300\nwait 2\n"                                       // Fill: the next monster colour
			+ Pick(130, 187, 82) + "tap 240 300\nwait 2\n"                                       // Resize: 0.5 -> 1.25
			+ Pick(130, 87, 162) + "down 240 300\nmove 270 300\nmove 300 300\nup 300 300\nwait 2\n" // Rotate towards the finger: 90
			+ Pick(130, 287, 82) + "down 240 300\nmove 240 250\nmove 120 250\nup 120 250\nwait 2\nscreen\n" // Clone, dragged away
			+ Pick(130, 87, 82) + "down 120 200\nmove 120 250\nmove 200 250\nup 200 250\nwait 2\nscreen\n" // Select: move the copy
			+ Pick(130, 187, 162) + "tap 200 200\nwait 2\nscreen\n"                              // Delete the copy
			+ PlayAndWin + "tap 290 730\nwait 30\ntap 170 385\nwait 30\ntap 239 519\nwait 30\nquit\n", home, Offline);
		string[] screens = output.Split("screen 480x800");
		// Clone dragged from (240,250) to (120,250) by the finger: the copy sits 50 px above it at
		// (120,200), and the original stays at (240,300).
		Assert.Contains("  entity Box 240,300\n  entity Box 120,200\n", screens[1]);
		// Select moves the copy with the finger, which is released at (200,250), so the copy ends
		// at (200,200).
		Assert.Contains("  entity Box 240,300\n  entity Box 200,200\n", screens[2]);
		// After Delete only the copy is gone; the meat and the edited Box remain.
		Assert.Contains("  entity MeatEntity 240,560\n  entity Box 240,300\n", screens[3]);
		Assert.DoesNotContain("entity Box 200,200", screens[3]);
		// The script saves after the win with Save (290,730), (170,385) and (239,519);
		// total_levels goes from 1 to 2.
		Assert.Contains("<item key=\"total_levels\">2</item>", Storage(home, "levels.storage"));
		// The edited Box carries each tool's effect: angle 90 from Rotate, scale 1.25 from Resize,
		// body_num 2 from Fill (it was 1).
		Assert.Contains("type=\"TestApp.Classes.Game.Enities.Box\" x=\"240\" y=\"300\" angle=\"90\" scale_x=\"1.25\" scale_y=\"1.25\" body_num=\"2\"", Storage(home, "levels.storage"));
		// Twelve entity elements: level1's six plus the six of the newly saved level, the deleted
		// copy not among them.
		Assert.Equal(12, Regex.Matches(Storage(home, "levels.storage"), "<entity ").Count);
	}

	[Fact]
	public void GoChecksTheLevelThenTestPlaysIt()
	{
		string home = Directory.CreateTempSubdirectory().FullName;
		// (87,162) picks steel_box for four MetalBoxes, (287,322) picks the meat for (240,560),
		// and Go is tried with those five objects; then (87,82) picks box1-body, a Box is placed
		// at (240,300), and Go is tried again.
		string output = StartTests.RunHost(OpenEditor + Pick(50, 87, 162) + DragOut(165, 600) + DragOut(215, 600) + DragOut(265, 600) + DragOut(315, 600)
			+ Pick(50, 287, 322) + DragOut(240, 560) + "tap 210 730\nwait 10\nscreen\n"
			+ Pick(50, 87, 82) + DragOut(240, 300) + "tap 210 730\nwait 40\nscreen\n"
			+ "down 240 580\nwait 3\nup 240 580\nwait 360\nscreen\nback\nwait 30\ntap 240 570\nwait 40\nscreen\nquit\n", home, Offline);
		string[] screens = output.Split("screen 480x800");
		// With five objects Go shows only the hint; the missing pause button shows that play did
		// not start.
		Assert.Contains("overlay EditScreen\n  button ui/button_back_small 420,10,50,50\n  text \"Add at least 6 objects to stage.\"\n", screens[1]);
		Assert.DoesNotContain("button_pause_small", screens[1]);
		Assert.Contains("overlay MainGameScreen\n  button ui/button_pause_small 420,10,50,50\n  button ui/button_editor_medium 410,80,60,60\n", screens[2]);
		// In test play the monster is queued rather than on the stage, so the Box at (240,300) is
		// absent until it is dropped.
		Assert.DoesNotContain("entity Box 240,300", screens[2]);
		// After the drop and the wait, the win shows the large editor button and no MeatEntity is
		// left on the stage.
		Assert.Contains("  button ui/button_editor_medium 180,510,120,120\n", screens[3]);
		Assert.DoesNotContain("entity MeatEntity", screens[3]);
		// Back and the tap at (240,570) return to the editor with all six entities at their placed
		// positions again.
		Assert.Contains("overlay EditScreen\n  button ui/button_back_small 420,10,50,50\noverlay MainGameScreen\n  entity MetalBox 165,600\n  entity MetalBox 215,600\n  entity MetalBox 265,600\n  entity MetalBox 315,600\n  entity MeatEntity 240,560\n  entity Box 240,300\n", screens[4]);
		// Beating the level in test play stores the testing_level achievement key in
		// network.storage, even with no server answering.
		Assert.Contains("<item key=\"achievement_hpg_ms2_testing_level\">", Storage(home, "network.storage"));
	}

	// A level not yet beaten: Save offers Save and Publish; Publish asks for the beaten level, Save overwrites the slot.
	[Fact]
	public void PublishAsksForTheBeatenLevelSaveOverwritesTheSlot()
	{
		string home = Home(Level);
		// The tap at (240,300) picks the Box up and drops it 50 px above the finger, at y 250. In
		// the save popup (310,385) chooses Publish and, later, (170,385) chooses Save; (239,519)
		// then picks the filled first slot.
		string output = StartTests.RunHost(OpenEditor + LoadFirst + "tap 240 300\nwait 2\ntap 290 730\nwait 30\nscreen\ntap 310 385\nwait 30\nscreen\n"
			+ "tap 290 730\nwait 30\ntap 170 385\nwait 30\ntap 110 290\nwait 10\ntap 239 519\nwait 30\nscreen\ntap 170 385\nwait 30\nscreen\nquit\n", home, Offline);
		string[] screens = output.Split("screen 480x800");
		// The save popup of an unbeaten level lists the Publish button with its label under "-
		// Save Level -".
		Assert.Matches("  button editor/icon_publish [0-9,]+\n    text \"Publish\"\n  text \"- Save Level -\"\n", screens[1]);
		Assert.Contains("  text \"Complete your level before publishing.\"\n", screens[2]);
		// Publishing an unbeaten level only shows the hint; no confirmation popup opens.
		Assert.DoesNotContain("overlay BooleanPopup", screens[2]);
		// Picking an occupied slot asks first, with a yes/no BooleanPopup titled "- Overwrite
		// Level -".
		Assert.Contains("overlay BooleanPopup\n  button network/close 359,231,40,40\n  text \"\"\n  button ui/yes", screens[3]);
		Assert.Contains("  text \"- Overwrite Level -\"", screens[3]);
		Assert.Contains("  text \"- Level Saved -\"", screens[4]);
		string storage = Storage(home, "levels.storage");
		// Overwriting keeps one slot, and the moved Box is stored at its new y of 250.
		Assert.Contains("<item key=\"total_levels\">1</item>", storage);
		Assert.Contains("type=\"TestApp.Classes.Game.Enities.Box\" x=\"240\" y=\"250\"", storage);
	}

	[Fact]
	public void LoadShowsTheSavedLevelOrNoSavedLevels()
	{
		// A null home has no levels.storage, so Load only shows the "No Saved Levels" alert.
		string empty = StartTests.RunHost(OpenEditor + "tap 370 730\nwait 30\nscreen\nquit\n", null, Offline);
		Assert.Contains("overlay AlertPopup\n  button network/close 359,231,40,40\n  text \"No Saved Levels\"\n", empty);
		string output = StartTests.RunHost(OpenEditor + "tap 370 730\nwait 30\nscreen\ntap 239 519\nwait 30\nscreen\nquit\n", Home(Level), Offline);
		string[] screens = output.Split("screen 480x800");
		Assert.Contains("overlay SaveLoadDialog\n  button network/close 359,50,40,40\n  button editor/icon_open 220,500,39,39\n  text \"- Load Level -\"\n", screens[1]);
		// Opening a level closes the dialog, and the stage lists the six entities in the order of
		// the saved XML.
		Assert.DoesNotContain("SaveLoadDialog", screens[2]);
		Assert.Contains("overlay MainGameScreen\n  entity MetalBox 165,600\n  entity MetalBox 215,600\n  entity MetalBox 265,600\n  entity MetalBox 315,600\n  entity MeatEntity 240,560\n  entity Box 240,300\n", screens[2]);
	}

	[Fact]
	public void ExitAsksThenReturnsToTheMainMenu()
	{
		// Back asks "Exit Level Editor?"; (310,385) answers no and keeps the editor; (445,35), the
		// centre of the back button at 420,10,50,50, asks again; (170,385) answers yes.
		string output = StartTests.RunHost(OpenEditor + DragOut(240, 300) + "back\nwait 30\nscreen\ntap 310 385\nwait 30\nscreen\ntap 445 35\nwait 30\ntap 170 385\nwait 60\nscreen\nquit\n", null, Offline);
		string[] screens = output.Split("screen 480x800");
		Assert.Contains("overlay BooleanPopup\n  button network/close 359,231,40,40\n  text \"Exit Level Editor?\"\n", screens[1]);
		Assert.DoesNotContain("BooleanPopup", screens[2]);
		Assert.Contains("overlay EditScreen", screens[2]);
		Assert.Contains("overlay MainMenuScreen\n  button play_button", screens[3]);
		Assert.DoesNotContain("EditScreen", screens[3]);
		// Leaving the editor clears the stage: the main menu dump holds no entity.
		Assert.DoesNotContain("entity", screens[3]);
	}

	// WorldScreen.CheckLevel's rules, on a loaded level: the hint shows and Go does not start the test play.
	[Theory]
	[InlineData("TestApp.Classes.Game.Enities.Metal.MetalBox", "TestApp.Classes.Game.Enities.Wood.WoodBox", 0, "Add at least one ground piece.")]
	[InlineData("TestApp.Classes.Game.Enities.Box\"", "TestApp.Classes.Game.Enities.Metal.MetalBox\"", 0, "Add at least one monster.")]
	[InlineData("\"3\" type=\"TestApp.Classes.Game.Enities.Metal.MetalBox", "\"3\" type=\"TestApp.Classes.Game.Enities.Custom.MeatEntity2", 0, "Levels must have one meat exactly.")]
	[InlineData("", "", 45, "Too many objects on stage.")]
	public void GoRefusesLevelsBreakingTheRules(string type, string replacement, int extra, string hint)
	{
		// Examples: the first row turns all four MetalBoxes into WoodBoxes; the second matches
		// only the quoted Enities.Box" and so swaps the monster, not the Metal.MetalBox entries;
		// the third turns the MetalBox with id 3 into a second meat type; the last changes no type
		// and appends 45 MetalBoxes with ids 6 to 50, making 51 objects.
		string level = (type == "" ? Level : Level.Replace(type, replacement)) + string.Concat(Enumerable.Range(6, extra).Select(id => "<entity id=\"" + id + "\" type=\"TestApp.Classes.Game.Enities.Metal.MetalBox\" x=\"100\" y=\"100\" angle=\"0\" scale_x=\"0.5\" scale_y=\"0.5\" body_num=\"0\" />"));
		string output = StartTests.RunHost(OpenEditor + LoadFirst + "tap 210 730\nwait 10\nscreen\nquit\n", Home(level), Offline);
		// The script takes a single dump, after Go; the substring from its marker drops the
		// startup and load output before it.
		string screen = output.Substring(output.LastIndexOf("screen 480x800"));
		// The hint is the one line of text under the back button, and the missing pause button
		// shows that the test play was refused.
		Assert.Contains("overlay EditScreen\n  button ui/button_back_small 420,10,50,50\n  text \"" + hint + "\"\n", screen);
		Assert.DoesNotContain("button_pause_small", screen);
	}
}
