// Stand-in for UnityEngine.SceneManagement. No scene files exist here: a load makes an empty scene
// and raises sceneLoaded, whose handler (the host's) fills it. Objects created meanwhile belong to
// that scene and go when it is unloaded. Loads and unloads happen at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	internal class SceneData
	{
		internal string name;
		internal bool isLoaded;
	}

	public struct Scene
	{
		internal SceneData data;

		public string name => data?.name;
		public bool isLoaded => data != null && data.isLoaded;
	}

	public static class SceneManager
	{
		/// <summary>Where objects kept across loads live; always loaded, never counted.</summary>
		internal static readonly SceneData dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
		static readonly List<SceneData> loaded = new List<SceneData>();
		static readonly List<Action> pending = new List<Action>();
		static SceneData loading;
		static SceneData active;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static int sceneCount => loaded.Count;

		public static Scene GetSceneByName(string name) => new Scene { data = loaded.FirstOrDefault(s => s.name == name) };

		public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			pending.Add(() => Load(name, mode));
		}

		public static void UnloadSceneAsync(string name)
		{
			pending.Add(() => Unload(loaded.FirstOrDefault(s => s.name == name)));
		}

		internal static SceneData SceneForNewObject() => loading ?? active ?? dontDestroyOnLoad;

		internal static void ProcessPending()
		{
			List<Action> now = pending.ToList();
			pending.Clear();
			foreach (Action action in now)
				action();
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (SceneData s in loaded.ToList())
					Unload(s);
			SceneData scene = new SceneData { name = name, isLoaded = true };
			loaded.Add(scene);
			if (mode == LoadSceneMode.Single || active == null)
				active = scene;
			loading = scene;
			try
			{
				sceneLoaded?.Invoke(new Scene { data = scene }, mode);
			}
			finally
			{
				loading = null;
			}
		}

		static void Unload(SceneData scene)
		{
			if (scene == null)
				return;
			foreach (GameObject go in Host.gameObjects.Where(g => g.transform.parent == null && g.ownScene == scene).ToList())
				Host.DestroyNow(go);
			scene.isLoaded = false;
			loaded.Remove(scene);
			if (active == scene)
				active = loaded.FirstOrDefault();
		}

		internal static void Reset()
		{
			loaded.Clear();
			pending.Clear();
			loading = null;
			active = null;
			sceneLoaded = null;
		}
	}
}
