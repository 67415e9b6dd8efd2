// Stand-in for the maker's remove-ads button: it hides itself once ads are removed.
using System.Collections.Generic;
using UnityEngine;

namespace Albeza.UI
{
	public class ButtonRemoveAds : MonoBehaviour
	{
		static readonly List<ButtonRemoveAds> buttons = new List<ButtonRemoveAds>();

		void Awake() => buttons.Add(this);

		void OnDestroy() => buttons.Remove(this);

		public static void UpdateUI()
		{
			buttons.RemoveAll(b => b == null);
			foreach (ButtonRemoveAds button in buttons)
				button.gameObject.SetActive(!AlbezaController.Instance.HasRemoveAds);
		}
	}
}
