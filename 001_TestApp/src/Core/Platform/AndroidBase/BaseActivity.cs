/*
 * Portrait, full-screen Android activity that builds the view tree: the game view aligned to the
 * top of a RelativeLayout and an ad container aligned to the bottom. It publishes itself and its
 * BillingCenter through static fields. Billing registration is tied to OnStart and OnStop and
 * teardown to OnDestroy, music pauses and resumes with the activity, and Back goes to the game.
 * The banner view is created only when ads are enabled and no VIP upgrade is owned; HideAd and
 * ShowAd detach and reattach it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using OpenTK.Platform.Android;
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Platform.AndroidBase;
using Core.Platform.AndroidBase.Billing;

namespace Core.Platform.AndroidBase
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class BaseActivity : Activity
	{
		/// <summary>
		/// Set in OnCreate so other code can reach the running activity.
		/// </summary>
		public static BaseActivity Instance;
		
		public static int Width;
		public static int Height;

		public AndroidWindow view;
		
		public bool ad_paused = false;
		
		public Android.Views.View adViewMill = null;
		
		public RelativeLayout rl;
		
		public static BillingCenter BillCenter;
		
		public FrameLayout AdWrapper;
		
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			
			RequestWindowFeature(WindowFeatures.NoTitle);
			
			Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
			
			RequestedOrientation = ScreenOrientation.Portrait;
			
			RelativeLayout layout = new RelativeLayout(this);
			
			this.rl = layout;
			
			PrintScreenSize();
			
			SetContentView(layout);
			
			PrintScreenSize();
			
			Instance = this;
			
			BillCenter = new BillingCenter();
			
			BillingCenter.Activity = this;
			
			BillCenter.Init();
			
			Console.WriteLine("HOME");
			
				// Width takes the display's shorter side and Height the longer, so a 1280x720
				// display gives Width 720 and Height 1280; AndroidWindow.OnLoad overwrites both
				// from its own view size when it creates the game.
				int long_side = WindowManager.DefaultDisplay.Width > WindowManager.DefaultDisplay.Height ? WindowManager.DefaultDisplay.Width : WindowManager.DefaultDisplay.Height;
				int short_side = WindowManager.DefaultDisplay.Width > WindowManager.DefaultDisplay.Height ? WindowManager.DefaultDisplay.Height : WindowManager.DefaultDisplay.Width;
				Height = (short_side > long_side) ? short_side : long_side;
				Width = (short_side > long_side) ? long_side : short_side;
			
			Window.SetSoftInputMode(SoftInput.StateHidden);
			
			view = new AndroidWindow(this, null);
			
			Android.Widget.RelativeLayout.LayoutParams p = new Android.Widget.RelativeLayout.LayoutParams(Android.Widget.RelativeLayout.LayoutParams.WrapContent, Android.Widget.RelativeLayout.LayoutParams.WrapContent);
			
			p.AddRule(LayoutRules.AlignParentTop);
			
			layout.AddView(view, p);

			Android.Widget.RelativeLayout.LayoutParams p2 = new Android.Widget.RelativeLayout.LayoutParams(Android.Widget.RelativeLayout.LayoutParams.WrapContent, Android.Widget.RelativeLayout.LayoutParams.WrapContent);
			
			p2.AddRule(LayoutRules.AlignParentBottom);
			
			AdWrapper = new FrameLayout(this);
			
			layout.AddView(AdWrapper, p2);
			
			PrintScreenSize();
			
			PlatformFunctions.NoVIPUpgrade = true;
			
		    // Both ad steps use the same NOADS and VIP check, so adViewMill stays null when ads
		    // are off.
		    if(!Config.NOADS && !PlatformFunctions.HasVIPUpgrade){
				adViewMill = Mill.Init(this, null, Config.MillId);
				AdWrapper.AddView(adViewMill);
			}

			if(!Config.NOADS && !PlatformFunctions.HasVIPUpgrade){
				RefreshAd();
			}
			
			PrintScreenSize();
			
			Mill.FixView(adViewMill, "");
			
			PrintScreenSize();
		}
		
		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			// Only the first Back event is handled, not key repeats; returning true skips the
			// default Back handling, which would finish the activity.
			if (keyCode == global::Android.Views.Keycode.Back && e.RepeatCount == 0)
			{
				AndroidWindow.game.GoBack();
				return true;
			}
			return base.OnKeyDown(keyCode, e);
		}
		
		public void HideAd()
		{
			// View changes go through RunOnUiThread because Android allows them only on the UI
			// thread; ad_paused makes repeat calls do nothing until ShowAd runs.
			RunOnUiThread(delegate{
				if(!ad_paused){
					ad_paused = true;
					AdWrapper.RemoveView(adViewMill);
				}
			});
		}
		
		public void ShowAd()
		{
			if(Config.NOADS) return;
			if(PlatformFunctions.HasVIPUpgrade) return;

				RunOnUiThread(delegate{
					// Reattaches only if HideAd removed the view, so the ad is never added twice.
					if(ad_paused){
						ad_paused = false;
						PrintScreenSize();
						AdWrapper.AddView(adViewMill);
						Mill.FixView(adViewMill, "");
						PrintScreenSize();
					}
				});
		}
		
		void PrintScreenSize(){
		}
		
		public void RefreshAd(){
			if(Config.NOADS) return;
			if(PlatformFunctions.HasVIPUpgrade) return;

			Mill.Refresh(adViewMill, "YOUR_AD_KEY");
				Mill.FixView(adViewMill, "");
			
			PrintScreenSize();
		}
		
		protected override void OnPause()
		{
			base.OnPause();
			PlatformFunctions.PauseMusic();
		}
		
		protected override void OnResume()
		{
			base.OnResume();
			PlatformFunctions.ResumeMusic();
		}
		
		[ActivityAttribute(ScreenOrientation = ScreenOrientation.Portrait)]
		public class AdActivity : Activity{
			
		}
		
		/// <summary>
		/// Billing registration follows visibility: Register here and Unregister in OnStop.
		/// </summary>
		protected override void OnStart()
		{
			base.OnStart();
			BillCenter.Register();
		}
		
		protected override void OnStop()
		{
			base.OnStop();
			BillCenter.Unregister();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			BillCenter.Destroy();
		}
		
	}
}
