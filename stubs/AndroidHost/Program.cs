// Stands in for the Android device: launches MainActivity as Android does and plays frames, touches and keys read from standard input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Views;
using Core.Classes.Game;
using Core.Classes.Game.Enities;
using Core.Classes.Game.Overlays;
using Core.Classes.Platform;
using Core.Classes.Render.Assets;
using TestApp.Classes.Platform.AndroidBase;

namespace AndroidHost
{
	static class Program
	{
		static readonly TimeSpan FrameTime = TimeSpan.FromSeconds(1 / 30.0);
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static TimeSpan next_frame;
		static MainActivity activity;
		static bool paused;

		// dotnet run --project stubs/AndroidHost [-- --screen WIDTHxHEIGHT]
		static void Main(string[] args)
		{
			int screen = Array.IndexOf(args, "--screen");
			if (screen >= 0)
			{
				string[] size = args[screen + 1].Split('x');
				Display.ScreenWidth = int.Parse(size[0]);
				Display.ScreenHeight = int.Parse(size[1]);
			}

			activity = new MainActivity();
			activity.PerformCreate(null);
			activity.PerformStart();
			activity.PerformResume();
			activity.view.SurfaceCreated(Display.ScreenWidth, Display.ScreenHeight);

			string line;
			while ((line = Console.ReadLine()) != null && Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
			{
			}

			if (!paused)
				Pause();
			activity.PerformDestroy();
			Environment.Exit(0);
		}

		static bool Run(string[] command)
		{
			switch (command.Length > 0 ? command[0] : "")
			{
				case "":
					break;
				case "tap":
					Touch(MotionEventActions.Down, command);
					Frames(2);
					Touch(MotionEventActions.Up, command);
					break;
				case "down":
					Touch(MotionEventActions.Down, command);
					break;
				case "move":
					Touch(MotionEventActions.Move, command);
					break;
				case "up":
					Touch(MotionEventActions.Up, command);
					break;
				case "back":
					// Only a key-down is sent. On an Android device, the activity also receives
					// the matching key-up afterward.
					activity.PerformKeyDown(Keycode.Back, new KeyEvent(0));
					Frames(1);
					break;
				case "wait":
					Frames(int.Parse(command[1]));
					break;
				case "pause":
					if (!paused)
						Pause();
					break;
				case "resume":
					if (paused)
						Resume();
					break;
				case "screen":
					Screen(Console.Out);
					break;
				case "until":
				case "while":
					Until(string.Join(" ", command.Skip(1)), command[0] == "until");
					break;
				case "quit":
					return false;
				default:
					Console.Error.WriteLine("unknown command: " + string.Join(" ", command));
					break;
			}
			return true;
		}

		// A touch reaches the view between frames; the frame after it sees it.
		static void Touch(MotionEventActions action, string[] command)
		{
			activity.view.OnTouchEvent(new MotionEvent(action, float.Parse(command[1]), float.Parse(command[2])));
			Frames(1);
		}

		// Frames at 30 per second of real time, then what the app queued for the UI thread.
		static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				TimeSpan now = clock.Elapsed;
				if (next_frame > now)
					Thread.Sleep(next_frame - now);
				else
					next_frame = now;
				next_frame += FrameTime;
				activity.view.Frame(FrameTime.TotalSeconds);
				activity.RunUiQueue();
			}
		}

		static void Pause()
		{
			paused = true;
			activity.PerformPause();
			activity.view.Pause();
			activity.PerformStop();
		}

		static void Resume()
		{
			paused = false;
			// Android calls onRestart before onStart when a stopped activity returns. This stub
			// goes straight to start.
			activity.PerformStart();
			activity.PerformResume();
			activity.view.Resume();
		}

		// Frames until the screen shows the text (or, for while, no longer shows it): what a server's reply brings, say.
		// At most 900 frames, 30 s of real time.
		static void Until(string text, bool shown)
		{
			for (int i = 0; i < 900; i++)
			{
				StringWriter screen = new StringWriter();
				Screen(screen);
				if (screen.ToString().Contains(text) == shown)
					return;
				Frames(1);
			}
		}

		static void Screen(TextWriter output)
		{
			output.WriteLine("screen " + Display.ScreenWidth + "x" + Display.ScreenHeight + (GameRoot.loaded ? " loaded" : " loading") + (paused ? " paused" : ""));
			Android.Media.MediaPlayer music = PlatformFunctions._androidPlayer;
			if (music != null && music.Source != null)
				output.WriteLine("music " + System.IO.Path.GetFileName(music.Source) + (music.playing ? " playing" : " paused"));
			if (MainGame.overlays == null)
				return;
			HashSet<Asset> shown = new HashSet<Asset>();
			foreach (Overlay overlay in MainGame.overlays.Where(o => o.active).ToList())
			{
				output.WriteLine("overlay " + overlay.GetType().Name);
				foreach (Asset asset in overlay.assets.Where(a => !a.grouped).ToList())
					Show(asset, "  ", shown, output);
				// The entities it shows (monsters, pieces, meat): centre in game coordinates, and the drag tint.
				foreach (Entity entity in ((overlay as MainGameScreenBase)?.entities ?? new List<Entity>()).Where(e => e.asset != null && overlay.assets.Contains(e.asset)).ToList())
					output.WriteLine("  entity " + entity.GetType().Name + " " + Math.Round(entity.position.X) + "," + Math.Round(entity.position.Y) + (entity.color == new Microsoft.Xna.Framework.Color(0, 255, 0) ? " green" : entity.color == new Microsoft.Xna.Framework.Color(255, 0, 0) ? " red" : ""));
			}
		}

		// A button names its texture (for a group: its top image) and rectangle, then the texts on it.
		static void Show(Asset asset, string indent, HashSet<Asset> shown, TextWriter output)
		{
			if (!shown.Add(asset))
				return;
			if (asset is ButtonItemInterface)
			{
				Microsoft.Xna.Framework.Rectangle r = asset.Rectangle;
				string texture = asset.asset ?? (asset as AssetGroup)?.assets.LastOrDefault(a => !(a is FontAsset) && a.asset != null)?.asset;
				output.WriteLine(indent + "button " + texture + " " + r.X + "," + r.Y + "," + r.Width + "," + r.Height);
				indent += "  ";
				if (asset is ButtonItemAsset && (asset as ButtonItemAsset).text != null)
					output.WriteLine(indent + "text \"" + (asset as ButtonItemAsset).text + "\"");
			}
			if (asset is FontAsset)
				output.WriteLine(indent + "text \"" + (asset as FontAsset).text + "\"");
			if (asset is AssetGroup)
				foreach (Asset child in (asset as AssetGroup).assets.ToList())
					Show(child, indent, shown, output);
		}
	}
}
