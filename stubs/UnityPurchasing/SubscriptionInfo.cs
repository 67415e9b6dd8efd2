// Stand-in for Unity IAP's subscription receipt reader (UnityEngine.Purchasing.SubscriptionInfo).
// The billing stand-in (Five.IAPManager) hands these out only for subscriptions a test made active.
using System;

namespace UnityEngine.Purchasing
{
	public enum Result
	{
		True,
		False,
		Unsupported
	}

	public class SubscriptionInfo
	{
		readonly string productId;
		readonly DateTime expireDate;
		readonly bool freeTrial;
		readonly bool introductoryPricePeriod;

		public SubscriptionInfo(string productId, DateTime expireDate, bool freeTrial = false, bool introductoryPricePeriod = false)
		{
			this.productId = productId;
			this.expireDate = expireDate;
			this.freeTrial = freeTrial;
			this.introductoryPricePeriod = introductoryPricePeriod;
		}

		public string getProductId() => productId;
		public DateTime getExpireDate() => expireDate;
		public Result isSubscribed() => DateTime.UtcNow < expireDate ? Result.True : Result.False;
		public Result isFreeTrial() => freeTrial ? Result.True : Result.False;
		public Result isIntroductoryPricePeriod() => introductoryPricePeriod ? Result.True : Result.False;

		public TimeSpan getRemainingTime()
		{
			TimeSpan left = expireDate - DateTime.UtcNow;
			return left < TimeSpan.Zero ? TimeSpan.Zero : left;
		}
	}
}
