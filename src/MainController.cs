using Five;
using Hcg;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Water
{
	/// <summary>
	/// The home screen of the Main scene: the used water, glass and pencil, the bundle promotions
	/// and the play button.
	/// </summary>
	public class MainController : SceneSingleton<MainController>
	{
		public RectTransform panelHome;
		public Image waterImage;
		public Image glassImage;
		public Image glassFaceImage;
		public Image pencilImage;

		[Header("Promotions")]
		public RectTransform promoBundle1;
		public RectTransform promoBundleStarter;
		public RectTransform promoBundleSuper;
		public RectTransform promoBundleSnow;

		/// <summary>
		/// Shows the home screen; also called when coming back from the level list or a level.
		/// </summary>
		public void Start()
		{
			PanelFade.Hide();
			panelHome.gameObject.SetActive(true);
			UpdateObjects();
			UpdatePromoVisibility();
		}

		public void UpdateObjects()
		{
			waterImage.color = Cosmetics.GetUsedWater().color;
			CosmeticGlass glass = Cosmetics.GetUsedGlass();
			glassImage.sprite = glass.LoadGlassSprite();
			glassImage.color = glass.color;
			glassFaceImage.sprite = glass.LoadFaceHappySprite();
			pencilImage.sprite = Cosmetics.GetUsedPencil().LoadSprite();
		}

		/// <summary>
		/// A bundle is promoted only while it is not bought.
		/// </summary>
		public void UpdatePromoVisibility()
		{
			promoBundle1.gameObject.SetActive(!AppController.Instance.HasBoughtBundle1);
			promoBundleStarter.gameObject.SetActive(!AppController.Instance.HasBoughtBundleStarter);
			promoBundleSuper.gameObject.SetActive(!AppController.Instance.HasBoughtBundleSuper);
			promoBundleSnow.gameObject.SetActive(!AppController.Instance.HasBoughtBundleSnow);
		}

		/// <summary>
		/// The play button: opens the level list.
		/// </summary>
		public void Play()
		{
			HcgController.Instance.DisableInput();
			PanelFade.Show(() =>
			{
				HcgController.Instance.EnableInput();
				panelHome.gameObject.SetActive(false);
				SceneManager.LoadScene("Levels", LoadSceneMode.Additive);
			});
		}
	}
}
