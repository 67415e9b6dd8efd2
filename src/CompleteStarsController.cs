using System;
using Five;
using UnityEngine.SceneManagement;

namespace Water
{
	/// <summary>
	/// The CompleteStars scene: offers the third star of a 2-star result for a rewarded video.
	/// </summary>
	public class CompleteStarsController : SceneSingleton<CompleteStarsController>
	{
		private Action<bool> callback;

		public void SetCallback(Action<bool> callback)
		{
			this.callback = callback;
		}

		private void Start()
		{
			SecurePrefs.AddLong(AppController.TkCollectStarIcon, 1);
		}

		public void Watch()
		{
			SecurePrefs.AddLong(AppController.TkCollectStarPush, 1);
			AppController.Instance.ShowRewardedAd(() =>
			{
				SecurePrefs.AddLong(AppController.TkCollectStarWatch, 1);
				Close(true);
			}, "complete_stars");
		}

		public void Decline()
		{
			Close(false);
		}

		private void Close(bool watched)
		{
			SceneManager.UnloadSceneAsync("CompleteStars");
			callback?.Invoke(watched);
		}
	}
}
