using System.Diagnostics;
using Xunit;

namespace TestApp.Tests;

public class StartTests
{
	// Runs the host example (built beside this project) with a command script and a fresh HOME.
	public static string RunHost(string script)
	{
		string dir = AppContext.BaseDirectory.Replace(Path.Combine("tests", "TestApp.Tests"), Path.Combine("stubs", "AndroidHost"));
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(dir, "AndroidHost.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["HOME"] = Directory.CreateTempSubdirectory().FullName;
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
