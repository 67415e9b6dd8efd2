using System;
using Five;
using UnityEngine.SceneManagement;

namespace Water
{
	/// <summary>
	/// The PreviewAnswer scene: for a rewarded video the level restarts with its hint shown.
	/// </summary>
	public class PreviewAnswerController : SceneSingleton<PreviewAnswerController>
	{
		private Action<bool> callback;

		public void SetCallback(Action<bool> callback)
		{
			this.callback = callback;
		}

		public void Watch()
		{
			AppController.Instance.ShowRewardedAd(() =>
			{
				SceneManager.UnloadSceneAsync("PreviewAnswer");
				GameController.showHintOnRetry = true;
				callback?.Invoke(true);
				GameController.Instance.View.Retry();
			}, "preview_answer");
		}

		public void Decline()
		{
			SceneManager.UnloadSceneAsync("PreviewAnswer");
			callback?.Invoke(false);
		}
	}
}
