// Stand-in for Mono.Android's Android.App (Activity and its manifest attribute).
using System;
using System.Collections.Concurrent;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : ContextWrapper
	{
		readonly ConcurrentQueue<Action> ui_queue = new ConcurrentQueue<Action>();
		readonly Window window = new Window();
		readonly IWindowManager window_manager = new WindowManagerImpl();
		internal View content_view;
		internal WindowFeatures window_features;

		public ScreenOrientation RequestedOrientation { get; set; }

		public Window Window
		{
			get { return window; }
		}

		public IWindowManager WindowManager
		{
			get { return window_manager; }
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		public bool RequestWindowFeature(WindowFeatures featureId)
		{
			window_features |= featureId;
			// Always true; Android instead throws if this is called after content has been set.
			return true;
		}

		public void SetContentView(View view)
		{
			content_view = view;
		}

		// Queued for the UI thread: the host runs the queue on its frame thread.
		public void RunOnUiThread(Action action)
		{
			// Android runs the action at once when called on the UI thread; here it is always
			// queued.
			ui_queue.Enqueue(action);
		}

		internal void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
		internal void PerformStart() { OnStart(); }
		internal void PerformResume() { OnResume(); }
		internal void PerformPause() { OnPause(); }
		internal void PerformStop() { OnStop(); }
		internal void PerformDestroy() { OnDestroy(); }
		internal bool PerformKeyDown(Keycode keyCode, KeyEvent e) { return OnKeyDown(keyCode, e); }

		internal void RunUiQueue()
		{
			Action action;
			while (ui_queue.TryDequeue(out action))
				action();
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public bool MainLauncher { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}
}

namespace Android.OS
{
	// The state Android hands back to a re-created activity; the host starts activities fresh (null).
	public class Bundle : Java.Lang.Object
	{
	}
}
