/*
 * Makes an asset group clickable through ButtonItemInterface. Click runs click_callback, which
 * must be set first. GetDownColor returns the pressed tint, which is Gray unless DownColor is
 * reassigned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Core.Classes.Game;
using Core.Classes.Render.Assets;

namespace Core.Classes.Render.Assets
{
    public class AssetGroupButton : AssetGroup, ButtonItemInterface
    {
        public ButtonItemAsset.ButtonClick click_callback;
        public ButtonItemAsset.ButtonClick down_callback;
        public string tooltip_text;
        public int index;
        public void Click()
        {
            click_callback();
        }
        public Color DownColor = Color.Gray;
        public Color GetDownColor()
        {
            return DownColor;
        }
    }
}
