// Stand-in for OpenTK's OpenTK, OpenTK.Graphics and OpenTK.Platform.Android: the Android game view the host drives.
using System;
using System.Drawing;
using Android.Content;
using Android.Runtime;
using Android.Util;
using OpenTK.Graphics;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AndroidHost")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TestApp.Tests")]

namespace OpenTK
{
	public class FrameEventArgs : EventArgs
	{
		internal readonly double time;

		internal FrameEventArgs(double time)
		{
			this.time = time;
		}
	}
}

namespace OpenTK.Graphics
{
	public struct ColorFormat
	{
		internal readonly int bits_per_pixel;

		public ColorFormat(int bpp)
		{
			bits_per_pixel = bpp;
		}
	}

	public class GraphicsMode
	{
		internal readonly ColorFormat color_format;
		internal readonly int depth;

		/// <summary>
		/// Stencil, samples, buffers and stereo are dropped here; OpenTK keeps them on the mode.
		/// </summary>
		internal GraphicsMode(ColorFormat color, int depth, int stencil, int samples, int buffers, bool stereo)
		{
			color_format = color;
			this.depth = depth;
		}
	}
}

namespace OpenTK.Platform.Android
{
	public class AndroidGraphicsMode : GraphicsMode
	{
		public AndroidGraphicsMode(ColorFormat color, int depth, int stencil, int samples, int buffers, bool stereo)
			: base(color, depth, stencil, samples, buffers, stereo)
		{
		}
	}

	// The host plays the surface and the render loop: SurfaceCreated (frame buffer, then OnLoad),
	// then Frame for each frame (OnUpdateFrame, OnRenderFrame) while the loop runs and the view is not paused.
	public class AndroidGameView : global::Android.Views.View
	{
		Size size;
		bool running, paused, has_frame_buffer;

		public AndroidGameView(Context context, IAttributeSet attrs) : base(context)
		{
		}

		public AndroidGameView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public GraphicsMode GraphicsMode { get; set; }

		public Size Size
		{
			get { return size; }
		}

		protected virtual void CreateFrameBuffer()
		{
			has_frame_buffer = true;
		}

		protected virtual void OnLoad(EventArgs e)
		{
		}

		protected virtual void OnUnload(EventArgs e)
		{
		}

		protected virtual void OnUpdateFrame(FrameEventArgs e)
		{
		}

		protected virtual void OnRenderFrame(FrameEventArgs e)
		{
		}

		public virtual void Pause()
		{
			paused = true;
		}

		public virtual void Resume()
		{
			paused = false;
		}

		/// <summary>
		/// This starts no loop here, unlike OpenTK.
		/// </summary>
		public void Run()
		{
			running = true;
		}

		/// <summary>
		/// No GL context exists here; OpenTK makes the view's context current and swaps its
		/// buffers.
		/// </summary>
		public void MakeCurrent()
		{
		}

		public void SwapBuffers()
		{
		}

		internal void SurfaceCreated(int width, int height)
		{
			size = new Size(width, height);
			CreateFrameBuffer();
			if (has_frame_buffer)
				OnLoad(EventArgs.Empty);
		}

		internal void Frame(double seconds)
		{
			if (!running || paused)
				return;
			FrameEventArgs e = new FrameEventArgs(seconds);
			OnUpdateFrame(e);
			OnRenderFrame(e);
		}
	}
}
