/*
 * Static helpers for picking Box2D fixtures near a point, for detecting clicks and presses from
 * GameBase.mouse_state, and for clipping sprites and merging rectangles. The press helpers share
 * mouse_down and down_point, and only update writes them. update clears mouse_down on the first
 * released frame, so OnClick, OnMouseUp and Click see a release only when they run after
 * mouse_state changes and before update in that frame. Both picking methods run the same AABB
 * query and keep the candidate whose body Entity has the highest order.
 */
using Core.Classes.Platform;
using Microsoft.Xna.Framework.Graphics;
using System;
using Microsoft.Xna.Framework.Input;
using Core.Classes.Render;
using Microsoft.Xna.Framework;
using Core.Classes.Game.Enities;
using Box2D.XNA;
using System.Collections.Generic;

namespace Core.Classes.Game
{
	public class Helper
	{
		public static float DEG_TO_RAD = (float)Math.PI / 180f;
		
		/// <summary>
		/// A fixture is considered by the picking methods only when this returns true.
		/// </summary>
		public delegate bool CollisionTest(Fixture fixture);
		
		public delegate void ClickTest();
		
		public delegate void PinchTest(Vector2 vector1, Vector2 vector2);
		
		/// <summary>
		/// in_range is true when the pointer is less than 50 pixels from where the press began.
		/// </summary>
		public delegate void DownTest(bool in_range);
		
		/// <summary>
		/// mouse_down is true while the left button is held, as of the last update call; down_point
		/// is the pointer position on the first pressed frame.
		/// </summary>
		private static bool mouse_down;
		private static Vector2 down_point;
		
		public static void init(){
		}
		
		/// <summary>
		/// The pointer's pixel position is divided by MainGame.pixel_in_meter to get world
		/// coordinates, and the query box reaches distance in each direction. A distance of exactly
		/// 0.001f, which the one-argument overload passes, means a single TestPoint. Any other
		/// value scans a grid in 0.01 steps and stops at the first hit. For example, distance 0.05
		/// gives about 11 offsets per axis, so up to about 121 TestPoint calls per candidate.
		/// Returns null when nothing qualifies.
		/// </summary>
		public static Fixture FindCollision(CollisionTest test, float distance){
			Vector2 point = new Vector2(GameBase.mouse_state.X / MainGame.pixel_in_meter, GameBase.mouse_state.Y / MainGame.pixel_in_meter);
			Fixture collided_fixture = null;
			
			Vector2 distance_size = new Vector2(distance);
			
			AABB aabb = new AABB(){
				lowerBound = point - distance_size,
				upperBound = point + distance_size
			};
			
			// An entity needs an order above -999 to be picked; a later hit with an equal order
			// does not replace an earlier one.
			int last_order = -999;
			
			MainGame.world.QueryAABB(delegate(FixtureProxy fixture){
				Body body = fixture.fixture.GetBody();
				if(test(fixture.fixture)){
					bool in_range = false;
					if(distance == 0.001f){
						in_range = fixture.fixture.TestPoint(point);
					} else {
						for(float x = -distance; x <= distance; x += 0.01f){
							for(float y = -distance; y<= distance; y += 0.01f){
								in_range = fixture.fixture.TestPoint(new Vector2(point.X + x, point.Y + y));
								if(in_range) break;
							}
							if(in_range) break;
						}
					}
					
					// The cast requires every fixture that passes test to belong to a body whose
					// user data is an Entity.
					if(in_range && ((Enities.Entity)fixture.fixture.GetBody().GetUserData()).order > last_order){
						collided_fixture = fixture.fixture;
						last_order = ((Enities.Entity)collided_fixture.GetBody().GetUserData()).order;
					}
				}
				return true;
			}, ref aabb);
			
			return collided_fixture;
			
		}
		
		public static Fixture FindCollision(CollisionTest test){
			return FindCollision(test, 0.001f);
		}
		
		public static Fixture FixtureColliding(Fixture fixture_search, CollisionTest test){
			return FixtureColliding(fixture_search, test, 0.001f);
		}
		
