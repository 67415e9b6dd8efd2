using System.Collections.Generic;
using Five;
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
