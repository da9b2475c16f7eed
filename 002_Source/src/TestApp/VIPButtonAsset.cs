/*
 * A half-scale button that starts the "vip_upgrade" in-app purchase when clicked and slides in and
 * out from the bottom, while its inner image pulses in size on every update.
 */
using System;
using Core.Classes.Render.Assets;
using Microsoft.Xna.Framework;
using Core.Classes.Render.Assets.Transitions;
using Core.Classes.Platform;

namespace TestApp {
    public class VIPButtonAsset : AssetGroupButton  {
        float scale_angle;
        Asset VIPInside;
        public VIPButtonAsset() {
            Align = Asset.RenderAlign.Center;
            start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Bottom2Top };
            end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Bottom2Top };
            click_callback = delegate() { PlatformFunctions.UnlockInApp("vip_upgrade"); };
            Scale = new Vector2(0.5f, 0.5f);
            VIPInside = new Asset()
            {
                asset = "vip_upgrade",
                Align = RenderAlign.Center,
            };
            AddAssets(new Asset[] { VIPInside });
        }
        public override void update()
        {
            // The angle grows 0.02 radians per update and wraps at 2π, so one pulse takes about
            // 314 updates; the inner scale swings between 0.44 and 0.56 around 0.5.
            scale_angle += 0.02f;
            if (scale_angle >= MathHelper.TwoPi) scale_angle = 0;
            VIPInside.Scale = new Vector2(0.5f + (float)Math.Sin(scale_angle) * 0.06f, 0.5f + (float)Math.Sin(scale_angle) * 0.06f);
            base.update();
        }
    }
}
