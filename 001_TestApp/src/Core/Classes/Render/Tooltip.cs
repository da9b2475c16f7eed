/*
 * Shows a single text tooltip for an asset on an overlay. Add drops the previous tooltip and takes
 * the text from the text field, or else from a button's tooltip_text. It then builds a translucent
 * box behind the font, both with fade transitions, and places the group above the asset, clamped
 * to the screen. Nothing is added when no text is found.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Render.Assets;
using Core.Classes.Game.Overlays;
using Core.Classes.Game;
using Core.Classes.Platform;

namespace Core.Classes.Render
{
	public class Tooltip
	{
		Overlay overlay;
		Asset from_asset;
		Asset tooltip_asset;
		public Asset.RenderAlign align = Asset.RenderAlign.Center;
		public string text;
		public Vector2 offset = new Vector2(0f, 0f);
				
		public Tooltip (Overlay overlay)
		{
			this.overlay = overlay;
		}
		
		public void Add(Asset from_asset){
			this.from_asset = from_asset;
			Remove();
			
			string text = this.text;
			
			if(text == null && from_asset is AssetGroupButton){
				AssetGroupButton button = (AssetGroupButton)from_asset;
				text = button.tooltip_text;
			}
			
			else if(text == null && from_asset is ButtonItemAsset){
				ButtonItemAsset button = (ButtonItemAsset)from_asset;
				text = button.tooltip_text;
			}
			
			if(text != null){
				FontAsset font_asset = new FontAsset(){
					asset = MainGame.Font,
					text = text,
					start_transition = new Assets.Transitions.FadeTransition(){ duration = 100 },
					end_transition = new Assets.Transitions.FadeTransition(){ duration = 100 },
					
				};
				
				Vector2 font_size = RenderHelper.MeasureString(font_asset.text, GameRoot.fonts[MainGame.Font]);
				
				// The box is the text size plus 8 and starts at -4, leaving a 4-pixel margin on
				// every side.
				Asset box_asset = new Asset(){
					Color = new Color(0, 0, 0, 125),
					Scale = new Vector2(font_size.X + 8f, font_size.Y + 8f),
					Position = new Vector2(-4f,-4f),
					asset = "outline",
					start_transition = new Assets.Transitions.FadeTransition(){ duration = 100 },
					end_transition = new Assets.Transitions.FadeTransition(){ duration = 100 },
					
				};

				// Places the text its height plus 10 above the asset's position, shifted by
				// offset.
				Vector2 position = new Vector2(from_asset.Position.X,from_asset.Position.Y) - new Vector2(0, font_size.Y + 10) + offset;
				
				if(align == Asset.RenderAlign.Center){
				// Centered tooltips are pushed inside a 12-pixel margin. With screen width 320 and
				// text width 100, X 300 becomes 320 - 100 + 50 - 12 = 258, and X 20 becomes 62.
				if(position.X + font_size.X/2 + 12 > GameRoot.width){
						position.X = GameRoot.width - font_size.X + font_size.X/2 - 12;
					}
					if(position.X - font_size.X/2 < 12){
						position.X = 12 + font_size.X/2;
					}
				}
				
				// When the tooltip is too close to the top, Y becomes the asset's height plus 12,
				// measured from the top of the screen.
				if(position.Y < 12){
					position.Y = from_asset.Rectangle.Height + 12;
				}
				
				tooltip_asset = new AssetGroup(){
					Position = position,
					Align = align,
					handled = false,
				}.AddAssets(new Asset[]{box_asset, font_asset});
					
				overlay.AddAsset(tooltip_asset);
			}
		}
		
		public void Remove(){
			overlay.RemoveAsset(tooltip_asset);
		}
		
	}
}
