/*
 * Gives an entity a numbered body whose body and face textures are looked up by name in
 * GameRoot.textures, plus a separate face asset drawn on the same overlay. It also keeps a list of
 * the entities it is touching. Setting BodyNum swaps both textures, and setOverlay creates the
 * face asset. SetActive and remove add or drop the face asset, and updateRenderObject keeps it
 * aligned with the body. The body number is saved to XML, copied to duplicates and cycled by
 * Paint.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Box2D.XNA;
using Core.Classes.Game.Enities;
using Core.Classes.Game.Overlays;
using Core.Classes.Platform;
using Core.Classes.Render.Assets;
using Microsoft.Xna.Framework;

namespace TestApp.Classes.Game.Enities
{
    public class GameEntity : Entity
    {
        public bool stackable;
        /// <summary>
        /// Entities in contact right now. initCollision fills it and endCollidesWith empties it. A
        /// repeated start adds a second entry, and each end removes only one.
        /// </summary>
        public List<GameEntity> collisions;
        public Asset face_asset;
        protected Vector2 face_position;

        private int _BodyNum;

        /// <summary>
        /// Read at index BodyNum - 1, so it needs an entry for every body number that gets drawn.
        /// </summary>
        protected Vector2[] face_positions;

        public string texture_name = "circle";

        public int BodyNum
        {
            get { return _BodyNum; }
            set
            {
                _BodyNum = value;
                // Zero or negative values are stored but change no texture. For BodyNum 3 with the
                // default prefix, the keys are circle3-face and circle3-body.
                if (value <= 0)
                    return;
                if (face_asset != null)
                {
                    face_asset.asset = texture_name + BodyNum + "-face";
                    if (face_asset.render_object != null)
                        face_asset.render_object.texture = GameRoot.textures[face_asset.asset];
                }
                if (asset != null)
                {
                    asset.asset = texture_name + BodyNum + "-body";
                    if (asset.render_object != null)
                        asset.render_object.texture = GameRoot.textures[asset.asset];
                }

                texture = GameRoot.textures[texture_name + BodyNum + "-body"];
                resize();
            }
        }

        public GameEntity()
        {
            collisions = new List<GameEntity>();
        }

        public override void update()
        {
            base.update();
        }

        public override void initCollision(Entity collision_entity, float impulse, bool first_collision)
        {
            base.initCollision(collision_entity, impulse, first_collision);
            // The other entity must be a GameEntity, or the cast throws.
            collisions.Add((GameEntity) collision_entity);
        }

        public override void playCollision(Entity collision_entity, float impulse)
        {
            // The volume works out to 0.5 + min(0.5, impulse/30). An impulse of 6 gives 0.7, and
            // any impulse of 15 or more hits the cap of 1.0. The sound plays through the other
            // entity's CollideSound, so that entity's override chooses it.
            var volume = 0.5f + System.Math.Min(0.5f, 0.5f/(15.0f/impulse));
            ((GameEntity) collision_entity).CollideSound(volume);
        }

        protected virtual void CollideSound(float volume)
        {
            GameBase.PlaySound("qb1", volume);
        }

        public override void remove()
        {
            base.remove();
            if (overlay != null)
                overlay.RemoveAsset(face_asset);
        }

        public override void endCollidesWith(Entity collision_entity, Contact contact)
        {
            collisions.Remove((GameEntity) collision_entity);
        }

        public override void updateRenderObject()
        {
            base.updateRenderObject();
            // The face copies the body's rotation. It uses full scale only when the body is scaled
            // to at least 1 on both axes, otherwise half. It is offset from the body's origin by
            // the negated face position for the current body number.
            if (face_asset != null && asset.render_object != null)
            {
                face_asset.render_object.rotation = asset.render_object.rotation;
            }

            if (face_asset != null)
            {
                face_asset.Scale = (asset.Scale.X >= 1.0 && asset.Scale.Y >= 1.0)
                    ? new Vector2(1.0f, 1.0f)
                    : new Vector2(0.5f, 0.5f);
                face_asset.Origin = new Vector2(-face_positions[BodyNum - 1].X, -face_positions[BodyNum - 1].Y) +
                                    asset.Origin;
                face_asset.Position = asset.Position;
            }
        }

        public override void SetActive(bool active)
        {
            base.SetActive(active);
            if (active)
            {
                // Checking the list first stops a repeated activation from adding the face twice.
                if (face_asset != null && !overlay.assets.Contains(face_asset))
                    overlay.AddAsset(face_asset);
            }
            else
            {
                overlay.RemoveAsset(face_asset);
            }
        }

        public override void save(XElement entity_element)
        {
            base.save(entity_element);
            entity_element.SetAttributeValue("body_num", BodyNum);
        }

        public override void setOverlay(Overlay overlay)
        {
            base.setOverlay(overlay);
            if (BodyNum > 0)
            {
                // A face asset is created only if the body number is positive at this point, and
                // it starts with the entity's origin.
                face_asset = new Asset {asset = texture_name + BodyNum + "-face", Origin = Origin};
                overlay.AddAsset(face_asset);
            }
        }

        public override void reset()
        {
        }

        public override void CopyTo(Entity duplicated_entity)
        {
            ((GameEntity) duplicated_entity).BodyNum = BodyNum;
            // The duplicate's body number, and with it its textures, is set before the base copy
            // runs.
            base.CopyTo(duplicated_entity);
        }

        public override Entity Paint()
        {
            base.Paint();
            // Positive values cycle from 1 to 6 and back to 1, so any value of 6 or more becomes
            // 1. Zero or less is left unchanged.
            if (BodyNum > 0)
                BodyNum = BodyNum >= 6 ? 1 : BodyNum + 1;
            return null;
        }
    }
}
