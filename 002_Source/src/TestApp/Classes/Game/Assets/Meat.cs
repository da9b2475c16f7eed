/*
 * Animates a floating piece of meat with two flapping wings, drawn as a group of three assets.
 * AddToStage creates the wings and the body, shifting them left for the chicken body. Each update
 * then bobs the group around its last assigned position and swings the wings opposite ways.
 */
using System;
using Core.Classes.Game.Overlays;
using Core.Classes.Render.Assets;
using Microsoft.Xna.Framework;

namespace TestApp.Classes.Game.Assets
{
    public class Meat : AssetGroup
    {
		private Vector2 BasePosition;
        /// <summary>
        /// Chooses the body sprite. Set it before AddToStage, which reads it once to pick the
        /// sprite and the chicken offsets.
        /// </summary>
        public String meat_asset = "meat_steak";
        /// <summary>
        /// Phase in degrees; wraps to 0 at 360.
        /// </summary>
        private int up_down_counter;

        private Asset left_wing;
        private Asset right_wing;
        private Asset body;

        public Meat()
        {
            Scale = new Vector2(0.5f, 0.5f);
            Origin = new Vector2(-20, -20);

        }

        public override void Remove()
        {
            base.Remove();
        }

        public override void AddToStage(Overlay overlay)
        {
            var l_wing_base_position = new Vector2(60, 23);
            var r_wing_base_position = new Vector2(108, 00);
            var body_base_position = new Vector2(56, 00);
            if (meat_asset == "meat_chicken")
            {
                body_base_position -= new Vector2(20, 00);
                r_wing_base_position -= new Vector2(10, 00);
            }

            AddAsset(left_wing = new Asset
            {
                asset = "wing_left", 
                Origin =new Vector2(60, 23),
                Position = l_wing_base_position
			});
			AddAsset(right_wing = new Asset
			{
			    asset = "wing_right",
			    Position = r_wing_base_position + new Vector2(6, 18),
                Origin = new Vector2(6, 18)
			});

			AddAsset(body = new Asset
			{
				asset = this.meat_asset,
				Position = body_base_position
			});

			base.AddToStage(overlay);
		}

        public override void update()
        {
            base.update();
            // update does nothing until AddToStage has created the wings.
            if (left_wing == null) return;
            if (up_down_counter >= 360) up_down_counter = 0;
            // Example: at counter 90 the offset is +10 on y, and the wing angle is sin(360°),
            // which is 0; the bob stays within ±10.
            base.Position = BasePosition + new Vector2(0,(float)Math.Sin(MathHelper.ToRadians(up_down_counter))*10);
            if(left_wing.render_object != null)  left_wing.render_object.rotation = MathHelper.ToRadians((float)Math.Sin(MathHelper.ToRadians(up_down_counter * 4)) * 20);
            if (right_wing.render_object != null) right_wing.render_object.rotation = MathHelper.ToRadians(-(float)Math.Sin(MathHelper.ToRadians(up_down_counter * 4)) * 20);

            up_down_counter++;
        }



        public override Vector2 Position
        {
            // Also stores the value as BasePosition so the bob centres on it; update writes
            // base.Position directly so the anchor isn't moved.
            set { base.Position = value; BasePosition = value; } get { return base.Position; }
        }

        public override Vector2 Scale
        {
            set { _Scale = value;  } get { return base.Scale; }
        }


    }
}
