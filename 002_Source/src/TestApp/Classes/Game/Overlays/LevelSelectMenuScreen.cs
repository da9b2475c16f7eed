/*
 * Builds and drives the level select menu, which has two views chosen by the inherited `pack`
 * value: a swipeable carousel of pack cards when it is 0, and a grid of level buttons for the
 * chosen pack otherwise. `updateBackButtons` removes every asset tagged "level_display" and
 * rebuilds whichever view `pack` selects. It also refreshes the `locks` and `stars` tables that
 * `loadLevel` reads when a level is clicked. `update` handles the back flag and, in carousel view
 * only, turns mouse drags into `pack_offset`/`pack_position` and repositions the cards every
 * frame. Cards and level buttons change `pack` and rebuild the view in place, while leaving the
 * menu goes through `setOverlay`.
 */
using Core.Classes;
using Core.Classes.Game;
using Core.Classes.Game.Overlays;
using Core.Classes.ZalviRelNetwork;
using Core.Classes.Platform;
using Core.Classes.Render;
using Core.Classes.Render.Assets;
using Core.Classes.Render.Assets.Transitions;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TestApp.Classes.Languages;
using RenderAlign = Core.Classes.Render.Assets.Asset.RenderAlign;

namespace TestApp.Classes.Game.Overlays
{
    class LevelSelectMenuScreen : LevelSelectMenuScreenBase
    {
        /// <summary>
        /// Carousel cards keyed by card index, 1 through packs.Count + 1; the extra last index is
        /// the player-created-level card.
        /// </summary>
        protected Dictionary<int, AssetGroupButton> pack_buttons;
        /// <summary>
        /// Keyed by level number; rebuilt on every view change and read by loadLevel to refuse
        /// locked levels.
        /// </summary>
        protected Dictionary<int, bool> locks;
        /// <summary>
        /// Monster sprite of each card, keyed like pack_buttons, so update can make the centred one
        /// bob.
        /// </summary>
        protected Dictionary<int, Asset> pack_monsters;
        /// <summary>
        /// Stored result per level of the open pack: -1 when unplayed, 0 or 1 for the finished
        /// states that pick a button image.
        /// </summary>
        public Dictionary<int, int> stars;
        int total_stars;

        /// <summary>
        /// Only read in update, where an unhandled alert stops the player-created card from
        /// registering as pressed.
        /// </summary>
        Alert alert;

        /// <summary>
        /// Screen rectangles of the cards, indexed 1 through packs.Count + 1 (slot 0 unused);
        /// recomputed every carousel update.
        /// </summary>
        Rectangle[] pack_rect;

        /// <summary>
        /// Point where the current drag began, or null when no button is held.
        /// </summary>
        Point? mouse_down_start;
        /// <summary>
        /// Horizontal drag displacement in pixels; positive means dragged left, toward later cards.
        /// </summary>
        int pack_offset;
        /// <summary>
        /// Index of the centred card, 0 through packs.Count.
        /// </summary>
        int pack_position;
        /// <summary>
        /// Card index under the last press, 0 meaning none.
        /// </summary>
        int down_pack;

        ButtonItemAsset button_back_to_menu;
        ButtonItemAsset back_to_packs;

        Asset back_to_main_menu_asset;

        /// <summary>
        /// Phase in radians for the bobbing of the centred monster; wraps back to 0 at 2π.
        /// </summary>
        double monster_jump;
        public LevelHelper level_helper;

