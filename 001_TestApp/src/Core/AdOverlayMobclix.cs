/*
 * Keeps ads marked as showing from init onward and, while they stay showing, asks the Android
 * activity to refresh the ad once every 30 seconds of game time. Show and hide pass through to the
 * activity, and unload hides the ad before the base teardown.
 */
using Core.Classes.Game;
using Core.Classes.Game.Overlays;
using Core.Classes.Game.Overlays.Ads;
using Core.Platform.AndroidBase;
using System;
namespace Core
{
    internal class AdOverlayMobclix : AdOverlay
    {
        private TimeSpan last_timestamp;
        public override void init()
        {
            base.init();
            this.showing_ads = true;
        }
        public override void update()
        {
            base.update();
            // last_timestamp starts at zero, so the first refresh happens once total game time
            // reaches 30 seconds, and each refresh after that is at least 30 seconds after the
            // previous one.
            if ((MainGame.TotalGameTime - this.last_timestamp).TotalSeconds >= 30.0 && this.showing_ads)
            {
                this.last_timestamp = MainGame.TotalGameTime;
                BaseActivity.Instance.RefreshAd();
            }
        }
        public override void load()
        {
            base.load();
        }
        public override void showAd()
        {
            base.showAd();
            BaseActivity.Instance.ShowAd();
        }
        public override void hideAd()
        {
            base.hideAd();
            BaseActivity.Instance.HideAd();
        }
        public override void unload()
        {
            this.hideAd();
            base.unload();
        }
    }
}
