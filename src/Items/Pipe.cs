using System.Collections.Generic;
using Five;
using UnityEngine;

namespace Water.Items
{
	/// <summary>
	/// Pours water from the Spawner once the simulation starts.
	/// </summary>
	public class Pipe : MonoBehaviour
	{
		private static readonly List<GameObject> waters = new List<GameObject>();

		public GameObject waterPrefab;
		public int waterAmount = 50;
		private int poured;

		private void Update()
		{
			if (poured < waterAmount && LevelController.Instance.IsSimulated)
			{
				GameObject water = Spawner.Instance.Spawn(waterPrefab);
				water.transform.position = transform.position;
				waters.Add(water);
				poured++;
			}
		}

		/// <summary>
		/// Returns all poured water to the Spawner.
		/// </summary>
		public static void ClearWaters()
		{
			foreach (GameObject water in waters)
			{
				if (water != null)
				{
					Spawner.Instance.UnSpawn(water);
				}
			}
			waters.Clear();
		}
	}
}
