/*
 * Base ad overlay, drawn at index 101, that only tracks whether ads are showing. Subclasses add
 * the platform calls.
 */
namespace Core.Classes.Game.Overlays.Ads
{
    public class AdOverlay : Overlay
    {
        public bool showing_ads;
        public AdOverlay()
        {
            this.index = 101;
        }
        public virtual void showAd()
        {
            this.showing_ads = true;
        }
        public virtual void hideAd()
        {
            this.showing_ads = false;
        }
    }
}
