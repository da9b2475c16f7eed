/*
 * Runs an in-game network panel on top of the game. It has a sliding top-left button, a top
 * notification strip for welcome and achievement messages, and a modal popup with home,
 * achievement list, single achievement, scores and games pages. update drives it each frame: it
 * refreshes the online user count every 300 seconds, shows a one-time welcome message once the
 * user and online status are known, and animates the button, strip and popup counters through
 * handleTimers. unlockAchievement records an unlock in Network.storage and queues it, and queued
 * items show one at a time, the next starting only after the current strip has slid off. showPopup
 * pauses the game and builds the panel group that showPage fills, rebuilding each page from
 * scratch, with screen_assets tracking what clearCurrentScreen must remove.
 */
using System;
using System.Collections.Generic;
using Core.Classes.Game.Overlays;
using Core.Classes.Game;
using Microsoft.Xna.Framework;
using Core.Classes.Render.Assets;
using System.Linq;
using System.Xml.Linq;
using Core.Classes.Render;
using Core.Classes.Platform;
using Core.Classes.Render.Assets.Transitions;
using System.Globalization;
using TestApp.Classes.Languages;

namespace Core.Classes.ZalviRelNetwork.Overlays {
	public class ZalviRelOverlay : Core.Classes.Game.Overlays.Overlay {

