/*
 * Groups particles that each pair simple motion data with a render asset. Each update moves every
 * particle by its velocity, takes one from its life and copies the new position to its asset. A
 * particle is removed when its life reaches zero or its Y passes the screen height. AddParticle
 * and RemoveParticle keep the list and the group's assets in step.
 */
using System.Collections.Generic;
using Core.Classes.Render.Assets;
using Microsoft.Xna.Framework;
using Core.Classes.Platform;

namespace Core.Classes.Game.Particles
{
    public class ParticleBase : AssetGroup
    {
        public List<SingleParticle> particles;
        int counter;

        public ParticleBase()
            :base()
        {
            particles = new List<SingleParticle>();
        }

        public override void update()
        {
            base.update();
            //Remove Old Particles
            counter = particles.Count -1;
            // Walking from the last index down lets RemoveParticle drop the current item without
            // shifting entries still to be visited.
            while (counter >= 0)
            {
                particles[counter].Position += particles[counter].Velocity;
                particles[counter].life -= 1;
                particles[counter].asset.Position = particles[counter].Position;
                if (particles[counter].life <= 0 || particles[counter].Position.Y > GameRoot.height)
                {
                    RemoveParticle(particles[counter]);
                }
                counter -= 1;
            }
        }

        public virtual void AddParticle(SingleParticle particle)
        {
            particles.Add(particle);
            AddAsset(particle.asset);
        }

        public virtual void RemoveParticle(SingleParticle singleParticle)
        {
            particles.Remove(singleParticle);
            RemoveAsset(singleParticle.asset);
        }

        /// <summary>
        /// The returned particle has no asset, so set asset before calling AddParticle, which
        /// passes it to AddAsset.
        /// </summary>
        public virtual SingleParticle CreateParticle()
        {
            SingleParticle part = new SingleParticle();
            return part;
        }
    }

    public class SingleParticle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public float life;
        public Asset asset;
    }
}
