using System;
using Five;
using Hcg;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Water.Flows.Views
{
	/// <summary>
	/// The HUD and result screen of a level class, loaded from Resources/Views/&lt;class&gt; by
	/// GameController, which calls Initialize once the level is loaded; LevelController calls
	/// OnCompleted when the level is finished.
	/// </summary>
	public abstract class BaseFlowView : MonoBehaviour
	{
		public abstract void Initialize();

		public abstract void OnCompleted();

		/// <summary>
		/// Back to the home screen: the Game scene is unloaded under the fade.
		/// </summary>
		public virtual void Home()
		{
			SecurePrefs.AddLong(AppController.TkHomePush);
			LeaveGame(() => MainController.Instance.Start());
		}

		/// <summary>
		/// Plays the same level again in a new Game scene.
		/// </summary>
		public virtual void Retry()
		{
			string gameClass = GameController.Instance.CurrentGameClass;
			long level = GameController.Instance.CurrentLevel;
			LeaveGame(() =>
			{
				GameController.SetGameInfo(gameClass, level);
				SceneManager.LoadScene("Game", LoadSceneMode.Additive);
			});
		}

		/// <summary>
		/// Under the fade, returns the level's lines and spawned objects, unloads the Game scene, then goes on.
		/// </summary>
		private static void LeaveGame(Action then)
		{
			HcgController.Instance.DisableInput();
			PanelFade.Show(() =>
			{
				HcgController.Instance.EnableInput();
				DrawController.Instance.ClearLines();
				AppController.Instance.ClearSpawnedObjects();
				SceneManager.UnloadSceneAsync("Game");
				then();
			});
		}
	}
}
