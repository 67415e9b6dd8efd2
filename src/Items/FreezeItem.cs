using System.Collections.Generic;
using Five;
using UnityEngine;

namespace Water.Items
{
	/// <summary>
	/// Turns water that touches it into ice. Physics is not part of this code: it calls Freeze.
	/// </summary>
	public class FreezeItem : MonoBehaviour
	{
		private static readonly List<GameObject> ices = new List<GameObject>();

		public GameObject icePrefab;

		public void Freeze(GameObject water)
		{
			GameObject ice = Spawner.Instance.Spawn(icePrefab);
			ice.transform.position = water.transform.position;
			Spawner.Instance.UnSpawn(water);
			ices.Add(ice);
		}

		/// <summary>
		/// Returns all ice to the Spawner.
		/// </summary>
		public static void ClearIces()
		{
			foreach (GameObject ice in ices)
			{
				if (ice != null)
				{
					Spawner.Instance.UnSpawn(ice);
				}
			}
			ices.Clear();
		}
	}
}
