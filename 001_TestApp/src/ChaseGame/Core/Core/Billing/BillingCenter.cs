using Android.Content;
using Core.Classes.Platform;

namespace Core.Platform.AndroidBase.Billing
{
	// The game's client of the device's in-app billing service (Android Market billing): it sends the service a purchase
	// request for the VIP upgrade and listens, between Register and Unregister, for the store's answer. Only the store's
	// answer "purchased" unlocks the upgrade; nothing here unlocks it by itself.
	public class BillingCenter
	{
		public static BaseActivity Activity { get; set; }

		bool started;
		bool registered;

		public void Init()
		{
			started = true;
		}

		public void Register()
		{
			registered = true;
		}

		public void Unregister()
		{
			registered = false;
		}

		public void Destroy()
		{
			started = false;
		}

		public void Purchase()
		{
			if (!started)
				return;
			Intent request = new Intent("com.android.vending.billing.MarketBillingService.BIND");
			request.PutExtra("BILLING_REQUEST", "REQUEST_PURCHASE");
			request.PutExtra("ITEM_ID", Config.ANDROID_VIP_UNLOCK_NAME);
			Activity.StartActivity(request);
		}

		// The store's answer to a purchase request (PURCHASE_STATE_CHANGED), heard only while registered.
		public void PurchaseStateChanged(string item_id, bool purchased)
		{
			if (registered && purchased && item_id == Config.ANDROID_VIP_UNLOCK_NAME)
				PlatformFunctions.HasVIPUpgrade = true;
		}
	}
}
