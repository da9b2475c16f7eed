using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System;
using Core.Classes.Game;
using System.Collections.Generic;
using Core.Classes.Game.Overlays;
using Core.Classes.Platform;
using System.Linq;

namespace Core.Classes.Render.Assets
{

	/// <summary>
	/// A single textured item. render_object exists only after AddToStage, so until then the
	/// setters only store their values, and AddToStage applies them to the new object.
	/// </summary>
	public class Asset
	{
        public string asset;
        private Vector2 _Position;
        public GameRenderObject render_object;
        public string tag;
        public Transition start_transition;
        public Transition end_transition;
        /// <summary>
        /// Whether or not this item was added by AssetGroup
        /// </summary>
        public bool grouped;
        public enum RenderAlign
        {
            Left,
            Center,
            Right,
            center = Center, CENTER = Center, TopCenter = Center, Top = Center, // Y is always the top edge: the Top* names align only X
            left = Left, LEFT = Left,
            RIGHT = Right, TopRight = Right
        }
        private RenderAlign _Align;
        public Overlay overlay;

        public bool added_to_stage;
        public Rectangle ClipRect;
        private Color _color = Color.White;
        protected Vector2 _Scale = new Vector2(1, 1);
        private Vector2 _Origin = Vector2.Zero;
        private Vector2 _ScaleParent = new Vector2(1, 1);
        public bool prepend_asset_order;

        /// <summary>
        /// Rectangle.Empty until the asset is on stage, because the bounds come from render_object.
        /// </summary>
        public virtual Rectangle Rectangle
        {
            get
            {
                if (render_object == null)
                {
                    return Rectangle.Empty;
                }
                return render_object.Rectangle;
            }
        }

        /// <summary>
        /// Sets rotation base position
        /// </summary>
        public virtual Vector2 Origin
        {
            get
            {
                return _Origin;
            }
            set
            {
                _Origin = value;

                if ( render_object != null )
                {
                    render_object.origin = value;
                }
            }
        }

