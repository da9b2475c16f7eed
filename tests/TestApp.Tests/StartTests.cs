using System.Diagnostics;
using Xunit;

// Each test runs a whole game (frames in real time): one at a time, so that none is starved of the CPU.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestApp.Tests;

public class StartTests
{
	// Runs the host example (built beside this project) with a command script, in HOME (a fresh one when null),
	// with the given environment variables ("NAME=value").
	public static string RunHost(string script, string home = null, params string[] environment)
	{
		string dir = AppContext.BaseDirectory.Replace(Path.Combine("tests", "TestApp.Tests"), Path.Combine("stubs", "AndroidHost"));
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(dir, "AndroidHost.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["HOME"] = home ?? Directory.CreateTempSubdirectory().FullName;
		foreach (string variable in environment)
			start.Environment[variable.Split('=')[0]] = variable.Substring(variable.IndexOf('=') + 1);
		using Process host = Process.Start(start);
		host.StandardInput.Write(script);
		host.StandardInput.Close();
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
}
