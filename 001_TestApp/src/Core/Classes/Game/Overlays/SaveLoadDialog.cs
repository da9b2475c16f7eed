/*
 * A popup that lets the player step through stored levels by number and either save over one or
 * open one. Before init runs, the caller must set storage, the save flag and the callbacks that
 * mode uses. init reads the stored level count, builds one background asset group holding the
 * panel, close button, save or open button and title, then picks a starting level, draws its
 * preview and builds the arrow buttons. The arrows change current_level, rebuild themselves
 * through updateButtons and redraw the preview through loadLevel. In save mode there is one extra
 * slot past the last stored level, shown as a new-level placeholder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using OpenTK.Graphics.ES11;
using Core.Classes.Render;
using Core.Classes.Platform;
using System.Xml.Linq;
using Core.Classes.Render.Assets;
using Core.Classes.Render.Assets.Transitions;
using Core.Classes.Logic;
using System.Globalization;


namespace Core.Classes.Game.Overlays
{
	public class SaveLoadDialog : BasicPopup
	{
		private AssetGroup bg_overlay_asset;
		private int popup_width;
		public FileStorage storage;
		private int total_levels;
		private Core.Classes.Render.Assets.ButtonItemAsset previous_icon;
		private Core.Classes.Render.Assets.ButtonItemAsset next_icon;
		public IntCallback NewLevelCallback;
		public IntCallback SaveCallback;
		public IntCallback LoadCallback;
		public bool save;
		/// <summary>
		/// One-based number of the level being previewed; it is 0 in load mode when nothing is
		/// stored, and total_levels + 1 on the new-level slot in save mode.
		/// </summary>
		private int current_level;
		public bool hide_monsters;

		public SaveLoadDialog ()
		{

			popup_width = 322;
		}
	

		public override void init ()
		{
			base.init ();

			// Parsed with the invariant culture so the stored count reads the same on any locale;
			// a value that is not an integer makes int.Parse throw.
			total_levels = int.Parse(storage.get("total_levels", "0"), CultureInfo.InvariantCulture);


			bg_overlay_asset = new AssetGroup(){ 

				start_transition=new SlideTransition(){ duration=500, direction=SlideTransition.Direction.Bottom },
				end_transition=new SlideTransition(){ duration=500, direction=SlideTransition.Direction.Bottom },
				Position=new Vector2(GameRoot.width/2, GameRoot.height/2 -350), 
				Align=Asset.RenderAlign.Center
			};

			bg_overlay_asset.AddAssets (new Core.Classes.Render.Assets.Asset[]{ 

				new NineSliceAsset{ asset="network/network_main_bg", 
					CenterColor=new Color(0,0,0,235),
					control_rect=new Rectangle(16, 15, 64, 64), 
					size= new Point(290, 500)
				}, 

				new ButtonItemAsset{ asset="network/close", 
					Position = new Vector2(280, -20), 
					click_callback=()=>{ closePopup();},
					index=1 
				}
			});

			if (save) {
				bg_overlay_asset.AddAsset (new Core.Classes.Render.Assets.ButtonItemAsset{ asset="editor/icon_save", 
					Position = new Vector2 (popup_width / 2, 430), 
					Align = Asset.RenderAlign.Center, 
					Scale = new Vector2 (0.65f, 0.65f), 
					click_callback = saveLevel,
					index=1,
					tooltip_text = TestApp.Classes.Languages.Strings.Current.NewLevel
				});
			} else {

				bg_overlay_asset.AddAsset (new ButtonItemAsset{ asset="editor/icon_open", 
					Position = new Vector2 (popup_width / 2, 430),
					Align = Asset.RenderAlign.Center, 
					Scale = new Vector2 (0.65f, 0.65f), 
					click_callback=  ()=>{	if (current_level > 0) LoadCallback (current_level); },
					index=1,
					tooltip_text=TestApp.Classes.Languages.Strings.Current.LoadLevel
				});

			}

			bg_overlay_asset.AddAsset (new FontAsset{
				Color=Color.Yellow,
				Position= new Vector2(popup_width/2, 20), 
				Align=Asset.RenderAlign.Center,
				asset=MainGame.Font, text="- "+(save ? TestApp.Classes.Languages.Strings.Current.SaveLevel : TestApp.Classes.Languages.Strings.Current.LoadLevel)+" -"});


			AddAsset (bg_overlay_asset);


	
			bg_overlay_asset.AddAsset (new Asset{asset="editor/editor_bg", 
				Position=new Vector2(popup_width/2, 80), 
				Align=Asset.RenderAlign.Center,
			});


			// Load mode starts on the newest stored level; save mode starts on the new-level slot,
			// for example with 3 stored levels current_level becomes 4 and loadLevel shows the
			// placeholder.
			if (!save) {
				current_level = total_levels;
				if (total_levels > 0) {
					loadLevel (total_levels);
				}
			} else {
				current_level = total_levels+1;
				loadLevel (current_level);
			}

			updateButtons ();

		}

		/// <summary>
		/// Old arrow buttons are removed before new ones are made, so repeated calls never stack
		/// duplicates.
		/// </summary>
		private void updateButtons(){
			if (previous_icon != null) {
				bg_overlay_asset.RemoveAsset (previous_icon);
			}

			if (next_icon != null) {
				bg_overlay_asset.RemoveAsset (next_icon);
			}
			if (current_level > 1) {
				previous_icon = new ButtonItemAsset{ asset="editor/previous", 
					Position = new Vector2 (popup_width / 2 - 130, 210), 
					click_callback = previousLevel, 
					tooltip_text=TestApp.Classes.Languages.Strings.Current.Previous,
					index=1, 
					Align = Asset.RenderAlign.Center
				};
				bg_overlay_asset.AddAsset (previous_icon);
			}
			// Load mode stops at the last stored level, while save mode allows one step past it to
			// the new-level slot; with 3 stored levels, next shows up to level 3 when loading and
			// up to level 4 when saving.
			if ((current_level < total_levels && !save) || (current_level <= total_levels && save)) {
				next_icon = new ButtonItemAsset{ asset="editor/next", 
					Position = new Vector2 (popup_width / 2 + 130, 210), 
					click_callback = nextLevel,
					tooltip_text=TestApp.Classes.Languages.Strings.Current.next,
					index=1, 
					Align = Asset.RenderAlign.Center
				};
				bg_overlay_asset.AddAsset (next_icon);
			}

		}


		private void saveLevel(){
			// Saving on the new-level slot passes -1; for example with 3 stored levels, level 4
			// gives -1 and level 2 gives 2.
			NewLevelCallback (save && current_level>total_levels ? -1 : current_level);
		}

		/// <summary>
		/// Uses the same bound as updateButtons, so a click can never move past the last slot the
		/// arrows offer.
		/// </summary>
		private void nextLevel(){
			if ((current_level < total_levels && !save) || (current_level <= total_levels && save)) {
				current_level++;
				updateButtons ();
				// updateButtons runs before loadLevel so the arrows already match the new
				// current_level when the preview is redrawn.
				loadLevel (current_level);
			}
		}

		private void previousLevel(){
			if (current_level > 1) {
				current_level--;
				updateButtons ();
				loadLevel (current_level);
			}

		}

		private void loadLevel(int level){
			// Every preview asset carries the "level_asset" tag, so this clears the previous
			// preview before one is drawn.
			bg_overlay_asset.RemoveAssetsByTag ("level_asset");
			// Any number above the stored count is the new-level slot, which has no stored data to
			// read.
			if (level > total_levels) {
				bg_overlay_asset.AddAsset (new Asset{asset="ui/new_level", 
					tag="level_asset",
					Align=Asset.RenderAlign.Center,
					Position = new Vector2(popup_width/2, 80 + GameRoot.textures ["editor/editor_bg"].Height /2 - 39), 
			
				});
				return;
			}



			// Each level is stored under its own key, for example level 3 under "level3".
			XElement data = storage.ReadXML ("level" + level);

			// The world instance draws the preview into this dialog's group; monsters are included
			// unless hide_monsters is set.
			Config.WorldInstance.LoadLevel (data.Elements (), bg_overlay_asset, !hide_monsters);
		}


	
	}
}
