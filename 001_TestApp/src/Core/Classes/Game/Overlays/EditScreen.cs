/*
 * Runs the level editor on top of a game screen overlay that it creates and that owns the shared
 * entity list. A toolbar of button entities sits along the bottom. Each frame, update turns a
 * left-mouse press into the current tool's action on the entity under the cursor, and a release
 * clears the per-press state. Clicking a toolbar slot opens a palette of replacement entities. Go,
 * Save and Load buttons validate the level, switch to play mode, or open save/publish/load popups
 * backed by FileStorage. While any popup is on popup_stack, editing input is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Core.Classes.Logic;
using Core.Classes.Game.Enities;
using Core.Classes.Render.Assets;
using Core.Classes.Platform;
using System.Globalization;
using Core.Classes.Render;
using Box2D.XNA;
using System.Xml.Linq;
using Core.Classes.ZalviRelNetwork;

namespace Core.Classes.Game.Overlays
{
    public class EditScreen : Overlay
    {
        /// <summary>
        /// The editor reads and writes game_overlay's own list, so every add or remove here changes
        /// what the game screen simulates and what GetLevelXml saves. It is only usable after init
        /// has created game_overlay.
        /// </summary>
        public List<Entity> Entities
        {
            get
            {
                return game_overlay.entities;
            }
        }

        /// <summary>
        /// handleNewSelection maps tool entities to these modes, and update branches on them. Scale
        /// resizes continuously from the per-frame drag delta. Scale2 and Paint act at most once
        /// per press.
        /// </summary>
        enum ToolMode
        {
            Select,
            Scale,
            Rotate,
            Delete,
            Scale2,
            Clone,
            Paint
        }

        public override void init()
        {
            // game_overlay must be created before addButtons runs, because addButtons borrows
            // game_overlay.getBackButton() for the back button visuals.
            back_order = 2;

            index = 3;
            // addButtons stores one outline per toolbar button at outlines[i], so the toolbar can
            // hold at most five buttons.
            outlines = new OutlineAsset[5];
            button_text = new string[] { "Entity", "Tool", "", "" };
            entity = null;
            beat_level_last = false;
            storage = new FileStorage("levels.storage");
            popup_stack = new List<Overlay>();
            level_helper = new LevelHelper(this);

            // This is the editable area that moveEntity clamps to and that addButtons draws as a
            // guide. It is 440 px wide and centred. It runs from y = 70 to height - 120; for
            // example, with height 800 it spans 70..680.
            bound_rect = new Rectangle(GameRoot.width / 2 - 220, 70, 440, GameRoot.height - 190);

            game_overlay = (MainGameScreenBase)Activator.CreateInstance(Config.MainGameScreenType);
            addButtons();

            // These static flags are read by the game screen as well. edit_state true means the
            // editor is active and the simulation is not being played.
            WorldScreenBase.editing = true;
            WorldScreenBase.edit_state = true;
            WorldScreenBase.current_level = 0;
            MainGame.activateOverlay(game_overlay);

            hint_tooltip = new Tooltip(this);
            hint_bounce_asset = new Asset() { asset = "editor/tip", Align = Asset.RenderAlign.Center };

            // The tutorial offer appears only while the stored flag is 0 and a tutorial link
            // exists. A non-numeric stored value makes int.Parse throw here.
            int tutotial_showed = int.Parse(storage.get("tutorial_intro", "0"), CultureInfo.InvariantCulture); ;
            if (tutotial_showed == 0 && MainGame.network.network.tutorial_link != null)
                showTutorial();
        }

        /// <summary>
        /// Only the two button callbacks write tutorial_intro = 1, so any other way of closing
        /// leaves the offer to reappear on the next init. Adding the popup to popup_stack makes
        /// update ignore editing input until CloseCallback removes it.
        /// </summary>
        void showTutorial()
        {
            BooleanPopup tutorial_overlay = new BooleanPopup();
            tutorial_overlay.title = "- " + TestApp.Classes.Languages.Strings.Current.Tutorial + " -";
            tutorial_overlay.text = TestApp.Classes.Languages.Strings.Current.TutorialMessage;
            tutorial_overlay.first_button_asset = "ui/yes";
            tutorial_overlay.first_button_text = TestApp.Classes.Languages.Strings.Current.yes;
            tutorial_overlay.first_button_callback = new BasicPopup.BasicCallback(
            () =>
            {
                tutorial_overlay.closePopup();
                storage.set("tutorial_intro", "1");
                PlatformFunctions.OpenWebsite(MainGame.network.network.tutorial_link);
            });
            tutorial_overlay.second_button_asset = "ui/no";
            tutorial_overlay.second_button_text = TestApp.Classes.Languages.Strings.Current.no;
            tutorial_overlay.second_button_callback = new BasicPopup.BasicCallback(
            () =>
            {
                tutorial_overlay.closePopup();
                storage.set("tutorial_intro", "1");
            });
            tutorial_overlay.CloseCallback = new BasicPopup.BasicCallback(
            () =>
            {
                popup_stack.Remove(tutorial_overlay);
            });
            MainGame.activateOverlay(tutorial_overlay);
            popup_stack.Add(tutorial_overlay);
        }

        /// <summary>
        /// Only one hint exists at a time, so a new hint first removes the old one. The bounce
        /// marker is centred horizontally over the entity and raised by the tip texture height plus
        /// 10 px. update then oscillates it around hint_bounce_position.
        /// </summary>
        void addHint(Entity entity, string text)
        {
            if (showing_hint)
                RemoveHint();
            showing_hint = true;
            hint_tooltip.offset = new Vector2(0, -120);
            hint_tooltip.text = text;
            hint_tooltip.Add(entity.asset);
            hint_bounce_position = new Vector2(entity.asset.Rectangle.X + entity.asset.Rectangle.Width / 2, entity.asset.Rectangle.Y - GameRoot.textures["editor/tip"].Height - 10);
            hint_bounce_asset.Position = hint_bounce_position;
            AddAsset(hint_bounce_asset);
        }

        void RemoveHint()
        {
            // The guard makes repeated calls harmless, which matters because removeButtons,
            // checkButtons and the load callback all call this.
            if (showing_hint)
            {
                RemoveAsset(hint_bounce_asset);
                hint_tooltip.Remove();
                showing_hint = false;
            }
        }

        public override void unloading()
        {
            base.unloading();
        }

        /// <summary>
        /// Only editing is cleared here; edit_state keeps whatever value it had.
        /// </summary>
        public override void unload()
        {
            WorldScreenBase.editing = false;
            MainGame.deactivateOverlay(game_overlay);
            base.unload();
        }

        void addButtons()
        {
            // The help button is tagged "help" so removeButtons can take it off by tag.
            if (MainGame.network.network.tutorial_link != null)
            {
                ButtonItemAsset questionmark = new ButtonItemAsset()
                {
                    asset = "network/question",
                    Position = new Vector2(5, 5),
                    tag = "help",
                    start_transition = new Render.Assets.Transitions.SlideTransition
                    {
                        duration = 500,
                        direction = Render.Assets.Transitions.SlideTransition.Direction.Top
                    },
                    end_transition = new Render.Assets.Transitions.SlideTransition
                    {
                        duration = 500,
                        direction = Render.Assets.Transitions.SlideTransition.Direction.Top
                    },
                    click_callback = new ButtonItemAsset.ButtonClick(
                    () =>
                    {
                        showTutorial();
                    })
                };
                AddAsset(questionmark);
            }
            // Every rebuild of the toolbar resets the active tool to Select.
            tool_mode = ToolMode.Select;
            buttons = Config.WorldInstance.GetEditorButtons();
            extra_buttons = Config.WorldInstance.GetExtraEditorButtons();

            for (int i = 0; i < buttons.Length; i++)
            {
                // Slot i is placed at x = i*80 + 50, 70 px above the bottom edge, offset by the
                // entity's origin. For example, slot 2 sits at x = 210.
                buttons[i].position = new Vector2(i * 80 + 50, GameRoot.height - 70) + buttons[i].Origin;
                buttons[i].dynamic = false;
                AddEntity(buttons[i]);
                // Size is set as a ratio so the button renders about 50x50 px. For example, a 100
                // px wide texture gets 0.5. update and resize then apply that size.
                buttons[i].size = new Vector2(50.0f / buttons[i].asset.Rectangle.Width, 50.0f / buttons[i].asset.Rectangle.Height);
                buttons[i].update();
                buttons[i].resize();
                // Keeping a reference in outlines[i] lets moveOutlinesToTop lift the outline back
                // above newer assets.
                AddAsset(outlines[i] = new OutlineAsset()
                {
                    Rectangle = buttons[i].asset.Rectangle,
                    padding = 2,
                    size = 2,
                    color = new Color(0, 255, 0, 150),
                    tag = "outlines"
                });
            }

            back_button = new AssetGroupButton()
            {
                Align = Asset.RenderAlign.Right,
                start_transition = new Render.Assets.Transitions.SlideTransition
                {
                    duration = 400,
                    direction = Render.Assets.Transitions.SlideTransition.Direction.Top,
                    pause = 400
                },
                end_transition = new Render.Assets.Transitions.SlideTransition
                {
                    duration = 400,
                    direction = Render.Assets.Transitions.SlideTransition.Direction.Top,
                },
                Position = new Vector2(GameRoot.width - 10, 10),
                Scale = new Vector2(0.5f, 0.5f),
                click_callback = new ButtonItemAsset.ButtonClick(
                () =>
                {
                    GoBack();
                }),
                tooltip_text = TestApp.Classes.Languages.Strings.Current.back
            };
            // The back button's visuals are supplied by the game screen; only the click behaviour
            // comes from here.
            back_button.AddAssets(game_overlay.getBackButton());
            AddAsset(back_button);

            // These are the border of bound_rect and a 1 px vertical centre line at width/2. They
            // are kept in guide_outlines so the palette can hide them and moveOutlinesToTop can
            // re-add them.
            guide_outlines.Add((OutlineAsset)AddAsset(new OutlineAsset()
            {
                Rectangle = bound_rect,
                padding = 0,
                size = 2,
                color = new Color(0, 0, 0, 59),
                tag = "outlines"
            }));
            guide_outlines.Add((OutlineAsset)AddAsset(new OutlineAsset()
            {
                Rectangle = new Rectangle(GameRoot.width / 2, 1, 0, GameRoot.height),
                padding = 0,
                size = 1,
                color = new Color(0, 0, 0, 59),
                tag = "outlines"
            }));
        }

        void HideGuideOutlines()
        {
            // The assets leave the stage, but the list still holds them so moveOutlinesToTop can
            // put them back.
            foreach (var item in guide_outlines)
                RemoveAsset(item);
        }

        void removeButtons()
        {
            // Most editor assets are removed by tag, which covers toolbar outlines, down outlines
            // and the help button. The back button and guide outlines are removed directly.
            RemoveAsset(back_button);
            RemoveAssetsByTag("down_outline");
            RemoveAssetsByTag("outlines");
            RemoveAssetsByTag("help");
            HideGuideOutlines();
            guide_outlines.Clear();
            RemoveHint();
            for (int i = 0; i < buttons.Length; i++)
            {
                removeEntity(buttons[i]);
            }
        }

        /// <summary>
        /// Back acts in three stages. With the palette open it only closes the palette. While
        /// playing (edit_state false) it strips the editor assets and hands the toggle to
        /// game_overlay. Otherwise it asks before leaving for the main menu.
        /// </summary>
        void GoBack()
        {
            if (selected_button != null)
            {
                selected_button = null;
                RemoveAssetsByTag("overlay");
            }
            else if (!WorldScreenBase.edit_state)
            {
                removeButtons();
                game_overlay.ToggleEditMode();
            }
            else
            {
                BooleanPopup confirm_exit_overlay = new BooleanPopup();
                confirm_exit_overlay.title = "- " + TestApp.Classes.Languages.Strings.Current.Notification + " -";
                confirm_exit_overlay.text = TestApp.Classes.Languages.Strings.Current.ExitLevelEditor;
                confirm_exit_overlay.first_button_asset = "ui/yes";
                confirm_exit_overlay.first_button_text = TestApp.Classes.Languages.Strings.Current.yes;
                confirm_exit_overlay.first_button_callback = new BasicPopup.BasicCallback(
                () =>
                {
                    // On confirm, the editor assets are removed before the ad is shown and the
                    // overlay is switched to the main menu.
                    confirm_exit_overlay.closePopup();
                    removeButtons();
                    MainGame.showAd();
                    setOverlay(Config.MainMenuType, true);
                });
                confirm_exit_overlay.second_button_asset = "ui/no";
                confirm_exit_overlay.second_button_text = TestApp.Classes.Languages.Strings.Current.no;
                confirm_exit_overlay.second_button_callback = new BasicPopup.BasicCallback(
                () =>
                {
                    confirm_exit_overlay.closePopup();
                });
                confirm_exit_overlay.CloseCallback = new BasicPopup.BasicCallback(
                () =>
                {
                    popup_stack.Remove(confirm_exit_overlay);
                });
                MainGame.activateOverlay(confirm_exit_overlay);
                popup_stack.Add(confirm_exit_overlay);
            }
        }

        XElement GetLevelXml()
        {
            // resetIds runs first so that each saved entity's id equals its position in Entities;
            // with three entities, the ids written are 0, 1 and 2.
            resetIds();
            XElement level = new XElement("level");
            // Every level written here gets a fixed clicks value of 2.
            level.SetAttributeValue("clicks", 2);
            foreach (Entity entity in Entities)
            {
                XElement el = new XElement("entity");
                level.Add(el);
                entity.save(el);
            }
            return level;
        }

        public override void update()
        {
            base.update();
            // The early returns run in a fixed order. Closing and the back request are handled
            // even in play mode. Play mode then skips all editing. Open popups, from this class or
            // from level_helper, freeze editing.
            if (closing)
                return;
            if (back)
            {
                back = false;
                GoBack();
                return;
            }
            if (!WorldScreenBase.edit_state)
                return;
            if (popup_stack.Count > 0 || level_helper.popup_stack.Count > 0)
                return;
            // The bounce phase advances 0.1 per frame, and Math.Sin works in radians. One full
            // up-and-down cycle therefore takes about 63 frames (2π / 0.1), with the marker moving
            // ±10 px.
            hint_bounce_counter += 0.1f;
            if (hint_bounce_counter >= 360)
                hint_bounce_counter = 0;
            hint_bounce_asset.Position = new Vector2(hint_bounce_position.X, hint_bounce_position.Y + (float)(Math.Sin(hint_bounce_counter) * 10));
            if (GameBase.mouse_state.LeftButton == MouseStatePort.ButtonState.Pressed && WorldScreenBase.edit_state)
            {
                // Down outlines are cleared every frame of a press and redrawn by
                // updateDownOutlines only if an entity is still being handled.
                RemoveAssetsByTag("down_outline");

                // Only bodies whose user data is an entity in Entities count as hits.
                var fixture = Helper.FindCollision(delegate(Fixture candidate)
                {
                    return Entities.Contains(candidate.GetBody().GetUserData() as Entity);
                });
                // The hit test picks the target only on the first frame of a press. After that the
                // same entity stays selected even if the cursor leaves it.
                if (!mouse_down)
                    // This way we generate the object only once
                    if (fixture != null)
                    {
                        entity = fixture.GetBody().GetUserData() as Entity;
                        angle_calculate = (int)entity.angle;
                        // The cursor's offset from the entity's position is stored so that
                        // moveEntity keeps the grab point under the cursor instead of snapping the
                        // centre to it.
                        start_drag_point = new Point(GameBase.mouse_state.X - (int)entity.position.X, GameBase.mouse_state.Y - (int)entity.position.Y);
                    }
                    else
                    {
                        entity = null;
                    }
                mouse_down = true;
                // Tools act only while the palette is closed (selected_button null).
                if (entity != null && selected_button == null)
                {
                    if (entity is TestApp.Classes.Game.Enities.Joints.JointEntity)
                    {
                        // Re-appending a joint entity puts it last in Entities and re-adds its
                        // asset to game_overlay. This repeats on every frame the joint is held.
                        Entities.Remove(entity);
                        Entities.Add(entity);
                        game_overlay.RemoveAsset(entity.asset);
                        game_overlay.AddAsset(entity.asset);
                    }
                    // Any edit invalidates the last completion, so publishing requires beating the
                    // level again.
                    beat_level_last = false;
                    // new_entity forces dragging whatever the tool, so a freshly created, cloned
                    // or replaced entity follows the cursor.
                    if (tool_mode == ToolMode.Select || new_entity)
                    {
                        moveEntity();
                    }
                    else if (tool_mode == ToolMode.Scale)
                    {
                        // The first frame only records the cursor. Later frames pass the change
                        // since the previous frame, previous minus current. For example, from
                        // (100,100) to (110,90) the call gets (-10,10).
                        if (scale_start != null)
                        {
                            Point diff_point = new Point(scale_start.Value.X - GameBase.mouse_state.X, scale_start.Value.Y - GameBase.mouse_state.Y);
                            entity.increaseSize(diff_point);
                        }
                        scale_start = new Point(GameBase.mouse_state.X, GameBase.mouse_state.Y);
                    }
                    else if (tool_mode == ToolMode.Scale2)
                    {
                        // scale_start is null only on a press's first frame, so scaleUp runs once
                        // per press. A null result means the entity scaled itself, so it is
                        // resized and re-rotated in place. Otherwise it is swapped for the
                        // returned entity.
                        if (scale_start == null)
                        {
                            Entity new_entity = entity.scaleUp();
                            scale_start = new Point(GameBase.mouse_state.X, GameBase.mouse_state.Y);
                            if (new_entity == null)
                            {
                                entity.resize();
                                entity.rotate(entity.angle);
                            }
                            else
                                ReplaceEntity(entity, new_entity);
                        }
                    }
                    else if (tool_mode == ToolMode.Clone)
                    {
                        // The clone is a new instance of the same type with copied properties. It
                        // becomes the dragged entity, and the original stays put. Because the
                        // target is fixed after the first frame and new_entity forces dragging,
                        // only one clone is made per press.
                        Entity new_entity = createEntity(entity, false);
                        entity.CopyTo(new_entity);
                        entity = new_entity;
                        this.new_entity = true;
                    }
                    else if (tool_mode == ToolMode.Paint)
                    {

                        // Paint runs once per press. A replacement nulls entity through
                        // ReplaceEntity. A null result sets scale_start, which blocks further
                        // calls until release.
                        if (scale_start == null)
                        {
                            Entity new_entity = entity.Paint();
                            if (new_entity != null)
                                ReplaceEntity(entity, new_entity);
                            else
                                scale_start = new Point(GameBase.mouse_state.X, GameBase.mouse_state.Y);
                        }

                    }
                    else if (tool_mode == ToolMode.Delete)
                    {
                        // Joints attached to the entity's body are collected first, because
                        // Entities cannot be modified while it is being enumerated. A distance
                        // joint also takes its paired child with it.
                        List<Entity> remove_entities = new List<Entity>();
                        foreach (Entity item in Entities)
                        {
                            if (item is TestApp.Classes.Game.Enities.Joints.JointEntity)
                            {
                                Box2D.XNA.Joint joint = ((TestApp.Classes.Game.Enities.Joints.JointEntity)item).joint;
                                if (joint != null && (joint.GetBodyA() == entity.body || joint.GetBodyB() == entity.body))
                                {
                                    remove_entities.Add(item);
                                    if (item is TestApp.Classes.Game.Enities.Joints.DistanceJointEntity)
                                        remove_entities.Add(((TestApp.Classes.Game.Enities.Joints.DistanceJointEntity)item).child);
                                }
                            }

                        }
                        foreach (var item in remove_entities)
                        {
                            Entities.Remove(item);
                            removeEntity(item);
                        }
                        removeEntity(entity);
                        Entities.Remove(entity);
                        // Clearing entity stops the release branch from calling afterReposition on
                        // a removed entity.
                        entity = null;
                    }
                    else if (tool_mode == ToolMode.Rotate)
                    {
                        if (scale_start != null)
                        {
                            // The vector points from the cursor to the entity's position. Atan2(x,
                            // y) measures the angle from the vertical axis, and negating it gives
                            // degrees with a cursor straight above at 0° and one directly to the
                            // right at 90°.
                            Vector2 mousePos = new Vector2(entity.position.X - GameBase.mouse_state.X, entity.position.Y - GameBase.mouse_state.Y);
                            float attemptedAngle = -(float)(Math.Atan2(mousePos.X, mousePos.Y) / Math.PI * 180);
                            // The int cast snaps toward zero in 15° steps. For example, 37°
                            // becomes 30° and -37° becomes -30°.
                            entity.rotate((int)(attemptedAngle / 15.0f) * 15);
                        }
                        else
                        {
                            // This is the first frame of a rotate press: only the starting angle
                            // and cursor are recorded.
                            start_rotate_angle = entity.angle;
                            start_rotate_vector = new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y);
                        }
                        scale_start = new Point(GameBase.mouse_state.X, GameBase.mouse_state.Y);
                    }
                    if (entity != null)
                        updateDownOutlines();
                }
            }
            // Toolbar hit tests run only when nothing is being manipulated or when the palette is
            // open.
            if (entity == null || selected_button != null)
                checkButtons();


            // On release, afterReposition runs once for the handled entity. All per-press state is
            // then cleared, so the next press starts a fresh hit test.
            if (mouse_down && GameBase.mouse_state.LeftButton == MouseStatePort.ButtonState.Released && WorldScreenBase.edit_state)
            {
                over_button = null;
                if (entity != null)
                {
                    entity.afterReposition();
                }
                mouse_down = false;
                new_entity = false;
                scale_start = null;
                entity = null;
            }
            if (selected_button != null)
            {
                // The palette is built once per opening. checkButtons resets added_assets when
                // another slot is chosen, which forces a rebuild for the new slot's entities.
                if (!added_assets)
                {
                    HideGuideOutlines();
                    added_assets = true;
                    // Background panel shadow
                    Asset bg_panel_shadow = new Asset()
                    {
                        asset = "outline",
                        Position = new Vector2(20, 20),
                        tag = "overlay"
                    };
                    AddAsset(bg_panel_shadow);
                    // A shadow panel at (20,20) sits under a darker panel inset 10 px further on
                    // each side.
                    bg_panel_shadow.render_object.Scale = new Vector2(GameRoot.width - 40, GameRoot.height - 120);
                    bg_panel_shadow.render_object.Color = new Color(0, 0, 0, 75);

                    // Background panel 
                    Asset bg_panel = new Asset()
                    {
                        asset = "outline",
                        Position = new Vector2(30, 30),
                        tag = "overlay"
                    };
                    AddAsset(bg_panel);
                    bg_panel.render_object.Scale = new Vector2(GameRoot.width - 60, GameRoot.height - 140);
                    bg_panel.render_object.Color = new Color(0, 0, 0, 150);

                    // Items advance 100 px and wrap when x reaches 400, giving four per row with
                    // rows 80 px apart. For example, the fifth item lands at (55,130) before
                    // centring.
                    int x = 0;
                    int y = 0;
                    foreach (Entity entity in extra_buttons[(int)selected_button])
                    {
                        if (x >= 400)
                        {
                            x = 0;
                            y += 80;
                        }
                        // The item's type is captured so the click can create a fresh instance of
                        // it.
                        Type draw_entity_type = entity.GetType();

                        ButtonItemAsset button = new ButtonItemAsset() 
                        {
                            asset = entity.texture.name,
                            Position = new Vector2(x + 55, y + 50),
                            tag = "overlay",
                            index = 1,
                            click_callback = new ButtonItemAsset.ButtonClick(
                            () =>
                            {
                                // The clicked item replaces the toolbar slot's entity with a new
                                // instance at the same position. If it is a tool, the tool mode
                                // changes. It is then sized to about 64 px. selected_button is
                                // read on every line here, so it must stay set until the slot is
                                // finished and only then be cleared.
                                removeEntity(buttons[(int)selected_button]);
                                Vector2 pos = buttons[(int)selected_button].position;
                                buttons[(int)selected_button] = Activator.CreateInstance(draw_entity_type) as Entity;
                                buttons[(int)selected_button].dynamic = false;
                                buttons[(int)selected_button].position = pos;
                                AddEntity(buttons[(int)selected_button]);
                                handleNewSelection(buttons[(int)selected_button]);
                                buttons[(int)selected_button].size = new Vector2(64.0f / buttons[(int)selected_button].asset.Rectangle.Width, 64.0f / buttons[(int)selected_button].asset.Rectangle.Height);
                                buttons[(int)selected_button].resize();
                                buttons[(int)selected_button].asset.Position = new Vector2((int)selected_button * 80 + 50, GameRoot.height - 70) + buttons[(int)selected_button].Origin;
                                selected_button = null;
                                moveOutlinesToTop();
                            })
                        };
                        AddAsset(button);
                        // Scaling by the larger texture side fits the icon into a 64 px box while
                        // keeping its aspect ratio. For example, 128x64 scales by 0.5 to 64x32,
                        // and middle becomes (0,16) to centre it vertically.
                        int max_size = button.render_object.texture.Width > button.render_object.texture.Height ? button.render_object.texture.Width : button.render_object.texture.Height;
                        button.render_object.Scale = new Vector2(64.0f / max_size, 64.0f / max_size);
                        Vector2 middle = new Vector2((64.0f - button.render_object.Width) / 2, (64.0f - button.render_object.Height) / 2);
                        button.Position += middle;
                        x += 100;
                    }


                }
            }
            else if (added_assets == true)
            {
                // When the palette closes, its assets go, and moveOutlinesToTop restores the guide
                // outlines hidden while it was open.
                added_assets = false;
                RemoveAssetsByTag("overlay");
                moveOutlinesToTop();
            }


        }

        void updateDownOutlines()
        {
            if (entity != null)
            {
                RemoveAssetsByTag("down_outline");
                // The render object is refreshed first so the outlines use the entity's current
                // rectangle. The red outline hugs the rectangle and the green one sits 1 px
                // outside it.
                entity.updateRenderObject();
                AddAsset(new OutlineAsset()
                {
                    Rectangle = entity.asset.Rectangle,
                    padding = 0,
                    size = 1,
                    color = new Color(255, 0, 0, 59),
                    tag = "down_outline"
                });
                AddAsset(new OutlineAsset()
                {
                    Rectangle = entity.asset.Rectangle,
                    padding = 1,
                    size = 1,
                    color = new Color(0, 255, 0, 59),
                    tag = "down_outline"
                });
            }
        }

        /// <summary>
        /// new_entity serves only as a type template. createEntity builds another instance of its
        /// type, receives the old entity's properties and takes its place. this.entity is set
        /// briefly so updateDownOutlines outlines the replacement. It is then cleared, which ends
        /// the tool's action for this press.
        /// </summary>
        void ReplaceEntity(Entity entity, Entity new_entity)
        {
            Entity replace = createEntity(new_entity, false);
            entity.CopyTo(replace);
            this.new_entity = true;
            replace.move(entity.position, true);
            removeEntity(entity);
            Entities.Remove(entity);
            this.entity = replace;
            updateDownOutlines();
            this.entity = null;
        }

        void moveEntity()
        {
            // Coordinates are integers, so /5*5 snaps to a 5 px grid. For example, 123 becomes
            // 120. Device builds lift the entity 50 px above the touch point.
            Vector2 new_position = new Vector2((GameBase.mouse_state.X - start_drag_point.X) / 5 * 5,
                                        (GameBase.mouse_state.Y - start_drag_point.Y - (MainGame.DEVICE_BUILD ? 50 : 0)) / 5 * 5);
            // The four clamps keep the entity's rectangle, measured as half-width and half-height
            // around its position, inside bound_rect.
            if (new_position.Y - entity.Rectangle.Height / 2 < bound_rect.Top)
                new_position.Y = bound_rect.Top + entity.Rectangle.Height / 2;

            if (new_position.Y + entity.Rectangle.Height / 2 > bound_rect.Bottom)
                new_position.Y = bound_rect.Bottom - entity.Rectangle.Height / 2;

            if (new_position.X - entity.Rectangle.Width / 2 < bound_rect.Left)
                new_position.X = bound_rect.Left + entity.Rectangle.Width / 2;

            if (new_position.X + entity.Rectangle.Width / 2 > bound_rect.Right)
                new_position.X = bound_rect.Right - entity.Rectangle.Width / 2;

            entity.move(new_position, true);
        }

        void resetIds()
        {
            // This makes each id equal to the entity's index in Entities.
            foreach (Entity iter in Entities)
                iter.id = Entities.IndexOf(iter);
        }

        void handleNewSelection(Entity entity)
        {
            // ToolResize2 is tested before ToolResize, so an entity matching both selects Scale2.
            // Entities that are not tools leave tool_mode unchanged.
            if (entity is Enities.Tools.ToolSelect)
            {
                tool_mode = ToolMode.Select;
            }
            else if (entity is Enities.Tools.ToolResize2)
            {
                tool_mode = ToolMode.Scale2;
            }
            else if (entity is Enities.Tools.ToolResize)
            {
                tool_mode = ToolMode.Scale;
            }
            else if (entity is Enities.Tools.ToolClone)
            {
                tool_mode = ToolMode.Clone;
            }
            else if (entity is Enities.Tools.ToolFill)
            {
                tool_mode = ToolMode.Paint;
            }
            else if (entity is Enities.Tools.ToolRotate)
            {
                tool_mode = ToolMode.Rotate;
            }
            if (entity is Enities.Tools.ToolDelete)
            {
                tool_mode = ToolMode.Delete;
            }
        }

        void checkButtons()
        {
            // An open palette hides any hint.
            if (selected_button != null)
                RemoveHint();
            // Toolbar input is ignored while a freshly created entity is being dragged.
            if (!new_entity)
            {
                for (int button = 0; button < buttons.Length; button++)
                {
                    // The click rectangle uses the texture's full size centred on the button
                    // position.
                    Rectangle rect = new Rectangle((int)buttons[button].position.X - buttons[button].texture.Width / 2,
                                                   (int)buttons[button].position.Y - buttons[button].texture.Height / 2,
                                                   buttons[button].texture.Width,
                                                   buttons[button].texture.Height);
                    Helper.Click(rect,
                    delegate()
                    {
                        // Clicking the open slot closes the palette. Clicking another slot forces
                        // the palette to rebuild for that slot.
                        if (selected_button != null && selected_button == button)
                            selected_button = null;
                        else
                        {
                            added_assets = false;
                            RemoveAssetsByTag("overlay");
                            selected_button = button;
                        }
                    });
                    // Go, Save and Load slots act immediately and deselect instead of opening a
                    // palette.
                    if (selected_button != null)
                        if (buttons[(int)selected_button] is GoButton)
                        {
                            selected_button = null;
                            // Play mode starts only if the level passes validation.
                            if (CheckLevel(false))
                                ToggleEditMode();
                            return;
                        }
                        else if (buttons[(int)selected_button] is SaveButton)
                        {
                            selected_button = null;
                            // This call only renumbers entity ids; Save re-validates before
                            // showing its popup.
                            GetLevelXml();
                            if (CheckLevel(false))
                            {
                                Reset();
                                Save(false);
                            }
                            return;
                        }
                        else if (buttons[(int)selected_button] is LoadButton)
                        {
                            selected_button = null;
                            ShowSaveLoadDialog(false);
                            return;
                        }
                    // Only slot 0 supports drag-to-create. Pressing on it records over_button, and
                    // dragging out of its rectangle spawns an entity of its type at the default
                    // scale under the cursor.
                    if (button == 0)
                    {
                        Helper.MouseDownOver(rect,
                        delegate()
                        {
                            over_button = button;
                        });
                        if (over_button == button && selected_button == null)
                            Helper.MouseDownOut(rect,
                            delegate()
                            {
                                over_button = null;
                                entity = createEntity(buttons[button], false);
                                entity.size = new Vector2(Config.WorldInstance.DefaultObjectScale, Config.WorldInstance.DefaultObjectScale);
                                entity.resize();
                                new_entity = true;
                                moveEntity();
                            });
                    }
                }
            }
        }

        void moveOutlinesToTop()
        {
            // Removing and re-adding each outline lifts it above assets added since. Null slots
            // from toolbars with fewer than five buttons are skipped.
            foreach (var outline in outlines)
            {
                if (outline != null)
                {
                    outline.Remove();
                    outline.AddToStage(this);
                }
            }
            foreach (var outline in guide_outlines)
            {
                if (outline != null)
                {
                    outline.Remove();
                    outline.AddToStage(this);
                }
            }
        }

        void handleButton(Entity entity)
        {

        }

        /// <summary>
        /// The new entity is added to Entities before its id is read, so the id equals its index.
        /// It starts at the cursor as a static world object. A non-XML distance joint also gets a
        /// partner at screen centre, and the two are linked through child.
        /// </summary>
        Entity createEntity(Entity current_type, bool from_xml)
        {
            Entity new_entity = Activator.CreateInstance(current_type.GetType()) as Entity;
            Entities.Add(new_entity);
            new_entity.id = Entities.IndexOf(new_entity);
            new_entity.position = new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y);
            new_entity.dynamic = false;
            new_entity.world_object = true;
            game_overlay.AddEntity(new_entity);
            if (new_entity is TestApp.Classes.Game.Enities.Joints.DistanceJointEntity && !from_xml)
            {
                TestApp.Classes.Game.Enities.Joints.DistanceJointEntity joint_tmp = (TestApp.Classes.Game.Enities.Joints.DistanceJointEntity)Activator.CreateInstance(current_type.GetType());
                Entities.Add(joint_tmp);
                joint_tmp.id = Entities.IndexOf(joint_tmp);
                joint_tmp.position = new Vector2(GameRoot.width / 2, GameRoot.height / 2);
                joint_tmp.dynamic = false;
                joint_tmp.world_object = true;
                ((TestApp.Classes.Game.Enities.Joints.DistanceJointEntity)new_entity).child = joint_tmp;
                joint_tmp.child = (TestApp.Classes.Game.Enities.Joints.DistanceJointEntity)new_entity;
                game_overlay.AddEntity(joint_tmp);
                joint_tmp.move(joint_tmp.position, true);
            }

            beat_level_last = false;
            return new_entity;
        }

        /// <summary>
        /// All bodies are deactivated before any is repositioned and only reactivated in a second
        /// pass. Positions come from edit_position converted from pixels to metres, and angles from
        /// degrees to radians. setBodyType receives true when not editing.
        /// </summary>
        void Reset()
        {
            foreach (Entity iter in Entities)
            {
                iter.body.SetActive(false);
                iter.body.SetLinearVelocity(Vector2.Zero);
                iter.body.SetAngularVelocity(0.0f);
                iter.body.ResetMassData();
                iter.body.Rotation = 0.0f;
                iter.body.SetTransform(iter.edit_position / MainGame.pixel_in_meter, iter.angle * Helper.DEG_TO_RAD);
                iter.setBodyType(!WorldScreenBase.edit_state);
            }
            foreach (Entity iter in Entities)
            {
                iter.body.SetActive(true);
            }
        }

        /// <summary>
        /// The flag flips first so that game_overlay.Reset and the toolbar rebuild see the new
        /// mode.
        /// </summary>
        public void ToggleEditMode()
        {
            WorldScreenBase.edit_state = !WorldScreenBase.edit_state;
            game_overlay.Reset();
            if (!WorldScreenBase.edit_state)
                removeButtons();
            else
                addButtons();
        }

        /// <summary>
        /// Save goes to the slot dialog. Publish re-validates with publish = true, which requires
        /// beat_level_last, then asks for confirmation before uploading. The server reply is queued
        /// onto ui_callbacks rather than handled directly. A successful publish also stores the
        /// level locally in a new slot.
        /// </summary>
        void Save(bool publish)
        {
            if (CheckLevel(publish))
            {
                BooleanPopup save_popup_overlay = new BooleanPopup();
                save_popup_overlay.title = "- " + TestApp.Classes.Languages.Strings.Current.SaveLevel + " -";
                save_popup_overlay.first_button_asset = "editor/icon_save";
                save_popup_overlay.first_button_text = TestApp.Classes.Languages.Strings.Current.Save;
                save_popup_overlay.first_button_callback = new BasicPopup.BasicCallback(
                () =>
                {
                    save_popup_overlay.closePopup();
                    ShowSaveLoadDialog(true);
                });
                save_popup_overlay.second_button_asset = "editor/icon_publish";
                save_popup_overlay.second_button_text = TestApp.Classes.Languages.Strings.Current.Publish;
                save_popup_overlay.second_button_callback = new BasicPopup.BasicCallback(
                () =>
                {
                    save_popup_overlay.closePopup();
                    if (!CheckLevel(true))
                        return;
                    BooleanPopup sure_popup_overlay = new BooleanPopup();
                    sure_popup_overlay.title = "- " + TestApp.Classes.Languages.Strings.Current.Publish + " -";
                    sure_popup_overlay.text = TestApp.Classes.Languages.Strings.Current.PublishLevelQuestion;
                    sure_popup_overlay.first_button_asset = "ui/yes";
                    sure_popup_overlay.first_button_text = TestApp.Classes.Languages.Strings.Current.yes;
                    sure_popup_overlay.first_button_callback = new BasicPopup.BasicCallback(
                    () =>
                    {
                        sure_popup_overlay.closePopup();
                        MainGame.network.network.saveLevel(GetLevelXml(), new Network.NetworkCall(
                        (XElement element) =>
                        {
                            ui_callbacks += new BasicCallback(
                            () =>
                            {
                                if (element.Attribute("error") != null)
                                    level_helper.ShowAlertPopup(TestApp.Classes.Languages.Strings.Current.Error, ErrorText(element.Attribute("error").Value),
                                        new BasicCallback( () => {} ));
                                else
                                {
                                    level_helper.ShowAlertPopup(TestApp.Classes.Languages.Strings.Current.LevelPublished, TestApp.Classes.Languages.Strings.Current.LevelPublishedMessage,
                                        new BasicCallback(() => { }));
                                    SaveLevel(-1, false);
                                }
                            });
                        })
                        );
                    });
                    sure_popup_overlay.second_button_asset = "ui/no";
                    sure_popup_overlay.second_button_text = TestApp.Classes.Languages.Strings.Current.no;
                    sure_popup_overlay.second_button_callback = new BasicPopup.BasicCallback(
                    () =>
                    {
                        sure_popup_overlay.closePopup();
                    });
                    sure_popup_overlay.CloseCallback = new BasicPopup.BasicCallback(
                    () =>
                    {
                        popup_stack.Remove(sure_popup_overlay);
                    });
                    MainGame.activateOverlay(sure_popup_overlay);
                    popup_stack.Add(sure_popup_overlay);
                });
                save_popup_overlay.CloseCallback = new BasicPopup.BasicCallback(
                () =>
                {
                    popup_stack.Remove(save_popup_overlay);
                });
                MainGame.activateOverlay(save_popup_overlay);
                popup_stack.Add(save_popup_overlay);
            }
        }

        void ShowSaveLoadDialog(bool save)
        {
            // Building the XML renumbers entity ids through resetIds.
            XElement xml = GetLevelXml();
            if (save)
            {
                SaveLoadDialog save_popup_overlay = new SaveLoadDialog()
                {
                    storage = storage,
                    save = save
                };
                save_popup_overlay.NewLevelCallback = new BasicPopup.IntCallback(
                (int level_id) =>
                {
                    save_popup_overlay.closePopup();
                    // A level_id above -1 names an existing slot and needs overwrite confirmation;
                    // -1 means a new slot.
                    if (level_id > -1)
                    {
                        BooleanPopup confirm_save_overlay = new BooleanPopup();
                        confirm_save_overlay.title = "- " + TestApp.Classes.Languages.Strings.Current.OverwriteLevel + " -";
                        confirm_save_overlay.first_button_asset = "ui/yes";
                        confirm_save_overlay.first_button_text = TestApp.Classes.Languages.Strings.Current.yes;
                        confirm_save_overlay.first_button_callback = new BasicPopup.BasicCallback(
                        () =>
                        {
                            confirm_save_overlay.closePopup();
                            SaveLevel(level_id, true);
                        });
                        confirm_save_overlay.second_button_asset = "ui/no";
                        confirm_save_overlay.second_button_text = TestApp.Classes.Languages.Strings.Current.no;
                        confirm_save_overlay.second_button_callback = new BasicPopup.BasicCallback(
                        () =>
                        {
                            confirm_save_overlay.closePopup();
                        });
                        confirm_save_overlay.CloseCallback = new BasicPopup.BasicCallback(
                        () =>
                        {
                            popup_stack.Remove(confirm_save_overlay);
                        });
                        MainGame.activateOverlay(confirm_save_overlay);
                        popup_stack.Add(confirm_save_overlay);
                    }
                    else
                        SaveLevel(level_id, true);
                });
                save_popup_overlay.CloseCallback = new BasicPopup.BasicCallback(
                () =>
                {
                    popup_stack.Remove(save_popup_overlay);
                });
                MainGame.activateOverlay(save_popup_overlay);
                popup_stack.Add(save_popup_overlay);
            }
            else
            {
                // Loading is offered only when at least one slot exists. The chosen slot replaces
                // the current entities and resets the scene.
                int total_levels = int.Parse(storage.get("total_levels", "0"), CultureInfo.InvariantCulture);
                if (total_levels > 0)
                    level_helper.showLoadPopup(
                    (int level_id) =>
                    {
                        game_overlay.deleteEntities();
                        game_overlay.LoadLevelFromXML(storage.ReadXML("level" + level_id));
                        game_overlay.Reset();
                        RemoveHint();
                        beat_level_last = false;
                    }, storage);
                else
                    level_helper.ShowAlertPopup(TestApp.Classes.Languages.Strings.Current.Notification, ErrorText("NO_SAVED_LEVELS"),
                        new BasicCallback(() => { }));
            }
        }

        void SaveLevel(int level_number, bool show_popup)
        {
            // A level_number of -1 appends a slot: total_levels is incremented and used as the
            // slot number. For example, a total of 3 writes "level4", so slots start at 1. Any
            // other number overwrites that slot without changing the total.
            int total_levels = int.Parse(storage.get("total_levels", "0"), CultureInfo.InvariantCulture);
            if (level_number == -1)
            {
                total_levels++;
                storage.set("total_levels", total_levels.ToString(CultureInfo.InvariantCulture));
            }
            else
                total_levels = level_number;
            storage.WriteXML("level" + total_levels, GetLevelXml(), false);
            if (show_popup)
                level_helper.ShowAlertPopup(TestApp.Classes.Languages.Strings.Current.LevelSaved, TestApp.Classes.Languages.Strings.Current.LevelSavedMessage, new BasicCallback(() => { }));
        }

        bool CheckLevel(bool publish)
        {
            // Joint entities do not count. The remaining count must lie between 6 and 50
            // inclusive, and the world's own check must return null. Publishing also requires
            // beat_level_last. Each failure places a hint on buttons[0], or on buttons[2] for the
            // completion rule.
            int entities = 0;
            foreach (Entity e in Entities)
            {
                if (e is TestApp.Classes.Game.Enities.Joints.JointEntity)
                    continue;
                entities++;
            }
            if (entities < 6)
            {
                addHint(buttons[0], ErrorText("ADD_6_OBJECTS"));
                return false;
            }
            if (entities > 50)
            {
                addHint(buttons[0], ErrorText("MAX_50_OBJECTS"));
                return false;
            }
            string check_level = Config.WorldInstance.CheckLevel(Entities, publish);
            if (check_level != null)
            {
                addHint(buttons[0], ErrorText(check_level));
                return false;
            }
            if (publish && !beat_level_last)
            {
                addHint(buttons[2], ErrorText("COMPLETE_LEVEL"));
                return false;
            }
            return true;
        }

        string ErrorText(string text)
        {
            // Known codes map to localized strings. Any other code, including one returned by the
            // world's check but not listed here, is shown as-is.
            switch (text)
            {
                case "ADD_6_OBJECTS":
                    return TestApp.Classes.Languages.Strings.Current.ADD_6_OBJECTS;
                case "MAX_50_OBJECTS":
                    return TestApp.Classes.Languages.Strings.Current.MAX_50_OBJECTS;
                case "ONE_GROUND_PIECE":
                    return TestApp.Classes.Languages.Strings.Current.ONE_GROUND_PIECE;
                case "ONE_MONSTER_PIECE":
                    return TestApp.Classes.Languages.Strings.Current.ONE_MONSTER_PIECE;
                case "ONE_MEAT_PIECE":
                    return TestApp.Classes.Languages.Strings.Current.ONE_MEAT_PIECE;
                case "COMPLETE_LEVEL":
                    return TestApp.Classes.Languages.Strings.Current.COMPLETE_LEVEL;
                case "NO_SAVED_LEVELS":
                    return TestApp.Classes.Languages.Strings.Current.NoSavedLevels;
                default:
                    return text;
            }
        }

        /// <summary>
        /// This is the entity the current press acts on. It is null when nothing is held.
        /// </summary>
        Entity entity;
        bool mouse_down;
        /// <summary>
        /// These are the toolbar entities, indexed by slot. extra_buttons holds each slot's palette
        /// choices under the same index.
        /// </summary>
        Entity[] buttons;
        OutlineAsset[] outlines;
        bool new_entity;
        Point start_drag_point;
        ToolMode tool_mode;
        /// <summary>
        /// This is set during a press to mark that the first frame has passed, and cleared on
        /// release.
        /// </summary>
        Point? scale_start;
        Entity[][] extra_buttons;
        /// <summary>
        /// This is the toolbar slot whose palette is open; null means the palette is closed.
        /// </summary>
        int? selected_button;
        string[] button_text;
        int? over_button;
        int angle_calculate;
        MainGameScreenBase game_overlay;
        bool added_assets;
        float start_rotate_angle;
        Vector2 start_rotate_vector;
        AssetGroupButton back_button;
        Tooltip hint_tooltip;
        Asset hint_bounce_asset;
        float hint_bounce_counter;
        Vector2 hint_bounce_position;
        bool showing_hint;
        /// <summary>
        /// CheckLevel refuses to publish while this is false. Every edit, creation or load in this
        /// class sets it to false.
        /// </summary>
        public static bool beat_level_last;
        FileStorage storage;
        /// <summary>
        /// While this list is non-empty, update skips all editing input.
        /// </summary>
        public List<Overlay> popup_stack;
        Rectangle bound_rect;
        LevelHelper level_helper;
        List<OutlineAsset> guide_outlines = new List<OutlineAsset>();

    }
}
