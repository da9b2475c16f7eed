/*
 * Sets up the game and runs its per-frame loop, keeping the overlay list, entity list, physics
 * world and storage files in static fields so other code can reach them. Initialize loads fonts
 * and stored settings, scales the viewport, creates the physics world and world screen, and then
 * activates an ad overlay (unless ads are off or upgraded away) and the network overlay. Each
 * frame, GameUpdate runs input and update on active overlays in list order, then steps physics
 * unless paused. The ad helpers and GoBack work by searching or reordering that same overlay list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Core.Classes.Platform;
using Core.Classes.Render;
using System.Diagnostics;
using Box2D.XNA;
using Core.Classes.Logic;
using Core.Classes.Game.Overlays;
using Core.Classes.Game.Enities;
using System.Globalization;
using Core.Classes.ZalviRelNetwork.Overlays;
using Core.Classes.Game.Overlays.Ads;

namespace Core.Classes.Game
{
    public class MainGame : GameBase
    {
        public static ZalviRelOverlay network;

        public static bool has_share = false;

        public static bool pause = false;

        public static float pixel_in_meter = 25f;

        public static bool DEVICE_BUILD = true;

        public static string Font = "Verdana";

        public static List<Overlay> overlays;

        public static List<Entity> entities;

        public static World world;

        public static FileStorage storage { get; set; }

        private WorldScreenBase world_screen;

        private int counter = 0;

        public static TimeSpan TotalGameTime;

        public static bool showing_ad;

        private Stopwatch stopwatch;

        private AdOverlay ad_overlay;

        public override void Initialize()
        {
            base.Initialize();

            // Disables the HTTP "Expect: 100-continue" handshake for every ServicePointManager
            // request made by the process, not only this game's.
            ServicePointManager.Expect100Continue = false;
            stopwatch = new Stopwatch();



            PlatformFunctions.CheckUnlock();


            

            // The CJK and Korean glyph sets are appended to the one Verdana font entry, so text in
            // those scripts renders under the same font key.
            GameRoot.fonts[MainGame.Font] = new Render.Font(MainGame.Font);
            GameRoot.fonts[MainGame.Font].AppendFont("VerdanaZHJA");
            GameRoot.fonts[MainGame.Font].AppendFont("VerdanaKO");

            GameRoot.fonts["futura09"] = new Render.Font("futura09");

            has_share = true;



            overlays = new List<Overlay>();
            entities = new List<Entity>();
            MainGame.storage = new FileStorage("file.storage");
            Core.Classes.ZalviRelNetwork.Network.storage = new FileStorage("network.storage");

            level_storage = new FileStorage("network.levels.storage");

            // Volumes default to "1" when nothing is stored, and the invariant culture makes a
            // stored "0.5" parse the same whatever the device locale.
            GameBase.volume_multiplier = float.Parse(storage.get("volume", "1"),CultureInfo.InvariantCulture);
            GameBase.sound_volume_multiplier = float.Parse(storage.get("sound_volume", "1"), CultureInfo.InvariantCulture);

            GameRoot.height = GameBase.ViewportHeight;
            GameRoot.width = GameBase.ViewportWidth;

            // When the viewport width differs from the preferred width, the layout is scaled to
            // fit the preferred height. For example, a 1280x720 viewport with a preferred 800x480
            // gives scale 720/480 = 1.5, width 1280/1.5 = 853 and height 480.
            if (GameRoot.width != GameBase.PreferredWidth)
            {
                GameRoot.scale = GameRoot.height / (float)GameBase.PreferredHeight;
                GameRoot.width = (int)( GameRoot.width / GameRoot.scale);
                GameRoot.height = GameBase.PreferredHeight;
            }
            else
            {
                GameRoot.scale = 1f;
            }

            // Offset is how far the scaled logical size exceeds the preferred size. In the
            // 1280x720 example it is (53, 0).
            GameRoot.offset = new Microsoft.Xna.Framework.Point(GameRoot.width - PreferredWidth, GameRoot.height - PreferredHeight);

            GameRoot.matrix = Microsoft.Xna.Framework.Matrix.CreateScale(GameRoot.scale);

            
            stopwatch.Start();

            // Gravity of 10 along positive y; the second argument lets resting bodies sleep.
            world = new World(new Vector2(0, 10), true);

            world_screen = Config.WorldInstance;

            // The world screen is added first, so each frame it receives input and updates before
            // any overlay added later.
            overlays.Add(world_screen);

            world_screen.init();


            AABB viewportBounds = new AABB();
            viewportBounds.lowerBound = new Microsoft.Xna.Framework.Vector2(-100, -100);
            viewportBounds.upperBound = new Microsoft.Xna.Framework.Vector2(100, 100);


            if (!Config.NOADS && !PlatformFunctions.HasVIPUpgrade)
            {
                ad_overlay = new AdOverlayMobclix();
                overlays.Add(ad_overlay);

                activateOverlay(ad_overlay);

                showing_ad = true;
            }
            

            world_screen.assignAchievements();

            network = new ZalviRelOverlay(Config.GameId, Config.GameName + (Config.NOADS ? " VIP" : ""));

            activateOverlay(network);
        }

        /// <summary>
        /// Adding is skipped when the overlay is already listed, so it is never duplicated. load
        /// runs only once, but init and update run on every call, even for an overlay that is
        /// already active.
        /// </summary>
        public static void activateOverlay(Overlay new_overlay)
        {
            if(!overlays.Contains(new_overlay))
                overlays.Add(new_overlay);

            new_overlay.active = true;

            if (!new_overlay.loaded)
                new_overlay.load();

            new_overlay.init();

            new_overlay.update();
        }

        public static void deactivateOverlay(Overlay new_overlay)
        {
            if(overlays.Contains(new_overlay))
                overlays.Remove(new_overlay);

            new_overlay.active = false;

            if (new_overlay.loaded)
                new_overlay.unload();

            new_overlay = null;
        }

        public static void AddEntity(Entity entity)
        {
            // afterAdd and init run before the entity joins the list.
            entity.afterAdd();
            entity.init();
            entities.Add(entity);
        }

        public static void removeEntity(Entity entity)
        {
            entity.remove();
            entities.Remove(entity);
        }

        public override void FinishLoading()
        {
            // Runs for every overlay present at this point, whether or not it is active.
            foreach (Overlay overlay in overlays)
                overlay.finishLoading();

            base.FinishLoading();
        }

        public override void GameUpdate()
        {
            base.GameUpdate();
            MainGame.TotalGameTime = stopwatch.Elapsed;
            // Until loading finishes, only the elapsed time is refreshed; overlays and physics are
            // not touched.
            if (!GameRoot.loaded)
                return;

            counter = 0;
            // Count is re-read on every pass, so an overlay appended during this loop is also
            // processed in the same frame.
            while(counter < overlays.Count)
            {
                if (overlays[counter].active)
                    overlays[counter].updateInput();

                // active is checked again because updateInput may have deactivated the overlay.
                if (overlays[counter].active)
                    overlays[counter].update();

                counter++;
            }

            Helper.update();

            if(!MainGame.pause)
                world.Step((1 / 30f), 8, 3);
        }

        public static void showAd()
        {
            if (Config.NOADS || PlatformFunctions.HasVIPUpgrade)
                return;

            try
            {

                showing_ad = true;
                // Moving the ad overlay to the end of the list makes it update after all the
                // others. If no ad overlay exists, the resulting exception is caught and ignored.
                AdOverlay ad_overlay = (AdOverlay)overlays.FirstOrDefault((overlay) => overlay is AdOverlay);
                overlays.Remove(ad_overlay);
                overlays.Add(ad_overlay);

                ad_overlay.showAd();
            }
            catch (Exception) { }
        }

        public static void hideAd()
        {
            if (Config.NOADS || PlatformFunctions.HasVIPUpgrade)
                return;

            try
            {
                showing_ad = false;
                AdOverlay ad_overlay = (AdOverlay)overlays.FirstOrDefault((overlay) => overlay is AdOverlay);
                ad_overlay.hideAd();
            }
            catch (Exception) { }
        }

        public static FileStorage level_storage;

        public void GoBack()
        {
            // OrderByDescending is a stable sort, so overlays with equal back_order keep their
            // list order. Only the first one that can go back gets its back flag set.
            List<Overlay> sorted_overlays = overlays.OrderByDescending(x => x.back_order).ToList<Overlay>();

            foreach (Overlay x in sorted_overlays)
                if (x.CanGoBack())
                {
                    x.back = true;
                    break;
                }
        }
    }
}
