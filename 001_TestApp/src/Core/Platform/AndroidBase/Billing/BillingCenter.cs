using Android.Content;
using Core.Classes.Platform;

namespace Core.Platform.AndroidBase.Billing
{
	// The game's client of the device's in-app billing service (Android Market billing): it sends the service a purchase
	// request for the VIP upgrade and listens, between Register and Unregister, for the store's answer (a broadcast). Only the
	// store's answer "purchased" unlocks the upgrade; nothing here unlocks it by itself.
	public class BillingCenter
	{
		public static BaseActivity Activity { get; set; }

		readonly PurchaseReceiver receiver = new PurchaseReceiver();
		bool started;

		public void Init()
		{
			started = true;
		}

		public void Register()
		{
			// Activity must be set before this call. Pair each Register with one Unregister on the
			// same receiver instance.
			Activity.RegisterReceiver(receiver, new IntentFilter("com.android.vending.billing.PURCHASE_STATE_CHANGED"));
		}

		public void Unregister()
		{
			Activity.UnregisterReceiver(receiver);
		}

		public void Destroy()
		{
			started = false;
		}

		public void Purchase()
		{
			// Purchase does nothing before Init and again after Destroy. Register and Unregister
			// do not check this flag.
			if (!started)
				return;
			Intent request = new Intent("com.android.vending.billing.MarketBillingService.BIND");
			request.PutExtra("BILLING_REQUEST", "REQUEST_PURCHASE");
			request.PutExtra("ITEM_ID", Config.ANDROID_VIP_UNLOCK_NAME);
			Activity.StartService(request);
		}

		// The store's answer to a purchase request (PURCHASE_STATE_CHANGED).
		class PurchaseReceiver : BroadcastReceiver
		{
			public override void OnReceive(Context context, Intent intent)
			{
				// Both the item id and the state must match, so any other broadcast is ignored.
				// Nothing here ever sets the flag back to false.
				if (intent.GetStringExtra("ITEM_ID") == Config.ANDROID_VIP_UNLOCK_NAME && intent.GetStringExtra("PURCHASE_STATE") == "purchased")
					PlatformFunctions.HasVIPUpgrade = true;
			}
		}
	}
}
