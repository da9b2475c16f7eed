/*
 * Shows a pack-selection menu and, for a chosen pack, a grid of level buttons whose lock state
 * comes from stored star values. init either builds the menu (single-player, network, store and
 * back buttons) or, when the inherited show_levels flag is set, goes straight to showLevels.
 * showLevels removes the menu's "group_pack" assets and any earlier "level_display" assets, then
 * rebuilds the grid. It also fills the stars and locks dictionaries that loadLevel reads when a
 * level button is clicked. update handles the back key, late removal of the VIP button and the
 * bobbing pack monster.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.Classes.Game;
using Core.Classes.Game.Overlays;
using Core.Classes.ZalviRelNetwork;
using Core.Classes.Platform;
using Core.Classes.Render;
using Core.Classes.Render.Assets;
using Core.Classes.Render.Assets.Transitions;
using Microsoft.Xna.Framework;
using TestApp.Classes.Languages;
using Asset = Core.Classes.Render.Assets.Asset;
using MathHelper = Microsoft.Xna.Framework.MathHelper;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using RenderAlign = Core.Classes.Render.Assets.Asset.RenderAlign;

namespace TestApp.Classes.Game.Overlays{
	public class NewPackScreen : LevelSelectMenuScreenBase {
		Asset back_to_main_menu_asset;
		LevelHelper level_helper;
		/// <summary>
		/// Sum of positive star values over the levels of the pack shown; reset and refilled on
		/// each showLevels call.
		/// </summary>
		int total_stars;
		/// <summary>
		/// Stored star value per level number of the current pack, -1 when the level has no saved
		/// result; rebuilt by showLevels.
		/// </summary>
		public Dictionary<int, int> stars;
		/// <summary>
		/// Per-level lock flag for the current pack, keyed by level number; it only holds levels
		/// that showLevels made buttons for, and loadLevel reads it.
		/// </summary>
		protected Dictionary<int, bool> locks;
		private Asset current_monster;
		/// <summary>
		/// Phase in radians for the monster's vertical bob, kept within 0 to 2π by update.
		/// </summary>
		private float monster_jump = 0.0f;
		/// <summary>
		/// True while the level grid is shown; update uses it to pick where the back key leads and
		/// whether to hide the top-left element.
		/// </summary>
		private bool showing_levels;
		private Asset VipButton;
		
		public override void init(){
			base.init();
			this.level_helper = new LevelHelper(this);
			back_order = 1;
			// Thirteen packs of 25 levels: ORIGINAL, BONUS, then BONUS1 to BONUS11. List position
			// plus one is the pack number used in storage keys and by the next/previous wrap, so
			// the order matters.
			packs = new List<Pack>();
			packs.Add(new Pack{name = "ORIGINAL", total_levels = 25});
			packs.Add(new Pack{name = "BONUS", total_levels = 25});
			for(int i = 1; i <= 11; i++){
				packs.Add(new Pack{name = "BONUS" + i, total_levels = 25});
			}
			// Bordered fonts are registered once in the shared GameRoot.fonts table; later inits
			// reuse the existing entries.
			if(!GameRoot.fonts.ContainsKey("Futura20Border")){
				GameRoot.fonts["Futura20Border"] = new Font{name = "Futura20Border", shadow_border = 0, border = 2};
				GameRoot.fonts["Futura20Border"].AppendFont(GameRoot.fonts["Futura20Border"].name);
			}
			if(!GameRoot.fonts.ContainsKey("Futura16Border")){
				GameRoot.fonts["Futura16Border"] = new Font{name = "Futura16Border", shadow_border = 0, border = 1};
				GameRoot.fonts["Futura16Border"].AppendFont(GameRoot.fonts["Futura16Border"].name);
			}
			
			// The flag is cleared before showLevels, so it takes effect for this init only.
			if(show_levels){
				show_levels = false;
				this.showLevels();
			}else{
				VipButton = new VIPButtonAsset(){ Position = new Vector2(GameRoot.width / 2 + 100, GameRoot.height - 180)};
					
				VipButton.tag = "group_pack";
				
				// Users who have the upgrade, or for whom NoVIPUpgrade is set, get no button;
				// update also removes it if either flag turns true later.
				if((PlatformFunctions.HasVIPUpgrade || PlatformFunctions.NoVIPUpgrade) && VipButton != null){
					VipButton = null;
				}else{
					
					AddAsset(VipButton);
				}
				
				string font = "Futura20Border";
				// These languages use MainGame.Font instead of the bordered font.
				switch(Strings.Language){
					case "KR":
					case "JA":
					case "AR":
					case "RU":
					case "ZH":
						font = MainGame.Font;
						break;
				}
				// Integer percentage, truncated by the cast: 30 of 120 points gives 0.25 * 100 =
				// 25.
				var game_percent = (int)(((float)this.level_helper.getCurrentGamePoints() / (float)this.level_helper.getTotalGamePoints()) * 100f);
				var medal_percent = (int)(((float)this.level_helper.getCurrentMedalPoints() / (float)this.level_helper.getTotalMedalPoints()) * 100f);
				var icon = this.level_helper.getMedalIcon(this.level_helper.getCurrentGamePoints(), this.level_helper.getTotalGamePoints());
				// Icon size at 65% scale; the icon's top is placed at 80 minus half this height,
				// which centres it on y = 80. A 100-pixel-tall texture becomes 65 and is placed at
				// 47.5.
				var icon_scale = new Vector2(GameRoot.textures[icon].Width, GameRoot.textures[icon].Height) * new Vector2(0.65f, 0.65f);
				var medal_icon = this.level_helper.getMedalIcon(this.level_helper.getCurrentMedalPoints(), this.level_helper.getTotalMedalPoints());
				var medal_icon_scale = new Vector2(GameRoot.textures[medal_icon].Width, GameRoot.textures[medal_icon].Height) * new Vector2(0.65f, 0.65f);
				
				
				
				AddAsset(new AssetGroupButton{
					Position = new Vector2(GameRoot.width / 2, 15),
					Align = RenderAlign.Top,
					start_transition = new SlideTransition{
						duration = 500,
						direction = SlideTransition.Direction.LEFT,
					},
					end_transition = new SlideTransition{
						duration = 500,
						pause = 400,
						direction = SlideTransition.Direction.LEFT,
					},
					click_callback = ()=>{
						// Pack 0 means none chosen yet, so the first pack opens; otherwise the
						// current pack number is kept.
						if(pack == 0){
							pack = 1;
						}
						showLevels();
					},
					tag = "group_pack",
				}.AddAssets(new Asset{
					asset = "pack_select_single",
				}, new FontAsset{
					asset = font,
					text = Strings.Current.original.ToUpper() + "+",
					Position = new Vector2(188, 33),
					Align = RenderAlign.Top,
				}, new FontAsset{
					asset = "Futura16Border",
					text = getCurrentMeats() + "/" + getTotalMeats(),
					Position = new Vector2(300, 116),
					Align = RenderAlign.Top,
				}, new Asset{
					asset = icon,
					Align = RenderAlign.Top,
					Position = new Vector2(70, 80 - icon_scale.Y / 2),
					Scale = new Vector2(0.65f, 0.65f),
				}, new FontAsset{
					Position = new Vector2(70, 106),
					asset = MainGame.Font,
					text = game_percent + "%",
					Align = RenderAlign.Top,
				}));
				
				showing_levels = false;
				
				AddAsset(new AssetGroupButton{
					Position = new Vector2(GameRoot.width / 2, 202),
					Align = RenderAlign.Top,
					start_transition = new SlideTransition{
						duration = 500,
						pause = 200,
						direction = SlideTransition.Direction.LEFT,
					},
					end_transition = new SlideTransition{
						duration = 500,
						pause = 200,
						direction = SlideTransition.Direction.LEFT,
					},
					click_callback = ()=>{
						this.level_helper.findUserLevel();
					},
					tag = "group_pack",
				}.AddAssets(new Asset{
					asset = "pack_select_multi",
				}, new FontAsset{
					asset = font,
					text = Strings.Current.network.ToUpper(),
					Position = new Vector2(188, 29),
					Align = RenderAlign.Top,
				}, new FontAsset{
					asset = "Futura16Border",
					text = MainGame.network.network.users_online.ToString(CultureInfo.InvariantCulture),
					Position = new Vector2(295, 109),
					Align = RenderAlign.Top,
				}, new Asset{
					asset = medal_icon,
					Align = RenderAlign.Top,
					Position = new Vector2(70, 80 - medal_icon_scale.Y / 2),
					Scale = new Vector2(0.65f, 0.65f),
				}, new FontAsset{
					Position = new Vector2(70, 106),
					asset = MainGame.Font,
					text = medal_percent + "%",
					Align = RenderAlign.Top,
				}));
				

AddAsset(new AssetGroupButton{
	Position = new Vector2(GameRoot.width / 2, 400),
	Align = RenderAlign.Top,
	start_transition = new SlideTransition{
		duration = 500,
		pause = 400,
		direction = SlideTransition.Direction.LEFT,
	},
	end_transition = new SlideTransition{
		duration = 500,
		direction = SlideTransition.Direction.LEFT,
	},
	click_callback = ()=>{
		var data = new {
			tag = "",
			android_url = "market://details?id=com.example.monster_stack3",
			apple_url = "http://www.studio.example/monster_stack3",
		};
	
		// Any exception from OpenWebsite is swallowed, so a failed launch leaves the menu usable.
		try{
			PlatformFunctions.OpenWebsite(data.android_url);
		}catch(Exception){}
	},
	tag = "group_pack",
}.AddAssets(new Asset{
	asset = "pack_select_edit",
}));

				// The initializer runs before the assignment, so back_to_main_menu_asset still
				// holds its earlier value here. On a fresh screen it is null, and the button
				// slides in from the right.
				AddAsset(back_to_main_menu_asset = new AssetGroupButton{
					Align = RenderAlign.Top,
					start_transition = (back_to_main_menu_asset == null) ? new SlideTransition{
						duration = 500,
						direction = SlideTransition.Direction.RIGHT,
					}:null,
					Position = new Vector2(GameRoot.width / 2 - 150,  GameRoot.height - 200),
					tag = "level_display",
					click_callback = ()=>{
						// The exit slide is set only on click, just before setOverlay, so the
						// button leaves to the right when the overlay changes.
						back_to_main_menu_asset.end_transition = new SlideTransition{
							duration = 500,
							direction = SlideTransition.Direction.RIGHT,
						};
						setOverlay(Config.MainMenuType, true);
					},
					tooltip_text = Strings.Current.back,
				}.AddAssets(new Asset{
					asset = "ui/button_small",
				}, new Asset{
					asset = "ui/button_back_small",
					Position = new Vector2(19, 27),
				}));

				int container_width = 322;

				new AssetGroupButton{
					// x is 322 / 2 + 20 + 70 = 251, using integer division.
					Position = new Vector2(container_width / 2 + 20 + 70, 280),
					Align = RenderAlign.Top,
					click_callback = ()=>{
					},
					index = 1,
				}.AddAssets(new Asset[]{
					new FontAsset{
						Position = new Vector2(0, 0),
						asset = MainGame.Font,
						text = medal_percent + "%",
						Align = RenderAlign.Top,
					},
					new Asset{
						asset = medal_icon,
						Align = RenderAlign.Top,
						Position = new Vector2(0, 70 - medal_icon_scale.Y / 2),
					},
					new FontAsset{
						Position = new Vector2(0, 115),
						asset = MainGame.Font,
						text = Strings.Current.Medals,
						Align = RenderAlign.Top,
					},
				});
			}
		}
		
		/// <summary>
		/// Counts every level in every pack: 13 * 25 = 325 with the list built in init.
		/// </summary>
		private int getTotalMeats(){
			var number_of_meats = 0;
			foreach(var pack in packs){
				number_of_meats += pack.total_levels;
			}
			return number_of_meats;
		}
		
		private int getCurrentMeats(){
			var number_of_meats = 0;
			foreach(var pack in packs){
				for(int i = 1; i <= pack.total_levels; i++){
					// Key is stars<level>.<pack number>, where the pack number is list index plus
					// one. A missing entry defaults to -1, and any value of 0 or above counts as
					// completed.
					var cur_stars = int.Parse(MainGame.storage.get("stars" + i + "." + (packs.IndexOf(pack) + 1), "-1"), CultureInfo.InvariantCulture);
					if(cur_stars >= 0) number_of_meats++;
				}
			}
			return number_of_meats;
		}
		
		/// <summary>
		/// Rebuilds the screen as the level grid for the current pack. The next/previous arrows
		/// call it again, and each call clears the previous grid first.
		/// </summary>
		private void showLevels(){
			showing_levels = true;
			string font = "Futura20Border";
			if(pack == 0){
				pack = 1;
			}
			switch(pack){
				case 1:
					pack_name = Strings.Current.original.ToUpper();
					break;
				case 2:
					pack_name = Strings.Current.plus.ToUpper();
					break;
			}
			// Packs above 2 are named with the plus string followed by pack - 1, so pack 5 shows
			// the plus string and 4; pack 13 is then renamed.
			if(pack > 2){
				pack_name = Strings.Current.plus.ToUpper() + " " + (pack-1);
			}
			if(pack == 13){
				pack_name = "HALLOWEEN";
			}

			switch(Strings.Language){
				case "KR":
				case "JA":
				case "AR":
				case "RU":
				case "ZH":
					font = MainGame.Font;
					break;
			}
			
			// The menu buttons fade out over 300 ms and any earlier grid is removed, so repeated
			// calls from the arrows don't stack buttons.
			this.RemoveAssetsByTag("group_pack", new FadeTransition(){duration = 300});
			this.RemoveAssetsByTag("level_display");
			switch(pack){
				case 1:
				 total_levels = 25;
				 break;
			}
			
			// New dictionaries on each call, so locks and stars never keep entries from the
			// previously shown pack.
			this.locks = new Dictionary<int, bool>();
			this.stars = new Dictionary<int, int>();
			
			AddAsset(back_to_main_menu_asset = new AssetGroupButton{
				Align = RenderAlign.Top,
				Position = new Vector2(GameRoot.width / 2 - 150,  GameRoot.height - 200),
				tag = "level_display",
				click_callback = ()=>{
					// Back from the grid reopens NewPackScreen rather than the main menu.
					setOverlay(typeof(NewPackScreen), true);
				},
				tooltip_text = Strings.Current.back,
			}.AddAssets(new Asset{
				asset = "ui/button_small",
			}, new Asset{
				asset = "ui/button_back_small",
				Position = new Vector2(19, 27),
			}));
			
			var level = 0;
			this.total_stars = 0;
			// An allowance of unplayed levels that stay unlocked: each unplayed level uses one,
			// and a level locks once the count drops below 0.
			var total_current_level = 3;
			var global_stars = 0;
			// Five columns by seven rows give 35 slots; only slots up to total_levels get buttons,
			// so 25 levels fill five rows.
			for(var y = 0; y < 7; y++){
				for(var x = 0; x < 5; x++){
					level++;
					if(level <= total_levels) {
						this.stars[level] = int.Parse(MainGame.storage.get("stars" + level + "." + pack, "-1"), CultureInfo.InvariantCulture);
						// In pack 1 an unplayed level 1 takes two more, leaving only level 1 open:
						// 3 - 2 = 1, then - 1 = 0 (unlocked), and level 2 reaches -1 (locked). In
						// other packs with nothing played, levels 1 to 3 end at 2, 1 and 0, and
						// level 4 at -1.
						if(stars[level] < 0 && level == 1 && pack == 1) total_current_level -= 2;
						this.total_stars += stars[level] > 0 ? stars[level] : 0;
						// Net effect: a played level leaves the count unchanged and an unplayed
						// one lowers it by one. With level 1 of pack 1 played, the count stays 3,
						// so levels 2 to 4 open and level 5 locks.
						total_current_level += stars[level] < 0 ? 0 : 1;
						total_current_level --;
						
						// Copy of the counter for the closure: level is declared outside the loops
						// and keeps changing, so capturing it directly would give every button the
						// final value.
						var new_level = level;
						// Columns sit at -160, -80, 0, 80 and 160 from the centre, with rows 80
						// pixels apart from y = 180. The fade pause grows by 30 ms per level, so
						// level 10 starts at 400 ms.
						var level_button = new AssetGroupButton{ Position = new Vector2(GameRoot.width/2 - 160 + x * 80, 180 + y * 80),
							start_transition = new FadeTransition{
								duration = 200,
								pause = 100 + level * 30,
							},
							end_transition = new FadeTransition{
								duration = 200,
							},
							tag = "level_display",
							Align = RenderAlign.Top,
							click_callback = ()=>{
								bool result = false;
								try{
									result = loadLevel(new_level);
								}catch(Exception){
									result = loadLevel(new_level);
								}
								
								// After a successful load the background becomes new_level / 4
								// with integer division, so levels 8 to 11 use background 2; the
								// choice is saved under "background".
								if(result){
									var background_overlay = (BackgroundScreen)MainGame.overlays.FirstOrDefault(overlay => overlay.GetType() == typeof(BackgroundScreen));
									
									if(background_overlay != null){
										var background = new_level / 4;
										background_overlay.generateNewBackground(background);
										MainGame.storage.set("background", background.ToString(CultureInfo.InvariantCulture));
									}
								}
							}
						};
						
						// A stored 0 shows the done icon, and 1 shows the star icon and is counted
						// in global_stars; -1 or any other value keeps the plain icon.
						var level_asset = "level_pick";
						if(stars[level] == 0){
							level_asset += "_done";
						}else if(stars[level] == 1){
							level_asset += "_star";
							global_stars++;
						}
						
						// A locked level shows only the lock icon; the number label is added in
						// both cases.
						if(total_current_level < 0){
							level_button.AddAsset(new Asset{ asset = "lock" });
							locks[level] = true;
						}else{
							locks[level] = false;
							level_button.AddAssets(new Asset{ asset = level_asset });
						}
						
						level_button.AddAsset(new FontAsset{ asset = "futura09", Position = new Vector2(32,19), Align = RenderAlign.Top, text = level.ToString(CultureInfo.InvariantCulture) });
						AddAsset(level_button);
					}
				}
			}

			// Monster art: pack 1 uses PACK1, packs 2 to 12 use PACK2 and pack 13 uses PACK3.
			string pack_monster_number = pack <= 2 ? pack.ToString() : "2"; 

			if (pack == 13) {
				pack_monster_number = "3";
			}
			
			// Shows how many levels are stored with exactly one star, out of total_levels.
			AddAsset(new AssetGroup{
				Position = new Vector2(GameRoot.width/2 + 60,  GameRoot.height - 190),
				tag = "level_display",
				start_transition = new SlideTransition{
					duration = 500,
					direction = SlideTransition.Direction.LEFT,
				},
				end_transition = new SlideTransition{
					duration = 500,
					direction = SlideTransition.Direction.LEFT,
				},
			}.AddAssets(new Asset{
				asset = "meat_chicken",
				Scale = new Vector2(.75f, .75f),
			}, new FontAsset{
				Position = new Vector2(60, 12),
				asset = "futura09",
				Align = RenderAlign.Left,
				text = global_stars + "/" + total_levels,
			}));
			
			// current_monster is kept from inside this group so update can bob it relative to the
			// group.
			AddAsset(new AssetGroup{
				Position = new Vector2(GameRoot.width / 2,  15),
				tag = "level_display",
				Align = RenderAlign.Top,
				start_transition = new FadeTransition{
					duration = 500,
				},
				end_transition = new FadeTransition{
					duration = 500,
				},
			}.AddAssets(new Asset{
				asset = "pack_back",
				Align = RenderAlign.Top,
			}, this.current_monster = new Asset{
				asset = "PACK" + pack_monster_number,
				Align = RenderAlign.Top,
			}, new Asset{
				asset = "pack_front",
				Position = new Vector2(-3, 35),
				Align =  RenderAlign.Top,
			}, new FontAsset{
                asset = font,
				text = pack_name,
				Align = RenderAlign.Top,
				Position = new Vector2(-2, 120),
			}));
			
			AddAsset(new ButtonItemAsset{
				Position = new Vector2(GameRoot.width / 2 + 125,  60),
				tag = "level_display",
				asset = "editor/next",
				Align = RenderAlign.Top,
				start_transition = new FadeTransition{
					duration = 500,
				},
				end_transition = new FadeTransition{
					duration = 500,
				},
				click_callback = ()=>{
					// Wraps past the last pack back to 1; with 13 packs, next from 13 gives 1.
					pack++;
					if(pack > packs.Count){
						pack = 1;
					}
					showLevels();
				},
			});
			
			AddAsset(new ButtonItemAsset{
				Position = new Vector2(GameRoot.width / 2 - 125,  60),
				tag = "level_display",
				asset = "editor/previous",
				Align = RenderAlign.Top,
				start_transition = new FadeTransition{
					duration = 500,
				},
				end_transition = new FadeTransition{
					duration = 500,
				},
				click_callback = ()=>{
					// Wraps below 1 to the last pack, so previous from 1 gives 13.
					pack--;
					if(pack <= 0){
						pack = packs.Count;
					}
					showLevels();
				}
				
			});
		}
		
		/// <summary>
		/// Returns false and shows a locked popup for a locked level. Otherwise it sets
		/// WorldScreenBase state, switches overlays and returns true so the caller changes the
		/// background. A level number with no entry in locks throws.
		/// </summary>
		private bool loadLevel(int new_level){
			if(locks[new_level]){
				var locked_popup = new SharePopup();
				// Centred horizontally, with its top one full texture height above the screen's
				// middle, so the popup sits above centre.
				locked_popup.asset = new AssetGroup{
					Position = new Vector2(GameRoot.width / 2 - GameRoot.textures["about_bg"].Width / 2, GameRoot.height / 2 - GameRoot.textures["about_bg"].Height),
				}.AddAssets(new Asset{
					asset = "about_bg",
				}, new Asset{
					asset = "locked",
					Position = new Vector2(106, 4),
				});
				MainGame.activateOverlay(locked_popup);
				return false;
			}else{
				// Level choice and play mode are passed through static fields on WorldScreenBase,
				// set before the overlay switch.
				WorldScreenBase.current_level = new_level;
				WorldScreenBase.editor = false;
				WorldScreenBase.edit_state = false;
				// Level 1 of the first pack opens ComicOverlay instead of MainGameScreen.
				if(WorldScreenBase.current_level == 1 && pack == 1) {
					this.setOverlay(typeof(ComicOverlay), true);
					return true;
				}else{
					this.setOverlay(typeof(MainGameScreen), true);
					return true;
				}
			}
		}
		
		public override void update(){
			base.update();
			// Hides the top-left element on the pack menu and shows it on the grid.
			this.should_hide_top_left = !this.showing_levels;
			// While closing, the back key, VIP removal and the monster animation are all skipped.
			if (closing) return;
			
			// Removes the VIP button if either flag turns true while the menu is shown; clearing
			// the field means the removal happens only once.
			if (PlatformFunctions.HasVIPUpgrade || PlatformFunctions.NoVIPUpgrade) {
				if (VipButton != null) {
					RemoveAsset (VipButton);
					VipButton = null;
				}
				}
			
			// The back flag is consumed here: from the grid it returns to the pack menu, from the
			// menu to MainMenuScreen.
			if(back){
				back = false;
				if(showing_levels) {
					setOverlay(typeof(NewPackScreen), true);
				}else{
					setOverlay(typeof(MainMenuScreen), true);
				}
			}
			
			if(current_monster != null){
				// Phase grows by 0.1 per update and wraps at 2π, about 63 updates per cycle; Y =
				// sin(phase) * 5 swings between -5 and 5 while X is kept.
				monster_jump += 0.1f;
				if(monster_jump >= MathHelper.TwoPi){
					monster_jump = 0f;
				}
				current_monster.Position = new Vector2(current_monster.Position.X, (float)(Math.Sin(monster_jump) * 5));
			}
		}
	}
}
