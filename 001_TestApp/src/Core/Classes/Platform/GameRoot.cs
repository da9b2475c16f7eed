/*
 * Keeps shared, static registries of atlas textures, texture info and fonts keyed by name, plus
 * pack info and screen metrics that other code reads, for example SaveLoadDialog centring on width
 * and height and reading a texture's height by its asset path. Every drawing, item-management and
 * loading method here has an empty body, so a platform subclass must override them to render or
 * load anything. Instance lists hold the objects to draw and the hidden ones.
 */
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Core.Classes.Render;
using Core.Classes.Render.Assets;
using Core.Classes.Game.Overlays;
using Newtonsoft.Json;

namespace Core.Classes.Platform
{
	public class GameRoot
	{
		/// <summary>
		/// Keyed by asset path such as "editor/editor_bg"; indexing a path not yet added throws
		/// KeyNotFoundException.
		/// </summary>
		public static Dictionary<string, AtlasTexture> textures=new Dictionary<string, AtlasTexture>();
		public static Dictionary<string, TextureInfo> textures_info=new Dictionary<string, TextureInfo>();
		public static Dictionary<string, Core.Classes.Render.Font> fonts=new Dictionary<string, Core.Classes.Render.Font>();
		public List<Core.Classes.Render.GameRenderObject> render_objects;
		protected List<Core.Classes.Render.GameRenderObject> hidden_assets;
		protected static TextureInstance[] textureIds;
		public bool initalized;
		public static List<PackInfo> packs_info= new List<PackInfo>();
		protected static int lastTick;
		protected static int frameRate;
		public static Point offset;
		public static float scale;
		public static Matrix matrix;
		/// <summary>
		/// Screen size in pixels, used by overlays to centre their assets.
		/// </summary>
		public static int width;
		public static int height;
		public static bool loaded = false;
		public virtual void removeItems (List<GameRenderObject> render_objects)
		{

			
		}
		
		public virtual void HideItems (List<GameRenderObject> render_objects)
		{

			
		}
		
		public virtual void ShowItems (List<GameRenderObject> render_objects)
		{

			
		}
		
		public virtual void RemoveItem (GameRenderObject object_to_remove)
		{

			
		}
		
		public virtual void InitializeGraphics ()
		{
			

		}
		
		public virtual void FinishInitializeGraphics ()
		{
		}

		public virtual void addItem (GameRenderObject render_object)
		{

			
		}
		
		public virtual void QuickDraw (GameRenderObject render_object)
		{
			
		}
		public virtual void DrawObjects (List<GameRenderObject> render_objects)
		{

			
		}
		
		public virtual void GameRender ()
		{
		}
		
		public virtual void ContinueLoading ()
		{
		}
		
		public virtual void FinishLoading ()
		{
			
		}
		
		public virtual void AfterUpdate ()
		{
		}

		public virtual void RenderLoading ()
		{

		}

		public GameRoot ()
		{
		}
	}
}
