// Stand-in for Mono.Android's Java.Lang and Java.IO bindings (Java objects the game passes through JNI).
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject
	{
		internal IntPtr handle;

		public Object()
		{
		}

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			this.handle = handle;
		}

		/// <summary>
		/// Only the handle is cleared; Mono.Android also releases the Java reference.
		/// </summary>
		public void Dispose()
		{
			handle = IntPtr.Zero;
		}
	}

	public class String : Object
	{
		readonly string value;

		public String(string value)
		{
			this.value = value;
		}

		public override string ToString()
		{
			return value;
		}
	}
}

namespace Java.IO
{
	public class FileDescriptor : Java.Lang.Object
	{
		internal readonly string path;

		internal FileDescriptor(string path)
		{
			this.path = path;
		}
	}
}