        public override void init()
        {
            base.init();
            // Two packs, so the carousel has three cards: pack 1, pack 2 and the player-created
            // card.
            back_order = 1;

            packs = new List<Pack>();
            packs.Add(new Pack() { name = "ORIGINAL", total_levels = 25 });
            packs.Add(new Pack() { name = "BONUS", total_levels = 25 });

            level_helper = new LevelHelper(this);

            pack_monsters = new Dictionary<int, Asset>();
            pack_buttons = new Dictionary<int, AssetGroupButton>();
            locks = new Dictionary<int, bool>();

            stars = new Dictionary<int, int>();

            // Entering on the carousel starts it 700 px (2 × 350) off to one side so it slides
            // into place as update eases the offset back. Entering with a pack chosen centres the
            // carousel on that pack's card for when the player goes back.
            if (pack == 0)
            {
                pack_offset = packs.Count * 350;
            }
            else
            {
                pack_position = pack - 1;
            }

            // Sized packs.Count + 2 so the card indices 1 through packs.Count + 1 can be used
            // directly.
            pack_rect = new Rectangle[packs.Count + 2];

            MainGame.showAd();

            // The first build runs while pack_rect is still all zero, so cards start at (0,0)
            // until the update call right after sets their real positions.
            updateBackButtons();
            update();
        }

