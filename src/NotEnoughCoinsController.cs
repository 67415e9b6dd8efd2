using System;
using Five;
using UnityEngine.SceneManagement;

namespace Water
{
	/// <summary>
	/// The NotEnoughCoins scene: closes, or closes and opens the shop.
	/// </summary>
	public class NotEnoughCoinsController : SceneSingleton<NotEnoughCoinsController>
	{
		private Action callback;

		public void SetCallback(Action callback)
		{
			this.callback = callback;
		}

		public void Shop()
		{
			Close();
			AppController.Instance.OpenShop();
		}

		public void Close()
		{
			SceneManager.UnloadSceneAsync("NotEnoughCoins");
			callback?.Invoke();
		}
	}
}
