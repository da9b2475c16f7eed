/*
 * Fills the inherited config for this game: its identity, store and ad identifiers, the active
 * world screen, and the screen types for the main game, main menu and level select.
 */
using Core.Classes.Platform;
using TestApp.Classes.Game.Overlays;

namespace TestApp.Classes
{
    public class GameConfig : Config
    {

        public GameConfig()
        {
            GameId = "monster_stack2";
            GameName = "Monster Stack 2";
            ItunesId = "YOUR_ITUNES_APP_ID";
            WorldInstance = new WorldScreen {active = true};
            AmazonBuild = false;

            MillId = "YOUR_MILLENNIAL_ID";
            WPMillId = "YOUR_WP_MILLENNIAL_ID";
            PUBCENTER_APPID = "YOUR_PUBCENTER_APP_ID";
            WindowsVIPLink = "YOUR_WINDOWS_VIP_LINK";
            PUBCENTER_ADUNITID = "YOUR_PUBCENTER_AD_UNIT_ID";
            SMAATO_ADSPACE = 0;
            SMAATO_PUB = 0;

            WPPubcenterApplicationId = "YOUR_WP_PUBCENTER_APP_ID";
            WPPubcenterAdUnitId = "YOUR_WP_PUBCENTER_AD_UNIT_ID";

            // TEST comes from the base config and is read only here, so changing it after
            // construction leaves these ids as they are.
            if (TEST)
            {
                PUBCENTER_ADUNITID = "Image480_80";
                PUBCENTER_APPID = "test_client";
                SMAATO_ADSPACE = 0;
                SMAATO_PUB = 0;
            }

            // Stores screen types rather than instances.
            MainGameScreenType = typeof (MainGameScreen);
            MainMenuType = typeof (MainMenuScreen);
            LevelSelectMenuType = typeof (NewPackScreen);


            PublisherVersion = 1;
        }

    }
}
