using Five;
using UnityEngine.SceneManagement;

namespace Water
{
	/// <summary>
	/// The TutorialStars scene, which explains the stars on level 2; the level waits until it closes.
	/// </summary>
	public class TutorialStarsController : SceneSingleton<TutorialStarsController>
	{
		public void Close()
		{
			SceneManager.UnloadSceneAsync("TutorialStars");
		}
	}
}