		/// <summary>
		/// Runs the same search as FindCollision, centred on the body position of fixture_search.
		/// Only test filters candidates, so fixture_search itself can come back.
		/// </summary>
		public static Fixture FixtureColliding(Fixture fixture_search, CollisionTest test, float distance){
			Fixture collided_fixture = null;
			
			Vector2 distance_size = new Vector2(distance,distance);
			
			Vector2 point = fixture_search.GetBody().GetPosition();
			
			AABB aabb = new AABB(){
				lowerBound = point - distance_size,
				upperBound = point + distance_size,
			};
			
			int last_order = -999;
			
			MainGame.world.QueryAABB(delegate(FixtureProxy fixture){
				Body body = fixture.fixture.GetBody();
				if(test(fixture.fixture)){
					bool in_range = false;
					if(distance == 0.001f){
						in_range = fixture.fixture.TestPoint(point);
					} else {
						for(float x = -distance; x <= distance; x += 0.01f){
							for(float y = -distance; y<= distance; y += 0.01f){
								in_range = fixture.fixture.TestPoint(new Vector2(point.X + x, point.Y + y));
								if(in_range) break;
							}
							if(in_range) break;
						}
					}
					
					if(in_range && ((Enities.Entity)fixture.fixture.GetBody().GetUserData()).order > last_order){
						collided_fixture = fixture.fixture;
						last_order = ((Enities.Entity)collided_fixture.GetBody().GetUserData()).order;
					}
				}
				return true;
			}, ref aabb);
			
			return collided_fixture;
			
		}
				
		/// <summary>
		/// Fires on a release frame only while mouse_down is still true, that is, before update
		/// clears it.
		/// </summary>
		public static void OnClick(ClickTest click_test){
			if(GameBase.mouse_state.LeftButton == MouseStatePort.ButtonState.Released){
				if(mouse_down){
					click_test();
				}
			}
		}
		
		/// <summary>
		/// Fires on every frame the button stays held after update recorded the press.
		/// </summary>
		public static void OnMouseDown(DownTest click_test){
			if(mouse_down){
				if(GameBase.mouse_state.LeftButton == MouseStatePort.ButtonState.Pressed){
					click_test(Vector2.Distance(down_point, new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y)) < 50);
				}
			}
		}
		
