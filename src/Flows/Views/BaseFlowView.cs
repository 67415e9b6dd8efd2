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
			HcgController.Instance.DisableInput();
			PanelFade.Show(() =>
			{
				HcgController.Instance.EnableInput();
				DrawController.Instance.ClearLines();
				AppController.Instance.ClearSpawnedObjects();
				SceneManager.UnloadSceneAsync("Game");
				MainController.Instance.Start();
			});
		}

		/// <summary>
		/// Plays the same level again in a new Game scene.
		/// </summary>
		public virtual void Retry()
		{
			string gameClass = GameController.Instance.CurrentGameClass;
			long level = GameController.Instance.CurrentLevel;
			HcgController.Instance.DisableInput();
			PanelFade.Show(() =>
			{
				HcgController.Instance.EnableInput();
				DrawController.Instance.ClearLines();
				AppController.Instance.ClearSpawnedObjects();
				SceneManager.UnloadSceneAsync("Game");
				GameController.SetGameInfo(gameClass, level);
				SceneManager.LoadScene("Game", LoadSceneMode.Additive);
			});
		}
	}
}
