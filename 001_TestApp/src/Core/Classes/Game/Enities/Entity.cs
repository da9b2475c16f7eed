/*
 * A game object that pairs a Box2D body with a render asset that lives in an overlay. The body's
 * position is in meters and is multiplied by MainGame.pixel_in_meter to get pixels for drawing and
 * for the entity's position. Angles are kept in degrees and converted to radians when passed to
 * the body. setOverlay must run before anything that touches asset or overlay, and a body must
 * exist before update or rotate. resize, CopyTo and the edit helpers rebuild the body through
 * init, and save writes the editor-side state to XML.
 */
using Box2D.XNA;
using Core.Classes.Game.Overlays;
using Core.Classes.Platform;
using Core.Classes.Render;
using Core.Classes.Render.Assets;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
namespace Core.Classes.Game.Enities
{
    public class Entity
    {
        public AtlasTexture texture;

        public Body body;

        public bool dynamic;

        public Vector2 position;

        public bool world_object;

        public Vector2 edit_position;

        public float angle;

        public bool destructable;

        public int id;

        public int order;

        protected Vector2 shadow_position;

        public Color color;

        /// <summary>
        /// Counts down by one per update while the body is inactive, the game is not paused and the
        /// entity is a world object, starting from 255. It is reset to 255 whenever the body is
        /// active.
        /// </summary>
        public int fade_color_timer;

        protected Color fade_color;

        public Asset asset;

        private Vector2 _Origin;

        public Vector2 size = new Vector2(1f, 1f);

        public Overlay overlay;

        public TimeSpan? last_sound;

        public List<Entity> collisions;

