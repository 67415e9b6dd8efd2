using Five;
using TMPro;

namespace Water
{
	/// <summary>
	/// The coin counter at the top of the screen.
	/// </summary>
	public class PanelCoins : SceneSingleton<PanelCoins>
	{
		public TextMeshProUGUI coinsText;

		private void Update()
		{
			coinsText.text = AppController.Instance.Coins.ToString();
		}
	}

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
