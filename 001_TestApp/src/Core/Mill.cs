/*
 * Calls a static Java class through raw JNI. The class handle is looked up once, when the type
 * initializes. Each wrapper converts its .NET string to a Java string, resolves the static method
 * by name and signature, and invokes it with the Android objects as arguments. Init yields the
 * View that Refresh and FixView accept.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.App;
using Android.Widget;

namespace Core
{
	public static class Mill
	{
		static IntPtr _helperClass = JNIEnv.FindClass("TestApp/TestApp/Mill");

		public static global::Android.Views.View Init(global::Android.App.Activity context, global::Android.Widget.FrameLayout frame_layout, string id)
		{
			global::Java.Lang.String java_id = new global::Java.Lang.String(id);
			// The signature string has to match the Java declaration exactly, or the method lookup
			// fails.
			IntPtr methodID = JNIEnv.GetStaticMethodID(_helperClass, "Init", "(Landroid/app/Activity;Landroid/widget/FrameLayout;Ljava/lang/String;)Landroid/view/View;");
			IntPtr view_handle = JNIEnv.CallStaticObjectMethod(_helperClass, methodID, new JValue((IJavaObject)context), new JValue((IJavaObject)frame_layout), new JValue((IJavaObject)java_id));
			// TransferLocalRef hands the JNI local reference from the call to the new wrapper,
			// which then releases it.
			return new global::Java.Lang.Object(view_handle, JniHandleOwnership.TransferLocalRef).JavaCast<View>();
		}

		public static void Refresh(global::Android.Views.View view, string deviceid)
		{
			global::Java.Lang.String java_deviceid = new global::Java.Lang.String(deviceid);
			IntPtr methodID = JNIEnv.GetStaticMethodID(_helperClass, "requestFreshAd", "(Landroid/view/View;Ljava/lang/String;)V");
			JNIEnv.CallStaticVoidMethod(_helperClass, methodID, new JValue((IJavaObject)view), new JValue((IJavaObject)java_deviceid));
		}

		public static void FixView(global::Android.Views.View view, string deviceid)
		{
			global::Java.Lang.String java_deviceid = new global::Java.Lang.String(deviceid);
			IntPtr methodID = JNIEnv.GetStaticMethodID(_helperClass, "fixView", "(Landroid/view/View;Ljava/lang/String;)V");
			JNIEnv.CallStaticVoidMethod(_helperClass, methodID, new JValue((IJavaObject)view), new JValue((IJavaObject)java_deviceid));
		}
	}
}
