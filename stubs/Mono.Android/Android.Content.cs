// Stand-in for Mono.Android's Android.Content, Android.Content.PM, Android.Content.Res and Android.Net.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.Res;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string AudioService = "audio";

		internal static string package_name = "com.example.monster_stack2";

		readonly AssetManager assets = new AssetManager();
		readonly Android.Media.AudioManager audio_manager = new Android.Media.AudioManager();
		readonly Dictionary<BroadcastReceiver, IntentFilter> receivers = new Dictionary<BroadcastReceiver, IntentFilter>();

		public AssetManager Assets
		{
			get { return assets; }
		}

		public string PackageName
		{
			get { return package_name; }
		}

		public Java.Lang.Object GetSystemService(string name)
		{
			// Any other name gives null in this stub, while Android answers the matching system
			// service.
			return name == AudioService ? audio_manager : null;
		}

		// The device would open the browser, the store, the share sheet or the home screen: say which.
		public void StartActivity(Intent intent)
		{
			Console.WriteLine("StartActivity: " + intent);
		}

		// The only device service the app starts is the store's in-app billing service.
		public void StartService(Intent service)
		{
			Com.Android.Vending.Billing.MarketBillingService.Request(this, service);
		}

		public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			receivers[receiver] = filter;
		}

		public void UnregisterReceiver(BroadcastReceiver receiver)
		{
			receivers.Remove(receiver);
		}

		// Delivers a broadcast of the device to this app's receivers registered for its action.
		internal void Broadcast(Intent intent)
		{
			// Delivery here is synchronous and matches only the filter's action; Android posts
			// broadcasts asynchronously and also matches the filter's categories and data.
			foreach (KeyValuePair<BroadcastReceiver, IntentFilter> receiver in new List<KeyValuePair<BroadcastReceiver, IntentFilter>>(receivers))
				if (receiver.Value.action == intent.Action)
					receiver.Key.OnReceive(this, intent);
		}
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public class IntentFilter : Java.Lang.Object
	{
		internal readonly string action;

		public IntentFilter(string action)
		{
			this.action = action;
		}
	}

	public class ContextWrapper : Context
	{
	}

	[Flags]
	public enum ActivityFlags
	{
		NewTask = 0x10000000,
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string CategoryHome = "android.intent.category.HOME";
		public const string ExtraText = "android.intent.extra.TEXT";
		const string ActionChooser = "android.intent.action.CHOOSER";

		readonly string action;
		readonly Dictionary<string, string> extras = new Dictionary<string, string>();
		string category, type, title;
		Android.Net.Uri data;
		ActivityFlags flags;
		Intent inner;

		public Intent(string action)
		{
			this.action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			this.action = action;
			data = uri;
		}

		public string Action
		{
			get { return action; }
		}

		public Intent AddCategory(string category)
		{
			this.category = category;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			this.flags = flags;
			return this;
		}

		public Intent SetData(Android.Net.Uri data)
		{
			this.data = data;
			return this;
		}

		public Intent SetType(string type)
		{
			this.type = type;
			return this;
		}

		public Intent PutExtra(string name, string value)
		{
			extras[name] = value;
			return this;
		}

		public string GetStringExtra(string name)
		{
			string value;
			return extras.TryGetValue(name, out value) ? value : null;
		}

		public static Intent CreateChooser(Intent target, string title)
		{
			return new Intent(ActionChooser) { inner = target, title = title };
		}

		public override string ToString()
		{
			if (inner != null)
				return "chooser \"" + title + "\" " + inner;
			return action + (category != null ? " category=" + category : "") + (data != null ? " data=" + data : "")
				+ (type != null ? " type=" + type : "") + (flags != 0 ? " flags=" + flags : "") + (extras.ContainsKey(ExtraText) ? " text=\"" + extras[ExtraText] + "\"" : "");
		}
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		ScreenSize = 0x400,
	}

	public enum LaunchMode
	{
		SingleInstance = 3,
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
	}
}

namespace Android.Content.Res
{
	// Reads the app's assets from the Assets folder beside the running app.
	public class AssetManager : Java.Lang.Object
	{
		internal static string Path(string name)
		{
			return System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", name);
		}

		public Stream Open(string fileName)
		{
			return File.OpenRead(Path(fileName));
		}

		public AssetFileDescriptor OpenFd(string fileName)
		{
			string path = Path(fileName);
			return new AssetFileDescriptor(new Java.IO.FileDescriptor(path), new FileInfo(path).Length);
		}
	}

	public class AssetFileDescriptor : Java.Lang.Object
	{
		readonly Java.IO.FileDescriptor file_descriptor;
		readonly long length;

		internal AssetFileDescriptor(Java.IO.FileDescriptor file_descriptor, long length)
		{
			this.file_descriptor = file_descriptor;
			this.length = length;
		}

		public Java.IO.FileDescriptor FileDescriptor
		{
			get { return file_descriptor; }
		}

		public long StartOffset
		{
			// Always 0 in this stub, as each asset is a loose file of its own; on Android an asset
			// packed in the APK generally starts at a nonzero offset.
			get { return 0; }
		}

		public long Length
		{
			get { return length; }
		}

		/// <summary>
		/// Empty in this stub; Android's Close releases the underlying file descriptor.
		/// </summary>
		public void Close()
		{
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string text;

		Uri(string text)
		{
			this.text = text;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public override string ToString()
		{
			return text;
		}
	}
}
