using Com.Android.Vending.Billing;
using Core.Classes.Platform;
using Core.Platform.AndroidBase;
using Core.Platform.AndroidBase.Billing;
using Xunit;

namespace TestApp.Tests;

// Jobs that end in the device's services: the browser, the store, the share sheet, the home screen, ads and billing.
public class ServiceTests
{
	// Main menu → Play → ORIGINAL+ pack; the pack list slides in.
	const string ToPack = "wait 90\ntap 240 394\nwait 50\ntap 240 105\nwait 50\n";

	// One run shared by the win jobs: level 5 of pack 1 is opened by levels 1 and 2 beaten, then won by placing its five
	// monsters on the platform; then the rate prompt's Rate button, then the success screen's Share button.
	static readonly Lazy<(string output, string home)> Win = new Lazy<(string, string)>(() =>
	{
		// Each run gets its own HOME, so the storage files the later asserts read come only from
		// this run.
		string home = Directory.CreateTempSubdirectory().FullName;
		// This file must exist before launch; it is what unlocks level 5 for the taps below.
		File.WriteAllText(Path.Combine(home, "file.storage"), "<storage><item key=\"stars1.1\">0</item><item key=\"stars2.1\">0</item></storage>");
		string script = ToPack + "tap 400 212\nwait 60\n";
		// Each x drags one monster at y 520, with a one-pixel move between down and up and 45
		// frames to settle. The value 160 comes twice, so the fifth monster goes on top of the
		// second.
		foreach (int x in new[] { 90, 160, 230, 300, 160 })
			script += "down " + x + " 520\nwait 3\nmove " + x + " 521\nwait 3\nup " + x + " 521\nwait 45\n";
		// The long wait lets the win finish, and the screen dump is what puts "overlay VotePopup"
		// in the output.
		script += "wait 300\nscreen\ntap 242 516\nwait 40\ntap 430 345\nwait 150\nquit\n";
		return (StartTests.RunHost(script, home), home);
	});

	[Fact]
	public void BackOnTheMainMenuGoesHome()
	{
		string output = StartTests.RunHost("wait 90\nback\nwait 10\nquit\n");
		Assert.Contains("StartActivity: android.intent.action.MAIN category=android.intent.category.HOME flags=NewTask", output);
	}

	[Fact]
	public void CreditsOpenFacebookAndTwitter()
	{
		string home = Directory.CreateTempSubdirectory().FullName;
		// The assert needs the two StartActivity lines back to back, so these taps must log
		// nothing else between them.
		string output = StartTests.RunHost("wait 90\ntap 390 640\nwait 40\ntap 288 336\nwait 10\ntap 354 336\nwait 10\nquit\n", home);
		Assert.Contains("StartActivity: android.intent.action.VIEW data=http://www.facebook.com/pages/Example-Studio/100000000000000\nStartActivity: android.intent.action.VIEW data=https://mobile.twitter.com/ExampleStudio", output);
		// Opening both links also stores an achievement under HOME.
		Assert.Contains("key=\"achievement_hpg_ms2_cry_everytim\"", File.ReadAllText(Path.Combine(home, "network.storage")));
	}

	[Fact]
	public void PackScreenPromotesMonsterStack3InTheStore()
	{
		string output = StartTests.RunHost("wait 90\ntap 240 394\nwait 50\ntap 240 490\nwait 10\nquit\n");
		Assert.Contains("StartActivity: android.intent.action.VIEW data=market://details?id=com.example.monster_stack3", output);
	}

	[Fact]
	public void WinAtLevel5AsksForARatingThatOpensTheStore()
	{
		Assert.Contains("overlay VotePopup", Win.Value.output);
		Assert.Contains("StartActivity: android.intent.action.VIEW data=market://details?id=com.example.monster_stack2", Win.Value.output);
		Assert.Contains("<item key=\"vote_complete_5_1\">1</item>", File.ReadAllText(Path.Combine(Win.Value.home, "network.levels.storage")));
	}

	[Fact]
	public void BeatenLevelIsSharedWithItsMessageAndLink()
	{
		Assert.Contains("android.intent.action.SEND type=text/plain text=\"I just beat level #5 of the ORIGINAL level pack. @zalvirelgames http://zalvirelgames.com/monster_stack2\"", Win.Value.output);
	}

	[Fact]
	public void AchievementIsSharedWithItsMessageAndLink()
	{
		// Network hub → Achievements → Let's Rock → share.
		string output = StartTests.RunHost(ToPack + "wait 60\ntap 40 40\nwait 60\ntap 175 231\nwait 60\ntap 190 252\nwait 60\ntap 250 438\nwait 10\nquit\n");
		Assert.Contains("android.intent.action.SEND type=text/plain text=\"I can be the ~1st player in the world to earn the \"Let's Rock\" achievement. #monster_stack2 http://arcadeportal.example/monster_stack2\"", output);
	}

	[Fact]
	public void BannerIsShownOnMenusHiddenInPlayAndRefreshed()
	{
		string output = Win.Value.output;
		Assert.Contains("Mill.Init\nMill banner added\nMill.requestFreshAd\nMill.fixView", output);
		// The search starts after FINISH LOAD so that it finds the removal on entering play, not
		// anything logged during loading.
		int play = output.IndexOf("Mill banner removed", output.IndexOf("FINISH LOAD"));
		int success = output.IndexOf("Mill banner added\nMill.fixView", play);
		// IndexOf gives -1 when the text is missing, so both checks are needed.
		Assert.True(play > 0 && success > play);
		Assert.Contains("Mill.requestFreshAd", output.Substring(success));
	}

	[Fact]
	public void NoVipUpgradeIsOffered()
	{
		string output = StartTests.RunHost("wait 90\nscreen\nquit\n");
		Assert.Contains("overlay MainMenuScreen", output);
		Assert.DoesNotContain("vip_upgrade", output);
		// The shared win run shows that no offer appears in play either.
		Assert.DoesNotContain("vip_upgrade", Win.Value.output);
	}

	// In-process: the game's purchase reaches the billing stand-in, which answers "not purchased" unless this test says so;
	// the answer is heard only while the billing center is registered, and no request is sent after Destroy.
	[Fact]
	public void VipUpgradeOnlyComesFromTheStoresPurchasedAnswer()
	{
		BaseActivity.BillCenter = new BillingCenter();
		BillingCenter.Activity = new BaseActivity();
		BaseActivity.BillCenter.Init();
		BaseActivity.BillCenter.Register();
		try
		{
			PlatformFunctions.UnlockInApp("vip_upgrade");
			Assert.False(PlatformFunctions.HasVIPUpgrade);
			// From here the store answers "purchased", so each false below comes from the billing
			// center's state alone.
			MarketBillingService.purchased = true;
			BaseActivity.BillCenter.Unregister();
			PlatformFunctions.UnlockInApp("vip_upgrade");
			Assert.False(PlatformFunctions.HasVIPUpgrade);
			BaseActivity.BillCenter.Register();
			// Destroy follows Register, so the next false is caused by Destroy and not by being
			// unregistered.
			BaseActivity.BillCenter.Destroy();
			PlatformFunctions.UnlockInApp("vip_upgrade");
			Assert.False(PlatformFunctions.HasVIPUpgrade);
			BaseActivity.BillCenter.Init();
			PlatformFunctions.UnlockInApp("vip_upgrade");
			Assert.True(PlatformFunctions.HasVIPUpgrade);
		}
		finally
		{
			// These statics live for the whole test process, so they are reset even when an assert
			// fails.
			MarketBillingService.purchased = false;
			PlatformFunctions.HasVIPUpgrade = false;
		}
	}
}
