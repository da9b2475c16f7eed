/*
 * Android launcher activity that installs this game's config into GameBase and then defers to the
 * shared base activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Core.Classes.Platform;
using Core.Platform.AndroidBase;
using TestApp.Classes;

namespace TestApp.Classes.Platform.AndroidBase
{
    [Activity(Label = "@string/app_name", MainLauncher = true, Icon = "@drawable/app", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, LaunchMode = LaunchMode.SingleInstance)]
    public class MainActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Established Configuration and then pass to BaseActivity
            GameBase.config = new GameConfig();           
            // Runs after the config assignment, so the config is already set when the base
            // activity starts.
            base.OnCreate(savedInstanceState);
        }

    }
}
