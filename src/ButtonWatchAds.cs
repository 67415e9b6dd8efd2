using Hcg;
using UnityEngine;
using UnityEngine.UI;

namespace Water
{
	/// <summary>
	/// A button that plays a rewarded video: it works while a video is available, or when forced
	/// because its current face needs none.
	/// </summary>
	public class ButtonWatchAds : MonoBehaviour
	{
		public Button button;
		public bool forceEnabled;

		private void Update()
		{
			button.interactable = forceEnabled || HcgController.Instance.IsRewardedAdAvailable;
		}
	}
}
