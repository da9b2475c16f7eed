using Xunit;

namespace TestApp.Tests;

public class BuildTests
{
	[Fact]
	public void StandInsLoad()
	{
		Assert.NotNull(typeof(Android.App.Activity));
	}
}
