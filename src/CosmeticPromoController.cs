using UnityEngine;

namespace Water
{
	/// <summary>
	/// The CosmeticPromo scene. What it promotes is set before the scene loads.
	/// </summary>
	public class CosmeticPromoController : MonoBehaviour
	{
		public static CosmeticItem cosmeticItem;
		public static string id;
		public static string iapId;
	}
}
