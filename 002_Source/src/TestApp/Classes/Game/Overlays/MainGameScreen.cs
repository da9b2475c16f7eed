/*
 * Runs one level of a stacking game. The level is loaded from XML into physics entities, and the
 * stackable ones become a queue that the player drags into the scene one at a time. A drop that
 * overlaps any non-meat entity is rejected. Once every piece is placed, a progress bar grows each
 * update, and a full bar means success; any active stackable falling below the screen means
 * failure. init loads the level and calls Reset, which rebuilds the queue and its icons; update
 * drives the drag handlers, the progress bar and a scan for eaten meat and fallen entities. The
 * result, pause and tutorial methods share the queue position, the held piece and the result
 * flags, plus the global MainGame.pause, which both results set and which stops the per-update
 * play logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using Box2D.XNA;

using Core.Classes.Render;
using Core.Classes.Game;
using Core.Classes.Game.Overlays;
using Core.Classes.Platform;
using System.Xml.Linq;
using Core.Classes.Game.Enities;
using TestApp.Classes.Game.Enities;
using System.IO;
using Core.Classes.Logic;
using Core.Classes.ZalviRelNetwork;
using Core.Classes.ZalviRelNetwork.Overlays;
using Core.Classes.Render.Assets;
using System.Globalization;
using Core.Classes.Render.Assets.Transitions;
using Core.Classes.Platform.AndroidBase;
using TestApp.Classes.Game.Enities.Custom;
using TestApp.Classes.Languages;
using TestApp.Classes.Game.Enities.Joints;

namespace TestApp.Classes.Game.Overlays
{
    /// <summary>
    /// Gameplay overlay. Reset depends on entities already being loaded, because it builds the
    /// queue, the bottom icons and the first tutorial hint from that list.
    /// </summary>
    public class MainGameScreen : MainGameScreenBase
    {
        /// <summary>
        /// Stackable entities in entity-list order, rebuilt by every Reset. Entries at positions
        /// below queue_counter have already been placed in the scene.
        /// </summary>
        public List<GameEntity> queue;
        /// <summary>
        /// Shared random source, reseeded by every Reset from the level and pack, so a given level
        /// always sees the same sequence.
        /// </summary>
        public static Random monster_rand = new Random();

        /// <summary>
        /// Scratch index for the backward scan over entities in update, kept as a field rather than
        /// a local.
        /// </summary>
        private int counter;
        /// <summary>
        /// Dimming overlay most recently added by showAlert, kept so that togglePause and Reset can
        /// remove it again.
        /// </summary>
        private Asset alert;

        /// <summary>
        /// Set only by the first showFail call of a run and cleared by Reset. While either result
        /// flag is set, dragging, progress growth and further fail checks are skipped, and Back
        /// goes to level select instead of pausing.
        /// </summary>
        public bool fail;
        public bool success;

        /// <summary>
        /// Advanced by 4 per update after success until it reaches 300; Reset and the first
        /// showSuccess call set it back to zero.
        /// </summary>
        private int stars_counter;
        /// <summary>
        /// Result stored for the level on success: 1 when meat was eaten during the run, otherwise
        /// 0.
        /// </summary>
        private int level_stars;

        private int clicks;
        private int level_clicks;
        private int ok_time;
        private bool will_fail;

        private GameEntity down_entity;
        private float level_timer;
        private string level_name;

        /// <summary>
        /// Size each entity had right after loading. Reset puts it back unless the editor is in
        /// use, so every run starts from the loaded sizes.
        /// </summary>
        private Dictionary<GameEntity, Vector2> sizes;

        /// <summary>
        /// True once every queued piece is placed. While it is set and no result is in,
        /// progress_size grows one step per unpaused update until success.
        /// </summary>
        private bool checking;
        /// <summary>
        /// Index of the next queue entry to drag. It also indexes top_queue_assets, which holds one
        /// icon per queue entry in the same order.
        /// </summary>
        private int queue_counter;
        /// <summary>
        /// Queue entity currently following the pointer, or null. Its fixtures stay sensors for as
        /// long as it is held.
        /// </summary>
        private GameEntity down_queue;

        /// <summary>
        /// Width in pixels of the shown green slice, counted from 0 up to 251. After 251 increments
        /// the next growth step calls showSuccess instead.
        /// </summary>
        private int progress_size;
        /// <summary>
        /// Screen rectangle of the slice, rebuilt every update from progress_size, starting 128
        /// pixels left of the screen centre at y 126.
        /// </summary>
        private Rectangle progress_green_rect;
        /// <summary>
        /// Source rectangle inside the progress texture. It starts at 251 minus progress_size, so
        /// the right-hand end of the texture is shown; for example, progress_size 100 shows texture
        /// columns 151 to 250.
        /// </summary>
        private Rectangle progress_green_start_rect;
        /// <summary>
        /// Game time of the first unpaused, active update after Reset; null until then.
        /// </summary>
        private TimeSpan? last_timestamp;
        /// <summary>
        /// Becomes true once 10 seconds have passed since last_timestamp. A success while it is
        /// still false unlocks an achievement.
        /// </summary>
        private bool over_ten_seconds;
        /// <summary>
        /// Green part of the progress widgets. Its texture is replaced each update while checking.
        /// </summary>
        private Asset progress_bar;

        /// <summary>
        /// Grey icons of the queue shown along the bottom edge, one per queue entry and in the same
        /// order. A piece's icon is removed when that piece is dropped.
        /// </summary>
        private List<Asset> top_queue_assets;

        /// <summary>
        /// Pause button. When nothing is held, the press handler ignores presses inside it or
        /// edit_button, so tapping either never picks up a piece.
        /// </summary>
        private AssetGroupButton menu_button;
        private CombinedButtonItemAsset edit_button;

        /// <summary>
        /// Set by updateTutorials on the two tutorial levels. While it is set, a held piece must
        /// stay within 64 pixels of the hint point.
        /// </summary>
        private bool tutorial_mode;
        /// <summary>
        /// Group holding the hint highlight and the hand. It is null when no hint is shown or after
        /// a drop missed the hinted spot.
        /// </summary>
        private Asset tutorial_asset;
        /// <summary>
        /// True from the first run of the press handler until release. It stops a press that lost
        /// its piece, for example by straying from the hint, from picking up another one before
        /// release.
        /// </summary>
        private bool mouse_down;
        /// <summary>
        /// Set when the scan in update finds an eaten meat entity. It changes the stored result,
        /// the win banner and several achievements.
        /// </summary>
        private bool meat_consumed;
        /// <summary>
        /// Rebuilt each update: the number of inactive entities below the screen whose type name
        /// contains Wood. Two or more unlock an achievement, and the count also gates a level-10
        /// achievement.
        /// </summary>
        private int crates_inactive;

        /// <summary>
        /// Hand sprite inside the current hint group. update swaps its texture at most about once a
        /// second.
        /// </summary>
        private Asset hand_asset;
        private TimeSpan? last_hand_timestamp;

        /// <summary>
        /// Helper bound to this screen, used for online level search, reporting, voting, loading
        /// and medal paths.
        /// </summary>
        private LevelHelper level_helper;
        /// <summary>
        /// Value of the level XML's id attribute, used for reporting, voting and the per-level
        /// rating record. It keeps its previous value when the attribute is missing.
        /// </summary>
        private int level_id;
        /// <summary>
        /// Switches the pause and result screens to the online-level button layout.
        /// </summary>
        public bool playing_online_level;

        /// <summary>
        /// Upgrade button on pause and result screens. update drops it as soon as the platform
        /// reports the upgrade as owned or unavailable.
        /// </summary>
        private Asset VipButton;

        /// <summary>
        /// Creates the lists and the helper, loads the level for the selected level and pack, then
        /// calls Reset. Reset has to come after loading because it builds the queue from the
        /// entities.
        /// </summary>
        public override void init()
        {
            index = 2;
            back_order = 1;

            entities = new List<Entity>();
            queue = new List<GameEntity>();

            should_hide_top_left = true;

            level_helper = new LevelHelper(this);

            sizes = new Dictionary<GameEntity, Vector2>();

            // Level 0 loads nothing. Pack 1 omits the suffix, so level 7 loads Level7 for pack 1
            // and Level7.3 for pack 3.
            if (WorldScreenBase.current_level > 0)
                LoadLevel("Level" + WorldScreenBase.current_level + (LevelSelectMenuScreenBase.pack > 1 ? "." + LevelSelectMenuScreenBase.pack : ""));

            Reset();

            level_timer = 100;
        }

        public override void load()
        {
            // The sound names must be in audio_to_load before base.load runs, since that list is
            // added to here.
            audio_to_load.AddRange(new string[] { "win", "loss", "bite", "qb1", "qb2", "qb3", "qb4", "qb5", "qb6" });
            base.load();
        }

        /// <summary>
        /// Before the screen closes, caps every non-group asset's exit fade at 300 ms. Assets with
        /// no exit transition, or one longer than 300 ms, get a new 300 ms fade; shorter ones keep
        /// theirs, and groups are left untouched.
        /// </summary>
        public override void unloading()
        {
            foreach (Asset asset in assets)
            {
                if (asset.end_transition == null || asset.end_transition.duration > 300)
                {
                    if (!(asset is Core.Classes.Render.Assets.AssetGroup))
                        asset.end_transition = new FadeTransition() { duration = 300 };
                }
            }
            base.unloading();
        }

        public override void unload()
        {
            // Teardown order: buttons first, then entities, then the entity list is dropped before
            // the base unload.
            unbindButtons();
            deleteEntities();
            entities = null;
            base.unload();
        }

        /// <summary>
        /// Removes every entity from the scene in descending order value, so higher-order entities
        /// go first, then empties the list. Each entry is treated as a GameEntity; a null list is
        /// skipped.
        /// </summary>
        public override void deleteEntities()
        {
            if (entities != null)
            {
                entities.Sort(delegate(Entity x, Entity y)
                {
                    return y.order.CompareTo(x.order);
                });
                foreach (GameEntity entity in entities)
                    removeEntity(entity);
                entities.Clear();
            }
        }

        public void LoadLevel(string path)
        {
            // Reads Levels/<path>.xml from the Android asset store. Reader and stream are closed
            // before the parsed element is handed on.
            Stream stream = AndroidWindow.context.Assets.Open("Levels/" + path + ".xml");
            StreamReader reader = new StreamReader(stream);
            XElement level = XElement.Load(reader);
            reader.Close();
            stream.Close();
            LoadLevelFromXML(level);
        }

        /// <summary>
        /// Builds the level in three passes over the XML children. The first pass creates one
        /// entity per element in document order and leaves it inactive. The second calls afterLoad
        /// on each entity once all of them exist. The third runs afterReposition and records each
        /// loaded size for Reset. Numbers are parsed with the invariant culture, so a decimal point
        /// reads the same under any device locale.
        /// </summary>
        public override void LoadLevelFromXML(XElement level)
        {
            if (level.Attribute("id") != null)
                level_id = int.Parse(level.Attribute("id").Value, CultureInfo.InvariantCulture);

            level_clicks = 0;
            level_name = "";
            int body_count = MainGame.world.BodyCount;
            foreach (XElement element in level.Elements())
            {
                // The type is resolved from its name. A resolved type that is not a GameEntity
                // stops the load with an InvalidCastException.
                Type entity_type = Type.GetType(element.Attribute("type").Value);
                if (entity_type != null && !typeof(GameEntity).IsAssignableFrom(entity_type))
                    throw new InvalidCastException("Level element type is not a GameEntity: " + entity_type.FullName);
                // This instance only carries the type. createEntity builds and registers a fresh
                // object of the same type and returns that one.
                GameEntity entity = (GameEntity)Activator.CreateInstance(entity_type);
                // With from_xml true, no partner is made for distance joints, so each element
                // yields exactly one entity.
                entity = (GameEntity)createEntity(entity, true);
                entity.rotate(float.Parse(element.Attribute("angle").Value, CultureInfo.InvariantCulture));
                entity.BodyNum = int.Parse(element.Attribute("body_num").Value, CultureInfo.InvariantCulture);
                entity.size = new Microsoft.Xna.Framework.Vector2(float.Parse(element.Attribute("scale_x").Value, CultureInfo.InvariantCulture), float.Parse(element.Attribute("scale_y").Value, CultureInfo.InvariantCulture));
                entity.resize();
                entity.SetActive(false);
                // File coordinates are whole numbers, and half the screen offset is added on each
                // axis. For example, x 200 with an offset X of 80 lands at 240.
                entity.move(new Microsoft.Xna.Framework.Vector2(int.Parse(element.Attribute("x").Value, CultureInfo.InvariantCulture) + GameRoot.offset.X / 2, int.Parse(element.Attribute("y").Value, CultureInfo.InvariantCulture) + GameRoot.offset.Y / 2), true);
                entity.update();
            }

            int new_id;
            foreach (XElement element in level.Elements())
            {
                // The element's id is used directly as an index into entities, so it must equal
                // the position its entity received in the first pass.
                new_id = int.Parse(element.Attribute("id").Value, CultureInfo.InvariantCulture);
                // ToList passes a copy, so afterLoad cannot change the list being indexed here.
                entities[new_id].afterLoad(entities.ToList(), element);
            }

            foreach (GameEntity entity in entities)
            {
                entity.afterReposition();
                sizes[entity] = entity.size;
            }

            // Achievements tied to the number of users the network reports online, at 100 and at
            // 500.
            if (MainGame.network.network.users_online >= 100)
                MainGame.network.unlockAchievement("hpg_ms2_crowded");
            if (MainGame.network.network.users_online >= 500)
                MainGame.network.unlockAchievement("hpg_ms2_full_house");
        }

        /// <summary>
        /// Per-frame driver. The first steps run even while paused: upgrade-button cleanup, the
        /// hint hand animation, progress geometry and growth, and Back handling. Everything after
        /// the pause check runs only while unpaused and active: timing, the drag handlers, the
        /// progress texture and the entity scan.
        /// </summary>
        public override void update()
        {
            base.update();

            // Once the upgrade is owned or cannot be bought, the button is removed and forgotten,
            // even in the middle of a pause or result screen.
            if (PlatformFunctions.HasVIPUpgrade || PlatformFunctions.NoVIPUpgrade)
            {
                if (VipButton != null)
                {
                    RemoveAsset(VipButton);
                    VipButton = null;
                }
            }

            if (hand_asset != null && hand_asset.render_object != null)
            {
                // Alternates between the two hand textures whenever more than one second has
                // passed since the last swap.
                if (last_hand_timestamp == null || (MainGame.TotalGameTime - last_hand_timestamp.Value).TotalSeconds > 1)
                {
                    last_hand_timestamp = MainGame.TotalGameTime;
                    hand_asset.render_object.texture = hand_asset.render_object.texture == GameRoot.textures["ui/hand"] ? GameRoot.textures["ui/hand_out"] : GameRoot.textures["ui/hand"];
                }
            }

            // Both rectangles are recomputed from progress_size on every update, before it grows,
            // so the texture cut later uses this update's value.
            progress_green_rect = new Rectangle(GameRoot.width / 2 - 131 + 3, 126, progress_size, 22);
            progress_green_start_rect = new Rectangle(251 - progress_size, 0, progress_size, 22);

            // Growth stops once a result is in or the game is paused. showSuccess pauses the game,
            // so it is reached from here only once per run.
            if (checking && !success && !fail && !MainGame.pause)
            {
                if(progress_size < 251)
                    progress_size++;
                else
                    showSuccess();
            }


            // Back is consumed here. During closing it does nothing, after a result it leaves for
            // level select, and otherwise it opens or closes the pause menu.
            if (back)
            {
                back = false;

                if (closing)
                    return;

                if (success || fail)
                {
                    MainGame.pause = false;
                    LevelSelectMenuScreenBase.show_levels = true;
                    setOverlay(Config.LevelSelectMenuType, true);
                    return;
                }
                else
                    togglePause();
            }

            // Paused or inactive screens stop here, which also freezes dragging and the fall
            // checks behind every pause or result screen.
            if (MainGame.pause || !active)
                return;
            
            // The 10-second timer starts on the first unpaused, active update after Reset, not
            // when the level loads.
            if (last_timestamp == null)
            {
                last_timestamp = MainGame.TotalGameTime;
                over_ten_seconds = false;
            }

            if ((MainGame.TotalGameTime - last_timestamp.Value).TotalSeconds >= 10)
                over_ten_seconds = true;

            // The timer counts down by 0.5 per unpaused update from 100 and stops at zero.
            if (level_timer > 0)
                level_timer-= .5f;

            // Drag handling runs only in play mode and only before a result.
            if (!WorldScreenBase.edit_state && !fail && !success)
            {
                // Press handler. While pieces remain, it takes the next queue entry and moves it
                // under the pointer each time it runs. down_queue carries the piece between runs,
                // so the guards that test down_queue == null only apply before a piece is picked
                // up.
                Helper.OnMouseDown(new Helper.DownTest(
                    delegate(bool in_range)
                    {
                        if (closing)
                            return;

                        if (queue_counter < queue.Count)
                        {
                            // In tutorial mode, a piece held more than 64 pixels from the hint
                            // point is put back inactive and asleep, and nothing is picked up on
                            // this run. The hint point is 32 pixels below the hint group's
                            // position.
                            if (tutorial_mode && tutorial_asset != null)
                            {
                                Vector2 pos = tutorial_asset.Position + new Vector2(0, 32);
                                Vector2 mouse_pos = new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y);

                                if (Vector2.Distance(pos, mouse_pos) > 64)
                                {
                                    if (down_queue != null)
                                    {
                                        down_queue.SetActive(false);

                                        if (down_queue.body != null)
                                            down_queue.body.SetAwake(false);

                                        down_queue = null;
                                    }

                                    return;
                                }
                            }

                            // No pickup starts on the pause or edit button. Returning here also
                            // leaves mouse_down unset.
                            if (down_queue == null && ((menu_button != null && menu_button.Rectangle.Contains(new Point(GameBase.mouse_state.X, GameBase.mouse_state.Y))) || (edit_button != null && edit_button.Rectangle.Contains(new Point(GameBase.mouse_state.X, GameBase.mouse_state.Y)))))
                                return;

                            // A press that already ran and holds no piece cannot pick one up until
                            // release.
                            if (down_queue == null && mouse_down)
                                return;

                            // Refreshes the hint before a pickup. When called with false,
                            // updateTutorials never returns false.
                            if (down_queue == null && !updateTutorials(false))
                                return;


                            down_queue = queue[queue_counter];

                            // While held, all fixtures become sensors, so the piece passes through
                            // other bodies instead of pushing them; Box2D still reports contacts
                            // for sensor fixtures.
                            for (Fixture fix = down_queue.body.GetFixtureList(); fix != null; fix = fix.GetNext())
                            {
                                fix.SetSensor(true);
                            }

                            // Red marks an overlap with any non-meat entity and green a free spot.
                            // The release handler reads these exact channel values to reject or
                            // accept the drop.
                            down_queue.color = down_queue.collisions.Where(item => !(item is MeatEntity)).Count() > 0 ? new Microsoft.Xna.Framework.Color(255, 0, 0) : new Microsoft.Xna.Framework.Color(0, 255, 0);
                            // Velocities are cleared on every run so the piece follows the pointer
                            // instead of falling.
                            down_queue.body.SetLinearVelocity(Microsoft.Xna.Framework.Vector2.Zero);
                            down_queue.body.SetAngularVelocity(0);
                            // On device builds the piece is lifted above the finger by 70 pixels
                            // plus half its scaled height. A texture 80 high at scale 1 sits 110
                            // pixels above the touch; the halving is integer division, applied
                            // before the scale.
                            down_queue.move(new Microsoft.Xna.Framework.Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y + (MainGame.DEVICE_BUILD ? -(70 + (int)(down_queue.texture.Height / 2 * down_queue.size.Y)) : 0)), false);
                            down_queue.SetActive(true);
                            down_queue.body.SetAwake(true);
                            down_queue.update();
                        }

                        mouse_down = true;
                    }
                ));

                // Release handler. A red piece, or a piece or pointer at or above the top edge, is
                // sent back inactive to the origin and stays at the same queue index. A green
                // piece with fixtures is placed if the tutorial check passes.
                Helper.OnMouseUp(new Helper.DownTest(
                    delegate(bool in_range)
                    {
                        if (closing)
                            return;

                        mouse_down = false;

                        if (down_queue != null)
                        {
                            if (down_queue.color.R == 255 || down_queue.position.Y <= 0 || GameBase.mouse_state.Y <= 0)
                            {
                                down_queue.SetActive(false);
                                down_queue.move(Microsoft.Xna.Framework.Vector2.Zero, false);
                                down_queue = null;
                                // down_queue is already null here, so updateTutorials uses
                                // queue_counter unchanged and restores the hint for the same
                                // piece.
                                updateTutorials(true);
                            }
                            else if (down_queue.color.G == 255 && down_queue.body != null && down_queue.body.GetFixtureList() != null)
                            {
                                // down_queue is still set, so the tutorial offset counts this
                                // piece as placed, and false means it landed away from the hinted
                                // spot. The piece is hidden at the origin but down_queue stays
                                // assigned, so the next press takes the same queue entry again
                                // without the pickup guards.
                                if (!updateTutorials(true))
                                {
                                    if (down_queue != null)
                                    {
                                        down_queue.SetActive(false);
                                        down_queue.move(Microsoft.Xna.Framework.Vector2.Zero, false);
                                    }

                                    return;
                                }
                

                                // Accepting the drop turns the piece into a normal solid body at
                                // rest: white, zero velocity, and fixtures no longer sensors.
                                down_queue.color = new Microsoft.Xna.Framework.Color(255, 255, 255);
                                down_queue.body.SetLinearVelocity(Microsoft.Xna.Framework.Vector2.Zero);
                                down_queue.body.SetAngularVelocity(0);

                                for (Fixture fix = down_queue.body.GetFixtureList(); fix != null; fix = fix.GetNext())
                                {
                                    fix.SetSensor(false);
                                }

                                // This entry's icon is removed before queue_counter moves on, then
                                // the remaining icons slide left into the freed slots.
                                RemoveAsset(top_queue_assets[queue_counter]);
                                queue_counter++;
                                UpdateTopQueuePositions(true);
                                down_queue = null;

                                // After the last piece, checking starts and the progress widgets
                                // appear. progress_bar keeps the green part so its texture can be
                                // cut each update.
                                if (queue_counter >= queue.Count)
                                {
                                    checking = true;
                                    AddAsset(new Asset() { asset = "progress_bg", tag = "finish_level", Align = Asset.RenderAlign.TopCenter, start_transition = new FadeTransition() { duration = 300 }, Position = new Vector2(GameRoot.width / 2, 120) });
                                    AddAsset(progress_bar = new Asset() { asset = "progress_green", tag = "finish_level", start_transition = new FadeTransition() { duration = 300 }, Position = new Vector2(progress_green_rect.X, progress_green_rect.Y) });
                                    AddAsset(new Asset() { asset = "checking_left", tag = "finish_level", start_transition = new FadeTransition() { duration = 300 }, Position = new Vector2(progress_green_rect.X - 5, progress_green_rect.Y - 4) });
                                    AddAsset(new Asset() { asset = "checking_icon", tag = "finish_level", Position = new Vector2(GameRoot.width / 2 + 110, 116), start_transition = new FadeTransition() { duration = 300 } });
                                }
                            }
                        }
                    }
                ));
            }

            if (checking)
            {
                // The green bar gets a new texture each update: a slice of the progress_green
                // atlas region, progress_size wide, offset inside that region by
                // progress_green_start_rect.
                progress_bar.render_object.texture = new AtlasTexture(new Rectangle(progress_green_start_rect.X + GameRoot.textures["progress_green"].Rectangle.X, progress_green_start_rect.Y + GameRoot.textures["progress_green"].Rectangle.Y, progress_size, GameRoot.textures["progress_green"].Rectangle.Height), GameRoot.textures["progress_green"].TextureInstance);
                progress_bar.render_object.texture.Update();
            }

            crates_inactive = 0;

            // Walks the list backwards. Eaten meat is handled once, guarded by meat_removed: its
            // body is disabled, its graphic removed and meat_consumed set. Any other entity more
            // than 100 pixels below the screen is disabled; if it was still active and stackable
            // during live play, the level fails.
            if (entities != null)
            {
                counter = entities.Count - 1;
                while (counter >= 0)
                {
                    if (entities[counter] is MeatEntity)
                    {
                        if (entities[counter].body != null && ((MeatEntity)entities[counter]).meat_eaten && !((MeatEntity)entities[counter]).meat_removed)
                        {
                            entities[counter].body.SetActive(false);
                            RemoveAsset(entities[counter].asset);
                            ((MeatEntity)entities[counter]).meat_removed = true;
                            meat_consumed = true;
                        }
                    }
                    else if (entities[counter].position.Y > GameRoot.height + 100)
                    {
                        if (entities[counter].body.IsActive())
                        {
                            entities[counter].SetActive(false);

                            if (((GameEntity)entities[counter]).stackable && !WorldScreenBase.edit_state && !fail && !success && !closing)
                                showFail();                           
                        }
                        else if (entities[counter].GetType().ToString().Contains("Wood"))
                            crates_inactive++;
                    }
                    counter--;
                }
            }


            if (crates_inactive >= 2)
                MainGame.network.unlockAchievement("hpg_ms2_unstoppable_force");

            ok_time = 0;

            // Steps of 4 from 0 reach 300 exactly after 75 increments. This only runs on updates
            // that get past the pause check.
            if (success && stars_counter < 300)
                stars_counter += 4;
        }

        /// <summary>
        /// Shows tutorial hints on levels 1 and 2 when the pack is at most 1, and checks drops
        /// there; any other pack or level returns true at once. The hint depends on offset:
        /// queue_counter, plus one on release while a piece is still held. Releasing the first
        /// piece gives offset 1, while a rejected drop (down_queue already null) gives 0. It
        /// returns false only on release at the check step, when the drop lands more than 50 pixels
        /// from the expected spot.
        /// </summary>
        private Boolean updateTutorials(bool mouse_up)
        {
            if (LevelSelectMenuScreenBase.pack > 1)
                return true;

            if (WorldScreenBase.current_level == 1 || WorldScreenBase.current_level == 2)
            {
                tutorial_mode = true;

                int offset = queue_counter;

                if (mouse_up)
                {
                    offset+=1;
                    if (down_queue == null)
                        offset--;
                }

                // The previous hint group is removed before any new one is added, so
                // tutorial_asset refers to at most one shown group.
                RemoveAsset(tutorial_asset);

                if (WorldScreenBase.current_level == 1)
                {
                    if (offset == 0)
                        addTutorialAsset(new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 - 10, GameRoot.height / 2 - 200));
                    // Level 1: the second hint, with an arrow, appears after the first piece and
                    // again on the release that completes the second.
                    if (offset == 1 || (offset == 2 && mouse_up == true))
                    {
                        RemoveAssetsByTag("tutorial");
                        addTutorialAsset(new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 + 80, GameRoot.height / 2 + 140));
                        AddAsset(new Asset() { asset = "tutorial_arrow1", Position = new Vector2(tutorial_asset.Rectangle.X, tutorial_asset.Rectangle.Y) + new Vector2(-45, -130), tag = "tutorial" });
                    }
                    if (offset == 2)
                    {
                        if (mouse_up)
                        {
                            // The drop is judged by the pointer, lifted 70 pixels on device builds
                            // as during the drag, against a fixed point near the centre. More than
                            // 50 pixels away rejects the drop and clears the hint.
                            Vector2 pos = new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 - 10, GameRoot.height / 2 - 60) + new Vector2(15, 32);
                            Vector2 sticky = new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y + (MainGame.DEVICE_BUILD ? -70 : 0));

                            if (Vector2.Distance(pos, sticky) > 50)
                            {
                                tutorial_asset = null;
                                return false;
                            }
                        }
                    }

                    // On the press that starts the second piece, the hint group just added is
                    // removed again. The arrow, which is only tagged, stays.
                    if (offset == 1 && !mouse_down && !mouse_up)
                    {
                        RemoveAsset(tutorial_asset);
                        tutorial_asset = null;
                    }
                    
                    // Offset 2 then replaces every tutorial-tagged asset with a single hint lower
                    // on the screen.
                    if (offset == 2)
                    {
                        RemoveAssetsByTag("tutorial");
                        addTutorialAsset(new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 - 10, GameRoot.height / 2 - 100 + 70));
                    }

                    // After the third piece, the hint moves higher for the next placement.
                    if (offset == 3)
                        addTutorialAsset(new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 - 10, GameRoot.height / 2 - 200 + 70));
                }

                // Level 2 follows the same pattern one piece later: an extra first hint, the arrow
                // from offset 2, and the distance check at offset 3.
                if (WorldScreenBase.current_level == 2)
                {
                    if (offset == 0)
                        addTutorialAsset(new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 - 120, GameRoot.height / 2));
                    if (offset == 1)
                        addTutorialAsset(new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 - 80, GameRoot.height / 2 - 100 + 70));
                    if (offset == 2 || (offset == 3 && mouse_up == true))
                    {
                        RemoveAssetsByTag("tutorial");
                        addTutorialAsset(new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 + 80, GameRoot.height / 2 + 140));
                        AddAsset(new Asset() { asset = "tutorial_arrow1", Position = new Vector2(tutorial_asset.Rectangle.X, tutorial_asset.Rectangle.Y) + new Vector2(-45, -130), tag = "tutorial" });
                    }
                    if (offset == 3)
                    {
                        if (mouse_up)
                        {
                            Vector2 pos = new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 - 10, GameRoot.height / 2 - 60) + new Vector2(15, 32);
                            Vector2 sticky = new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y + (MainGame.DEVICE_BUILD ? -70 : 0));

                            if (Vector2.Distance(pos, sticky) > 50)
                            {
                                tutorial_asset = null;
                                return false;
                            }
                        }
                    }

                    if (offset == 2 && !mouse_down && !mouse_up)
                    {
                        RemoveAsset(tutorial_asset);
                        tutorial_asset = null;
                    }

                    if (offset == 3)
                    {
                        RemoveAssetsByTag("tutorial");
                        addTutorialAsset(new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 + 60, GameRoot.height / 2 - 160 + 120));
                    }

                    // The fifth hint, shown after the fourth piece, ends level 2's sequence.
                    if (offset == 4)
                        addTutorialAsset(new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 - 80, GameRoot.height / 2 - 200 + 140));
                }
            }

            // Every path that did not reject a drop ends here.
            return true;
        }

        /// <summary>
        /// Flips the global pause and rebuilds the pause menu. Opening it dims the screen, shows an
        /// ad and swaps the pause button for a resume label and a button set. Closing it restores
        /// the pause button, hides the ad and removes the dimming. All menu assets carry the
        /// pause_buttons tag, so the removal at the start clears the previous set in both
        /// directions.
        /// </summary>
        private void togglePause()
        {
            MainGame.pause = !MainGame.pause;

            RemoveAssetsByTag("pause_buttons");

            if (MainGame.pause)
            {
                // The dimming is added before the buttons so it lies under them in add order.
                showAlert();

                MainGame.showAd();

                RemoveAsset(menu_button);

                AddAsset(new ButtonItemAsset()
                {
                    Align = Asset.RenderAlign.TopCenter,
                    Position = new Vector2(GameRoot.width / 2, 100 + (playing_online_level ? -30 : 0)),
                    tag = "pause_buttons",
                    asset = "paused",
                    start_transition = new FadeTransition() { duration = 500 },
                    end_transition = new FadeTransition() { duration = 300 },
                    click_callback = delegate()
                    {
                        // Each resume-style button checks pause first, so a late click after the
                        // menu closed does not reopen it.
                        if (MainGame.pause)
                            togglePause();
                    }
                });

                // The upgrade button is dropped before being added when the upgrade is owned or
                // unavailable; otherwise update removes it if that changes later.
                VipButton = new VIPButtonAsset() { Position = new Vector2(GameRoot.width - 92, 12) };
                VipButton.tag = "pause_buttons";

                if (PlatformFunctions.HasVIPUpgrade || PlatformFunctions.NoVIPUpgrade)
                    VipButton = null;
                else
                    AddAsset(VipButton);

                // Level select and the online buttons are left out while the editor is in use.
                if (!WorldScreenBase.editing)
                {
                    addOnlineButtons("pause_buttons");

                    AddAsset(new AssetGroupButton()
                    {
                        Align = Asset.RenderAlign.TopCenter,
                        start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                        end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                        Position = new Vector2(GameRoot.width / 2 - 170, GameRoot.height - 230),
                        tag = "pause_buttons",
                        click_callback = delegate()
                        {
                           MainGame.pause = false;
                           LevelSelectMenuScreenBase.show_levels = true;
                           setOverlay(Config.LevelSelectMenuType, true);
                        },
                        tooltip_text = Strings.Current.level_select
                    }.AddAssets(new Asset()
                    {
                        asset = "ui/button_small"
                    }, new Asset()
                    {
                        asset = "ui/button_levels_small",
                        Position = new Vector2(26, 27)
                    }));


                }

                // Restart unpauses first, then hideFail resets the level, which also clears result
                // assets and re-adds the pause button.
                AddAsset(new AssetGroupButton()
                {
                    Align = Asset.RenderAlign.TopCenter,
                    start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left },
                    end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left },
                    Position = new Vector2(GameRoot.width / 2 + 170, GameRoot.height - 230),
                    tag = "pause_buttons",
                    click_callback = delegate()
                    {
                        if (MainGame.pause)
                        {
                            togglePause();
                            hideFail();
                        }
                    },
                    tooltip_text = Strings.Current.restart_level
                }.AddAssets(new Asset()
                {
                    asset = "ui/button_small"
                }, new Asset()
                {
                    asset = "ui/button_restart_small",
                    Position = new Vector2(21, 25)
                }));

                // The large centre button only resumes play; the level stays as it was.
                AddAsset(new AssetGroupButton()
                {
                    Align = Asset.RenderAlign.TopCenter,
                    start_transition = new FadeTransition() { duration = 500 },
                    end_transition = new FadeTransition() { duration = 300 },
                    Position = new Vector2(GameRoot.width / 2, GameRoot.height - 290),
                    tag = "pause_buttons",
                    click_callback = delegate()
                    {
                        if (MainGame.pause)
                            togglePause();
                    },
                    tooltip_text = Strings.Current.resume_game
                }.AddAssets(new Asset()
                {
                    asset = "ui/button_large"
                }, new Asset()
                {
                    asset = "ui/button_play_large",
                    Position = new Vector2(51, 37)
                }));
            }
            else
            {
                addMenuButton();
                
                MainGame.hideAd();
                RemoveAsset(alert);
            }
        }

        /// <summary>
        /// Only for online levels, adds three buttons under the given tag, so they leave together
        /// with the menu or result screen: find a player level, report this level, and reopen a
        /// stored level.
        /// </summary>
        private void addOnlineButtons(string tag)
        {

            if (playing_online_level)
            {
                AddAsset(new AssetGroupButton()
                {
                    Align = Asset.RenderAlign.TopCenter,
                    start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left },
                    end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left },
                    Position = new Vector2(GameRoot.width / 2 + 130, GameRoot.height - 400),
                    tag = tag,
                    click_callback = delegate()
                    {
                        level_helper.findUserLevel();
                    },
                    tooltip_text = Strings.Current.FindPlayerCreatedLevel
                }.AddAssets(new Asset()
                {
                    asset = "ui/button_small"
                }, new Asset()
                {
                    asset = "editor/icon_browse_online",
                    Position = new Vector2(29, 27)
                }));

                // Declared before it is assigned so its own click callback can capture it and
                // remove the button once the report call answers.
                AssetGroupButton report_button = null;

                report_button = new AssetGroupButton()
                {
                    Align = Asset.RenderAlign.TopCenter,
                    start_transition = new FadeTransition() { duration = 500 },
                    end_transition = new FadeTransition() { duration = 500 },
                    Position = new Vector2(GameRoot.width / 2, GameRoot.height - 400),
                    tag = tag,
                    click_callback = delegate()
                    {
                        level_helper.ReportLevel(level_id, delegate(XElement element) {
                            RemoveAsset(report_button);
                        });
                    },
                    tooltip_text = Strings.Current.Report
                };

                report_button.AddAssets(new Asset()
                {
                    asset = "ui/button_small"
                }, new Asset()
                {
                    asset = "network/report",
                    Position = new Vector2(41, 18)
                });

                AddAsset(report_button);

                AddAsset(new AssetGroupButton()
                {
                    Align = Asset.RenderAlign.TopCenter,
                    start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                    end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                    Position = new Vector2(GameRoot.width / 2 - 130, GameRoot.height - 400),
                    tag = tag,
                    click_callback = delegate()
                    {
                        // The popup returns an id, and the level is then read from local level
                        // storage under level<id> and played.
                        level_helper.showLoadPopup(delegate(int level_id)
                        {
                            level_helper.playLevel(MainGame.level_storage.ReadXML("level" + level_id));
                        }, MainGame.level_storage);
                    },
                    tooltip_text = Strings.Current.OpenPreviousLevels
                }.AddAssets(new Asset()
                {
                    asset = "ui/button_small"
                }, new Asset()
                {
                    asset = "editor/icon_browse_folder",
                    Position = new Vector2(19, 27)
                }));
            }
        }

        /// <summary>
        /// Every call pauses, plays the win sound and puts all bodies to sleep. The rest happens
        /// only on the first call of a run, guarded by success: it records the result, unlocks
        /// achievements from the stored results of all packs, and builds the result screen. In play
        /// that screen has share, scores and navigation; when testing from the editor it has a
        /// single button back to the editor. An ad is shown at the end of every call.
        /// </summary>
        private void showSuccess()
        {
            MainGame.pause = true;
            GameBase.PlaySound("win", 1f);

            foreach (GameEntity entity in entities)
                entity.body.SetAwake(false);

            // Offline levels ask for a vote at fixed levels. Online play asks once the stored
            // level count is above 10, under the shared 0/0 key.
            if (!playing_online_level)
                CheckVotePopup(WorldScreenBase.current_level, LevelSelectMenuScreenBase.pack);
            else
            {
                int total_levels = int.Parse(MainGame.level_storage.get("total_levels", "0"), CultureInfo.InvariantCulture);
                if (total_levels > 10)
                    CheckVotePopup(0, 0);
            }

            Overlay current_overlay = this;

            if (!success)
            {
                stars_counter = 0;
                success = true;

                // Stored result for this level and pack, or -1 when it was never completed; any
                // stored value means this run is a replay.
                int saved_stars = int.Parse(MainGame.storage.get("stars" + WorldScreenBase.current_level + "." + LevelSelectMenuScreenBase.pack, "-1"), CultureInfo.InvariantCulture);
                if (saved_stars >= 0)
                    MainGame.network.unlockAchievement("hpg_ms2_full_cycle");

                if (!over_ten_seconds)
                    MainGame.network.unlockAchievement("hpg_ms2_bullet_time");

                if(meat_consumed)
                    level_stars = 1;

                // A new result is stored only when it is at least the old one, so a stored 1 is
                // never replaced by 0. A first completion always stores, since -1 is lower than
                // both results.
                if(level_stars >= saved_stars)
                    MainGame.storage.set("stars" + WorldScreenBase.current_level + "." + LevelSelectMenuScreenBase.pack, level_stars.ToString(CultureInfo.InvariantCulture));

                if(WorldScreenBase.current_level == 2 && LevelSelectMenuScreenBase.pack == 1)
                    MainGame.network.unlockAchievement("hpg_ms2_lets_rock");

                if (WorldScreenBase.current_level == 10 && LevelSelectMenuScreenBase.pack == 1 && crates_inactive == 0)
                    MainGame.network.unlockAchievement("hpg_ms2_immovable_object");

                if (WorldScreenBase.current_level == 20 && LevelSelectMenuScreenBase.pack == 1)
                    MainGame.network.unlockAchievement("hpg_ms2_reddit");

                if (WorldScreenBase.current_level == 25 && LevelSelectMenuScreenBase.pack == 1)
                    MainGame.network.unlockAchievement("hpg_ms2_magnets");

                if (!meat_consumed)
                    MainGame.network.unlockAchievement("hpg_ms2_monster_stack");

                // Recounts stored results across all packs: completed levels (value 0 or more) and
                // levels with a positive value, per pack and in total. Pack numbers are list
                // positions plus one, matching the storage key format.
                if (LevelSelectMenuScreenBase.packs != null)
                {
                    int total_total_stars = 0;

                    foreach (LevelSelectMenuScreenBase.Pack p in LevelSelectMenuScreenBase.packs)
                    {
                        Boolean all_completed = true;
                        int levels_completed = 0;
                        int levels_three_stars = 0;
                        int current_pack = LevelSelectMenuScreenBase.packs.IndexOf(p) + 1;

                        for (int level = 1; level <= p.total_levels; level++)
                        {
                            int s = int.Parse(MainGame.storage.get("stars" + level + "." + current_pack, "-1"), CultureInfo.InvariantCulture);

                            if (s >= 0)
                            {
                                levels_completed++;

                                if (s > 0)
                                {
                                    levels_three_stars++;
                                    total_total_stars++;
                                }
                            }
                            else
                                all_completed = false;
                        }

                        // Per-pack achievements: 25 positive results in pack 1, 2 or 13; 10
                        // completions in any pack; every level of pack 1 completed.
                        if (current_pack == 1 && levels_three_stars >= 25)
                            MainGame.network.unlockAchievement("hpg_ms2_pc_race");

                        if (current_pack == 2 && levels_three_stars >= 25)
                            MainGame.network.unlockAchievement("hpg_ms2_tired_of_hunger");

                        if (current_pack == 13 && levels_three_stars >= 25)
                            MainGame.network.unlockAchievement("hpg_ms2_halloween");

                        if (levels_completed >= 10)
                            MainGame.network.unlockAchievement("hpg_ms2_challenge_accepted");

                        if (all_completed && current_pack == 1)
                            MainGame.network.unlockAchievement("hpg_ms2_super_stack");
                    }

                    // Achievements for the total of positive results over all packs, at 100, 200
                    // and 300.
                    if(total_total_stars >= 100)
                        MainGame.network.unlockAchievement("hpg_ms2_novice");

                    if (total_total_stars >= 200)
                        MainGame.network.unlockAchievement("hpg_ms2_expert");

                    if (total_total_stars >= 300)
                        MainGame.network.unlockAchievement("hpg_ms2_master");
                }

                // Dimming is added before the banner and buttons so it lies under them.
                showAlert();

                AddAsset(new Asset()
                {
                    asset = meat_consumed ? "win2" : "win",
                    Align = Asset.RenderAlign.TopCenter,
                    Position = new Vector2(GameRoot.width / 2, 100),
                    start_transition = new FadeTransition() { duration = 500 },
                    end_transition = new FadeTransition() { duration = 300 },
                    tag = "finish_level"
                });

                VipButton = new VIPButtonAsset() { Position = new Vector2(GameRoot.width - 92, 12) };
                VipButton.tag = "finish_level";

                if (PlatformFunctions.HasVIPUpgrade || PlatformFunctions.NoVIPUpgrade)
                    VipButton = null;
                else
                    AddAsset(VipButton);

                // In play, the result screen offers share and scores. Offline levels add level
                // select, restart and next; online levels add level select, load, restart and the
                // rating buttons.
                if (!WorldScreenBase.editing)
                {
                    AddAsset(new AssetGroupButton()
                    {
                        Align = Asset.RenderAlign.TopCenter,
                        start_transition = new FadeTransition() { duration = 500 },
                        end_transition = new FadeTransition() { duration = 500 },
                        Position = new Vector2(GameRoot.width / 2 + 190, 300),
                        Scale = new Microsoft.Xna.Framework.Vector2(0.75f, 0.75f),
                        tag = "finish_level",
                        click_callback = delegate()
                        {
                            MainGame.network.unlockAchievement("hpg_ms2_cry_everytim");

                            ZalviRelOverlay overlay = (ZalviRelOverlay)getOverlay(typeof(ZalviRelOverlay));

                            ShareLinkTask shareLinkTask = new ShareLinkTask();
                            shareLinkTask.Title = overlay.long_game_name + (Config.NOADS ? "- Mobile phone game" : " - FREE Mobile phone game");
                            shareLinkTask.LinkUri = new Uri("http://zalvirelgames.com/" + overlay.game_name, UriKind.Absolute);

                            // The share text differs for online levels; offline it names the level
                            // number and the pack name.
                            if (playing_online_level)
                                shareLinkTask.Message = "Check out user created levels in " + overlay.long_game_name + ". Hundreds of levels to play! @zalvirelgames";
                            else
                                shareLinkTask.Message = "I just beat level #" + WorldScreenBase.current_level + " of the " + LevelSelectMenuScreenBase.pack_name + " level pack. @zalvirelgames";

                            shareLinkTask.Show();
                        },
                        tooltip_text = Strings.Current.share
                    }.AddAssets(new Asset()
                    {
                        asset = "ui/button_medium"
                    }, new Asset()
                    {
                        asset = "ui/button_share_medium",
                        Position = new Vector2(17, 25)
                    }));

                    AddAsset(new AssetGroupButton()
                    {
                        Align = Asset.RenderAlign.TopCenter,
                        start_transition = new FadeTransition() { duration = 500 },
                        end_transition = new FadeTransition() { duration = 500 },
                        Position = new Vector2(GameRoot.width / 2 - 190, 300),
                        tag = "finish_level",
                        click_callback = delegate()
                        {
                            ZalviRelOverlay overlay = (ZalviRelOverlay)getOverlay(typeof(ZalviRelOverlay));
                            overlay.ShowScores(!playing_online_level);
                        },
                        tooltip_text = Strings.Current.scores
                    }.AddAssets(new Asset()
                    {
                        asset = level_helper.getMedalPath(!playing_online_level)
                    })); 

                    if (!WorldScreenBase.editing && !playing_online_level)
                        AddAsset(new AssetGroupButton()
                        {
                            Align = Asset.RenderAlign.TopCenter,
                            start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                            end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                            Position = new Vector2(GameRoot.width / 2 - 170, GameRoot.height - 230),
                            tag = "finish_level",
                            click_callback = delegate()
                            {
                                MainGame.pause = false;
                                LevelSelectMenuScreenBase.show_levels = true;
                                setOverlay(Config.LevelSelectMenuType, true);
                            },
                            tooltip_text = Strings.Current.level_select
                        }.AddAssets(new Asset()
                        {
                            asset = "ui/button_small"
                        }, new Asset()
                        {
                            asset = "ui/button_levels_small",
                            Position = new Vector2(26, 27)
                        }));

                    if (!playing_online_level)
                    {
                        AddAsset(new AssetGroupButton()
                        {
                            Align = Asset.RenderAlign.TopCenter,
                            start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left },
                            end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left },
                            Position = new Vector2(GameRoot.width / 2 + 170, GameRoot.height - 230),
                            tag = "finish_level",
                            click_callback = delegate()
                            {
                                if (MainGame.pause)
                                {
                                    togglePause();
                                    hideFail();
                                }
                            },
                            tooltip_text = Strings.Current.restart_level
                        }.AddAssets(new Asset()
                        {
                            asset = "ui/button_small"
                        }, new Asset()
                        {
                            asset = "ui/button_restart_small",
                            Position = new Vector2(21, 25)
                        }));

                        AddAsset(new AssetGroupButton()
                        {
                            Align = Asset.RenderAlign.TopCenter,
                            start_transition = new FadeTransition() { duration = 500 },
                            end_transition = new FadeTransition() { duration = 300 },
                            Position = new Vector2(GameRoot.width / 2, GameRoot.height - 290),
                            tag = "finish_level",
                            click_callback = delegate()
                            {
                                // Next reopens this screen type for the following level of the
                                // pack, after deactivating the captured current instance. After
                                // the last level it moves to the next pack, clamped to the pack
                                // count, and opens level select; finishing the last level of the
                                // last of 3 packs keeps pack 3.
                                if (WorldScreenBase.current_level < LevelSelectMenuScreenBase.total_levels)
                                {
                                    WorldScreenBase.current_level++;
                                    MainGame.deactivateOverlay(current_overlay);
                                    setOverlay(typeof(MainGameScreen), false);
                                }
                                else
                                {
                                    LevelSelectMenuScreenBase.pack++;

                                    if (LevelSelectMenuScreenBase.pack > LevelSelectMenuScreenBase.packs.Count)
                                        LevelSelectMenuScreenBase.pack = LevelSelectMenuScreenBase.packs.Count;

                                    MainGame.pause = false;
                                    LevelSelectMenuScreenBase.show_levels = true;
                                    setOverlay(Config.LevelSelectMenuType, true);
                                }
                            },
                            tooltip_text = WorldScreenBase.current_level < LevelSelectMenuScreenBase.total_levels ? Strings.Current.next : Strings.Current.level_select
                        }.AddAssets(new Asset()
                        {
                            asset = "ui/button_large"
                        }, new Asset()
                        {
                            asset = "ui/button_next_level",
                            Position = new Vector2(41, 37)
                        }));
                    }
                    else
                    {
                        AddAsset(new AssetGroupButton()
                        {
                            Align = Asset.RenderAlign.TopCenter,
                            start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                            end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                            Position = new Vector2(GameRoot.width / 2 - 120, GameRoot.height - 400),
                            tag = "finish_level",
                            click_callback = delegate()
                            {
                                MainGame.pause = false;
                                LevelSelectMenuScreenBase.show_levels = true;
                                setOverlay(Config.LevelSelectMenuType, true);
                            },
                            tooltip_text = Strings.Current.level_select
                        }.AddAssets(new Asset()
                        {
                            asset = "ui/button_small"
                        }, new Asset()
                        {
                            asset = "ui/button_levels_small",
                            Position = new Vector2(26, 27)
                        }));

                        AddAsset(new AssetGroupButton()
                        {
                            Align = Asset.RenderAlign.TopCenter,
                            start_transition = new FadeTransition() { duration = 500 },
                            end_transition = new FadeTransition() { duration = 500 },
                            Position = new Vector2(GameRoot.width / 2, GameRoot.height - 400),
                            tag = "finish_level",
                            click_callback = delegate()
                            {
                                level_helper.showLoadPopup(delegate(int level_id)
                                {
                                    level_helper.playLevel(MainGame.level_storage.ReadXML("level" + level_id));
                                }, MainGame.level_storage);
                            },
                            tooltip_text = Strings.Current.OpenPreviousLevels
                        }.AddAssets(new Asset()
                        {
                            asset = "ui/button_small"
                        }, new Asset()
                        {
                            asset = "editor/icon_browse_folder",
                            Position = new Vector2(19, 27)
                        }));

                        AddAsset(new AssetGroupButton()
                        {
                            Align = Asset.RenderAlign.TopCenter,
                            start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left },
                            end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left },
                            Position = new Vector2(GameRoot.width / 2 + 120, GameRoot.height - 400),
                            tag = "finish_level",
                            click_callback = delegate()
                            {
                                if(MainGame.pause)
                                {
                                    togglePause();
                                    hideFail();
                                }
                            },
                            tooltip_text = Strings.Current.restart_level
                        }.AddAssets(new Asset()
                        {
                            asset = "ui/button_small"
                        }, new Asset()
                        {
                            asset = "ui/button_restart_small",
                            Position = new Vector2(21, 25)
                        }));

                        addLikeButtons();
                    }
                }
                else
                {
                    // When testing from the editor, the only action returns to the editor; a win
                    // with meat eaten is first recorded for the editor.
                    MainGame.network.unlockAchievement("hpg_ms2_testing_level");

                    AddAsset(new AssetGroupButton()
                    {
                        Align = Asset.RenderAlign.TopCenter,
                        start_transition = new FadeTransition() { duration = 500 },
                        end_transition = new FadeTransition() { duration = 300 },
                        Position = new Vector2(GameRoot.width / 2, GameRoot.height - 290),
                        tag = "finish_level",
                        click_callback = delegate()
                        {
                            if (meat_consumed)
                                EditScreen.beat_level_last = true;

                            ToggleEditMode();
                        },
                        tooltip_text = Strings.Current.level_editor
                    }.AddAssets(new Asset()
                    {
                        asset = "ui/button_medium"
                    }, new Asset()
                    {
                        asset = "ui/button_editor_medium",
                        Position = new Vector2(21, 27)
                    }));
                }
            }


            MainGame.showAd();
        }

        /// <summary>
        /// Shows the vote popup at most once per listed level and pack pair: levels 5, 10 and 25 of
        /// pack 1, level 25 of pack 2, and the 0/0 pair used for online levels. The flag is saved
        /// before the popup opens, for example under vote_complete_25_2. If the network storage
        /// holds the share achievement, nothing is shown.
        /// </summary>
        private void CheckVotePopup(int level, int pack)
        {
            if(Network.storage != null && Network.storage.ContainsKey("achievement_hpg_ms2_cry_everytim"))
                return;

            if (level == 5 && pack == 1 || level == 10 && pack == 1 || level == 25 && pack == 1 || level == 25 && pack == 2 || (level == 0 && pack == 0))
            {
                int vote_complete = int.Parse(MainGame.level_storage.get("vote_complete_" + level + "_" + pack, "0"), CultureInfo.InvariantCulture);

                if (vote_complete == 0)
                {
                    MainGame.level_storage.set("vote_complete_" + level + "_" + pack, "1");

                    MainGame.activateOverlay(new VotePopup());
                }
            }
        }

        /// <summary>
        /// Rebuilds the online rating buttons. A stored level_complete value above 0 means the
        /// level was already rated: it shows a medal with a plus sign and that value, plus a
        /// find-level button. Otherwise like and dislike each send a vote, then store 2 (meat
        /// eaten) or 1 and rebuild into the rated view. Only a like also adds that 2 or 1 to the
        /// medal points.
        /// </summary>
        private void addLikeButtons()
        {
            int complete_type;
            // Old rating buttons are removed first, so rebuilding after a vote never stacks two
            // sets.
            RemoveAssetsByTag("like_buttons");
            complete_type = int.Parse(MainGame.level_storage.get("level_complete_" + level_id, "0"), CultureInfo.InvariantCulture);

            if (complete_type > 0)
            {
                AddAsset(new AssetGroupButton()
                {
                    Align = Asset.RenderAlign.TopCenter,
                    start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Down },
                    end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Down },
                    Position = new Vector2(GameRoot.width / 2 - 10 - 55, GameRoot.height - 222),
                    tag = "like_buttons",
                    click_callback = delegate()
                    {
                        ZalviRelOverlay overlay = (ZalviRelOverlay)getOverlay(typeof(ZalviRelOverlay));
                        overlay.ShowScores(!playing_online_level);
                    },
                    tooltip_text = Strings.Current.scores
                }.AddAssets(new Asset()
                {
                    asset = "network/medals/1"
                }, new FontAsset()
                {
                    Color = Microsoft.Xna.Framework.Color.White,
                    Position = new Vector2(65, 20),
                    asset = MainGame.Font,
                    text = "+ " + complete_type
                }));

                AddAsset(new AssetGroupButton()
                {
                    Align = Asset.RenderAlign.TopCenter,
                    start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Down },
                    end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Down },
                    Position = new Vector2(GameRoot.width / 2 + 55, GameRoot.height - 240),
                    tag = "like_buttons",
                    click_callback = delegate()
                    {
                        level_helper.findUserLevel();
                    },
                    tooltip_text = Strings.Current.FindPlayerCreatedLevel
                }.AddAssets(new Asset()
                {
                    asset = "ui/button_small"
                }, new Asset()
                {
                    asset = "editor/icon_browse_online",
                    Position = new Vector2(29, 27)
                }));
            }
            else
            {
                AddAsset(new AssetGroupButton()
                {
                    Align = Asset.RenderAlign.TopCenter,
                    start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                    end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                    Position = new Vector2(GameRoot.width / 2 - 30 - 55, GameRoot.height - 260),
                    tag = "like_buttons",
                    click_callback = delegate()
                    {
                        level_helper.Vote(level_id, meat_consumed, true, delegate()
                        {
                            MainGame.level_storage.set("level_complete_" + level_id, meat_consumed ? "2" : "1");
                            addLikeButtons();

                            int current_points = level_helper.getCurrentMedalPoints();
                            level_helper.saveMedalPoints(current_points + (meat_consumed ? 2 : 1));
                        });
                    },
                    tooltip_text = Strings.Current.Like
                }.AddAssets(new Asset()
                {
                    asset = "network/icon_like"
                }));

                AddAsset(new AssetGroupButton()
                {
                    Align = Asset.RenderAlign.TopCenter,
                    start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left },
                    end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left },
                    Position = new Vector2(GameRoot.width / 2 + 30 + 55, GameRoot.height - 260 + 36),
                    tag = "like_buttons",
                    click_callback = delegate()
                    {
                        level_helper.Vote(level_id, meat_consumed, false, delegate()
                        {
                            MainGame.level_storage.set("level_complete_" + level_id, meat_consumed ? "2" : "1");
                            addLikeButtons();
                        });
                    },
                    tooltip_text = Strings.Current.Dislike
                }.AddAssets(new Asset()
                {
                    asset = "network/icon_dislike"
                }));
            }
        }

        /// <summary>
        /// Handles a loss the same way showSuccess handles a win. Every call pauses, plays the loss
        /// sound and puts all bodies to sleep; the rest runs only on the first call, guarded by
        /// fail. Achievements depend on progress having started, on meat having been eaten, and on
        /// exactly one piece having been placed. In play the screen offers scores, online buttons,
        /// level select and restart; from the editor, its restart button returns to the editor.
        /// </summary>
        private void showFail()
        {
            MainGame.pause = true;
            GameBase.PlaySound("loss", 1f);

            foreach (GameEntity entity in entities)
                entity.body.SetAwake(false);

            if (!fail)
            {
                fail = true;

                showAlert();

                // Progress above zero means every piece had been placed and the check was running
                // when something fell.
                if (progress_size > 0)
                    MainGame.network.unlockAchievement("hpg_ms2_so_close");

                if (meat_consumed)
                    MainGame.network.unlockAchievement("hpg_ms2_pipe_dream");

                if (queue_counter == 1)
                    MainGame.network.unlockAchievement("hpg_ms2_do_not_want");

                VipButton = new VIPButtonAsset() { Position = new Vector2(GameRoot.width - 92, 12) };
                VipButton.tag = "finish_level";

                if (PlatformFunctions.HasVIPUpgrade || PlatformFunctions.NoVIPUpgrade)
                    VipButton = null;
                else
                    AddAsset(VipButton);

                AddAsset(new Asset()
                {
                    asset = "loss",
                    Align = Asset.RenderAlign.TopCenter,
                    Position = new Vector2(GameRoot.width / 2, 100),
                    start_transition = new FadeTransition() { duration = 500 },
                    end_transition = new FadeTransition() { duration = 300 },
                    tag = "finish_level"
                });

                AddAsset(new AssetGroupButton()
                {
                    Align = Asset.RenderAlign.TopCenter,
                    start_transition = new FadeTransition() { duration = 500 },
                    end_transition = new FadeTransition() { duration = 500 },
                    Position = new Vector2(GameRoot.width / 2 - 190, 300),
                    tag = "finish_level",
                    click_callback = delegate()
                    {
                        ZalviRelOverlay overlay = (ZalviRelOverlay)getOverlay(typeof(ZalviRelOverlay));
                        overlay.ShowScores(!playing_online_level);
                    },
                    tooltip_text = Strings.Current.scores
                }.AddAssets(new Asset()
                {
                    asset = level_helper.getMedalPath(!playing_online_level)
                }));

                if (!WorldScreenBase.editing)
                {
                    addOnlineButtons("finish_level");

                    AddAsset(new AssetGroupButton()
                    {
                        Align = Asset.RenderAlign.TopCenter,
                        start_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                        end_transition = new SlideTransition() { duration = 500, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Right },
                        Position = new Vector2(GameRoot.width / 2 - 170, GameRoot.height - 230),
                        tag = "finish_level",
                        click_callback = delegate()
                        {
                            MainGame.pause = false;
                            LevelSelectMenuScreenBase.show_levels = true;
                            setOverlay(Config.LevelSelectMenuType, true);
                        },
                        tooltip_text = Strings.Current.level_select
                    }.AddAssets(new Asset()
                    {
                        asset = "ui/button_small"
                    }, new Asset()
                    {
                        asset = "ui/button_levels_small",
                        Position = new Vector2(26, 27)
                    }));

                    AddAsset(new AssetGroupButton()
                    {
                        Align = Asset.RenderAlign.TopCenter,
                        start_transition = new FadeTransition() { duration = 500 },
                        end_transition = new FadeTransition() { duration = 300 },
                        Position = new Vector2(GameRoot.width / 2, GameRoot.height - 290),
                        tag = "finish_level",
                        click_callback = delegate()
                        {
                            // Guarded by fail, so a second click after the reset does nothing.
                            if (fail)
                                hideFail();
                        },
                        tooltip_text = Strings.Current.restart_level
                    }.AddAssets(new Asset()
                    {
                        asset = "ui/button_large"
                    }, new Asset()
                    {
                        asset = "ui/button_restart_large",
                        Position = new Vector2(37, 37)
                    }));
                }
                else
                {
                    AddAsset(new AssetGroupButton()
                    {
                        Align = Asset.RenderAlign.TopCenter,
                        start_transition = new FadeTransition() { duration = 500 },
                        end_transition = new FadeTransition() { duration = 500 },
                        Position = new Vector2(GameRoot.width / 2, GameRoot.height - 290),
                        tag = "finish_level",
                        click_callback = delegate()
                        {
                            ToggleEditMode();
                        },
                        tooltip_text = Strings.Current.restart_level
                    }.AddAssets(new Asset()
                    {
                        asset = "ui/button_large"
                    }, new Asset()
                    {
                        asset = "ui/button_restart_large",
                        Position = new Vector2(37, 37)
                    }));
                }
            }

            MainGame.showAd();
        }

        /// <summary>
        /// Delegates to the editor overlay, then clears result and rating assets from this screen.
        /// </summary>
        public override void ToggleEditMode()
        {
            ((EditScreen)getOverlay(typeof(EditScreen))).ToggleEditMode();
            RemoveAssetsByTag("finish_level");
            RemoveAssetsByTag("like_buttons");
        }

        /// <summary>
        /// Restarting after a loss is a full Reset of the level.
        /// </summary>
        private void hideFail()
        {
            Reset();

        }

        /// <summary>
        /// Creates a fresh object of the given entity's runtime type, appends it, gives it its list
        /// position as id, places it at the pointer as a static world object and registers it. For
        /// a distance joint not loaded from XML, a partner of the same type is made at the screen
        /// centre and the two are linked through child. Only the first entity is returned.
        /// </summary>
        private Entity createEntity(Entity current_type, bool from_xml)
        {
            Entity entity = (Entity)Activator.CreateInstance(current_type.GetType());
            entities.Add(entity);
            // Right after Add, IndexOf finds the new last position, which the XML loader relies on
            // when indexing by id.
            entity.id = entities.IndexOf(entity);
            entity.position = new Microsoft.Xna.Framework.Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y);
            entity.dynamic = false;
            entity.world_object = true;

            AddEntity(entity);

            if (entity is DistanceJointEntity)
            {
                if (!from_xml)
                {
                    DistanceJointEntity entity_b = (DistanceJointEntity)Activator.CreateInstance(current_type.GetType());
                    entities.Add(entity_b);
                    entity_b.id = entities.IndexOf(entity_b);
                    entity_b.position = new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2, GameRoot.height / 2);
                    entity_b.dynamic = false;
                    entity_b.world_object = true;

                    ((DistanceJointEntity)entity).child = entity_b;
                    entity_b.child = (DistanceJointEntity)entity;

                    AddEntity(entity_b);
                }
            }

            return entity;
        }

        /// <summary>
        /// Returns the level to its starting state. It clears result, tutorial and rating assets
        /// and the dimming, resets every flag and counter, and puts each entity back at its editor
        /// position. It then rebuilds the queue from the stackable entities, re-adds the pause or
        /// editor buttons, places the first hint and lays out one bottom icon per queued piece.
        /// MainGame.pause is cleared here as well.
        /// </summary>
        public override void Reset()
        {
            unbindButtons();

            MainGame.hideAd();
            RemoveAsset(alert);

            RemoveAssetsByTag("finish_level");
            RemoveAssetsByTag("tutorial");
            RemoveAssetsByTag("like_buttons");

            last_timestamp = null;

            top_queue_assets = new List<Asset>();

            int body_count = MainGame.world.BodyCount;
            // Seed is level plus 1000 times pack, so level 3 of pack 2 always seeds 2003.
            monster_rand = new Random(WorldScreenBase.current_level + LevelSelectMenuScreenBase.pack * 1000);

            meat_consumed = false;
            level_stars = 0;

            MainGame.pause = false;

            stars_counter = 0;
            fail = false;
            success = false;
            will_fail = false;
            checking = false;
            clicks = 0;
            down_queue = null;
            progress_size = 0;
            queue_counter = 0;
            level_timer = 100;

            // Each entity goes back still, unrotated and white to its editor position, with its
            // loaded size unless editing, and with its body type chosen from the edit state.
            foreach (GameEntity entity in entities)
            {
                entity.reset();
                entity.SetActive(false);
                entity.body.SetLinearVelocity(Microsoft.Xna.Framework.Vector2.Zero);
                entity.body.SetAngularVelocity(0);
                entity.body.ResetMassData();
                entity.body.Rotation = 0;
                entity.color = Microsoft.Xna.Framework.Color.White;

                if (sizes.ContainsKey(entity) && !WorldScreenBase.editing)
                    entity.size = sizes[entity];

                entity.move(entity.edit_position, false);
                entity.position = entity.edit_position;
                entity.setBodyType(!WorldScreenBase.edit_state);
            }

            queue.Clear();
            // Stackable entities form the queue in list order. In play they stay inactive until
            // dragged; every other entity, and in edit state every entity, is activated and woken.
            foreach (GameEntity entity in entities)
            {
                if (entity.stackable)
                {
                    queue.Add(entity);

                    if (!WorldScreenBase.edit_state)
                        continue;
                }

                entity.SetActive(true);
                entity.body.SetAwake(true);
            }

            // The pause button exists only in play; testing from the editor also adds a small
            // editor shortcut below it.
            if(!WorldScreenBase.edit_state)
            {
                addMenuButton();

                if (WorldScreenBase.editing)
                    AddAsset(new AssetGroupButton()
                    {
                        Align = Asset.RenderAlign.TopRight,
                        start_transition = new SlideTransition() { duration = 400, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left, pause = 400 },
                        end_transition = new SlideTransition() { duration = 400, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Left },
                        Position = new Microsoft.Xna.Framework.Vector2(GameRoot.width - 10, 80),
                        tag = "finish_level",
                        Scale = new Microsoft.Xna.Framework.Vector2(.5f, .5f),
                        index = -1,
                        click_callback = delegate()
                        {
                            ToggleEditMode();
                        },
                        tooltip_text = Strings.Current.level_editor
                    }.AddAssets(new Asset()
                        {
                            asset = "ui/button_medium"
                        }, new Asset()
                        {
                            asset = "ui/button_editor_medium",
                            Position = new Vector2(21, 27)
                        }));
            }

            // Tutorial mode is recomputed by this refresh, which also places the first hint for
            // the tutorial levels.
            tutorial_mode = false;
            updateTutorials(false);

            for (int i = 0; i < queue.Count; i++)
            {
                // One grey, half-transparent icon per queue entry, drawn from the entity's texture
                // name.
                Asset asset = new Asset() { asset = queue[i].texture.name, tag = "finish_level", Color = new Microsoft.Xna.Framework.Color(125, 125, 125, 125) };
                top_queue_assets.Add(asset);
            }

            UpdateTopQueuePositions(false);

            for (int i = 0; i < top_queue_assets.Count; i++)
            {
                // Icons slide in one after another, 100 ms apart starting at 100 ms; their exit
                // pauses use the same spacing starting at 0.
                top_queue_assets[i].start_transition = new Core.Classes.Render.Assets.Transitions.SlideTransition() { direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Down, duration = 500, pause = i * 100 + 100 };
                top_queue_assets[i].end_transition = new Core.Classes.Render.Assets.Transitions.SlideTransition() { direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Down, duration = 500, pause = i * 100 };

                AddAsset(top_queue_assets[i]);
            }
        }

        /// <summary>
        /// Builds the hint group at the given point: the good-area highlight plus the hand, offset
        /// down and to the left. hand_asset is kept for the animation in update.
        /// </summary>
        private void addTutorialAsset(Microsoft.Xna.Framework.Vector2 position)
        {
            hand_asset = new Asset() { Position = new Vector2(-14, 25), asset = "ui/hand" };

            AddAsset(tutorial_asset = new AssetGroup()
            {
                Position = position,
                tag = "tutorial"
            }.AddAssets(new Asset()
            {
                asset = "area_good",
                Align = Asset.RenderAlign.TopCenter
            }, hand_asset));
        }

        private void addMenuButton()
        {
            // Tagged finish_level, so every Reset removes it before adding a new one. Its click
            // pauses only during live play.
            menu_button = new AssetGroupButton()
            {
                Align = Asset.RenderAlign.TopRight,
                start_transition = new SlideTransition() { duration = 400, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Up, pause = 400 },
                end_transition = new SlideTransition() { duration = 400, direction = Core.Classes.Render.Assets.Transitions.SlideTransition.Direction.Up },
                Position = new Microsoft.Xna.Framework.Vector2(GameRoot.width - 10, 10),
                tag = "finish_level",
                Scale = new Microsoft.Xna.Framework.Vector2(.5f, .5f),
                click_callback = delegate()
                {
                    if (!MainGame.pause && !success && !fail && !WorldScreenBase.edit_state)
                        togglePause();
                },
                tooltip_text = Strings.Current.menu,
                index = -1
            };

            menu_button.AddAssets(new Asset()
                {
                    asset = "ui/button_small"
                }, new Asset()
                {
                    asset = "ui/button_pause_small",
                    Position = new Vector2(26, 27)
                });

            AddAsset(menu_button);
        }

        /// <summary>
        /// Lays out the icons of the unplaced queue entries from queue_counter onward. Each icon
        /// fits a 50-pixel box in 55-pixel slots starting at x 5, near the bottom edge. When
        /// animate is true the icons slide to their slots after a 400 ms pause; otherwise they are
        /// placed at once.
        /// </summary>
        private void UpdateTopQueuePositions(Boolean animate)
        {
            Microsoft.Xna.Framework.Vector2 position;
            int x_counter = 5;
            for (int i = queue_counter; i < queue.Count; i++)
            {
                // Ratio of the scaled size to 50. Only the aspect of these values is used, so the
                // divisor does not change the result.
                float width = queue[i].texture.Width * queue[i].size.X / 50;
                float height = queue[i].texture.Height * queue[i].size.Y / 50;

                float aspect = width / height;

                // The longer side gets 50 and the shorter is scaled by the aspect and truncated. A
                // 100x50 texture at scale 1 gives 50x25, placed 12.5 pixels lower to centre it in
                // the box. A square gives 50x50 through the truncating branches.
                float asset_width = (width > height) ? 50 : ((int)(50 * aspect));
                float asset_height = (width < height) ? 50 : ((int)(50 / aspect));

                position = new Microsoft.Xna.Framework.Vector2(x_counter + (50 - asset_width) / 2, GameRoot.height + (45 + (50 - asset_height) / 2) - 100);

                if (animate)
                    AddTransition(new Core.Classes.Render.Assets.Transitions.SlideTransition() { asset = top_queue_assets[i], duration = 500, pause = 400, destination = position });
                else
                    top_queue_assets[i].Position = position;
                // Scale turns the icon's atlas texture into exactly the fitted size.
                top_queue_assets[i].Scale = new Microsoft.Xna.Framework.Vector2(asset_width / GameRoot.textures[top_queue_assets[i].asset].Width, asset_height / GameRoot.textures[top_queue_assets[i].asset].Height);


                // Slots advance by 55, so the first icon sits at 5, the second at 60, and so on.
                x_counter += 55;
            }
        }
        
        private void unbindButtons()
        {
        }

        /// <summary>
        /// Adds a black overlay at about 82 percent opacity, stretched across the screen by scaling
        /// the outline asset by the screen size. alert keeps the newest one so it can be removed.
        /// </summary>
        private void showAlert()
        {
            AddAsset(alert = new Asset()
            {
                asset = "outline",
                Color = new Color(0, 0, 0, 210),
                start_transition = new FadeTransition() { duration = 500 },
                end_transition = new FadeTransition() { duration = 500 },
                Scale = new Microsoft.Xna.Framework.Vector2(GameRoot.width, GameRoot.height)
            });
        }
    }
}
