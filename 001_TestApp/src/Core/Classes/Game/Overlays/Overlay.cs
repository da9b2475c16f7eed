/*
 * A screen layer that owns a list of render assets and the transitions animating them, and handles
 * button presses against those assets. Switching screens is two-phase. setOverlay records a target
 * type and starts every asset's end transition through unloading. update then waits until the
 * transition list is empty and calls changeOverlay, which deactivates this overlay's type and
 * activates or creates the target in MainGame.overlays. Removing an asset is deferred in the same
 * way: an asset with an end transition stays listed until that transition calls DeleteAsset. Input
 * picks the button with the highest index across all overlays, and a click fires on release near
 * the press point.
 */
using Box2D.XNA;
using Core.Classes.Game.Enities;
using Core.Classes.Platform;
using Core.Classes.Render;
using Core.Classes.Render.Assets;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Core.Classes.Game.Overlays
{
    public class Overlay
    {
        public delegate void BasicCallback();

        public bool active;

        public bool loaded;

        public List<string> audio_to_load;

        public List<string> music_to_load;

        public List<Asset> assets;

        public List<GameRenderObject> render_objects;

        private Asset last_button_pressed;

        private Vector2 last_button_point;

        public bool static_overlay;

        /// <summary>
        /// Transitions currently running. A closing overlay switches only when this list is empty.
        /// </summary>
        protected List<Transition> transitions;

        protected bool closing;

        /// <summary>
        /// Type to switch to in changeOverlay. When it is null, the overlay only deactivates
        /// itself.
        /// </summary>
        private Type closing_type;

        protected bool closing_deactive_current;

        public Tooltip tooltip;

        /// <summary>
        /// Screen point where the current press began. It stays fixed while the button is held and
        /// is cleared once the mouse is released with no button pressed.
        /// </summary>
        private Vector2? mouse_down_point;

        public int back_order;

        public bool back;

        public int index;

        public Overlay.BasicCallback closed_callback;

        /// <summary>
        /// Run once at the start of the next update and then cleared.
        /// </summary>
        public Overlay.BasicCallback ui_callbacks;

        protected Color color_button_down = new Color(125, 125, 125, 255);

        protected Color color_button_up = new Color(255, 255, 255, 255);

        public bool should_hide_top_left;
        public Overlay()
        {
            this.audio_to_load = new List<string>();
            this.music_to_load = new List<string>();
            this.assets = new List<Asset>();
            this.render_objects = new List<GameRenderObject>();
            this.transitions = new List<Transition>();
            this.tooltip = new Tooltip(this);
        }
        public void Dispose()
        {
        }
        public virtual void init()
        {
        }
        public virtual void finishLoading()
        {
            foreach (Asset current in this.assets)
            {
                current.finishLoading();
            }
        }
        /// <summary>
        /// Loads every sound listed in audio_to_load, then marks the overlay loaded.
        /// </summary>
        public virtual void load()
        {
            foreach (string current in this.audio_to_load)
            {
                PlatformFunctions.LoadSound(current);
            }
            this.loaded = true;
        }
        public virtual void unloading()
        {
            this.RemoveAssets(this.assets);
        }
        /// <summary>
        /// Collects render objects from the assets, from last to first, and removes them all in one
        /// call to GameBase.
        /// </summary>
        public virtual void unload()
        {
            List<GameRenderObject> list = new List<GameRenderObject>();
            for (int i = this.assets.Count - 1; i >= 0; i--)
            {
                List<GameRenderObject> objects = this.assets[i].GetObjects();
                if (objects != null)
                {
                    foreach (GameRenderObject current in objects)
                    {
                        list.Add(current);
                    }
                }
            }
            GameBase.Instance.removeItems(list);
            this.loaded = false;
        }
        /// <summary>
        /// closed_callback accumulates across calls and runs once when the switch completes. With
        /// deactivation requested and no close already in progress, this only starts the end
        /// transitions, and update finishes the switch later. Otherwise the switch happens at once
        /// and this overlay is not deactivated.
        /// </summary>
        public void setOverlay(Type type, bool deactive_current, Overlay.BasicCallback closed_callback)
        {
            if (closed_callback != null)
            {
                this.closed_callback += closed_callback;
            }
            this.closing_type = type;
            if (deactive_current && !this.closing)
            {
                this.closing = true;
                this.closing_deactive_current = deactive_current;
                this.unloading();
                return;
            }
            this.closing_deactive_current = false;
            this.unloading();
            this.changeOverlay();
        }
        public void setOverlay(Type type, bool deactive_current)
        {
            this.setOverlay(type, deactive_current, null);
        }
        /// <summary>
        /// When the target does not exist yet, it is built with its parameterless constructor and
        /// added. The recursive setOverlay then takes the immediate path, because closing is
        /// already set. The inner changeOverlay then finds and activates the new instance and runs
        /// closed_callback, which leaves null for the outer check.
        /// </summary>
        private void changeOverlay()
        {
            if (this.closing_deactive_current)
            {
                this.removeOverlay(base.GetType());
            }
            if (this.closing_type == null)
            {
                return;
            }
            Overlay target = MainGame.overlays.FirstOrDefault((Overlay overlay) => overlay.GetType() == closing_type);
            if (target != null)
            {
                MainGame.activateOverlay(target);
            }
            else
            {
                MainGame.overlays.Add((Overlay)Activator.CreateInstance(this.closing_type));
                this.setOverlay(this.closing_type, this.closing_deactive_current);
            }
            if (this.closed_callback != null)
            {
                this.closed_callback();
                this.closed_callback = null;
            }
        }
        protected void removeOverlay(Type type)
        {
            Overlay target = MainGame.overlays.FirstOrDefault((Overlay overlay) => overlay.GetType() == type);
            if (target != null)
            {
                MainGame.deactivateOverlay(target);
            }
        }
        public Overlay getOverlay(Type type)
        {
            return MainGame.overlays.FirstOrDefault((Overlay overlay) => overlay.GetType() == type);
        }
        /// <summary>
        /// The asset is staged before it is listed. Its start transition is bound to it and
        /// started, replacing any transition already running on that asset.
        /// </summary>
        public Asset AddAsset(Asset asset)
        {
            asset.AddToStage(this);
            this.assets.Add(asset);
            if (asset.start_transition != null)
            {
                asset.start_transition.asset = asset;
                this.AddTransition(asset.start_transition);
            }
            return asset;
        }
        protected void RemoveAssetsByTag(string tag)
        {
            this.RemoveAssetsByTag(tag, null);
        }
        /// <summary>
        /// Iterates a copy, because removal can change the asset list.
        /// </summary>
        protected void RemoveAssetsByTag(string tag, Transition override_transition)
        {
            List<Asset> list = this.assets.ToList<Asset>();
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].tag == tag)
                {
                    this.RemoveAsset(list[i], override_transition);
                }
            }
        }
        /// <summary>
        /// Null and grouped assets are ignored, since a group removes its own children. An override
        /// transition is cloned, so the shared instance is not changed. The asset is deleted only
        /// when its reversed end transition completes, or at once if it has none.
        /// </summary>
        public void RemoveAsset(Asset asset, Transition override_transition)
        {
            if (asset != null)
            {
                if (asset.grouped)
                {
                    return;
                }
                if (asset.end_transition != null)
                {
                    Transition transition = asset.end_transition;
                    if (override_transition != null)
                    {
                        transition = override_transition.Clone();
                    }
                    transition.asset = asset;
                    transition.reverse = true;
                    transition.Begin(new Transition.TransitionCall(() => this.DeleteAsset(asset)));
                    this.AddTransition(transition);
                    return;
                }
                this.DeleteAsset(asset);
            }
        }
        public void RemoveAsset(Asset asset)
        {
            this.RemoveAsset(asset, null);
        }
        /// <summary>
        /// An AssetGroup not marked handled gets its child assets removed first.
        /// </summary>
        private void DeleteAsset(Asset asset)
        {
            if (asset is AssetGroup && !(asset as AssetGroup).handled)
            {
                this.RemoveAssets((asset as AssetGroup).assets);
            }
            asset.Remove();
            this.assets.Remove(asset);
        }
        protected void RemoveAssets(List<Asset> assets)
        {
            List<Asset> list = assets.ToList<Asset>();
            for (int i = list.Count - 1; i >= 0; i--)
            {
                this.RemoveAsset(list[i]);
            }
        }
        /// <summary>
        /// Has two phases. While a button is held, its tint tracks whether the pointer is still
        /// within 50 px of the press point, and the release decides the click. While nothing is
        /// held, a new press at non-zero coordinates picks a button under a 20 × 20 px box around
        /// the first press point.
        /// </summary>
        public virtual void updateInput()
        {
            if (this.closing)
            {
                return;
            }
            if (this.last_button_pressed != null)
            {
                this.last_button_pressed.Color = Color.White;
                // Moving more than 50 px away turns the button back to white, which cancels the
                // click on release.
                if (Vector2.Distance(this.last_button_point, new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y)) <= 50f)
                {
                    this.last_button_pressed.Color = (this.last_button_pressed as ButtonItemInterface).GetDownColor();
                }
                if (GameBase.mouse_state.LeftButton == MouseStatePort.ButtonState.Released)
                {
                    // A click needs the down tint still applied, positive coordinates and an alpha
                    // above 150.
                    if (this.last_button_pressed.Color != Color.White && GameBase.mouse_state.X > 0 && GameBase.mouse_state.Y > 0)
                    {
                        Color color = this.last_button_pressed.Color;
                        if (color.A > 150)
                        {
                            this.last_button_pressed.Color = Color.White;
                            (this.last_button_pressed as ButtonItemInterface).Click();
                        }
                    }
                    this.tooltip.Remove();
                    this.last_button_pressed = null;
                    return;
                }
            }
            else
            {
                if (GameBase.mouse_state.LeftButton == MouseStatePort.ButtonState.Pressed && GameBase.mouse_state.X != 0 && GameBase.mouse_state.Y != 0)
                {
                    if (!this.mouse_down_point.HasValue)
                    {
                        this.mouse_down_point = new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y);
                    }
                    Rectangle mouse_rect = new Rectangle((int)this.mouse_down_point.Value.X - 10, (int)this.mouse_down_point.Value.Y - 10, 20, 20);
                    List<Asset> list = this.assets.ToList<Asset>();
                    int? top_index = default(int?);
                    int button_index = 0;
                    // Finds the highest button index among staged buttons in all overlays. Only
                    // buttons with that index accept the press. For example, a popup's index 1
                    // close button blocks index 0 buttons beneath it.
                    foreach (Overlay current_overlay in MainGame.overlays)
                    {
                        foreach (Asset asset in current_overlay.assets)
                        {
                            if (asset is AssetGroupButton)
                            {
                                button_index = (asset as AssetGroupButton).index;
                            }
                            else
                            {
                                if (!(asset is ButtonItemAsset))
                                {
                                    continue;
                                }
                                button_index = (asset as ButtonItemAsset).index;
                            }
                            if (!top_index.HasValue || button_index > top_index.Value)
                            {
                                if (asset.added_to_stage)
                                {
                                    top_index = button_index;
                                }
                            }
                        }
                    }
                    foreach (Asset asset in list)
                    {
                        if (asset is ButtonItemInterface)
                        {
                            if (asset is AssetGroupButton)
                            {
                                button_index = (asset as AssetGroupButton).index;
                            }
                            else
                            {
                                button_index = (asset as ButtonItemAsset).index;
                            }
                            if (mouse_rect.Intersects(asset.Rectangle))
                            {
                                // Buttons faded to an alpha of 150 or below do not take presses. A
                                // non-empty ClipRect must contain the pointer.
                                if (asset.Color.A > 150)
                                {
                                    if (top_index.HasValue && button_index == top_index.Value && asset.added_to_stage && (asset.ClipRect == Rectangle.Empty || asset.ClipRect.Contains(new Microsoft.Xna.Framework.Point(GameBase.mouse_state.X, GameBase.mouse_state.Y))))
                                    {
                                        this.tooltip.Add(asset);
                                        this.last_button_pressed = asset;
                                        this.last_button_point = new Vector2(GameBase.mouse_state.X, GameBase.mouse_state.Y);
                                    }
                                }
                            }
                        }
                    }
                    return;
                }
                this.mouse_down_point = default(Vector2?);
            }
        }

        protected void AddTransition(Transition transition)
        {
            this.AddTransition(transition, true);
        }
        /// <summary>
        /// remove_previous drops other transitions on the same asset first. Update runs right after
        /// Begin, so the first frame already shows the transition.
        /// </summary>
        public void AddTransition(Transition transition, bool remove_previous)
        {
            if (remove_previous)
            {
                this.RemoveTransitionForAsset(transition.asset);
            }
            this.transitions.Add(transition);
            transition.Begin();
            transition.Update(MainGame.TotalGameTime);
        }
        public void RemoveTransitionForAsset(Asset asset)
        {
            for (int i = this.transitions.Count - 1; i >= 0; i--)
            {
                if (this.transitions[i].asset == asset)
                {
                    this.RemoveTransition(this.transitions[i]);
                }
            }
        }
        /// <summary>
        /// finished and start_time are reset so the same transition object can be started again
        /// later, for example as an asset's stored start or end transition.
        /// </summary>
        private void RemoveTransition(Transition transition)
        {
            transition.finished = false;
            transition.start_time = default(TimeSpan?);
            this.transitions.Remove(transition);
        }
        public void RemoveTransitions(List<Transition> transitions)
        {
            List<Transition> list = transitions.ToList<Transition>();
            foreach (Transition current in list)
            {
                this.RemoveTransition(current);
            }
        }
        /// <summary>
        /// The transition loop runs backward because finished transitions are removed while
        /// iterating. The closing check comes last, so the switch happens on the frame the final
        /// transition ends.
        /// </summary>
        public virtual void update()
        {
            if (this.ui_callbacks != null)
            {
                this.ui_callbacks();
                this.ui_callbacks = null;
            }
            for (int i = this.transitions.Count - 1; i >= 0; i--)
            {
                this.transitions[i].Update(MainGame.TotalGameTime);
                if (this.transitions[i].finished)
                {
                    this.RemoveTransition(this.transitions[i]);
                }
            }
            foreach (Asset current in this.assets)
            {
                current.update();
            }
            if (this.closing && this.transitions.Count == 0 && this.active)
            {
                this.changeOverlay();
            }
        }
        /// <summary>
        /// The entity must get its overlay and asset before MainGame registers it.
        /// </summary>
        public void AddEntity(Entity entity)
        {
            entity.setOverlay(this);
            MainGame.AddEntity(entity);
        }
        public void removeEntity(Entity entity)
        {
            entity.remove();
            MainGame.removeEntity(entity);
        }
        /// <summary>
        /// The default allows going back. Subclasses can return false to refuse.
        /// </summary>
        public virtual bool CanGoBack()
        {
            return true;
        }
    }
}
