// Stand-in for the device's in-app billing service (the store's MarketBillingService) that the game's billing intent reaches: it answers every purchase "not purchased".
using System;
using Android.Content;

namespace Com.Android.Vending.Billing
{
	static class MarketBillingService
	{
		// Only a test's own call sets this (it is internal, seen by TestApp.Tests): the store then answers "purchased".
		internal static bool purchased;

		// Answers a request at once with the store's PURCHASE_STATE_CHANGED broadcast for the requested item.
		internal static void Request(Context context, Intent request)
		{
			string state = purchased ? "purchased" : "not purchased";
			Console.WriteLine("MarketBillingService: " + request.GetStringExtra("BILLING_REQUEST") + " " + request.GetStringExtra("ITEM_ID") + " -> " + state);
			context.Broadcast(new Intent("com.android.vending.billing.PURCHASE_STATE_CHANGED").PutExtra("ITEM_ID", request.GetStringExtra("ITEM_ID")).PutExtra("PURCHASE_STATE", state));
		}
	}
}
