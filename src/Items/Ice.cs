using UnityEngine;

namespace Water.Items
{
	/// <summary>
	/// Ice made from frozen water; it takes the colour of the used water.
	/// </summary>
	public class Ice : MonoBehaviour
	{
		public static Color color = Color.white;
	}
}
