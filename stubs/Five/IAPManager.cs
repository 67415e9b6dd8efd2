// Stand-in for the maker's billing wrapper (Five.IAPManager): no store is reachable, so it answers
// unpaid. Nothing is bought and no subscription is active unless a test's own call validates a
// receipt (ValidateReceipt) or makes a subscription active (SetSubscription).
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace Five
{
	public class IAPManager : Singleton<IAPManager>
	{
		readonly Dictionary<string, SubscriptionInfo> receipts = new Dictionary<string, SubscriptionInfo>();
		Dictionary<string, SubscriptionInfo> subscriptions = new Dictionary<string, SubscriptionInfo>();

		public event Action<string> onReceiptValidated;

		public bool IsInitialized { get; private set; }

		public void Initialize(Albeza.AlbezaController.IAPItem[] products)
		{
			IsInitialized = true;
		}

		/// <summary>Re-reads the store's subscription receipts.</summary>
		public void RefreshSubscriptionInfo()
		{
			subscriptions = new Dictionary<string, SubscriptionInfo>(receipts);
		}

		public SubscriptionInfo GetSubscriptionInfo(string productId)
		{
			return subscriptions.TryGetValue(productId, out SubscriptionInfo info) ? info : null;
		}

		/// <summary>Test side only: the store validated a purchase of this product.</summary>
		public void ValidateReceipt(string productId)
		{
			Albeza.Tracker.Instance.Log("iap.purchase", Albeza.Tracker.PayloadIAP(productId));
			onReceiptValidated?.Invoke(productId);
		}

		/// <summary>Test side only: the store holds this subscription receipt.</summary>
		public void SetSubscription(SubscriptionInfo info)
		{
			receipts[info.getProductId()] = info;
		}
	}
}
