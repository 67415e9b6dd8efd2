using UnityEngine;

namespace Water
{
	/// <summary>
	/// The Shop scene. The tab it opens on is chosen before the scene loads.
	/// </summary>
	public class ShopController : MonoBehaviour
	{
		/// <summary>
		/// 0 is the bundles tab, 1 the coins tab.
		/// </summary>
		public static int currentTabIndex;
	}
}