        /// <summary>
        /// Rebuilds the whole view from `pack`. It is called from init, from the back handlers and
        /// from card clicks, and each call clears the old "level_display" assets first so the two
        /// views never overlap.
        /// </summary>
        void updateBackButtons()
        {
            RemoveAssetsByTag("level_display");


            locks.Clear();

            // Carousel view: back button, three share/rate buttons, a browse-online button and the
            // pack cards, then an early return.
            if (pack == 0)
            {
                // The slide-in is only given on the first build, while back_to_main_menu_asset is
                // still null. Later rebuilds, such as returning from a pack, show the button
                // without animating it again.
                AddAsset(back_to_main_menu_asset = new AssetGroupButton()
                {
                    start_transition = back_to_main_menu_asset == null ? new SlideTransition() { duration = 500, direction = SlideTransition.Direction.UP } : null,
                    Align = RenderAlign.CENTER,
                    Position = new Vector2(GameRoot.width / 2 - 150, GameRoot.height - 200),
                    tag = "level_display",
                    click_callback = delegate
                    {
                        // Sets the exit slide just before leaving so only this exit path animates
                        // the button out.
                        back_to_main_menu_asset.end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.UP };
                        setOverlay(typeof(MainMenuScreen), true);
                    },
                    tooltip_text = Strings.Current.back
                }.AddAssets(new Asset()
                {
                    asset = "ui/button_small"
                }, new Asset()
                {
                    asset = "ui/button_back_small",
                    Position = new Vector2(19, 27)
                }));

                // Icons are 54 px wide with 20 px gaps, giving x = width-74, width-148 and
                // width-222. Their entry pauses of 0, 100 and 200 ms stagger them. Each one
                // unlocks the same achievement before opening its external page.
                AddAsset(new ButtonItemAsset()
                {
                    asset = "ui/share_facebook",
                    Position = new Vector2(GameRoot.width - 20 - 54, 10),
                    start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.RIGHT },
                    end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.RIGHT },
                    tag = "level_display",
                    click_callback = delegate
                    {
                        MainGame.network.unlockAchievement("hpg_ms2_cry_everytim");
                        PlatformFunctions.OpenWebsite("http://www.facebook.com/pages/Example-Studio/000000000000000");
                    }
                });
                AddAsset(new ButtonItemAsset()
                {
                    asset = "ui/share_twitter",
                    Position = new Vector2(GameRoot.width - 40 - 108, 10),
                    start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.RIGHT, pause = 100 },
                    end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.RIGHT, pause = 100 },
                    tag = "level_display",
                    click_callback = delegate
                    {
                        MainGame.network.unlockAchievement("hpg_ms2_cry_everytim");
                        PlatformFunctions.OpenWebsite("https://mobile.twitter.com/ExampleStudio");
                    }
                });
                AddAsset(new ButtonItemAsset()
                {
                    asset = "ui/rate",
                    Position = new Vector2(GameRoot.width - 60 - 162, 10),
                    start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.RIGHT, pause = 200 },
                    end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.RIGHT, pause = 200 },
                    tag = "level_display",
                    click_callback = delegate
                    {
                        MainGame.network.unlockAchievement("hpg_ms2_cry_everytim");
                        PlatformFunctions.ShowReviews();
                    }
                });

                AddAsset(new AssetGroupButton()
                {
                    Align = RenderAlign.CENTER,
                    start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.DOWN },
                    end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.DOWN },
                    Position = new Vector2(GameRoot.width / 2 + 150, GameRoot.height - 80 - 50 - 70),
                    tag = "level_display",
                    click_callback = delegate { findUserLevel(); },
                    tooltip_text = Strings.Current.FindPlayerCreatedLevel
                }.AddAssets(new Asset()
                {
                    asset = "ui/button_small"
                }, new Asset()
                {
                    asset = "editor/icon_browse_online",
                    Position = new Vector2(29, 27)
                }));

                // Built from the last card down to card 1; the positions come from pack_rect,
                // which update keeps current.
                for (int i = packs.Count + 1; i >= 1; i--)
                {
                    // Copied so each click delegate keeps its own card number rather than the
                    // shared loop variable.
                    int pack_click = i;
                    AssetGroupButton pack_button = new AssetGroupButton()
                    {
                        Align = RenderAlign.CENTER,
                        Position = new Vector2(pack_rect[i].X, pack_rect[i].Y),
                        tag = "level_display",
                        end_transition = new FadeTransition() { duration = 200, pause = 100 },
                        start_transition = new FadeTransition() { duration = 200, pause = 200 },
                        click_callback = delegate
                        {
                            if ((pack_click) > 0 || pack_click == 0)
                            {
                                // The card past the last pack (index 3 here) opens the
                                // player-created level search instead of a pack.
                                if ((pack_click) > packs.Count || pack_click == 0)
                                {
                                    pack_click = 0;
                                    MainGame.network.unlockAchievement("hpg_ms2_curiosity");
                                    findUserLevel();
                                    return;
                                }
                                // Opening a pack switches to grid view by setting pack, setting
                                // its display name, and rebuilding.
                                pack = pack_click;
                                down_pack = 0;
                                switch (pack_click)
                                {
                                    case 1:
                                        pack_name = Strings.Current.original.ToUpper();
                                        break;
                                    case 2:
                                        pack_name = Strings.Current.plus.ToUpper();
                                        break;
                                }

                                updateBackButtons();
                                update();
                                return;
                            }

                            down_pack = 0;
                        }
                    };
                    pack_button.AddAssets(new Asset()
                    {
                        asset = "pack_back",
                        Position = new Vector2(0, 0),
                        Align = RenderAlign.CENTER
                    }, pack_monsters[i] = new Asset()
                    {
                        asset = "PACK" + (i > packs.Count ? "_NONE" : (i).ToString(CultureInfo.InvariantCulture)),
                        Position = new Vector2(0, -35),
                        Align = RenderAlign.CENTER
                    }, new ThreeSliceAsset()
                    {
                        asset = "pack_bg",
                        control_size = 19,
                        size = (int)RenderHelper.MeasureString(i > packs.Count ? Strings.Current.network.ToUpper() : (i == 2 ? Strings.Current.plus.ToUpper() : Strings.Current.original.ToUpper()), GameRoot.fonts[Strings.Language == "KR" || Strings.Language == "JA" || Strings.Language == "AR" || Strings.Language == "RU" || Strings.Language == "ZH" ? MainGame.Font : "play_font"]).X + 50,
                        Align = RenderAlign.CENTER,
                        Position = new Vector2(0, 190)
                    }, new Asset()
                    {
                        asset = "pack_front",
                        Position = new Vector2(-6, 61),
                        Align = RenderAlign.CENTER
                    }, new FontAsset()
                    {
                        asset = Strings.Language == "KR" || Strings.Language == "JA" || Strings.Language == "AR" || Strings.Language == "RU" || Strings.Language == "ZH" ? MainGame.Font : "play_font",
                        text = i > packs.Count ? Strings.Current.network.ToUpper() : (i == 2 ? Strings.Current.plus.ToUpper() : Strings.Current.original.ToUpper()),
                        Position = new Vector2(0, 210),
                        Align = RenderAlign.CENTER
                    });
                    pack_buttons[i] = pack_button;
                    // The monster is also placed in the button's Absolute list, and update sets
                    // its position in screen coordinates every frame.
                    pack_buttons[i].Absolute.Add(pack_monsters[i]);
                    AddAsset(pack_buttons[i]);
                }

                return;
            }

            // Only pack 1 sets its level count here; other packs keep the total_levels already
            // held by the base class.
            if (pack == 1)
            {
                total_levels = 25;
            }

            AddAsset(back_to_main_menu_asset = new AssetGroupButton()
            {
                Align = RenderAlign.CENTER,
                Position = new Vector2(GameRoot.width / 2 - 150, GameRoot.height - 200),
                tag = "level_display",
                click_callback = delegate
                {
                    // Back from the grid clears any pending drag and returns to the carousel
                    // without leaving this overlay.
                    mouse_down_start = null;
                    pack = 0;
                    updateBackButtons();
                },
                tooltip_text = Strings.Current.back
            }.AddAssets(new Asset()
            {
                asset = "ui/button_small"
            }, new Asset()
            {
                asset = "ui/button_back_small",
                Position = new Vector2(19, 27)
            }));


            int current_level = 0;
            total_stars = 0;

            // Unlock budget. Each unplayed level spends 1 and a level is locked once the budget is
            // below 0. In pack 2 with no progress, levels 1–3 open and level 4 locks. An unplayed
            // level 1 in pack 1 spends 2 extra, so only level 1 is open. Once level 1 is played,
            // levels 2–4 open and level 5 locks.
            int total_locked = 3;
            int total_done = 0;

            // A 7 × 5 grid holds 35 slots, but only slots up to total_levels get buttons, so 25
            // levels fill five rows.
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    current_level++;

                    if (current_level <= total_levels)
                    {
                        // Key format is "stars" + level + "." + pack, for example "stars7.2"; a
                        // missing value is read as -1 (unplayed).
                        stars[current_level] = int.Parse(MainGame.storage.get("stars" + current_level + "." + pack, "-1"), CultureInfo.InvariantCulture);
                        if (stars[current_level] < 0 && current_level == 1 && pack == 1)
                        {
                            total_locked -= 2;
                        }
                        // Only non-negative results add to total_stars; unplayed levels add
                        // nothing.
                        total_stars += (stars[current_level] > 0 ? stars[current_level] : 0);
                        total_locked += (stars[current_level] < 0 ? 0 : 1) - 1;
                        // Copied so each click delegate loads its own level number.
                        int new_level = current_level;

                        // Columns sit 80 px apart starting 160 px left of centre; rows are 90 px
                        // apart starting at y = 120.
                        Vector2 pos = new Vector2(GameRoot.width / 2 - 160 + j * 80, 120 + i * 90);

                        AssetGroup asset_group = new AssetGroupButton()
                        {
                            Position = pos,
                            start_transition = new FadeTransition() { duration = 200, pause = 100 + current_level * 30 },
                            end_transition = new FadeTransition() { duration = 200 },
                            tag = "level_display",
                            Align = RenderAlign.CENTER,
                            click_callback = delegate
                            {
                                bool level_loaded = false;

                                try
                                {
                                    level_loaded = loadLevel(new_level);
                                }
                                catch (Exception)
                                {
                                    level_loaded = loadLevel(new_level);
                                }

                                // After a successful load, the background screen picks a
                                // background from the level number divided by 4 (level 9 gives
                                // background 2). That choice is stored under "background".
                                if (level_loaded)
                                {
                                    BackgroundScreen overlay = (BackgroundScreen)MainGame.overlays.FirstOrDefault(overlay2 => overlay2.GetType() == typeof(BackgroundScreen));

                                    if (overlay != null)
                                    {
                                        int new_background = new_level / 4;
                                        overlay.generateNewBackground(new_background);
                                        MainGame.storage.set("background", new_background.ToString(CultureInfo.InvariantCulture));
                                    }
                                }
                            }
                        };
                        AssetGroup level_pick = asset_group;
                        string asset_name = "level_pick";
                        // A result of 0 shows the "_done" image and 1 shows the "_star" image.
                        // Other values keep plain "level_pick". Only the star result counts toward
                        // total_done.
                        if (stars[current_level] == 0)
                        {
                            asset_name += "_done";
                        }
                        else if (stars[current_level] == 1)
                        {
                            asset_name += "_star";
                            total_done += 1;
                        }
                        // Locked buttons show only the lock image; open ones show the image chosen
                        // above. Both still get the number label below.
                        if (total_locked < 0)
                        {
                            level_pick.AddAsset(new Asset()
                            {
                                asset = "lock"
                            });
                            locks[current_level] = true;
                        }
                        else
                        {
                            locks[current_level] = false;
                            level_pick.AddAssets(new Asset()
                            {
                                asset = asset_name
                            });
                        }

                        level_pick.AddAsset(new FontAsset()
                            {
                                asset = "futura09",
                                Position = new Vector2(32, 19),
                                Align = RenderAlign.CENTER,
                                text = current_level.ToString(CultureInfo.InvariantCulture)
                            });

                        AddAsset(level_pick);
                    }
                }
            }

            // Summary of star results, for example "12/25", shown beside a scaled meat icon.
            AssetGroup batch_meats = new AssetGroup()
            {
                Position = new Vector2(GameRoot.width / 2 + 60, GameRoot.height - 190),
                tag = "level_display",
                start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.DOWN },
                end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.DOWN }
            };
            batch_meats.AddAssets(new Asset()
                {
                    asset = "meat_chicken",
                    Scale = new Vector2(0.75f, 0.75f)
                },
                new FontAsset()
                {
                    Position = new Vector2(60, 12),
                    asset = "futura09",
                    Align = RenderAlign.LEFT,
                    text = total_done + "/" + total_levels
                }
            );
            AddAsset(batch_meats);

            AddAsset(new FontAsset()
            {
                Position = new Vector2(GameRoot.width / 2, 30),
                asset = MainGame.Font,
                tag = "level_display",
                Align = RenderAlign.CENTER,
                text = Strings.Current.levels + " (" + pack_name + ")",
                start_transition = new FadeTransition() { duration = 500 },
                end_transition = new FadeTransition() { duration = 500 }
            });
        }

        void findUserLevel()
        {
            this.level_helper.findUserLevel();
        }

        /// <summary>
        /// Returns false and shows the locked popup for a locked level. Otherwise it switches to
        /// the game, and level 1 of pack 1 goes to the comic overlay first. The caller changes the
        /// background only when this returns true.
        /// </summary>
        bool loadLevel(int new_level)
        {
            // Only levels built by the last grid rebuild have entries here.
            if (locks[new_level])
            {
                // The popup is centred horizontally and placed one full texture height above the
                // vertical centre.
                MainGame.activateOverlay(new SharePopup() { asset = new AssetGroup() { Position = new Vector2(GameRoot.width / 2 - GameRoot.textures["about_bg"].Width / 2, GameRoot.height / 2 - GameRoot.textures["about_bg"].Height) }.AddAssets(new Asset() { asset = "about_bg" }, new Asset() { asset = "locked", Position = new Vector2(106, 4) }) });
                return false;
            }

            // The world screens read these static fields to know which level to start, outside the
            // editor.
            WorldScreenBase.current_level = new_level;

            WorldScreenBase.editor = false;
            WorldScreenBase.edit_state = false;

            if (WorldScreenBase.current_level == 1 && pack == 1)
            {
                setOverlay(typeof(ComicOverlay), true);
                return true;
            }

            setOverlay(typeof(MainGameScreen), true);
            return true;
        }

        /// <summary>
        /// base.update runs first so inherited state, including `back`, is current before this
        /// handler uses it.
        /// </summary>
        public override void update()
        {
            base.update();

            // Back leaves the menu from the carousel, but from a grid it only returns to the
            // carousel.
            if (back)
            {
                back = false;

                if (pack == 0)
                {
                    setOverlay(typeof(MainMenuScreen), true);
                    return;
                }
                else
                {
                    pack = 0;
                    updateBackButtons();
                }
            }

            // The carousel logic below runs only in carousel view, the only time pack_buttons and
            // pack_monsters are filled.
            if (pack == 0)
            {
                monster_jump += 0.1f;

                Helper.OnMouseDown(delegate(bool in_range) { if (mouse_down_start == null) { mouse_down_start = new Point(GameBase.mouse_state.X, GameBase.mouse_state.Y); } });
                Helper.OnMouseUp(delegate(bool in_range)
                {
                    // A drag of at least 100 px moves one card, clamped to 0 through packs.Count.
                    // When the card changes, the offset is pulled 350 px toward zero so the cards
                    // don't jump. For example, a 120 px drag left becomes offset -230 with
                    // position + 1, which then eases back.
                    if (mouse_down_start != null && Math.Abs(pack_offset) >= 100)
                    {
                        int last_pos = pack_position;
                        pack_position += (pack_offset > 0 ? 1 : -1);
                        if (pack_position < 0)
                        {
                            pack_position = 0;
                        }
                        else if (pack_position > packs.Count)
                        {
                            pack_position = packs.Count;
                        }
                        if (last_pos != pack_position)
                        {
                            pack_offset += (pack_offset > 0 ? -1 : 1) * 350;
                        }
                    }
                    mouse_down_start = null;
                });
                // While held, the offset follows the pointer. After release it eases toward 0 by
                // 15 px per update and snaps to 0 once within 30 px.
                if (mouse_down_start != null)
                {
                    pack_offset = mouse_down_start.Value.X - GameBase.mouse_state.X;
                }
                else if (Math.Abs(pack_offset) > 0)
                {
                    if (Math.Abs(pack_offset) > 30)
                    {
                        pack_offset += pack_offset < 0 ? 15 : -15;
                    }
                    else
                    {
                        pack_offset = 0;
                    }
                }

                for(int i = packs.Count + 1; i >= 1; i--)
                {
                    // Card x = width/2 + (i-1)·350 - offset - position·350. With position 0 and
                    // offset 0, card 1 is centred and cards 2 and 3 sit 350 and 700 px to its
                    // right.
                    pack_rect[i] = new Rectangle(GameRoot.width / 2 + (i - 1) * 350 - pack_offset - pack_position * 350, GameRoot.height / 2 - 198, 341, 397);
                    pack_buttons[i].Position = new Vector2(pack_rect[i].X, pack_rect[i].Y);

                    if (pack == 0)
                    {
                        // A press inside a card records that card in down_pack. The player-created
                        // card is not recorded while an alert exists and is unhandled.
                        Helper.OnMouseDown(delegate(bool in_range) { if (pack_rect[i].Contains(new Point(GameBase.mouse_state.X, GameBase.mouse_state.Y))) { if (in_range) { down_pack = i; if (down_pack == packs.Count + 1 && alert != null && !alert.handled) { down_pack = 0; } } } });
                        Helper.OnMouseUp(delegate(bool in_range) { });
                    }

                    // Only the centred card's monster (pack_position + 1) bobs, by up to 5 px of
                    // sine; the rest sit at the base height.
                    pack_monsters[i].Position = new Vector2(pack_buttons[i].Position.X, (pack_position + 1 == i ? (float)Math.Sin(monster_jump) * 5f : 0f) + GameRoot.height / 2 - 198f + 50f - 90f);
                }

                // Wrapping at 2π keeps the phase small; at 0.1 per update a full bob takes about
                // 63 updates.
                if (monster_jump >= MathHelper.TwoPi)
                {
                    monster_jump = 0;
                }
            }
        }
    }
}