        /// <summary>
        /// The setter also pushes the value to the current asset, so the render pivot follows the
        /// entity's origin.
        /// </summary>
        public virtual Vector2 Origin
        {
            get
            {
                return this._Origin;
            }
            set
            {
                this._Origin = value;
                if (this.asset != null)
                {
                    this.asset.Origin = value;
                }
            }
        }
        public Entity()
        {
            this.color = Color.White;
            this.shadow_position = new Vector2(-10f, 10f);
            this.fade_color_timer = 255;
        }
        /// <summary>
        /// The base version only destroys an existing body and clears the reference, so that a
        /// later body built by init does not sit beside an old one in the world.
        /// </summary>
        public virtual void init()
        {
            if (this.body != null)
            {
                int bodyCount = MainGame.world.BodyCount;
                MainGame.world.DestroyBody(this.body);
                this.body = null;
            }
        }
        /// <summary>
        /// Hands the asset back to the overlay first, which may play its end transition. Then it
        /// destroys the body. Any exception from DestroyBody is swallowed, so remove always returns
        /// normally.
        /// </summary>
        public virtual void remove()
        {
            if (this.overlay != null)
            {
                this.overlay.RemoveAsset(this.asset);
            }
            try
            {
                if (this.body != null)
                {
                    MainGame.world.DestroyBody(this.body);
                    this.body = null;
                }
            }
            catch (Exception)
            {
            }
        }
        public virtual void setBodyType(bool allow_dynamic)
        {
            this.body.SetType(allow_dynamic ? BodyType.Dynamic : BodyType.Static);
        }
        /// <summary>
        /// Needs a non-null body. For example, after 55 inactive, unpaused updates the timer is
        /// 200, and fade_color is FromNonPremultiplied(200, 200, 200, 200).
        /// </summary>
        public virtual void update()
        {
            if (!this.body.IsActive())
            {
                if (this.fade_color_timer > 0 && !MainGame.pause && this.world_object)
                {
                    this.fade_color_timer--;
                }
                this.fade_color = Color.FromNonPremultiplied(this.fade_color_timer, this.fade_color_timer, this.fade_color_timer, this.fade_color_timer);
            }
            else
            {
                this.fade_color_timer = 255;
            }
            // Converts the physics position from meters to pixels. Example: a body at (2, 3) with
            // pixel_in_meter 32 gives (64, 96).
            this.position = this.body.Position * MainGame.pixel_in_meter;
            // The render asset is refreshed only while the body is active, so an inactive entity
            // stays where it was last drawn.
            if (this.body.IsActive())
            {
                this.updateRenderObject();
            }
        }
        /// <summary>
        /// Copies the origin, color, rotation and pixel position to the asset. The rotation is the
        /// body's rotation in radians. Rotation and position are skipped when there is no body, but
        /// the asset itself must exist.
        /// </summary>
        public virtual void updateRenderObject()
        {
            this.asset.Origin = this.Origin;
            if (this.asset.render_object != null && this.body != null)
            {
                this.asset.render_object.rotation = this.body.Rotation;
            }
            this.asset.Color = this.color;
            if (this.body != null)
            {
                this.asset.Position = new Vector2(this.body.Position.X * MainGame.pixel_in_meter, this.body.Position.Y * MainGame.pixel_in_meter);
            }
        }
        public virtual void endCollidesWith(Entity collision_entity, Contact contact)
        {
        }
        /// <summary>
        /// Needs a non-null overlay. When the entity is activated, its asset is added again only if
        /// the overlay no longer lists it.
        /// </summary>
        public virtual void SetActive(bool active)
        {
            if (this.body != null)
            {
                this.body.SetActive(active);
            }
            if (active)
            {
                if (this.asset != null && !this.overlay.assets.Contains(this.asset))
                {
                    // The remove-before-add clears any asset still fading out, so the asset is not
                    // registered twice.
                    this.overlay.RemoveAsset(this.asset);
                    this.overlay.AddAsset(this.asset);
                }
            }
            else
            {
                this.overlay.RemoveAsset(this.asset);
            }
            this.updateRenderObject();
        }
        /// <summary>
        /// Dragging right shrinks X and dragging down grows Y. Each step is scaled by five over the
        /// texture size, and both axes are clamped to at least 0.5. Example: for a 100 px wide
        /// texture, diff X 10 takes 0.5 off size.X, so 1.0 becomes 0.5.
        /// </summary>
        public void increaseSize(Point diff_point)
        {
            this.size.X -= (float)diff_point.X / (float)this.texture.Width * 5f;
            this.size.Y += (float)diff_point.Y / (float)this.texture.Height * 5f;
            this.size.X = Math.Max(0.5f, this.size.X);
            this.size.Y = Math.Max(0.5f, this.size.Y);
            this.resize();
        }
        /// <summary>
        /// Does nothing until the entity has an overlay. Otherwise it destroys the body, applies
        /// the size as the asset scale, and re-runs init.
        /// </summary>
        public void resize()
        {
            if (this.overlay == null)
            {
                return;
            }
            if (this.body != null)
            {
                int bodyCount = MainGame.world.BodyCount;
                MainGame.world.DestroyBody(this.body);
                this.body = null;
            }
            if (this.asset != null)
            {
                this.asset.Scale = this.size;
            }
            this.init();
        }
        /// <summary>
        /// Returns the text after the last dot of ToString. For a type named
        /// Core.Classes.Game.Enities.Entity with the default ToString, this gives "Entity".
        /// </summary>
        public virtual string getName()
        {
            string[] array = this.ToString().Split(new char[]
			{
				'.'
			});
            return array[array.Length - 1];
        }
        /// <summary>
        /// Takes a pixel position. edit_position is stored even when there is no body yet. The body
        /// transform divides by pixel_in_meter and uses the stored angle in radians.
        /// </summary>
        public virtual void move(Vector2 new_position, bool set_edit_position)
        {
            if (set_edit_position)
            {
                this.edit_position = new_position;
            }
            if (this.body == null)
            {
                return;
            }
            this.body.SetTransform(new Vector2(new_position.X / MainGame.pixel_in_meter, new_position.Y / MainGame.pixel_in_meter), this.angle * Helper.DEG_TO_RAD);
            this.updateRenderObject();
        }
        /// <summary>
        /// The angle is in degrees and needs an existing body. The body keeps its current position.
        /// </summary>
        public void rotate(float angle)
        {
            this.angle = angle;
            this.body.SetTransform(this.body.GetPosition(), this.angle * Helper.DEG_TO_RAD);
        }
        public virtual void collidesWith(Entity entity, Contact contact)
        {
        }
        public virtual void playCollision(Entity collision_entity, float impulse)
        {
        }
        /// <summary>
        /// Numbers are written with the invariant culture, so the decimal separator is a dot on any
        /// locale. x is stored relative to half of GameRoot.offset.X, while y is stored as is.
        /// </summary>
        public virtual void save(XElement entity_element)
        {
            entity_element.SetAttributeValue("id", this.id.ToString(System.Globalization.CultureInfo.InvariantCulture));
            entity_element.SetAttributeValue("type", base.GetType().ToString());
            entity_element.SetAttributeValue("x", (this.edit_position.X - GameRoot.offset.X / 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
            entity_element.SetAttributeValue("y", this.edit_position.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
            entity_element.SetAttributeValue("angle", this.angle.ToString(System.Globalization.CultureInfo.InvariantCulture));
            entity_element.SetAttributeValue("scale_x", this.size.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
            entity_element.SetAttributeValue("scale_y", this.size.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        public virtual void afterLoad(List<Entity> entities, XElement xml_entity)
        {
        }
        public virtual void afterReposition()
        {
        }
        public virtual void initCollision(Entity collision_entity, float impulse, bool first_collision)
        {
        }
        public virtual void afterAdd()
        {
        }
        /// <summary>
        /// RemoveAsset ignores null, so this also works on the first call, when there is no asset
        /// yet. A fresh asset is built for the new overlay every time.
        /// </summary>
        public virtual void setOverlay(Overlay overlay)
        {
            this.overlay = overlay;
            overlay.RemoveAsset(this.asset);
            this.asset = this.getNewAsset();
            overlay.AddAsset(this.asset);
        }
        /// <summary>
        /// The top-left corner is position minus origin scaled by size, and the width and height
        /// come from the asset's rectangle.
        /// </summary>
        public Rectangle Rectangle
        {
            get
            {
                return new Rectangle((int)(this.position.X - this.Origin.X * this.size.X), (int)(this.position.Y - this.Origin.Y * this.size.Y), this.asset.Rectangle.Width, this.asset.Rectangle.Height);
            }
        }
        public virtual Asset getNewAsset()
        {
            return new Asset
            {
                asset = this.texture.name,
                Origin = this.Origin
            };
        }
        /// <summary>
        /// rotate runs after resize because resize destroys the body and re-runs init. Rotating
        /// first would be applied to a body that then gets destroyed.
        /// </summary>
        public virtual void CopyTo(Entity duplicated_entity)
        {
            duplicated_entity.size = this.size;
            duplicated_entity.resize();
            duplicated_entity.rotate(this.angle);
        }
        public virtual Entity Paint()
        {
            return null;
        }
        public virtual void reset()
        {
        }
        /// <summary>
        /// Cycles the size through 1 → 0.5 → 1.25 → 1. Any other size falls back to 0.5. The return
        /// value is always null.
        /// </summary>
        public virtual Entity scaleUp()
        {
            if (this.size.X == 1f)
            {
                this.size = new Vector2(0.5f, 0.5f);
            }
            else
            {
                if (this.size.X == 0.5f)
                {
                    this.size = new Vector2(1.25f, 1.25f);
                }
                else
                {
                    if (this.size.X == 1.25f)
                    {
                        this.size = new Vector2(1f, 1f);
                    }
                    else
                    {
                        this.size = new Vector2(0.5f, 0.5f);
                    }
                }
            }
            return null;
        }
        public virtual void SetEditMode(Overlay overlay, bool editing)
        {
        }
    }
}
