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
}
