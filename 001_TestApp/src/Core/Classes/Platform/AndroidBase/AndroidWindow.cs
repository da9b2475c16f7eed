/*
 * OpenTK GL view that hosts the single static MainGame and drives it. OnLoad creates the game only
 * on first load and sets the viewport sizes. It then clears the loading flags so that
 * OnRenderFrame runs InitializeGraphics and ContinueLoading again before rendering. OnUpdateFrame
 * updates the game only once it reports initialized, touches are written into
 * GameBase.mouse_state, and unloaded stops rendering after OnUnload.
 */
using System;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES11;
using OpenTK.Platform;
using OpenTK.Platform.Android;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Microsoft.Xna.Framework;
using Core.Platform.AndroidBase;
using Core.Classes.Platform;

namespace Core.Classes.Platform.AndroidBase
{
	public class AndroidWindow : AndroidGameView
	{
		public static Context context;
		public static Core.Classes.Game.MainGame game;
		
		public AndroidWindow(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
			Initialize ();
		}
		
		public AndroidWindow (IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
			Initialize ();
		}
		
		void Initialize()
		{
		}
		
		public static bool unloaded = false;
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			
			// width gets the shorter side and height the longer, since short_side is never larger
			// than long_side; an 800x480 view gives width 480 and height 800.
			int long_side = Size.Width > Size.Height ? Size.Width : Size.Height;
			int short_side = Size.Width > Size.Height ? Size.Height : Size.Width;
			
			int height = (short_side > long_side) ? short_side : long_side;
			int width = (short_side > long_side) ? long_side : short_side;
			
			context = this.Context;
		
			if(game == null){
				game = new Classes.Game.MainGame();
			
				BaseActivity.Width = width;
				BaseActivity.Height = height;
				GameBase.ViewportWidth = width;
				GameBase.ViewportHeight = height;

				game.Initialize();
			}
			
			unloaded = false;
			GameRoot.loaded = false;
			game.initalized = false;
			
			RenderHelper.Reset();
			
			Run();
		}
		
		/// <summary>
		/// Each attempt returns on success; a failure is swallowed and the next GraphicsMode is
		/// tried, and if all four fail the method returns without throwing.
		/// </summary>
		protected override void CreateFrameBuffer()
		{
			// check if a frame buffer can be created with the default settings, otherwise fall back to other modes
			try
			{
				base.CreateFrameBuffer();
				return ;
			}
			catch(System.Exception ex) {
				
			}
			try {
				GraphicsMode = new AndroidGraphicsMode (new ColorFormat(0), 4, 0, 0, 0, false);
				base.CreateFrameBuffer ();
				return;
			}
			catch (Exception ex) {
			}			
			// if even that failed we will try some variations
			try {
				GraphicsMode = new AndroidGraphicsMode (new ColorFormat (16),
				                                        0, 0, 0, 0, false);
				base.CreateFrameBuffer ();
				return ;
				
			}
			catch (Exception ex) {
			}
			try {
				GraphicsMode = new AndroidGraphicsMode (new ColorFormat (0),
					0, 0, 0, 0, false);
				
				base.CreateFrameBuffer ();
				return ;
				
			} catch(Exception ex) {
			}
			
		}
		
		
		protected override void OnUnload(EventArgs e)
		{
			// Set before the base unload so that OnRenderFrame stops drawing from then on.
			unloaded = true;
			
			base.OnUnload(e);
		}
		
		public override void Resume()
		{
			base.Resume();
			if(game != null) game.Foreground();
		}
		
		public override void Pause()
		{
			base.Pause();
			if(game != null) game.Background();
		}
		
		/// <summary>
		/// Down and Move count as pressed and Up as released; other actions leave mouse_state
		/// unchanged. Coordinates are divided by GameRoot.scale, so a touch at x 400 with scale 2
		/// becomes 200. Returning true keeps the rest of the gesture coming to this view.
		/// </summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			base.OnTouchEvent(e);
			
			if(e.Action == MotionEventActions.Down || e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Move){
				GameBase.mouse_state.LastState = GameBase.mouse_state.LeftButton;
				GameBase.mouse_state.LeftButton = (e.Action == MotionEventActions.Down) || (e.Action == MotionEventActions.Move) ? MouseStatePort.ButtonState.Pressed : MouseStatePort.ButtonState.Released;
				GameBase.mouse_state.X = (int)(e.GetX() / GameRoot.scale);
				GameBase.mouse_state.Y = (int)(e.GetY() / GameRoot.scale);
			}
			return true;
		}
		
		protected override void OnUpdateFrame(FrameEventArgs e)
		{
			base.OnUpdateFrame(e);
			
			if(game.initalized){
				game.GameUpdate();
				game.AfterUpdate();
			}
		}

		protected override void OnRenderFrame(FrameEventArgs e)
		{
			base.OnRenderFrame(e);
			
			if(unloaded) return;
			
			MakeCurrent();
			
			// A frame either renders a loaded game or advances loading, never both;
			// InitializeGraphics runs first while game.initalized is false.
			if(GameRoot.loaded) game.GameRender();
			if(!GameRoot.loaded){
				if(!game.initalized) game.InitializeGraphics();
				game.ContinueLoading();
			}
			
			SwapBuffers();
		}
	}
}
