/*
 * Fetches player-made levels from the network service, stores and plays them, and drives the
 * popups, voting, reporting and statistics charts around them. findUserLevel gates findLevel
 * behind a one-time notice. findLevel asks the server for the next level, saves it into
 * level_storage as "levelN" and hands it to playLevel. When the server has no level or the call
 * fails, it falls back to a load dialog of saved levels. Network results are queued on the
 * overlay's ui_callbacks rather than acted on directly, and each popup shown is tracked in
 * popup_stack until its CloseCallback removes it.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Core.Classes.Game.Overlays;
using System.Linq;
using Core.Classes.Logic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Core.Classes.Render.Assets;
using Core.Classes.Render.Assets.Transitions;
using TestApp.Classes.Languages;
using Core.Classes.Game;
using Core.Classes.Platform;
using Core.Classes.ZalviRelNetwork.Overlays;

namespace Core.Classes.ZalviRelNetwork
{
	
	public class LevelHelper
	{
		/// <summary>
		/// Its ui_callbacks receive the deferred network handlers, and it is passed to the world
		/// when a level starts.
		/// </summary>
		Overlay overlay;		
		/// <summary>
		/// Popups currently open from this helper; each is added after activation and removed by
		/// its own CloseCallback.
		/// </summary>
		public List<Overlay> popup_stack;
		
		/// <summary>
		/// Shared by findLevel and Vote so only one of their network requests is in flight at a
		/// time; cleared when the response or failure is handled.
		/// </summary>
		bool busy = false;
		
		public LevelHelper (Overlay overlay)
		{
			this.overlay = overlay;
			popup_stack = new List<Overlay>();
		}
		
		/// <summary>
		/// Both the response and the failure are handled inside a queued ui callback, so the popups
		/// and the level start happen there.
		/// </summary>
		void findLevel() {
			if(busy)
				return;
			busy = true;
			FileStorage storage = MainGame.level_storage;
			MainGame.network.network.nextFunLevel(new Network.NetworkCall(
					
				delegate(XElement data) {
					overlay.ui_callbacks += delegate() {
						// A server "error" attribute becomes an alert; ErrorText translates known
						// codes and shows others as sent.
						if(data.Attribute("error") != null)
						{
							busy = false;
							ShowAlertPopup(Strings.Current.Error,ErrorText(data.Attribute("error").Value),delegate{return;});
							return;
						}
						
						// Resets world and pack selection and leaves editor mode before a fetched
						// level is played.
						WorldScreenBase.current_level = 0;
						LevelSelectMenuScreenBase.pack = 0;
						WorldScreenBase.editor = false;
						WorldScreenBase.edit_state = false;

						busy = false;
						
						int total_levels = int.Parse(storage.get("total_levels", "0"),CultureInfo.InvariantCulture);
						int total_level = int.Parse(storage.get("total", "0"),CultureInfo.InvariantCulture);
						
						// An empty id means the server had no new level: saved levels are offered
						// if any exist, otherwise NO_LEVELS is shown.
						if(data.Attribute("id").Value == "") {
							if(total_levels > 0) {
								showLoadPopup(delegate(int level_id) {
										playLevel(MainGame.level_storage.ReadXML("level"+level_id));
								},MainGame.level_storage);
							} else {
								ShowAlertPopup(Strings.Current.Error,ErrorText("NO_LEVELS"),delegate{return;});
							}
							
							return;
						}
						// Receives the value stored under "total", read before the new level is
						// counted and saved.
						if(level_callback != null) {
							level_callback(total_level);
						}

						// Saved levels are numbered from 1: with total_levels at 3, the new level
						// is written as "level4" and the counter becomes 4.
						total_levels ++;
							
						storage.set("total_levels", total_levels.ToString(CultureInfo.InvariantCulture));

						storage.WriteXML("level"+total_levels,data,false);
						
						playLevel(data);
					};
				}
			),delegate() {
				// Same fallback as an empty id, except that the alert reads NO_CONNECTION when
				// nothing is saved.
				overlay.ui_callbacks += delegate() {
					busy = false;
						
					int total_levels = int.Parse(storage.get("total_levels", "0"),CultureInfo.InvariantCulture);
					
					if(total_levels > 0) {
						showLoadPopup(delegate(int level_id) {
								WorldScreenBase.current_level = 0;
								LevelSelectMenuScreenBase.pack = 0;
								WorldScreenBase.editor = false;
								WorldScreenBase.edit_state = false;
								
								playLevel(MainGame.level_storage.ReadXML("level"+level_id));
						},MainGame.level_storage);
					} else {
						ShowAlertPopup(Strings.Current.Error,ErrorText("NO_CONNECTION"),delegate{return;});
					}
				};
			});
		}
		
		public void playLevel(XElement data)
		{
			Config.WorldInstance.PlayLevel(overlay,data);
		}
		/// <summary>
		/// Single-button alert with the title framed as "- title -"; pressing the button closes the
		/// popup before running callback.
		/// </summary>
		public void ShowAlertPopup(string title, string message,Overlay.BasicCallback callback)
		{
			AlertPopup ok_overlay = new AlertPopup();
			ok_overlay.title = "- "+title+" -";
			ok_overlay.text = message;
			
			ok_overlay.button_asset = "editor/go";
			ok_overlay.button_text = Strings.Current.ok;;
			
			ok_overlay.button_callback = delegate() {ok_overlay.closePopup(); callback(); };
			
			ok_overlay.CloseCallback = delegate() {popup_stack.Remove(ok_overlay);};
			
				
			MainGame.activateOverlay(ok_overlay);
			popup_stack.Add(ok_overlay);
		}
		
		/// <summary>
		/// Maps error codes to localized text; any unknown code is returned unchanged.
		/// </summary>
		private string ErrorText(string text) {
			switch(text) {
				case "NO_LEVELS":
                    return Strings.Current.NoNewLevels;
    				
				case "OLD_VERSION":
    				return Strings.Current.VERSION_TOO_OLD;
    				
                case "NO_CONNECTION":
    				return Strings.Current.NO_CONNECTION;
			}
			
			return text;
		}
		
		public void findUserLevel() {
			// A stored "warned" of 0, the default, shows the player-levels notice. Accepting
			// stores 1, so later calls go straight to findLevel; declining does nothing.
			int warned = int.Parse(MainGame.level_storage.get("warned", "0"),CultureInfo.InvariantCulture);
			
			if(warned == 0)
			{
				BooleanPopup warning_overlay = new BooleanPopup();
				warning_overlay.title = "- "+Strings.Current.Notification+" -";
				warning_overlay.first_button_asset = "ui/yes";
				warning_overlay.first_button_text = Strings.Current.yes;
				warning_overlay.first_button_callback = delegate() {warning_overlay.closePopup(); MainGame.level_storage.set("warned","1"); findLevel();};
				warning_overlay.second_button_asset = "ui/no";
				warning_overlay.second_button_text = Strings.Current.no;
				warning_overlay.text = Strings.Current.PlayerCreatedLevelsMessage;
				warning_overlay.second_button_callback = delegate() {warning_overlay.closePopup();};
				
				warning_overlay.CloseCallback = delegate() {popup_stack.Remove(warning_overlay);};
				
					
				MainGame.activateOverlay(warning_overlay);
				popup_stack.Add(warning_overlay);
			} else
				findLevel();
		}
		
		/// <summary>
		/// Opens the save/load dialog in load mode over storage and passes the chosen id to
		/// callback after the dialog closes. Monsters are hidden when browsing level_storage.
		/// </summary>
		public void showLoadPopup(BasicPopup.IntCallback callback, FileStorage storage)
		{
			SaveLoadDialog save_popup_overlay = new SaveLoadDialog{storage=storage, save = false,hide_monsters=storage==MainGame.level_storage};			
			
			save_popup_overlay.LoadCallback = delegate(int level_id) {save_popup_overlay.closePopup(); callback(level_id);};
			
			save_popup_overlay.CloseCallback = delegate() {popup_stack.Remove(save_popup_overlay);};
			
				
			MainGame.activateOverlay(save_popup_overlay);
			popup_stack.Add(save_popup_overlay);
		}
		
		
		public delegate void IntCallback(int id);
		
		/// <summary>
		/// Optional hook that findLevel invokes just before a fetched level is saved.
		/// </summary>
		public IntCallback level_callback = null;
		
		/// <summary>
		/// Ignored while another request is pending. On success the caller's callback is queued on
		/// ui_callbacks; on failure a NO_CONNECTION alert is queued instead. Here busy is cleared
		/// in the network callback itself, not in the queued one.
		/// </summary>
		public void Vote(int level_id ,bool has_bonus,bool up,Overlay.BasicCallback callback) {
			if(busy)
				return;
			busy = true;
			
			MainGame.network.network.vote(level_id,has_bonus,up,
				new Network.NetworkCall(
					delegate(XElement element) {
						busy = false;
						{
							overlay.ui_callbacks += callback;
						}
					}
				),
				new Network.ErrorNetworkCall(
					delegate {
						busy = false;
						overlay.ui_callbacks += delegate() {
							ShowAlertPopup(Strings.Current.Error,ErrorText("NO_CONNECTION"), delegate {return;});
						};
					}
				));
		}
		
		private static Overlay.BasicCallback cb;
		
		
				/// <summary>
				/// Builds chart assets from the stats elements named prefix+"stat": one bar per
				/// element, scaled to the largest "count". It adds axes, "0" and max labels, and a
				/// red marker with an icon at prefix+"current_points". Assets tagged "chart" are
				/// removed from bg_overlay_asset first, and every returned asset carries that tag.
				/// </summary>
				public Asset[] DrawChart (string prefix, AssetGroup bg_overlay_asset, XElement stats)
		{
			List<Asset> assets = new List<Asset>();
			int max_value = 0;
			int max_point = 0;
			int count = stats.Elements(prefix+"stat").Count();		
				
			// The bar area is 100 units high with its baseline at y 200. Each bar is 13 wide with
			// a 1-unit gap, so w = 20*14 = 280 spans 20 bars.
			int start_y = 100;
			int width = 13;

			int w = 20*(width+1);
				
			
			foreach(XElement s in stats.Elements(prefix+"stat"))
			{
				int v = int.Parse(s.Attribute("count").Value,CultureInfo.InvariantCulture);
				// max_point ends up as the "max" of the last stat element.
				max_point = int.Parse(s.Attribute("max").Value,CultureInfo.InvariantCulture);
				
				if(v > max_value)
					max_value = v;
			}
			
			if(max_point <= 0)
				max_point = 1;
			
			// Medal charts ignore the stat data and draw a fixed 0 to 100 scale.
			if(prefix == "medal_")
			{
				max_point = 100;
				max_value = 100;
			}
			
			assets.Add(new Asset() {asset="outline",Scale=new Vector2(2,start_y+5+20),Color=new Color(125,125,125),Position=new Vector2(w+40+2,100),tag="chart",start_transition=new FadeTransition() {duration=300},end_transition=new FadeTransition() {duration=300}});
			assets.Add(new Asset() {asset="outline",Scale=new Vector2(2,start_y+5+20),Color=new Color(125,125,125),Position=new Vector2(38,100),tag="chart",start_transition=new FadeTransition() {duration=300},end_transition=new FadeTransition() {duration=300}});
			assets.Add(new Asset() {asset="outline",Scale=new Vector2(w+2,2),Color=new Color(125,125,125),Position=new Vector2(40,100+start_y),tag="chart",start_transition=new FadeTransition() {duration=300},end_transition=new FadeTransition() {duration=300}});

				
			
			int my_value = int.Parse(stats.Attribute(prefix+"current_points").Value,CultureInfo.InvariantCulture);	

			if(prefix == "medal_")
			{
				if(my_value>100)
					my_value = 100;
				// Medal mode draws 20 bars with val = i*5, a staircase from 0 to 95.
				count = 20;
			}
			
			int max_x = 322;
		
			bg_overlay_asset.RemoveAssetsByTag("chart");
		
		
			for(int i=0;i<count;i++)
			{
				int val = prefix == "medal_" ? 0 : int.Parse(stats.Elements(prefix+"stat").ElementAt(i).Attribute("count").Value,CultureInfo.InvariantCulture);
			
				if(prefix == "medal_")
				{
					val = i*5;
				}
			
				// Example: val 30 with max_value 60 gives h 50, drawn from y 150 down to the
				// baseline at 200. When max_value is 0, 0/0 gives NaN, which fails h>0, so no bar
				// is added.
				float h = (float)val/(float)max_value*(float)(start_y);

					
				if(h>0)
				{
					// Blue fades from 255 toward 130 across the bars, and each fade is delayed by
					// i*60 so the bars appear left to right.
					assets.Add(new Asset() {asset="outline",Scale=new Vector2(width,h),Color=new Color(255,255,255- ((int)(((float)i/(float)count)*125))),Position=new Vector2(i*(width+1)+40,start_y-h+100),tag="chart",start_transition= new FadeTransition() {duration=100,pause=i*60},end_transition=new FadeTransition() {duration=100,pause=i*60}});
				}
			}
				
			// Marker x is my_value/max_point*280+40; for example, 50 of 100 lands at x 180.
			assets.Add(new Asset() {asset="outline",Scale=new Vector2(2,start_y+5),Color=new Color(255,0,0),Position=new Vector2((float)my_value/(float)max_point*(float)w+40,100-5),tag="chart",start_transition=new FadeTransition() {duration=300},end_transition=new FadeTransition() {duration=300}});
			
			assets.Add(new FontAsset() {Color=Color.White,Position=new Vector2(40+5,5+start_y+100-2),Align=Asset.RenderAlign.Left,asset=MainGame.Font,text="0",tag="chart",start_transition=new FadeTransition() {duration=300},end_transition=new FadeTransition() {duration=300}});
			assets.Add(new FontAsset() {Color=Color.White,Position=new Vector2(40+max_x-40-10,5+start_y+100-2),Align=Asset.RenderAlign.Right,asset=MainGame.Font,text=max_point.ToString(),tag="chart",start_transition=new FadeTransition() {duration=300},end_transition=new FadeTransition() {duration=300}});

			assets.Add(new Asset() {asset="network/stats_me",Position=new Vector2((float)my_value/(float)max_point*(float)w+40-13,100-14+5),tag="chart",start_transition=new FadeTransition() {duration=300},end_transition=new FadeTransition() {duration=300}});

			return assets.ToArray();
		}
		
		/// <summary>
		/// Percent is truncated, then mapped to icons 1 to 8 by thresholds. For example, 47 of 100
		/// gives 47, which is at least 45 but under 55, so "network/medals/4".
		/// </summary>
		public string getMedalIcon(int current,int max)
		{
			int percent = (int)(((float)current/(float)max)*100);
			
						
			int index = 1;
			
			if(percent >= 95)
			{
				index = 8;
			}
			else if(percent >= 90)
			{
				index = 7;
			}
			else if(percent >= 80)
			{
				index = 6;
			}
			else if(percent >= 55)
			{
				index = 5;
			}
			else if(percent >= 45)
			{
				index = 4;
			}
			else if(percent >= 30)
			{
				index = 3;
			}
			else if(percent >= 20)
			{
				index = 2;
			}		
			
			return "network/medals/"+index;
		}
		
		/// <summary>
		/// True selects achievement points and false selects medal points; getMedalIcon turns
		/// either pair into an icon path.
		/// </summary>
		public string getMedalPath(bool achievement)
		{
			int c=0;
			int t=0;
			if(achievement)
			{
				c = getCurrentGamePoints();
				t = getTotalGamePoints();
			} else {
				c = getCurrentMedalPoints();
				t = getTotalMedalPoints();
			}
			return getMedalIcon(c,t);
		}
		
		/// <summary>
		/// Returns 0 when the stored "stats" document or its medal_current_points attribute is
		/// missing.
		/// </summary>
		public int getCurrentMedalPoints()
		{
    		XElement stats = MainGame.storage.ReadXML("stats");
    		if(stats == null)
    		{
    			return 0;
    		}
    		if(stats.Attribute("medal_current_points") == null)
    		{
    			return 0;
    		}
    		
    		return int.Parse(stats.Attribute("medal_current_points").Value,CultureInfo.InvariantCulture);
		}
		
		/// <summary>
		/// Updates only an existing medal_current_points attribute and writes the stats back; with
		/// no stats or no attribute it does nothing.
		/// </summary>
		public void saveMedalPoints(int medals)
		{
    		XElement stats = MainGame.storage.ReadXML("stats");
    		if(stats == null)
    		{
    			return;
    		}
    		if(stats.Attribute("medal_current_points") == null)
    		{
    			return;
    		}
    		
    		stats.Attribute("medal_current_points").SetValue(medals);
    		
    		MainGame.storage.WriteXML("stats",stats,true);
		}
		
		public int getTotalMedalPoints()
		{
			return 100;
		}
		
		/// <summary>
		/// Sums the points of achievements whose "achievement_"+key entry exists in
		/// Network.storage, while getTotalGamePoints sums all of them.
		/// </summary>
		public int getCurrentGamePoints()
		{
			int sum = 0;
			foreach(KeyValuePair<string,NetworkAchievement> pair in GameBase.achievements)
			{
				if(Network.storage.ContainsKey("achievement_"+pair.Key))
				{
					sum+=pair.Value.points;
				}
			}
			return sum;
		}
		
		public int getTotalGamePoints()
		{
			int sum = 0;
			foreach(KeyValuePair<string,NetworkAchievement> pair in GameBase.achievements)
			{
				sum+=pair.Value.points;
			}
			return sum;
		}
		
		
		/// <summary>
		/// Asks for confirmation first; only the yes button sends the report, passing
		/// success_callback to the network call.
		/// </summary>
		public void ReportLevel(int level_id, Network.NetworkCall success_callback) {
			BooleanPopup report_overlay = new BooleanPopup();
			report_overlay.title = "- "+Strings.Current.Report+" -";
				
			report_overlay.text = Strings.Current.PlayerCreatedLevelsMessage;
			
			report_overlay.first_button_asset = "ui/yes";
			report_overlay.first_button_text = Strings.Current.yes;
			report_overlay.first_button_callback = delegate() {report_overlay.closePopup(); MainGame.network.network.ReportLevel(level_id,success_callback); };
			report_overlay.second_button_asset = "ui/no";
			report_overlay.second_button_text = Strings.Current.no;
			report_overlay.text = Strings.Current.PlayerCreatedLevelsMessage;
			report_overlay.second_button_callback = delegate() {report_overlay.closePopup(); };
			
			report_overlay.CloseCallback = delegate() {popup_stack.Remove(report_overlay);};
			
			 
			
			MainGame.activateOverlay(report_overlay);
			popup_stack.Add(report_overlay);			
		}
	}
}
