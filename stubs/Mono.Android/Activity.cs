// Stand-in for Android's Android.App.Activity (Mono.Android): placeholder until the stand-in is written.
namespace Android.App
{
	public class Activity
	{
	}
}
