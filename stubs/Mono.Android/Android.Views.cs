// Stand-in for Mono.Android's Android.Views, Android.Widget and Android.Util: plain views that keep their children.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		readonly Context context;

		public View(Context context)
		{
			this.context = context;
		}

		/// <summary>
		/// Context stays null for a view made from a handle, while Mono.Android reads it from the
		/// Java view.
		/// </summary>
		protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public Context Context
		{
			get { return context; }
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			return false;
		}

		internal virtual void OnAttachedToWindow()
		{
		}

		internal virtual void OnDetachedFromWindow()
		{
		}
	}

	public abstract class ViewGroup : View
	{
		internal readonly List<View> children = new List<View>();

		protected ViewGroup(Context context) : base(context)
		{
		}

		/// <summary>
		/// Android throws for a child that already has a parent; this stub adds it again.
		/// </summary>
		public void AddView(View child)
		{
			children.Add(child);
			// This is called at once, even off screen; Android waits until the view joins a
			// window.
			child.OnAttachedToWindow();
		}

		/// <summary>
		/// The params are ignored here; Android gives them to the child for layout.
		/// </summary>
		public void AddView(View child, LayoutParams @params)
		{
			children.Add(child);
			child.OnAttachedToWindow();
		}

		public void RemoveView(View view)
		{
			if (children.Remove(view))
				view.OnDetachedFromWindow();
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int WrapContent = -2;

			internal readonly int width, height;

			public LayoutParams(int width, int height)
			{
				this.width = width;
				this.height = height;
			}
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height)
			{
			}
		}
	}

	public class Display : Java.Lang.Object
	{
		// The host's screen size (portrait).
		internal static int ScreenWidth = 480, ScreenHeight = 800;

		public int Width
		{
			get { return ScreenWidth; }
		}

		public int Height
		{
			get { return ScreenHeight; }
		}
	}

	public interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		readonly Display display = new Display();

		public Display DefaultDisplay
		{
			get { return display; }
		}
	}

	public class Window : Java.Lang.Object
	{
		internal WindowManagerFlags flags;
		internal SoftInput soft_input_mode;

		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
		{
			this.flags = (this.flags & ~mask) | (flags & mask);
		}

		public void SetSoftInputMode(SoftInput mode)
		{
			soft_input_mode = mode;
		}
	}

	[Flags]
	public enum WindowFeatures
	{
		NoTitle = 1,
	}

	[Flags]
	public enum WindowManagerFlags
	{
		Fullscreen = 0x400,
	}

	public enum SoftInput
	{
		StateHidden = 2,
	}

	public enum Keycode
	{
		Back = 4,
	}

	public class KeyEvent : Java.Lang.Object
	{
		readonly int repeat_count;

		internal KeyEvent(int repeatCount)
		{
			repeat_count = repeatCount;
		}

		public int RepeatCount
		{
			get { return repeat_count; }
		}
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
	}

	public class MotionEvent : Java.Lang.Object
	{
		readonly MotionEventActions action;
		readonly float x, y;

		internal MotionEvent(MotionEventActions action, float x, float y)
		{
			this.action = action;
			this.x = x;
			this.y = y;
		}

		public MotionEventActions Action
		{
			get { return action; }
		}

		public float GetX()
		{
			return x;
		}

		public float GetY()
		{
			return y;
		}
	}
}

namespace Android.Widget
{
	using Android.Views;

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			internal readonly List<LayoutRules> rules = new List<LayoutRules>();

			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public void AddRule(LayoutRules verb)
			{
				rules.Add(verb);
			}
		}
	}

	public enum LayoutRules
	{
		AlignParentTop = 10,
		AlignParentBottom = 12,
	}
}

namespace Android.Util
{
	public interface IAttributeSet : Android.Runtime.IJavaObject
	{
	}
}
