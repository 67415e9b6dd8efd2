using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Example;
using Five;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Water.Tests
{
	/// <summary>Starts the game as the example does, on a new device, for one test.</summary>
	public static class Game
	{
		static readonly string root = Path.Combine(Path.GetTempPath(), "water-tests");

		static Game()
		{
			// The devices of an earlier run are gone.
			if (Directory.Exists(root))
			{
				Directory.Delete(root, true);
			}
		}

		/// <summary>
		/// A fresh persistent data folder (or the given one); seed writes prefs before start-up.
		/// </summary>
		public static string Start(SystemLanguage language = SystemLanguage.English, Action seed = null, string data = null)
		{
			Host.Reset();
			data ??= Path.Combine(root, Guid.NewGuid().ToString("N"));
			Application.persistentDataPath = data;
			// Each test's player has an empty cloud of their own.
			Albeza.CloudPrefs.folder = Path.Combine(root, "cloud-" + Guid.NewGuid().ToString("N"));
			Application.systemLanguage = language;
			Debug.quiet = true;
			if (seed != null)
			{
				SecurePrefs.Load(Path.Combine(data, Albeza.AlbezaController.SecurePrefsFile));
				seed();
				SecurePrefs.Save();
			}
			// A new device is a new process: the game's static state starts afresh.
			Water.Flows.Views.MainFlowView.ResetRetryCounter();
			GameController.showHintOnRetry = false;
			ShopController.currentTabIndex = 0;
			// Cosmetics.Init fills static tables once per process.
			foreach (string table in new[] { "watersDict", "glassesDict", "pencilsDict" })
				((IDictionary)typeof(Cosmetics).GetField(table, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			Scenes.Install();
			Scenes.LoadMain();
			return data;
		}

		public static bool Loaded(string scene) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).isLoaded;
	}
}
