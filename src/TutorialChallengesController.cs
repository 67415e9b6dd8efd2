using Five;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Water
{
	/// <summary>
	/// The TutorialChallenges scene, which introduces the challenges once.
	/// </summary>
	public class TutorialChallengesController : SceneSingleton<TutorialChallengesController>
	{
		public UnityEvent onSkip = new UnityEvent();

		public void Skip()
		{
			SceneManager.UnloadSceneAsync("TutorialChallenges");
			onSkip.Invoke();
		}
	}
}
