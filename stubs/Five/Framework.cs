// Stand-in for the maker's framework (Five): waits, the object pool, the camera wrapper, the sound
// player and the screen fade.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Five
{
	public static class Wait
	{
		public static readonly WaitForEndOfFrame ForEndOfFrame = new WaitForEndOfFrame();

		public static WaitForSeconds For(float seconds) => new WaitForSeconds(seconds);
	}

	/// <summary>A pool per prefab: Spawn reuses an object that was UnSpawned, or makes one under the spawner.</summary>
	public class Spawner : SceneSingleton<Spawner>
	{
		readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
		readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

		public GameObject Spawn(GameObject prefab)
		{
			GameObject go;
			if (pools.TryGetValue(prefab, out Stack<GameObject> pool) && pool.Count > 0)
				go = pool.Pop();
			else
			{
				go = Instantiate(prefab, transform);
				prefabOf[go] = prefab;
			}
			go.SetActive(true);
			return go;
		}

		/// <summary>Back to its pool, inactive and under the spawner; an object that did not come from here is destroyed.</summary>
		public void UnSpawn(GameObject go)
		{
			if (!prefabOf.TryGetValue(go, out GameObject prefab))
			{
				Destroy(go);
				return;
			}
			if (!pools.TryGetValue(prefab, out Stack<GameObject> pool))
				pools[prefab] = pool = new Stack<GameObject>();
			if (!pool.Contains(go))
				pool.Push(go);
			go.SetActive(false);
			go.transform.SetParent(transform);
		}
	}

	public class CameraEx : SceneSingleton<CameraEx>
	{
		public Camera Camera => GetComponent<Camera>() ?? gameObject.AddComponent<Camera>();
	}

	/// <summary>There is no sound device here: Play plays nothing.</summary>
	public class AudioManager : Singleton<AudioManager>
	{
		public void Play(AudioClip clip)
		{
		}
	}

	/// <summary>The full-screen fade between screens: Show covers the screen, Hide uncovers it.</summary>
	public class PanelFade : Singleton<PanelFade>
	{
		public const float Duration = 0.2f;
		public bool isFading;
		int running;

		public static void Show(Action onShown) => Instance.StartCoroutine(Instance.Fade(onShown));

		public static void Hide(Action onHidden = null) => Instance.StartCoroutine(Instance.Fade(onHidden));

		IEnumerator Fade(Action done)
		{
			running++;
			isFading = true;
			yield return new WaitForSeconds(Duration);
			running--;
			isFading = running > 0;
			done?.Invoke();
		}
	}
}
