using System.Diagnostics;
using Xunit;

// Each test runs a whole game (frames in real time): one at a time, so that none is starved of the CPU.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestApp.Tests;

public class StartTests
{
	/// <summary>
	/// Example: …/tests/TestApp.Tests/bin/Debug/ becomes …/stubs/AndroidHost/bin/Debug/, so both
	/// projects must build to the same layout.
	/// </summary>
	public static readonly string Host = AppContext.BaseDirectory.Replace(Path.Combine("tests", "TestApp.Tests"), Path.Combine("stubs", "AndroidHost"));

	// Runs the host example (built beside this project) with a command script, in HOME (a fresh one when null),
	// with the given environment variables ("NAME=value").
	public static string RunHost(string script, string home = null, params string[] environment)
	{
		// With done always true, the wait loop ends at once.
		return RunHost(Host, script, () => true, home, environment);
	}

	// The same with the host example in dir, kept open after the script until `done` answers true (at most 60 s):
	// what the app sends from the thread pool reaches the server before it quits.
	public static string RunHost(string dir, string script, Func<bool> done, string home, params string[] environment)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(dir, "AndroidHost.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["HOME"] = home ?? Directory.CreateTempSubdirectory().FullName;
		foreach (string variable in environment)
			start.Environment[variable.Split('=')[0]] = variable.Substring(variable.IndexOf('=') + 1);
		using Process host = Process.Start(start);
		host.StandardInput.Write(script);
		host.StandardInput.Flush();
		// 300 polls of 200 ms give the 60 s limit.
		for (int i = 0; i < 300 && !done(); i++)
			Thread.Sleep(200);
		// Closing stdin ends the script; the broken-atlas run sends no quit.
		host.StandardInput.Close();
		// The output is read to the end before waiting for exit, so a full pipe cannot block the
		// host.
		string output = host.StandardOutput.ReadToEnd();
		host.WaitForExit();
		return output;
	}

	[Fact]
	public void LaunchReachesMainMenu()
	{
		string output = RunHost("wait 90\nscreen\nquit\n");
		Assert.Contains("FINISH LOAD", output);
		Assert.Contains("overlay MainMenuScreen\n  button play_button", output);
		Assert.Contains("    text \"PLAY\"", output);
	}

	// An atlas page that does not decode (only in a scratch copy of the app; the host needs none of MonoGame's native
	// runtimes): the user is told, and the error report reaches the game server, sent while the app stays open.
	[Fact]
	public async Task BrokenAtlasPageIsReportedToTheServer()
	{
		string app = Directory.CreateTempSubdirectory().FullName;
		foreach (string file in Directory.GetFiles(Host, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(Host, f)).Where(f => !f.StartsWith("runtimes")))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(app, file)));
			File.Copy(Path.Combine(Host, file), Path.Combine(app, file));
		}
		File.WriteAllText(Path.Combine(app, "Assets", "hpstuffed1.png"), "not a picture");
		using Process server = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "ZalviRelServer.dll") + " 0") { RedirectStandardOutput = true });
		string address = server.StandardOutput.ReadLine().Split(' ').Last();
		string home = Directory.CreateTempSubdirectory().FullName;
		// This read starts before the host runs, so the report line cannot be missed, and done
		// polls it.
		Task<string> report = server.StandardOutput.ReadLineAsync();
		string output = RunHost(app, "wait 90\nscreen\n", () => report.IsCompleted, home, "ZALVIREL_SERVER=" + address);
		// The server is stopped and the scratch copy removed before the asserts, so a failure
		// leaves neither behind.
		server.Kill();
		Directory.Delete(app, true);
		Assert.Contains("Error Loading Texture. Please re-install the game.", output);
		Assert.Contains("overlay MainMenuScreen", output);
		Assert.Equal("Error report from " + NetworkTests.User(home) + ": Texture Loading: hpstuffed1.png", await report);
	}
}
