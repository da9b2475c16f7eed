/*
 * Holds child assets and lays them out as one unit. Position moves each child so the group's
 * combined bounds start at the group Position, shifted left by half or all of their width for
 * Center or Right alignment. Color and Scale are passed down to the children. The group has no
 * render object of its own. Children listed in Absolute keep their own positions and are left out
 * of the bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Classes.Game.Overlays;
using Microsoft.Xna.Framework;
using Core.Classes.Game;
using Core.Classes.Render.Assets;

namespace Core.Classes.Render.Assets
{
    public class AssetGroup : Asset
    {
        public List<Asset> assets;
        public List<Asset> Absolute;
        /// <summary>
        /// Copied into each added child's grouped flag. Remove only takes the children down while
        /// this is true.
        /// </summary>
        public bool handled = true;
        public AssetGroup()
        {
            assets = new List<Asset>();
            Absolute = new List<Asset>();
        }

        public override Rectangle Rectangle
        {
            get
            {
                if (assets != null)
                {
                    return GetRect();
                }

                return Rectangle.Empty;
            }
        }

        private Rectangle GetRect()
        {
            List<Rectangle> rects = new List<Rectangle>();
            foreach (Asset asset in assets)
            {
                if (!Absolute.Contains(asset))
                {
                    rects.Add(asset.Rectangle);
                }
            }
            return Helper.CombineRectangles(rects);
        }

        public override Color Color
        {
            get
            {
                return base.Color;
            }
            set
            {
                base.Color = value;
                foreach (Asset asset in assets)
                {
                    asset.Color = Color;
                }
            }
        }

        public override void AddToStage(Overlay overlay)
        {
            this.overlay = overlay;
            added_to_stage = true;
            foreach (Asset asset in assets)
            {
                overlay.AddAsset(asset);
            }

            // Assigning the same value again reruns the layout now that the children have render
            // objects and therefore non-empty rectangles.
            Position = Position;
        }

        public override Vector2 Scale
        {
            get
            {
                return base.Scale;
            }
            set
            {
                base.Scale = value;
                foreach (Asset asset in assets)
                {
                    // The ScaleParent setter only stores the value. A child's render objects pick
                    // it up on that child's next Scale change or AddToStage.
                    asset.ScaleParent = value;
                }
            }
        }

        public void AddAsset(Asset asset)
        {
            //If we don't mark this its always grouped, for nested AssetGroups
            asset.grouped = handled;

            // Child coordinates are given in unscaled group space: with group Scale (2,2), a child
            // at (5,3) lands at (10,6) and its own scale doubles.
            asset.Position *= Scale;
            asset.Scale *= Scale;

           
            if (added_to_stage)
            {
                //If we've already added it to the stage & we're dealing with alignment, we need to adjust everything each time we add something
                var subtract = Vector2.Zero;
                switch (Align)
                {
                    case RenderAlign.Center:
                        // Rectangle is read before the new child joins assets, so the alignment
                        // offset comes from the existing children only, and those children are not
                        // moved.
                        subtract = new Vector2(Rectangle.Width / 2, 0);
                        break;
                    case RenderAlign.Right:
                        subtract = new Vector2(Rectangle.Width, 0);
                        break;
                }

                asset.Position += Position- subtract;
                overlay.AddAsset( asset );
            }

            assets.Add(asset);
        }

        public Asset AddAssets(params Asset[] asset_range)
        {
            foreach (Asset a in asset_range)
            {
                // Skips assets already in the group, including a repeat within the same call,
                // because AddAsset adds each one to assets. Returns the group so calls can be
                // chained.
                if (!assets.Contains(a))
                {
                    AddAsset(a);
                }
            }

            return this;

        }

        public void RemoveAsset(Asset asset)
        {

            if (asset == null)
            {
                return;
                
            }
    		
            assets.Remove(asset);
    		asset.Remove();
        }

        public override void Remove()
        {
            if (handled)
            {
                foreach (Asset asset in assets)
                {
                    asset.Remove();
                }
                assets.Clear();
            }

            base.Remove();
        }

        public override Vector2 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = value;

                Rectangle rect = GetRect();
                foreach (Asset asset in assets)
                {
                    if ( !Absolute.Contains(asset) )
                    {
                        // Each child is first made relative to the current bounds' top-left corner
                        // and then placed from the group Position.
                        asset.Position -= new Vector2(rect.X, rect.Y);
                    }
                }
                Vector2 subtract = Vector2.Zero;
                switch (Align)
                {
                    case RenderAlign.Center:
                        subtract = new Vector2(rect.Width / 2, 0);
                        break;
                    case RenderAlign.Right:
                        subtract = new Vector2(rect.Width, 0);
                        break;
                }
                foreach (Asset asset in assets)
                {
                    if (!Absolute.Contains(asset))
                    {
                        // Example with zero Origin: bounds at X 10 with width 50, group Position
                        // (100,0) and Center alignment. A child at X 10 becomes 0, then 100 + 0 -
                        // 25 = 75.
                        asset.Position = Position + asset.Position - subtract + Origin;
                    }
                }

            }
        }

    	public void Clear()
    	{
    		// Works on a copy because RemoveAsset removes from this.assets while the loop runs.
    		List<Asset> assets = this.assets.ToList();
    		foreach ( Asset asset in assets )
    		{
    			RemoveAsset(asset);
    		}
    	}

        public void RemoveAssetsByTag(string tag)
        {
    		List<Asset> assets = this.assets.ToList();
    		for ( int i = assets.Count -1; i >= 0;i-- )
            {
                // Tags are compared with ==, so a null tag removes the children whose tag is null.
                if (assets[i].tag == tag)
                {
                    RemoveAsset(assets[i]);
                }
            }
        }
    }
}
