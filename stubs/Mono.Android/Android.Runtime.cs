// Stand-in for Mono.Android's Android.Runtime (JNI bridge): answers the ad helper's (Mill's) calls with a plain banner View and prints each call.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("OpenTK")]
[assembly: InternalsVisibleTo("AndroidHost")]
[assembly: InternalsVisibleTo("TestApp.Tests")]

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
	}

	public enum JniHandleOwnership
	{
		TransferLocalRef = 1,
	}

	public struct JValue
	{
		internal readonly IJavaObject value;

		public JValue(IJavaObject value)
		{
			this.value = value;
		}
	}

	public static class JNIEnv
	{
		static readonly List<object> handles = new List<object>();

		static IntPtr Handle(object o)
		{
			lock (handles)
			{
				handles.Add(o);
				return new IntPtr(handles.Count);
			}
		}

		internal static object Get(IntPtr handle)
		{
			lock (handles)
				return handles[(int)handle - 1];
		}

		public static IntPtr FindClass(string name)
		{
			return Handle(name);
		}

		public static IntPtr GetStaticMethodID(IntPtr klass, string name, string signature)
		{
			return Handle(Get(klass) + "." + name + signature);
		}

		// Says which ad helper method is called, e.g. "Mill.requestFreshAd".
		static void Print(IntPtr method)
		{
			string name = ((string)Get(method)).Split('(')[0];
			Console.WriteLine(name.Substring(name.LastIndexOf('/') + 1));
		}

		// Every object method of the ad helper (Init) answers a plain banner View in the first argument's context (the Activity).
		public static IntPtr CallStaticObjectMethod(IntPtr klass, IntPtr method, params JValue[] args)
		{
			Print(method);
			return Handle(new Banner(args.Length > 0 ? args[0].value as Android.Content.Context : null));
		}

		// The ad helper's void methods (requestFreshAd, fixView) load and place ads: there are none to show here.
		public static void CallStaticVoidMethod(IntPtr klass, IntPtr method, params JValue[] args)
		{
			Print(method);
		}

		// The ad helper's banner view: says when the app puts it on the screen or takes it off.
		class Banner : Android.Views.View
		{
			public Banner(Android.Content.Context context) : base(context)
			{
			}

			internal override void OnAttachedToWindow()
			{
				Console.WriteLine("Mill banner added");
			}

			internal override void OnDetachedFromWindow()
			{
				Console.WriteLine("Mill banner removed");
			}
		}
	}

	public static class Extensions
	{
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			return JNIEnv.Get(((Java.Lang.Object)instance).handle) as TResult;
		}
	}

	public static class ResourceIdManager
	{
		// Android renumbers library resource ids here; this app has a single resource table, so there is nothing to renumber.
		public static void UpdateIdValues()
		{
		}
	}
}
