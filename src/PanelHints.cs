using Five;
using TMPro;

namespace Water
{
	/// <summary>
	/// The hint counter at the top of the screen.
	/// </summary>
	public class PanelHints : SceneSingleton<PanelHints>
	{
		public TextMeshProUGUI hintsText;

		private void Update()
		{
			hintsText.text = AppController.Instance.Hints.ToString();
		}
	}
}
