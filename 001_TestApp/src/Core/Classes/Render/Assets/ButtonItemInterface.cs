/*
 * Implemented by clickable items: Click acts, and GetDownColor gives the pressed tint.
 */
using Microsoft.Xna.Framework;

namespace Core.Classes.Render.Assets
{
    public interface ButtonItemInterface
    {
        void Click();

        Color GetDownColor();
    }
}
