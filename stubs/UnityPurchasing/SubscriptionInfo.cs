// Stand-in for Unity IAP's subscription receipt reader (UnityEngine.Purchasing.SubscriptionInfo).
// The billing stand-in (Five.IAPManager) hands these out only for subscriptions a test made active.
using System;

namespace UnityEngine.Purchasing
{
	public enum Result
	{
		True,
		False
	}

	public class SubscriptionInfo
	{
		readonly string productId;
		readonly DateTime expireDate;

		public SubscriptionInfo(string productId, DateTime expireDate)
		{
			this.productId = productId;
			this.expireDate = expireDate;
		}

		public string getProductId() => productId;
		public DateTime getExpireDate() => expireDate;
		public Result isSubscribed() => DateTime.UtcNow < expireDate ? Result.True : Result.False;
		/// <summary>The stand-in's receipts are plain paid periods: no free trial, no introductory price.</summary>
		public Result isFreeTrial() => Result.False;
		public Result isIntroductoryPricePeriod() => Result.False;

		public TimeSpan getRemainingTime()
		{
			TimeSpan left = expireDate - DateTime.UtcNow;
			return left < TimeSpan.Zero ? TimeSpan.Zero : left;
		}
	}
}