		public static void OnMouseUp(DownTest click_test){
			if(mouse_down && GameBase.mouse_state.LeftButton == MouseStatePort.ButtonState.Released){
				click_test(Vector2.Distance(down_point, new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y)) < 50);
			}
		}
		
		public static void Click(Microsoft.Xna.Framework.Rectangle rect, ClickTest click_test){
			if(GameBase.mouse_state.LeftButton == MouseStatePort.ButtonState.Released && mouse_down){
			    if(rect.Contains(new Point(GameBase.mouse_state.X, GameBase.mouse_state.Y))){
					click_test();
				}
			}
		}
		
		/// <summary>
		/// Unlike Click, these ignore mouse_down, so they fire on every pressed frame, even for a
		/// press that started elsewhere.
		/// </summary>
		public static void MouseDownOver(Microsoft.Xna.Framework.Rectangle rect, ClickTest click_test){
			if(GameBase.mouse_state.LeftButton == MouseStatePort.ButtonState.Pressed){
			    if(rect.Contains(new Point(GameBase.mouse_state.X, GameBase.mouse_state.Y))){
					click_test();
				}
			}
		}
		
		public static void MouseDownOut(Microsoft.Xna.Framework.Rectangle rect, ClickTest click_test){
			if(GameBase.mouse_state.LeftButton == MouseStatePort.ButtonState.Pressed){
			    if(!rect.Contains(new Point(GameBase.mouse_state.X, GameBase.mouse_state.Y))){
					click_test();
				}
			}
		}
		
		/// <summary>
		/// Call once per frame after mouse_state changes; down_point is captured only on the switch
		/// to pressed, so dragging does not move it.
		/// </summary>
		public static void update(){
			
			if(GameBase.mouse_state.LeftButton == MouseStatePort.ButtonState.Pressed){
				if(!mouse_down){
					down_point = new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y);
				}
				mouse_down = true;
			} else {
				if(mouse_down) mouse_down = false;
			}
		}
		
		/// <summary>
		/// Clips the texture's full rectangle at position to clip_rect and shifts the source
		/// rectangle by the same amount. Example: a 100x50 texture at (90,10) clipped to
		/// (0,0,120,40) gives destination (90,10,30,30) and source (0,0,30,30); with no overlap,
		/// should_draw is false.
		/// </summary>
		public static CutupSprite CutSprite(AtlasTexture texture, Vector2 position, Microsoft.Xna.Framework.Rectangle clip_rect){
			Microsoft.Xna.Framework.Rectangle rect = new Microsoft.Xna.Framework.Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height);
			
			Microsoft.Xna.Framework.Rectangle result_rect;
			
			Microsoft.Xna.Framework.Rectangle.Intersect(ref clip_rect, ref rect, out result_rect);
			
			CutupSprite sprite = new CutupSprite(){
				should_draw = result_rect.Width > 0 && result_rect.Height > 0,
				destination_rectangle = result_rect,
				source_rectangle = new Microsoft.Xna.Framework.Rectangle(result_rect.X - rect.X,result_rect.Y - rect.Y,result_rect.Width, result_rect.Height),
				texture = texture
			};

			return sprite;
		}
		
		public class CutupSprite
		{
			public AtlasTexture texture;
			public Microsoft.Xna.Framework.Rectangle destination_rectangle;
			public Microsoft.Xna.Framework.Rectangle source_rectangle;
			public bool should_draw;
			public Color color = Color.White;
			
			public Microsoft.Xna.Framework.Rectangle click_rect;
			public string text;
		}
		
		/// <summary>
		/// Returns the bounding box of all rectangles, or Rectangle.Empty for a null or empty list;
		/// (0,0,10,10) and (5,20,10,5) combine to (0,0,15,25).
		/// </summary>
		public static Microsoft.Xna.Framework.Rectangle CombineRectangles(List<Microsoft.Xna.Framework.Rectangle> rectangles)
		{
			if (rectangles == null)
				return Microsoft.Xna.Framework.Rectangle.Empty;
			else
			{
				Microsoft.Xna.Framework.Rectangle? returnRectangle = null;
				foreach (Microsoft.Xna.Framework.Rectangle rect in rectangles)
				{
					returnRectangle= returnRectangle == null ? rect : RectUnion(returnRectangle.Value, rect);
				}
				if (returnRectangle.HasValue)
					return returnRectangle.Value;
				else
					return Microsoft.Xna.Framework.Rectangle.Empty;
			}
		}
		
		private static Microsoft.Xna.Framework.Rectangle RectUnion(Microsoft.Xna.Framework.Rectangle rectangle, Microsoft.Xna.Framework.Rectangle rectangle2)
		{
			int x = rectangle.X < rectangle2.X ? rectangle.X : rectangle2.X;
			int y = rectangle.Y < rectangle2.Y ? rectangle.Y : rectangle2.Y;
			int right = rectangle.X + rectangle.Width < rectangle2.X + rectangle2.Width ? rectangle2.X + rectangle2.Width : rectangle.X + rectangle.Width;
			int bottom = rectangle.Y + rectangle.Height < rectangle2.Y + rectangle2.Height ? rectangle2.Y + rectangle2.Height : rectangle.Y + rectangle.Height;
			return new Microsoft.Xna.Framework.Rectangle(x, y, right - x, bottom - y);
		}
		
		/// <summary>
		/// Walks asset groups recursively and gives each render object a new AtlasTexture built
		/// from its current Rectangle and TextureInstance, so objects stop sharing one AtlasTexture
		/// object.
		/// </summary>
		public static void CopyAtlasTextures(List<Render.Assets.Asset> screen_assets){
			foreach(Render.Assets.Asset asset in screen_assets){
				if(asset is Render.Assets.AssetGroup){
					CopyAtlasTextures(((Render.Assets.AssetGroup)asset).assets);
				} else {
					List<GameRenderObject> objects = asset.GetObjects();
					if(objects != null){
						foreach(GameRenderObject obj in objects){
							obj.texture = new AtlasTexture(obj.texture.Rectangle, obj.texture.TextureInstance);
						}
					}
				}
			}
		}
	}
}