		/// <summary>
		/// Vertical position of the top-left network button, where -76 is fully hidden and 0 fully
		/// shown; it moves 2 pixels per update, so a full slide takes 38 updates.
		/// </summary>
		private int top_left_timer = -76;
		/// <summary>
		/// Unlocked achievements waiting for the notification strip; items are taken from the
		/// front, so they show in unlock order.
		/// </summary>
		private List<NetworkAchievement> achievement_queue;
		/// <summary>
		/// Achievement that the single-achievement page and a notification tap refer to; it is set
		/// by ShowNextAchievement and by the rows of the achievement list.
		/// </summary>
		private NetworkAchievement current_achievement;
		/// <summary>
		/// Seconds a notification stays down before sliding away; achievement notifications stay
		/// for twice this.
		/// </summary>
		public int timeout = 3;
		public Network network;
		public string game_name;
		public string long_game_name;
		/// <summary>
		/// Same dictionary instance as GameBase.achievements, so unlocks made through
		/// unlockAchievement show up on the list page without copying.
		/// </summary>
		private Dictionary<string, NetworkAchievement> achievements;
		/// <summary>
		/// Rows of the current list page that scroll and get the clip band; every showPage starts
		/// it empty.
		/// </summary>
		private List<Asset> clip_assets;
		/// <summary>
		/// Layout width used to centre page items; popup_width / 2 + 20 is the centre column, 181
		/// for 322.
		/// </summary>
		private int popup_width = 322;
		private CurrentScreen current_screen;
		private string message;
		private string message_texture;
		private bool welcome_shown;
		string message_group;
		/// <summary>
		/// Game time at which the current notification was shown; it is non-null while a
		/// notification is active and set to null once it has slid off.
		/// </summary>
		private TimeSpan? message_timer;
		private bool message_shown;
		private TimeSpan last_timestamp;
		private AssetGroup message_asset;
		private bool should_hide_top_left;
		/// <summary>
		/// Slide offset of the notification strip, rising from 0 to 64 while shown and falling to
		/// -76 before the strip is removed.
		/// </summary>
		private int top_timer_position;
		/// <summary>
		/// Fade counter for the popup, stepped by 15 between 0 and 255 and reset to 0 on each page
		/// change.
		/// </summary>
		private int popup_timer;
		public bool showing_popup;
		/// <summary>
		/// True when the popup was opened as a shortcut (notification tap or ShowScores); a system
		/// back then closes the whole popup instead of going up one page.
		/// </summary>
		private bool quick_screen_view;
		private Asset top_left_timer_asset;
		/// <summary>
		/// Pause state from before the popup opened, restored by closeWindow.
		/// </summary>
		private bool was_paused;
		/// <summary>
		/// True when no ad was showing before showPopup called showAd, so closeWindow hides only an
		/// ad the popup itself brought up.
		/// </summary>
		private bool should_hide_ad;
		private AssetGroup bg_overlay_asset;
		/// <summary>
		/// Everything the current page added to the panel; clearCurrentScreen removes exactly
		/// these.
		/// </summary>
		private List<Asset> screen_assets;
		/// <summary>
		/// Last pointer position while dragging a list; null when no drag is in progress.
		/// </summary>
		private Vector2? down_scroll;
		/// <summary>
		/// List scroll offset in pixels; DoScroll keeps it at 0 or more and no larger than the
		/// offset that puts the last row at the top of the list area.
		/// </summary>
		private int scroll;
		private LevelHelper level_helper;
		AssetGroupButton game_medal;
		AssetGroupButton medals_medal;
		/// <summary>
		/// Chart currently shown on the scores page; SetChart rebuilds the pointer only when this
		/// changes.
		/// </summary>
		private ChartType chart_type;
		private Asset chart_pointer;
		private void handleGuides() {
		}
		public enum ChartType {
			None,
			Achievements,
			Medals
		}
		/// <summary>
		/// Only stores the names and empty collections; the network and the level helper are
		/// created later in init.
		/// </summary>
		public ZalviRelOverlay(string game_name, string long_game_name) {
			static_overlay = true;
			this.game_name = game_name;
			this.long_game_name = long_game_name;
			this.achievements = GameBase.achievements;
			this.achievement_queue = new List<NetworkAchievement>();
			this.screen_assets = new List<Asset>();
		}
		public override void init() {
			base.init();
			level_helper = new LevelHelper(this);
			index = 99;
			back_order = 3;
			// network must exist before update runs, since update reads network.user and
			// network.online each frame.
			network = new Network();
			network.init(game_name);
		}
		/// <summary>
		/// Advances every slide and fade by one fixed step per update towards a target chosen from
		/// the current state, so a state change mid-animation simply reverses the direction.
		/// </summary>
		private void handleTimers() {
			// When no overlay asks for the top-left button to hide, it hides only behind the
			// popup; otherwise it stays visible only while the game is paused and no popup is
			// open.
			if (MainGame.overlays.FirstOrDefault((Overlay overlay)=> { return overlay.should_hide_top_left; })==null) {
				this.should_hide_top_left = showing_popup;
			}else{
				this.should_hide_top_left = !MainGame.pause || showing_popup;
			}
			if (message_timer!=null) {
				int timeout = this.timeout;
				// With the default timeout of 3, achievement notifications stay for 6 seconds and
				// other messages for 3.
				if (message_group == "Achievement Unlocked") {
					timeout = timeout * 2;
				}
				// Other messages are dismissed as soon as the popup opens, while achievement
				// notifications keep their full time.
				if ((MainGame.TotalGameTime - message_timer.Value).TotalSeconds >= timeout || (showing_popup && message_group!="Achievement Unlocked")) {
					this.top_timer_position -= 2;
					// The strip is removed and the next queued achievement shown only once it is
					// fully off screen, so notifications never overlap.
					if (this.top_timer_position <= -76) {
						this.message_timer = null;
						RemoveAsset(message_asset);
						message_asset = null;
						ShowNextAchievement();
					}
				} else if (this.top_timer_position < 64) {
					this.top_timer_position += 2;
				}
				// The top-left button slides away whenever a notification is active, so the two
				// are not shown together.
				this.should_hide_top_left = true;
			}
			if (should_hide_top_left && top_left_timer > -76) {
				this.top_left_timer -= 2;
			} else if (!should_hide_top_left && top_left_timer < 0) {
				this.top_left_timer += 2;
			}
			if (top_left_timer > -76) {
				// The Contains check re-creates the button after closeWindow has removed every
				// asset of the overlay, even though the field still holds the old one.
				if (this.top_left_timer_asset == null || !this.assets.Contains(top_left_timer_asset)) {
					this.AddAsset(this.top_left_timer_asset = new ButtonItemAsset() {
						asset = "network/top_left_network", click_callback = () => {
							this.quick_screen_view = false;
							showPopup();
						}
					});
				}
				this.top_left_timer_asset.Position = new Vector2(0, top_left_timer);
			} else {
				// Once fully hidden at -76 the button is dropped, so it takes no clicks while off
				// screen.
				this.RemoveAsset(this.top_left_timer_asset);
				this.top_left_timer_asset = null;
			}
			if (this.showing_popup) {
				// Steps of 15 reach 255 exactly after 17 updates.
				if (this.popup_timer < 255) {
					this.popup_timer += 15;
				}
			} else {
				if (this.popup_timer > 0) {
					this.popup_timer -= 15;
				}
			}
		}
		public override void update() {
			base.update();
			// A closing overlay skips all of its own logic after the base update.
			if (this.closing) {
				return;
			}
			// goBack(true) marks this as a system back, which lets it close a shortcut popup in
			// one press.
			if (back) {
				back = false;
				goBack(true);
			}
			// The first update seeds the timestamp, so the first online count refresh comes 300
			// seconds after start rather than at once.
			if (last_timestamp == TimeSpan.Zero) {
				last_timestamp = MainGame.TotalGameTime;
			}
			if ((MainGame.TotalGameTime - last_timestamp).TotalSeconds >= 300) {
				last_timestamp = MainGame.TotalGameTime;
				network.updateUsersOnline();
			}
			// Nothing network-related is animated or shown until a user exists and the online
			// status is known; welcome_shown makes the greeting appear only once per overlay.
			if (this.network.user != null && network.online.HasValue) {
				if (!welcome_shown) {
					welcome_shown = true;
					// show message about online users
					if (network.online.Value) {
						showMessage(network.users_online + " " + Strings.Current.players_online.ToLower(), "network/notification_plus");
					} else {
						showMessage("Offline Mode Engaged", "network/notification_plus");
					}
				}
				handleTimers();
				handleGuides();
				// The strip is re-positioned every frame because handleTimers changes
				// top_timer_position.
				if (message_asset != null) {
					updateTopPosition();
				}
			}
			// Runs even without a user, but it only acts while a list page is open.
			handleScrollable();
		}
		/// <summary>
		/// Unlocks an achievement once: the storage key written here is also the guard, so repeated
		/// calls for the same id do nothing, as do ids missing from GameBase.achievements.
		/// </summary>
		public void unlockAchievement(string achievement_id) {
			if (!Network.storage.ContainsKey("achievement_" + achievement_id) && GameBase.achievements.ContainsKey(achievement_id)) {
				NetworkAchievement achievement = GameBase.achievements[achievement_id];
				achievement.earned = DateTime.Now;
				// total counts the players who earned it, and this player's rank num becomes the
				// new total; for example, a total of 4 makes this player the 5th.
				achievement.total++;
				achievement.num = achievement.total;
				network.user.points += achievement.points;
				// The earned date is stored in invariant MM/dd/yyyy form, and the achievement
				// pages show it as stored.
				Network.storage.set("achievement_" + achievement_id, achievement.earned.Value.ToString("MM/dd/yyyy",CultureInfo.InvariantCulture));
				Network.storage.set("achievement_num_" + achievement_id, achievement.num.ToString(CultureInfo.InvariantCulture));
				network.unlock(achievement_id);
				achievement_queue.Add(achievement);
				// If a notification is already active, the unlock waits in the queue and
				// handleTimers shows it after the current one slides off.
				if (message_asset == null) {
					ShowNextAchievement();
				}
			}
		}
		/// <summary>
		/// Takes the front of the queue into current_achievement so that tapping its notification
		/// opens that achievement's page; an empty queue shows nothing.
		/// </summary>
		private void ShowNextAchievement() {
			if (achievement_queue.Count>0) {
				current_achievement = achievement_queue[0];
				showMessage(achievement_queue[0].name + " +" + achievement_queue[0].points + "HP", "achievements/" + achievement_queue[0].id, "Achievement Unlocked");
				achievement_queue.RemoveAt(0);
			}
		}
		private void showMessage(string message, string message_texture) {
			showMessage(message, message_texture, null);
		}
		/// <summary>
		/// Builds a fresh notification group and restarts the timer; message_group marks
		/// achievement notifications so handleTimers gives them longer and keeps them through the
		/// popup.
		/// </summary>
		private void showMessage(string message, string message_texture, string message_group) {
			this.message_timer = MainGame.TotalGameTime;
			if (!this.message_shown) {
				this.message_shown = true;
			}
			this.message = message;
			this.message_texture = message_texture;
			this.message_group = message_group;
			message_asset = new AssetGroup();
			message_asset.AddAsset(new ButtonItemAsset() { 
			asset = "network/top_notification", 
			click_callback = ()=>{
					if (current_achievement != null) {
						this.showPopup();
						showPage(CurrentScreen.SingleAchievement);
					} else {
						this.showPopup();
					}
					this.quick_screen_view = true;
				}
			});
			message_asset.AddAsset(new FontAsset() { 
				Position = new Vector2(210,17), 
				asset = MainGame.Font, 
				tag = "level_display",
				Align = Asset.RenderAlign.Center,
				text = message 
			});
			// Scales the icon into a 51 by 51 box whatever the texture size; for example, a 102 by
			// 102 texture gets a scale of 0.5.
			Vector2 scale = new Vector2(51f / GameRoot.textures[message_texture].Width, 51f / GameRoot.textures[message_texture].Height);
			message_asset.AddAsset(new Asset() {
				asset = message_texture,
				Position = new Vector2(10, 5),
				Scale = scale
			});
			// The group is positioned before it is added, so its first drawn frame is already in
			// the right place.
			updateTopPosition();
			AddAsset(message_asset);
		}
		private void updateTopPosition() {
			// Centres the strip horizontally; vertically its bottom edge sits at
			// top_timer_position, so 0 is just above the screen and 64 shows its lower 64 pixels.
			this.message_asset.Position = new Vector2(GameRoot.width/2 - GameRoot.textures["network/top_notification"].Width / 2, -GameRoot.textures["network/top_notification"].Height + this.top_timer_position);
		}
		/// <summary>
		/// Turns pointer drags into scroll changes on list pages and clips rows to a 360 pixel band
		/// starting at height / 2 - 250, the same baseline DoScroll uses.
		/// </summary>
		private void handleScrollable() {
			if (current_screen == CurrentScreen.Achievements || current_screen == CurrentScreen.Games) {
				Helper.OnMouseDown((bool in_range) => {
					if (!down_scroll.HasValue) {
						down_scroll = new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y);
					} else {
						// Difference from the previous frame's position: dragging upward gives a
						// positive Y, which raises scroll and moves the rows up.
						Vector2 dif = down_scroll.Value - new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y);
						down_scroll = new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y);
						scroll += (int)(dif.Y);
						DoScroll();
					}
				});
				Helper.OnMouseUp((bool in_range) => {
					down_scroll = null;
				});
				// Applied every update so that rows created by a newly built page are clipped as
				// well.
				CutRect(this.clip_assets, new Rectangle(0, GameRoot.height / 2 - 250, GameRoot.width, 360));
			}
		}
		/// <summary>
		/// Lays out list rows from scratch: it shifts them so the topmost row sits at 0, places
		/// them at baseline - scroll, then clamps so the last row never rises above the baseline.
		/// </summary>
		private void DoScroll() {
			if (current_screen == CurrentScreen.Achievements || current_screen == CurrentScreen.Games) {
				int baseline = GameRoot.height / 2 - 250;
				scroll = Math.Max(scroll, 0);
				float? min = null;
				foreach (Asset asset in clip_assets) {
					// Finds the smallest Y among the rows; with no rows min stays null and the
					// following loops do nothing.
					if (min.HasValue && asset.Position.Y >= min.Value) continue;
					min = asset.Position.Y;
				}
				foreach (Asset asset in this.clip_assets) {
					asset.Position = new Vector2(asset.Position.X, asset.Position.Y - min.Value);
				}
				int max = 0;
				foreach (Asset asset in clip_assets) {
					asset.Position = new Vector2(asset.Position.X, asset.Position.Y-scroll+baseline);
					if (asset.Position.Y > max) {
						max = (int)asset.Position.Y;
					}
				}
				// Example: rows at 0, 70 and 140 with scroll 200 land at baseline - 200, - 130 and
				// - 60; t is 60, so they move down until the last row sits at the baseline, and
				// scroll becomes 140, the largest value for three rows.
				int t = Math.Max(0, baseline - max);
				foreach (Asset asset in clip_assets) {
					asset.Position += new Vector2(0, t);
				}
				// Keeps scroll equal to the offset actually shown, so the next drag starts from
				// the clamped value.
				scroll -= t;
			}
		}

		/// <summary>
		/// Sets the clip rectangle on each asset, recursing into groups, and for plain assets also
		/// on the render objects they return.
		/// </summary>
		private void CutRect(List<Asset> assets, Rectangle rectangle) {
			foreach (Asset asset in assets) {
				asset.ClipRect = rectangle;
				if (asset is AssetGroup) {
					this.CutRect(((AssetGroup)asset).assets, rectangle);
				} else {
					List<GameRenderObject> gro = asset.GetObjects();
					if (gro!=null) {
						foreach (GameRenderObject gr in gro) {
							gr.ClipRect = rectangle;
						}
					}
				}
			}
		}

		/// <summary>
		/// Opens the popup only when it is not already open, so callers can call it and then pick a
		/// page.
		/// </summary>
		private void showPopup() {
			if (!showing_popup) {
				// Full-screen dark layer made by scaling this texture to the screen size.
				AddAsset(new Asset() {
					asset = "outline",
					Color = new Color(0,0,0,210),
					start_transition = new FadeTransition() { duration = 500 },
					end_transition = new FadeTransition() { duration = 500 },
					Scale = new Vector2(GameRoot.width, GameRoot.height)
				});
				showing_popup = true;
				// The pause state and ad visibility are recorded before being changed, so
				// closeWindow can put both back.
				this.was_paused = MainGame.pause;
				MainGame.pause = true;
				this.should_hide_ad = !MainGame.showing_ad;
				MainGame.showAd();
				showing_popup = true;
				// Drops any drag anchor left over from before, so the first touch on a list does
				// not jump.
				down_scroll = null;
				
				// Panel group that every page adds to; its 290 by 450 background and its close and
				// back buttons stay across page changes.
				bg_overlay_asset = new AssetGroup() {
					start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Bottom },
					end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Bottom },
					Position = new Vector2(GameRoot.width/2, GameRoot.height/2-332),
					Align = Asset.RenderAlign.Center
				};
				bg_overlay_asset.AddAssets(new Asset[] {
					new NineSliceAsset() {
						asset = "network/network_main_bg",
						control_rect = new Rectangle(16,15,64,64),
						CenterColor = new Color(0,0,0,235),
						size = new Point(290, 450)
					},
					new ButtonItemAsset() { 
						asset = "network/close", 
						Position = new Vector2(280,-20),
						click_callback = ()=>{
							closeWindow();
						},
						index = 1
					},
					new ButtonItemAsset() { 
						asset = "network/back", 
						Position = new Vector2(-20,-20),
						click_callback = ()=>{
							goBack(false);
						},
						index = 1
					}
				});
				AddAsset(bg_overlay_asset);
				showPage(CurrentScreen.Home);
			}
		}
		/// <summary>
		/// Removes the current page's assets from both the panel and the overlay; the background
		/// and buttons added in showPopup are not in screen_assets, so they stay.
		/// </summary>
		private void clearCurrentScreen() {
			foreach (Asset asset in this.screen_assets) {
				asset.grouped = false;
				this.bg_overlay_asset.RemoveAsset(asset);
				RemoveAsset(asset);
			}
		}
		/// <summary>
		/// Rebuilds the popup body for one page: it clears the old page and starts new screen and
		/// clip lists, then adds the page items and the shared footer. One update pass and DoScroll
		/// then set up clipping and row positions.
		/// </summary>
		private void showPage(CurrentScreen currentScreen) {
			clearCurrentScreen();
			this.current_screen = currentScreen;
			this.screen_assets = new List<Asset>();
			// Vertical offset of the next row on list pages, advanced by 70 per row.
			int yp = 0;
			this.popup_timer = 0;
			this.clip_assets = new List<Asset>();
			switch (currentScreen) {
				case CurrentScreen.Home:
					// Only the home page resets scroll, so returning from an achievement's page to
					// the list keeps the scroll position.
					this.scroll = 0;
					// The home layout has two columns at x 106 and 256 (popup_width / 2 ∓ 75 +
					// 20), with rows at y 100 and 250.
					this.screen_assets.Add(new AssetGroupButton() {
						Position = new Vector2(popup_width / 2 - 75 + 20, 100),
						Align = Asset.RenderAlign.Center,
						click_callback = () => {
							showPage(CurrentScreen.Achievements);
						}, 
						index = 1
					}.AddAssets(
						new Asset() {
							asset = "network/network_achievements",
							Align = Asset.RenderAlign.Center
						},
						new FontAsset() {
							Position = new Vector2(0, 78 + 26 + 5),
							asset = MainGame.Font,
							Align = Asset.RenderAlign.Center,
							text = Strings.Current.achievements
						}
					));
					this.screen_assets.Add(new AssetGroupButton() {
						Position = new Vector2(popup_width / 2 - 75 + 20, 250),
						Align = Asset.RenderAlign.Center,
						click_callback = () => {
							showPage(CurrentScreen.Games);
						},
						index = 1
					}.AddAssets(
						new Asset() {
							asset = "network/network_games",
							Align = Asset.RenderAlign.Center
						},
						new FontAsset() {
							Position = new Vector2(0, 78 + 26 + 5),
							asset = MainGame.Font,
							Align = Asset.RenderAlign.Center,
							text = Strings.Current.games
						}
					));
					this.screen_assets.Add(new AssetGroupButton() {
						Position = new Vector2(popup_width / 2 + 75 + 20, 100),
						Align = Asset.RenderAlign.Center,
						click_callback = () => {
							showPage(CurrentScreen.Scores);
						}, 
						index = 1
					}.AddAssets(
						new Asset() {
							asset = "network/network_scores",
							Align = Asset.RenderAlign.Center
						},
						new FontAsset() {
							Position = new Vector2(0, 78 + 26 + 5),
							asset = MainGame.Font,
							Align = Asset.RenderAlign.Center,
							text = Strings.Current.scores
						}
					));

					this.screen_assets.Add(new FontAsset() {
						Color = Color.Yellow,
						Position = new Vector2(popup_width / 2 + 20, 40),
						Align = Asset.RenderAlign.Center,
						asset = MainGame.Font,
						text = "- " + Strings.Current.network + " -"
					});
				break;
				case CurrentScreen.SingleAchievement:
					this.screen_assets.Add(new FontAsset() {
						Color = Color.Yellow,
						Position = new Vector2(popup_width / 2 + 20, 40),
						Align = Asset.RenderAlign.Center,
						asset = MainGame.Font,
						text = "- " + Strings.Current.achievements + " -"
					});
					// Relies on current_achievement being set; both the notification tap and the
					// list rows set it before opening this page.
					this.screen_assets.Add(new Asset() {
						Position = new Vector2(45, 100),
						asset = "achievements/" + current_achievement.id,
					});
					screen_assets.Add(new FontAsset() { Position = new Vector2(115, 105), asset = MainGame.Font, text = current_achievement.name });
					// The earned state comes from the same storage key unlockAchievement writes,
					// showing the stored date or an in-progress label.
					screen_assets.Add(new FontAsset() { Color = Network.storage.ContainsKey("achievement_" + current_achievement.id) ? Color.LightGreen : Color.Gray, Position = new Vector2(115, 135), asset = MainGame.Font, text = Network.storage.ContainsKey("achievement_" + current_achievement.id) ? Strings.Current.earned + " " + Network.storage["achievement_" + current_achievement.id] : Strings.Current.in_progress });
					string description = current_achievement.description + " (+" + current_achievement.points + "HP)";
					description = GameRoot.fonts[MainGame.Font].WrapText(description, 265);
					screen_assets.Add(new FontAsset() { Position = new Vector2(50, 180), asset = MainGame.Font, text = description });
					int num = current_achievement.num > 0 ? current_achievement.num : current_achievement.total + 1;
					// The rank line appears only once the achievement is earned; '#' marks a rank
					// while online, and '~' marks one while offline or while the status is
					// unknown.
					if (current_achievement.num > 0) {
						string earned_id = Strings.Current.earned + " " + (network.online.HasValue && network.online.Value ? "#" : "~") + num;
						screen_assets.Add(new FontAsset() { Position = new Vector2(popup_width / 2 + 20, 390), Align = Asset.RenderAlign.Center, asset = MainGame.Font, text = earned_id, Color = Color.LightGreen });
					}
					string earned = Strings.Current.earned_by + " " + current_achievement.total.ToString(CultureInfo.InvariantCulture) + " " + Strings.Current.players;
					screen_assets.Add(new FontAsset() { Position = new Vector2(popup_width / 2 + 20, 420), Align = Asset.RenderAlign.Center, asset = MainGame.Font, text = earned });
					screen_assets.Add(new ButtonItemAsset() {
						Position = new Vector2(popup_width / 2 + 20, 350),
						asset = "ui/share_part",
						Align = Asset.RenderAlign.Center, 
						index = 1,
						click_callback = ()=>{
							ShareAchievement();
						} 
					});
				break;
				case CurrentScreen.Achievements:
					this.screen_assets.Add(new FontAsset() {
						Color = Color.Yellow,
						Position = new Vector2(popup_width / 2 + 20, 40),
						Align = Asset.RenderAlign.Center,
						asset = MainGame.Font,
						text = "- " + Strings.Current.achievements + " -"
					});
					foreach (var achievement_kvp in achievements) {
						NetworkAchievement achievement_loop = achievement_kvp.Value;
						// Each row captures its own achievement for the click, so a tap opens the
						// matching page.
						AssetGroupButton asset = new AssetGroupButton() {
							Position = new Vector2(40, 100 + yp),
							click_callback = ()=>{
								current_achievement = achievement_loop;
								showPage(CurrentScreen.SingleAchievement);
							},
							index = 1
						};
						asset.AddAssets(
							new Asset() {
								asset = "achievements/" + achievement_kvp.Key,
								Position = new Vector2(0, 0),
							},
							new FontAsset() { Position = new Vector2(75, 5), asset = MainGame.Font, text = achievement_kvp.Value.name },
							new FontAsset() { Position = new Vector2(75, 35), asset = MainGame.Font, Color = Network.storage.ContainsKey("achievement_" + achievement_kvp.Key) ? Color.LightGreen : Color.Gray, text = Network.storage.ContainsKey("achievement_" + achievement_kvp.Key) ? Strings.Current.earned + " " + Network.storage["achievement_" + achievement_kvp.Key] : Strings.Current.in_progress }
						);
						screen_assets.Add(asset);
						// Rows also go into clip_assets, so DoScroll and the clip band apply to
						// them.
						clip_assets.Add(asset);
						yp += 70;
					}
				break;
				case CurrentScreen.Scores:
					// Resetting to None makes the following SetChart always rebuild the pointer,
					// even if Achievements was the chart on the last visit.
					this.chart_type = ChartType.None;
					// Opening the scores page calls unlockAchievement on MainGame.network with
					// this id.
					MainGame.network.unlockAchievement("hpg_ms2_happy_cat");
					// Loads the achievement chart first; the medal buttons come from updateMedals,
					// which loadStats calls.
					loadStats("ach_");
					this.screen_assets.Add(new FontAsset() {
						Color = Color.Yellow,
						Position = new Vector2(popup_width / 2 + 20, 40),
						Align = Asset.RenderAlign.Center,
						asset = MainGame.Font,
						text = "- " + Strings.Current.scores + " -"
					});
					SetChart(ChartType.Achievements);
				break;
				case CurrentScreen.Games:
					this.screen_assets.Add(new FontAsset() {
						Color = Color.Yellow,
						Position = new Vector2(popup_width / 2 + 20, 40),
						Align = Asset.RenderAlign.Center,
						asset = MainGame.Font,
						text = "- " + Strings.Current.network + " -"
					});
					// One row per game from the network; these rows scroll like the achievement
					// list.
					foreach (NetworkGame game in network.games) {
						NetworkGame current_game = game;
						AssetGroupButton asset = new AssetGroupButton() {
							Position = new Vector2(35, 100 + yp),
							index = 1,
							click_callback = () => {
								try {
									// Any exception thrown while opening the site is caught and
									// ignored.
									PlatformFunctions.OpenWebsite("http://www.arcadeportal.example/" + current_game.code);
								} catch (Exception e) { }
							}
						};
						asset.AddAssets(
							new Asset() {
								asset = GameRoot.textures.ContainsKey("games/" + game.code) ? "games/" + game.code : "network/loading_image",
								Position = new Vector2(0, 0),
							},
							new FontAsset() { Position = new Vector2(72, 10), asset = MainGame.Font, text = game.name },
							new FontAsset() { Position = new Vector2(72, 35), asset = MainGame.Font, Color = Color.Yellow, text = game.plays > 0 ? game.plays + " " + Strings.Current.games_played : "Play it now!" }
						);
						screen_assets.Add(asset);
						clip_assets.Add(asset);
						yp += 70;
					}
				break;
			}
			screen_assets.Add(new Asset() {
				Position = new Vector2(40, 460),
				asset = "network/notification_plus",
				Scale = new Vector2(0.5f, 0.5f)
			});
			screen_assets.Add(new Asset() {
				Position = new Vector2(popup_width - 35, 450),
				asset = "network/plays",
				Scale = new Vector2(1f, 1f)
			});
			// Footer shared by all pages: the player's points and the number of users online.
			screen_assets.Add(new FontAsset() { Position = new Vector2(70, 460), asset = MainGame.Font, text = network.user.points.ToString(CultureInfo.InvariantCulture) + "HP" });
			screen_assets.Add(new FontAsset() { Position = new Vector2(popup_width - 42, 463), Align = Asset.RenderAlign.Right, asset = MainGame.Font, text = network.users_online.ToString(CultureInfo.InvariantCulture) });
			bg_overlay_asset.AddAssets(screen_assets.ToArray());
			// An update pass right away runs handleScrollable, so a list page's rows get the clip
			// band before they are drawn.
			this.update();
			// Places list rows for the kept scroll value; it does nothing on other pages.
			DoScroll();

		}
		/// <summary>
		/// Moves the pointer under the chosen medal button, at x 181 - 70 for achievements and 181
		/// + 70 for medals (the offsets updateMedals uses), and at y 425.
		/// </summary>
		private void SetChart(ChartType chart_type) {
			if (this.chart_type != chart_type) {
				this.chart_type = chart_type;
				this.bg_overlay_asset.RemoveAsset(this.chart_pointer);
				this.screen_assets.Remove(this.chart_pointer);
				this.chart_pointer = new Asset() {
					asset = "network/tip_up",
					Position = new Vector2(popup_width / 2 + 20 - 70 * (chart_type == ChartType.Achievements ? 1 : -1), 425),
					Align = Asset.RenderAlign.Center,
				};
				this.bg_overlay_asset.AddAsset(this.chart_pointer);
				this.screen_assets.Add(chart_pointer);
			}
		}
		/// <summary>
		/// Rebuilds the two medal buttons from the current totals; old ones are removed from both
		/// the panel and screen_assets first, so repeated calls leave a single pair.
		/// </summary>
		void updateMedals(int medal_points, int max_medal_points) {
			int game_points = level_helper.getCurrentGamePoints();
			int max_game_points = level_helper.getTotalGamePoints();
			// Percentages are truncated; for example, 37 of 120 points gives 30.83 and shows 30%.
			int game_percentage = (int)((float)game_points / (float)max_game_points * 100.0f);
			int medal_percentage = (int)((float)medal_points / (float)max_medal_points * 100.0f);

			string game_medal_asset = level_helper.getMedalIcon(game_points, max_game_points);
			Vector2 game_medal_asset_size = new Vector2(GameRoot.textures[game_medal_asset].Width, GameRoot.textures[game_medal_asset].Height);
			string medal_medal_asset = level_helper.getMedalIcon(medal_points, max_medal_points);
			Vector2 medal_medal_asset_size = new Vector2(GameRoot.textures[medal_medal_asset].Width, GameRoot.textures[medal_medal_asset].Height);

			this.bg_overlay_asset.RemoveAsset(game_medal);
			this.bg_overlay_asset.RemoveAsset(medals_medal);
			this.screen_assets.Remove(game_medal);
			this.screen_assets.Remove(medals_medal);
			// Each button switches the chart and reloads stats with its own prefix, which calls
			// updateMedals again.
			game_medal = new AssetGroupButton() {
				Position = new Vector2(popup_width / 2 + 20 - 70, 280),
				Align = Asset.RenderAlign.Center,
				click_callback = () => {
					SetChart(ChartType.Achievements);
					loadStats("ach_");
				},
				index = 1
			};
			// The icon is placed so its centre sits at y 70 whatever its height; for example, a 60
			// pixel icon starts at 40.
			game_medal.AddAssets(new []{
				new FontAsset() {
					Position = new Vector2(0, 0),
					asset = MainGame.Font,
					text = game_percentage + "%",
					Align = Asset.RenderAlign.Center
				}, 
				new Asset() {
					asset = game_medal_asset,
					Align = Asset.RenderAlign.Center,
					Position = new Vector2(0,70-game_medal_asset_size.Y/2)
				}, 
				new FontAsset() {
					Position = new Vector2(0, 115),
					asset = MainGame.Font,
					text = Strings.Current.achievements,
					Align = Asset.RenderAlign.Center
				}
			});
			medals_medal = new AssetGroupButton() {
				Position = new Vector2(popup_width / 2 + 20 + 70, 280),
				Align = Asset.RenderAlign.Center,
				click_callback = () => {
					SetChart(ChartType.Medals);
					loadStats("medal_");
				},
				index = 1
			};
			medals_medal.AddAssets(new []{
				new FontAsset() {
					Position = new Vector2(0, 0),
					asset = MainGame.Font,
					text = medal_percentage + "%",
					Align = Asset.RenderAlign.Center
				}, 
				new Asset() {
					asset = medal_medal_asset,
					Align = Asset.RenderAlign.Center,
					Position = new Vector2(0,70-medal_medal_asset_size.Y/2)
				}, 
				new FontAsset() {
					Position = new Vector2(0, 115),
					asset = MainGame.Font,
					text = Strings.Current.Medals,
					Align = Asset.RenderAlign.Center
				}
			});
			screen_assets.Add(game_medal);
			screen_assets.Add(medals_medal);
			this.bg_overlay_asset.AddAsset(game_medal);
			this.bg_overlay_asset.AddAsset(medals_medal);
		}
		/// <summary>
		/// Replaces the chart for a prefix: it removes the old assets tagged chart, draws a new
		/// chart from the stored stats XML, and updates the medals with medal_current_points out of
		/// 100.
		/// </summary>
		private void loadStats(string prefix) {
			// Any exception inside is caught and ignored, leaving whatever was added before it.
			try {
				bg_overlay_asset.RemoveAssetsByTag("chart");
				XElement xmlData = MainGame.storage.ReadXML("stats");
				if (xmlData!=null) {
					Asset[] chart_assets = level_helper.DrawChart(prefix, bg_overlay_asset, xmlData);
					this.screen_assets.AddRange(chart_assets);
					bg_overlay_asset.AddAssets(chart_assets);
					this.updateMedals(int.Parse(xmlData.Attribute("medal_current_points").Value, CultureInfo.InvariantCulture), 100);
				} else {
					// Without stats, a '...' placeholder tagged chart is shown, so the next
					// loadStats removes it as well, and both medals show 0.
					FontAsset asset = new FontAsset() {
						Color = Color.White,
						Position = new Vector2(popup_width/2+20, 160),
						Align = Asset.RenderAlign.Center,
						asset = MainGame.Font,
						text = "...",
						tag="chart"
					};
					bg_overlay_asset.AddAsset(asset);
					screen_assets.Add(asset);
					this.updateMedals(0, 100);
				}
			}catch(Exception e){}
		}

		/// <summary>
		/// Opens the platform share dialog with a ranking message; for example, not yet earned with
		/// total 4 while online gives 'I can be the 5th player...', and '~' is added while offline
		/// or while the status is unknown.
		/// </summary>
		private void ShareAchievement() {
			ShareLinkTask task = new ShareLinkTask();
			task.Title = long_game_name + (Config.NOADS ? " - Mobile phone game" : " - FREE Mobile phone game");
			task.LinkUri = new Uri("http://arcadeportal.example/" + game_name, UriKind.Absolute);
			string Message = "";
			int num = current_achievement.num;
			if (current_achievement.num > 0) {
				Message += "I was the ";
			} else {
				num = current_achievement.total + 1;
				Message += "I can be the ";
			}
			Message += (network.online.HasValue && network.online.Value ? "" : "~") + num + getNumString(num) + " player in the world to earn the \"" + current_achievement.name + "\" achievement. #" + Config.GameId;
			task.Message = Message;
			task.Show();
		}
		/// <summary>
		/// Picks an English ordinal suffix: last two digits from 11 to 13 give th (112 gives
		/// 112th), and otherwise the last digit decides, so 21 gives st, 102 nd and 23 rd.
		/// </summary>
		private string getNumString(int number) {
			string suffix = "th";
			int last_two = Math.Abs(number % 100);
			if (last_two >= 11 && last_two <= 13) {
				return suffix;
			}
			if (number.ToString().EndsWith("1")) {
				suffix = "st";
			}
			if (number.ToString().EndsWith("2")) {
				suffix = "nd";
			}
			if (number.ToString().EndsWith("3")) {
				suffix = "rd";
			}
			return suffix;
		}
		/// <summary>
		/// Closes the popup and puts back the game's pause and ad state; it removes every asset of
		/// the overlay, including the top-left button, which handleTimers adds again on its next
		/// pass.
		/// </summary>
		private void closeWindow() {
			if (!showing_popup) {
				return;
			}
			if (this.should_hide_ad) {
				MainGame.hideAd();
			}
			MainGame.pause = this.was_paused;
			this.current_screen = CurrentScreen.None;
			this.showing_popup = false;
			this.RemoveAssets(this.assets);
		}
		/// <summary>
		/// from_button is true for the system back from update and false for the panel's back
		/// button. Only the system back closes a shortcut popup at once; otherwise each page goes
		/// to its parent, and Home closes the popup.
		/// </summary>
		private void goBack(bool from_button) {
			if (quick_screen_view) {
				if (from_button) {
					this.closeWindow();
					return;
				}
			}
			clearCurrentScreen();
			switch (current_screen) {
				case CurrentScreen.Achievements:
				case CurrentScreen.Scores:
				case CurrentScreen.Games:
					showPage(CurrentScreen.Home);
					break;
				case CurrentScreen.AchievementsGameSelection:
					break;
				case CurrentScreen.SingleAchievement:
					showPage(CurrentScreen.Achievements);
					break;
				case CurrentScreen.Home:
					closeWindow();
					break;
			}
		}
		/// <summary>
		/// Back presses have somewhere to go in this overlay only while the popup is open.
		/// </summary>
		public override bool CanGoBack() {
			return showing_popup;
		}
		/// <summary>
		/// Opens the popup straight on the scores page as a shortcut; showPage already loads the
		/// achievement chart, so for medals the chart is switched and medal stats are loaded over
		/// it.
		/// </summary>
		public void ShowScores(bool achievements) {
			this.showPopup();
			this.quick_screen_view = true;
			this.showPage(CurrentScreen.Scores);
			if (!achievements) {
				SetChart(ChartType.Medals);
				loadStats("medal_");
			}
		}
		enum CurrentScreen {
			None,
			Home,
			AchievementsGameSelection,
			Achievements,
			SingleAchievement,
			Scores,
			Games,
			LevelsMain,
			LevelsList,
			LevelsSingle,
			MyLevelsList
		}
	}
}