        /// <summary>
        /// This is the items individual scale.  ONLY set this if you want to set the local scale of an individual asset in an AssetGroup
        /// </summary>
        public virtual  Vector2 Scale
        {
            get
            {
                return _Scale;
            }
            set
            {
                _Scale = value;

                // Each object gets the product of local and parent scale. For example, Scale (2,2)
                // with ScaleParent (0.5,0.5) draws at (1,1).
                var objects = GetObjects();
                if (objects != null)
                {
                    foreach (GameRenderObject ro in objects)
                    {
                        ro.Scale = Scale * ScaleParent;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the parent scale.  This should never be called by anything other than AssetGroups and the deepest parents of AssetGroups.  Only use live "Scale" by anything else
        /// </summary>
        public virtual Vector2 ScaleParent
        {
            get
            {
                return _ScaleParent;
            }
            // This only stores the value and leaves live objects alone; it takes effect on the
            // next Scale set or AddToStage.
            set
            {
                _ScaleParent = value;
            }
        }

        /// <summary>
        /// Color used for tinting items
        /// </summary>
        public virtual Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;

                var objects = GetObjects();
                if (objects != null)
                {
                    foreach (GameRenderObject ro in objects)
                    {
                        ro.Color = _color;
                    }
                }
            }
        }

        /// <summary>
        /// RenderAlign possibilities Left, Right, Center.  ( Must call Position to update )
        /// </summary>
        public virtual RenderAlign Align
        {
            get
            {
                return _Align;
            }
            set
            {
                _Align = value;
            }
        }

        /// <summary>
        /// The Position of the asset in room space
        /// </summary>
        public virtual Vector2 Position
        {
            get
            {
                return _Position;
            }

            set
            {
                _Position = value;

                if (render_object != null)
                {
                    render_object.Position = new Vector2(Position.X, Position.Y);
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing is staged, so callers must check for
        /// null.
        /// </summary>
        public virtual List<GameRenderObject> GetObjects()
        {
            if (render_object == null)
            {
                return null;
            }

            List<GameRenderObject> objects = new List<GameRenderObject>();
            objects.Add(render_object);
            return objects;
        }

        /// <summary>
        /// Removes items from the stage
        /// </summary>
        public virtual void Remove()
        {
            // Detaches the object from both the overlay's list and the global render list.
            added_to_stage = false;
            if (overlay != null)
            {
                overlay.render_objects.Remove(render_object);
            }
            GameBase.Instance.RemoveItem(render_object);
        }

        /// <summary>
        /// Adds the items to the stage, shouldn't be overridden unless you directly want a new asset to render
        /// </summary>
        public virtual void AddToStage(Overlay overlay)
        {
            added_to_stage = true;
            this.overlay = overlay;

            // The texture is fetched here, at stage time, so subclasses that build text or
            // composed textures do that work when added.
            render_object = new GameRenderObject() { Align = Align, texture = getTexture(), fit_texture = true};

            //set overrides
            render_object.Position = new Vector2( Position.X, Position.Y);
            render_object.Color = Color;
            render_object.Scale = Scale * ScaleParent;
            render_object.origin = Origin;

            // GameBase's render list holds each overlay's objects together, ordered by overlay
            // index; the insert point below keeps that order.
            GameRenderObject last = overlay.render_objects.LastOrDefault();

            //if the overlay has no items yet, we have to sort out a spot for it.
            if (last == null)
            {

                //first try to insert it in order of overlay
                int? index = null;
                // For an empty overlay, start just after the last object of any overlay with the
                // same or a lower index. Then pull back to the first object of any overlay with
                // the same or a higher index. Example: overlay 0 at 0-4 and overlay 2 at 5-7 put a
                // new overlay 1 at 5.
                int h = 0;
                foreach (var overlay_check in MainGame.overlays)
                {
                    //if it belongs on the same or an earlier overlay
                    if (overlay.index >= overlay_check.index)
                    {
                        //grab its last item
                        GameRenderObject o = overlay_check.render_objects.LastOrDefault();
                        if (o != null)
                        {
                            h = GameBase.Instance.render_objects.IndexOf(o) + 1;
                            //log this as a possiblity
                            if (index == null || h > index)
                            {
                                index = h;
                            }
                        }
                    }
                }

                //Now check if there is a later overlay item we should be put before
                foreach (var overlay_check in MainGame.overlays)
                {
                    //if it belongs on the same or later overlay
                    if (overlay.index <= overlay_check.index)
                    {
                        foreach (var o in overlay_check.render_objects)
                        {
                            h = GameBase.Instance.render_objects.IndexOf(o);
                            //log this as a possiblity
                            if (index == null || h < index)
                            {
                                index = h;
                            }
                        }
                    }
                }
                // No other overlay has objects, so append to the end.
                if (index == null)
                {
                    index = GameBase.Instance.render_objects.Count;
                }
                GameBase.Instance.InsertItem((int)index, render_object);
            }
            else
            {
                // Prepending puts the object before this overlay's first one in both lists, and
                // returns early so the Add below is skipped.
                if (prepend_asset_order)
                {
                    GameRenderObject first = overlay.render_objects.First();
                    GameBase.Instance.InsertItem(GameBase.Instance.render_objects.IndexOf(first), render_object);

                    overlay.render_objects.Insert(0, render_object);
                    return;
                }
                else
                {
                    // Otherwise place it right after this overlay's current last object.
                    GameBase.Instance.InsertItem(GameBase.Instance.render_objects.IndexOf(last) + 1, render_object);
                }
            }

            overlay.render_objects.Add(render_object);
        }

        protected virtual AtlasTexture getTexture()
        {
            return GameRoot.textures[asset];
        }

        /// <summary>
        /// called once the asset has finished loading, this might have to be called again if it has to update textures for some reason
        /// </summary>
        public virtual void finishLoading()
        {
        }

        /// <summary>
        /// Called by its overlay creator every update
        /// </summary>
        public virtual void update()
        {
        }
    }
}
