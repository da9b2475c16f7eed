/*
 * Static build and service settings shared by platform code: ad network and store identifiers, VIP
 * unlock names, feature flags such as NOADS and TEST, and the screen types to create.
 */
using Core.Classes.Game.Overlays;
using System;

namespace Core.Classes.Platform
{
	public class Config
	{
		public static string ItunesMMId = "YOUR_MM_APP_ID";
		
		public static string GameId = "";
		
		public static string ItunesId = "";
		
		public static string AdmobPublisherId = "";
		
		public static string AdmobTestId = "";
		
		public static string MillId = "";
		public static string WPMillId = "";
		public static string MillIdPad = "";
		
		public static string VIPUnlockName = "vip_upgrade";
		public static string VIPUnlockAchievement = "hpg_ms2_vip";
		
		public static string WindowsVIPLink = "";
		
		public static string ANDROID_VIP_UNLOCK_NAME = "hpg_ms2_vip";
		
		public static bool HasReport = true;
		
		/// <summary>
		/// Fields from here on have no initializer, so strings and Types start null, ints 0 and
		/// bools false until assigned; BaseActivity reads NOADS to decide whether to create ads.
		/// </summary>
		public static bool AmazonBuild;
		public static WorldScreenBase WorldInstance;
		public static Type MainGameScreenType;
		public static Type MainMenuType;
		public static string PUBCENTER_APPID;
		public static string PUBCENTER_ADUNITID;
		public static int SMAATO_ADSPACE;
		public static int SMAATO_PUB;
		public static bool TEST;
		public static bool NOADS;
		public static Type LevelSelectMenuType;
		public static string GameName;
		public static int PublisherVersion;
		public static string WPPubcenterApplicationId;
		public static string WPPubcenterAdUnitId;
		
		public Config ()
		{
		}
	}
}
