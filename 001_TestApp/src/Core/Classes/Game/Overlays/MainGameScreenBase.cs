/*
 * Base overlay for the main game screen. It holds the entity list and an online-level flag. Its
 * load, reset, edit-mode and delete hooks are empty virtual methods that subclasses override as
 * needed.
 */
using System.Collections.Generic;
using Core.Classes.Game.Enities;
using Core.Classes.Render.Assets;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Core.Classes.Game.Overlays
{
    public class MainGameScreenBase : Overlay
    {
        public List<Entity> entities;
        public bool playing_online_level;

        public virtual void deleteEntities()
        {
        }

        public virtual void LoadLevelFromXML(XElement level)
        {
        }

        public virtual void Reset()
        {
        }

        public virtual void ToggleEditMode()
        {
        }

        public virtual void LoadLevel(string name)
        {
        }

        public virtual Asset[] getBackButton()
        {
            // The back button is two stacked assets: the small button image at its default
            // position, and the back icon offset by (19,27) on top of it.
            return new Asset[] {
                new Asset {asset = "ui/button_small"}, 
                new Asset 
                {
                    asset = "ui/button_back_small",
                    Position = new Vector2(19,27)
                }
                };
        }
    }
}
