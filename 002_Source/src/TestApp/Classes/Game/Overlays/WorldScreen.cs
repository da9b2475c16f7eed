/*
 * Specialises the shared world screen for this game: on init it takes over Box2D contact
 * callbacks, starts the music, puts a background overlay at the front of the overlay list and
 * opens the main menu. It also registers the achievement table, defines the editor palettes,
 * checks that an edited level has one ground piece, one stackable piece and exactly one meat
 * piece, and loads level XML into entities and scaled editor thumbnails. Playing an online level
 * switches to the main game screen, loads the XML there, then picks a background from the stored
 * count of total levels. Every contact callback forwards unchanged to the base class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Box2D.XNA;
using Core.Classes;
using Core.Classes.Game;
using Core.Classes.Game.Enities;
using Core.Classes.Game.Enities.Tools;
using Core.Classes.Game.Overlays;
using Core.Classes.ZalviRelNetwork;
using Core.Classes.Platform;
using Core.Classes.Render.Assets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TestApp.Classes.Game.Enities;
using TestApp.Classes.Game.Enities.Custom;
using TestApp.Classes.Game.Enities.Metal;
using TestApp.Classes.Game.Enities.Wood;
using TestApp.Classes.Languages;
using System.Xml.Linq;

namespace TestApp.Classes.Game.Overlays
{
    /// <summary>
    /// Because it implements IContactListener and assigns itself to the world in init, all Box2D
    /// contact events for MainGame.world arrive here once init has run.
    /// </summary>
    public class WorldScreen : WorldScreenBase, IContactListener
    {

        /// <summary>
        /// The background overlay created in init, kept so this screen holds a reference to the
        /// instance it inserted.
        /// </summary>
        BackgroundScreen background;
        /// <summary>
        /// Static, so the value is shared by every WorldScreen instance and survives screen
        /// changes.
        /// </summary>
        public static bool must_edit_custom = false;
        /// <summary>
        /// Static colour shared across instances; the three components are byte RGB values.
        /// </summary>
        public static Color clear_color = new Color(7, 47, 67);

        public override void init()
        {
            // The base init runs first, so anything it sets up exists before this screen replaces
            // the world's contact listener.
            base.init();
            // From here on Box2D calls the explicit IContactListener methods below, which hand
            // each event to the base class.
            MainGame.world.ContactListener = this;

            GameBase.PlayMusic("main", true);

            background = new BackgroundScreen();

            // Inserting at index 0 places the background ahead of every overlay already in the
            // list, rather than appending it.
            MainGame.overlays.Insert(0, background);
            MainGame.activateOverlay(background);

            // The main menu opens last, after the music and background are in place.
            setOverlay(Config.MainMenuType, false);
        }

        public override void assignAchievements()
        {
            // A new dictionary replaces any previous one, so calling this again drops earlier
            // entries. The names and descriptions are read from Strings.Current at the moment of
            // the call.
            GameBase.achievements = new Dictionary<string, NetworkAchievement>();

            // Each key equals the entry's id. String indices do not follow key order: this first
            // entry uses the 26th name, and the rest use names 1 to 25 in sequence.
            GameBase.achievements["hpg_ms2_vip"] = new NetworkAchievement {
                name = Strings.Current.AchievementName26,
                description = Strings.Current.AchievementDescription26,
                id = "hpg_ms2_vip",
                points = 10
            };

            GameBase.achievements["hpg_ms2_lets_rock"] = new NetworkAchievement {
                name = Strings.Current.AchievementName1,
                description = Strings.Current.AchievementDescription1,
                id = "hpg_ms2_lets_rock",
                points = 20
            };

            GameBase.achievements["hpg_ms2_monster_stack"] = new NetworkAchievement {
                name = Strings.Current.AchievementName2,
                description = Strings.Current.AchievementDescription2,
                id = "hpg_ms2_monster_stack",
                points = 20
            };

            GameBase.achievements["hpg_ms2_challenge_accepted"] = new NetworkAchievement {
                name = Strings.Current.AchievementName3,
                description = Strings.Current.AchievementDescription3,
                id = "hpg_ms2_challenge_accepted",
                points = 35
            };

            GameBase.achievements["hpg_ms2_super_stack"] = new NetworkAchievement {
                name = Strings.Current.AchievementName4,
                description = Strings.Current.AchievementDescription4,
                id = "hpg_ms2_super_stack",
                points = 50
            };

            // The 26 entries carry 830 points in total; this one and two others are worth 100
            // each.
            GameBase.achievements["hpg_ms2_pc_race"] = new NetworkAchievement {
                name = Strings.Current.AchievementName5,
                description = Strings.Current.AchievementDescription5,
                id = "hpg_ms2_pc_race",
                points = 100
            };

            GameBase.achievements["hpg_ms2_magnets"] = new NetworkAchievement {
                name = Strings.Current.AchievementName6,
                description = Strings.Current.AchievementDescription6,
                id = "hpg_ms2_magnets",
                points = 30
            };

            GameBase.achievements["hpg_ms2_cry_everytim"] = new NetworkAchievement {
                name = Strings.Current.AchievementName7,
                description = Strings.Current.AchievementDescription7,
                id = "hpg_ms2_cry_everytim",
                points = 20
            };

            GameBase.achievements["hpg_ms2_testing_level"] = new NetworkAchievement {
                name = Strings.Current.AchievementName8,
                description = Strings.Current.AchievementDescription8,
                id = "hpg_ms2_testing_level",
                points = 20
            };

            GameBase.achievements["hpg_ms2_reddit"] = new NetworkAchievement {
                name = Strings.Current.AchievementName9,
                description = Strings.Current.AchievementDescription9,
                id = "hpg_ms2_reddit",
                points = 25
            };

            GameBase.achievements["hpg_ms2_unstoppable_force"] = new NetworkAchievement {
                name = Strings.Current.AchievementName10,
                description = Strings.Current.AchievementDescription10,
                id = "hpg_ms2_unstoppable_force",
                points = 25
            };

            GameBase.achievements["hpg_ms2_immovable_object"] = new NetworkAchievement {
                name = Strings.Current.AchievementName11,
                description = Strings.Current.AchievementDescription11,
                id = "hpg_ms2_immovable_object",
                points = 25
            };

            GameBase.achievements["hpg_ms2_bullet_time"] = new NetworkAchievement {
                name = Strings.Current.AchievementName12,
                description = Strings.Current.AchievementDescription12,
                id = "hpg_ms2_bullet_time",
                points = 15
            };

            GameBase.achievements["hpg_ms2_so_close"] = new NetworkAchievement {
                name = Strings.Current.AchievementName13,
                description = Strings.Current.AchievementDescription13,
                id = "hpg_ms2_so_close",
                points = 10
            };

            GameBase.achievements["hpg_ms2_full_cycle"] = new NetworkAchievement {
                name = Strings.Current.AchievementName14,
                description = Strings.Current.AchievementDescription14,
                id = "hpg_ms2_full_cycle",
                points = 10
            };

            GameBase.achievements["hpg_ms2_pipe_dream"] = new NetworkAchievement {
                name = Strings.Current.AchievementName15,
                description = Strings.Current.AchievementDescription15,
                id = "hpg_ms2_pipe_dream",
                points = 10
            };

            GameBase.achievements["hpg_ms2_do_not_want"] = new NetworkAchievement {
                name = Strings.Current.AchievementName16,
                description = Strings.Current.AchievementDescription16,
                id = "hpg_ms2_do_not_want",
                points = 10
            };

            GameBase.achievements["hpg_ms2_curiosity"] = new NetworkAchievement {
                name = Strings.Current.AchievementName17,
                description = Strings.Current.AchievementDescription17,
                id = "hpg_ms2_curiosity",
                points = 10
            };

            GameBase.achievements["hpg_ms2_crowded"] = new NetworkAchievement {
                name = Strings.Current.AchievementName18,
                description = Strings.Current.AchievementDescription18,
                id = "hpg_ms2_crowded",
                points = 30
            };

            GameBase.achievements["hpg_ms2_full_house"] = new NetworkAchievement {
                name = Strings.Current.AchievementName19,
                description = Strings.Current.AchievementDescription19,
                id = "hpg_ms2_full_house",
                points = 30
            };

            GameBase.achievements["hpg_ms2_happy_cat"] = new NetworkAchievement {
                name = Strings.Current.AchievementName20,
                description = Strings.Current.AchievementDescription20,
                id = "hpg_ms2_happy_cat",
                points = 15
            };

            GameBase.achievements["hpg_ms2_tired_of_hunger"] = new NetworkAchievement {
                name = Strings.Current.AchievementName21,
                description = Strings.Current.AchievementDescription21,
                id = "hpg_ms2_tired_of_hunger",
                points = 100
            };

            GameBase.achievements["hpg_ms2_novice"] = new NetworkAchievement {
                name = Strings.Current.AchievementName22,
                description = Strings.Current.AchievementDescription22,
                id = "hpg_ms2_novice",
                points = 30
            };

            GameBase.achievements["hpg_ms2_expert"] = new NetworkAchievement {
                name = Strings.Current.AchievementName23,
                description = Strings.Current.AchievementDescription23,
                id = "hpg_ms2_expert",
                points = 50
            };

            GameBase.achievements["hpg_ms2_master"] = new NetworkAchievement {
                name = Strings.Current.AchievementName24,
                description = Strings.Current.AchievementDescription24,
                id = "hpg_ms2_master",
                points = 100
            };

            // Last of the 26 entries, reading string set 25.
            GameBase.achievements["hpg_ms2_halloween"] = new NetworkAchievement {
                name = Strings.Current.AchievementName25,
                description = Strings.Current.AchievementDescription25,
                id = "hpg_ms2_halloween",
                points = 30
            };
        }

        public override void PlayLevel(Overlay overlay, XElement data)
        {
            // The base PlayLevel runs before the screen switch is requested.
            base.PlayLevel(overlay, data);
            // The lambda runs as the callback of setOverlay, so the level loads only once that
            // call invokes it.
            overlay.setOverlay(typeof(MainGameScreen), true, () =>
            {
                // The cast assumes getOverlay returns the MainGameScreen instance; any other type
                // throws InvalidCastException.
                MainGameScreen main_screen = (MainGameScreen)overlay.getOverlay(typeof(MainGameScreen));
                main_screen.playing_online_level = true;
                // The flag is set before loading and Reset follows the load, so Reset acts on the
                // newly loaded level.
                main_screen.LoadLevelFromXML(data);
                main_screen.Reset();
                // A missing key falls back to "0". A stored value that is not an integer makes
                // int.Parse throw inside the callback.
                int tl = int.Parse(MainGame.level_storage.get("total_levels", "0"), CultureInfo.InvariantCulture);
                // Finds the first overlay whose exact runtime type is BackgroundScreen; subclasses
                // do not match.
                BackgroundScreen bg_overlay = (BackgroundScreen)MainGame.overlays.FirstOrDefault((check_overlay) => check_overlay.GetType() == typeof(BackgroundScreen));
                if (bg_overlay != null)
                {
                    // Integer division advances the background once per four levels. For example,
                    // tl = 10 gives 10 / 4 = 2, so 932; tl = 3 gives 930.
                    int new_background = (tl / 4) + 930;
                    bg_overlay.generateNewBackground(new_background);
                    // The chosen index is saved under "background" only when a background overlay
                    // exists; otherwise nothing is generated or stored.
                    MainGame.storage.set("background", new_background.ToString(CultureInfo.InvariantCulture));
                }
            });
        }


        /// <summary>
        /// Returns an error key, or null when the level passes. The checks run in a fixed order, so
        /// only the first failing rule is reported: an empty list yields "ONE_GROUND_PIECE".
        /// </summary>
        public override string CheckLevel(List<Entity> Entities, bool publish)
        {
            int meat_count = 0;
            bool entities_have_monsterable = false;
            bool has_ground = false;
            foreach(Entity entity in Entities)
            {
                // This is a substring match on the full type name, so MeatEntity2 also counts. A
                // level holding one MeatEntity and one MeatEntity2 has meat_count 2 and fails
                // below.
                if (entity.GetType().ToString().Contains(".MeatEntity"))
                {
                    meat_count++;
                }
                // Every entity is cast to GameEntity; any other Entity type throws
                // InvalidCastException here.
                if (((GameEntity)entity).stackable)
                {
                    entities_have_monsterable = true;
                }
                // Matches any full type name containing ".Metal", which covers types in a Metal
                // namespace and any type whose name starts with Metal.
                if (entity.GetType().ToString().Contains(".Metal"))
                {
                    has_ground = true;
                }
            }
            if (!has_ground)
            {
                return "ONE_GROUND_PIECE";
            }
            if (!entities_have_monsterable)
            {
                return "ONE_MONSTER_PIECE";
            }
            // Zero or more than one meat piece both fail, so exactly one is required.
            if (meat_count != 1)
            {
                return "ONE_MEAT_PIECE";
            }
            return null;
        }
        /// <summary>
        /// New instances are built on every call, so callers never share button entities between
        /// calls.
        /// </summary>
        public override Entity[] GetEditorButtons()
        {
            return new Entity[]
            {
                new Box(),
                new ToolSelect(),
                new GoButton(),
                new SaveButton(),
                new LoadButton(),
            };
        }


        /// <summary>
        /// Returns two palettes: the first holds placeable pieces (plain, metal, wood, meat and
        /// seasonal shapes), the second holds editing tools. New instances are built on each call.
        /// </summary>
        public override Entity[][] GetExtraEditorButtons()
        {
            return new Entity[][]{
                new Entity[]{
                    new Box(),
                    new Triangle(),
                    new Circle(),
                    new Star(),
                    new MetalBox(),
                    new MetalTriangle(),
                    new MetalCircle(),
                    new MetalCross(),
                    new MetalCross2(),
                    new WoodBox(),
                    new WoodTriangle(),
                    new WoodCircle(),
                    new WoodCross(),
                    new WoodCross2(),
                    new MeatEntity(),
                    new MeatEntity2(),
                    new Halloween1(),
                    new Halloween2(),
                    new Halloween3(),
                },
                new Entity[]{
                    new ToolSelect(),
                    new ToolResize2(),
                    new ToolClone(),
                    new ToolFill(),
                    new ToolRotate(),
                    new ToolDelete()
                }

            };
        }

        public override void LoadLevel(IEnumerable<XElement> elements, AssetGroup bg_overlay_asset, bool editor)
        {
            // The base loader runs first; this override then adds a thumbnail asset for each
            // entity it keeps.
            base.LoadLevel(elements, bg_overlay_asset, editor);
            // Horizontal span used to centre the editor background; see the position calculation
            // below.
            int WIDTH = 322;
            foreach (XElement element in elements)
            {
                // A missing "type" attribute throws NullReferenceException. A name that does not
                // resolve gives null, which passes this check but makes Activator.CreateInstance
                // throw ArgumentNullException.
                Type entity_type = Type.GetType(element.Attribute("type").Value);
                if (entity_type != null && !typeof(GameEntity).IsAssignableFrom(entity_type))
                {
                    // Rejects resolvable types that are not GameEntity before any instance is
                    // created.
                    throw new InvalidCastException("Level element type is not a GameEntity: " + entity_type.FullName);
                }
                // Needs a public parameterless constructor; without one CreateInstance throws.
                GameEntity g = (GameEntity)Activator.CreateInstance(entity_type);//Create Entity
                // Outside the editor, stackable entities get no placement and no thumbnail; in the
                // editor every element is laid out.
                if (!g.stackable || editor)
                {
                    // x and y go through int.Parse, so decimal coordinates such as "10.5" throw
                    // FormatException, while angle and scale accept floats.
                    g.move(new Vector2(int.Parse(element.Attribute("x").Value, CultureInfo.InvariantCulture), int.Parse(element.Attribute("y").Value, CultureInfo.InvariantCulture)), true);
                    g.angle = float.Parse(element.Attribute("angle").Value, CultureInfo.InvariantCulture);
                    g.BodyNum = int.Parse(element.Attribute("body_num").Value, CultureInfo.InvariantCulture);
                    // resize is called after size is set, so the entity is rebuilt at the scale
                    // read from the XML.
                    g.size = new Vector2(float.Parse(element.Attribute("scale_x").Value, CultureInfo.InvariantCulture), float.Parse(element.Attribute("scale_y").Value, CultureInfo.InvariantCulture));
                    g.resize();

                    // Positions and scales are multiplied by 0.4166666 to draw the level as a
                    // shrunken preview. If the editor background is 200 wide, x starts at 322 / 2
                    // - 200 / 2 = 61, so an entity at edit_position (120, 48) lands at (61 + 50,
                    // 80 + 20) = (111, 100).
                    Asset asset = new Asset {
                        asset = g.texture.name,
                        Position = new Vector2((float)WIDTH / 2 - GameRoot.textures["editor/editor_bg"].Width / 2, 80)  + (g.edit_position * 0.4166666f),
                        Scale = g.size * 0.4166666f,
                        tag = "level_asset"
                    };
                    bg_overlay_asset.AddAsset(asset);
                    // A centred origin makes the thumbnail rotate about its middle, which matches
                    // the centred placement above.
                    asset.render_object.origin = new Vector2(g.texture.Width / 2, g.texture.Height / 2);
                    // The attribute is converted from degrees to radians here, while g.angle above
                    // takes the same value unconverted.
                    asset.render_object.rotation = MathHelper.ToRadians(float.Parse(element.Attribute("angle").Value, CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// The next four handlers forward to the base class so contact logic lives in one place;
        /// game-specific contact behaviour would be added in them.
        /// </summary>
        void IContactListener.BeginContact(Contact contact)
        {
            base.BeginContact(contact);
        }

        void IContactListener.EndContact(Contact contact)
        {
            base.EndContact(contact);
        }

        void IContactListener.PreSolve(Contact contact, ref Manifold old_manifold)
        {
            // The manifold is passed by ref, so any change the base makes to it reaches Box2D.
            base.PreSolve(contact, ref old_manifold);
        }

        void IContactListener.PostSolve(Contact contact, ref ContactImpulse impulse)
        {
            // The impulse is forwarded by ref unchanged; this screen adds no post-solve behaviour
            // of its own.
            base.PostSolve(contact, ref impulse);
        }
    }
}
