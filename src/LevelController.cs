using System;
using Five;
using UnityEngine;
using Water.Flows;

namespace Water
{
	/// <summary>
	/// The level being played: its metadata, its flow and its state. Physics is not part of this
	/// code: the glass calls OnGlassFilled when it is full.
	/// </summary>
	public class LevelController : SceneSingleton<LevelController>
	{
		[Serializable]
		public class LevelData
		{
			/// <summary>
			/// The length of line, in world units, that the level's ink draws.
			/// </summary>
			public int ink;
			/// <summary>
			/// The points of the line that solves the level, shown as the hint.
			/// </summary>
			public Vector2[] hint;
		}

		[Serializable]
		public class LevelMetadata
		{
			public LevelData data;
		}

		private float simulationStartTime;

		public LevelMetadata Metadata { get; private set; }
		public BaseFlow Flow { get; set; }
		public bool IsSimulated { get; private set; }
		public bool IsFinished { get; private set; }
		public string ThumbnailPrefix { get; private set; }

		public float SimulationTime
		{
			get
			{
				return IsSimulated ? Time.time - simulationStartTime : 0;
			}
		}

		/// <summary>
		/// Reads the level's text asset; Metadata stays null when there is none.
		/// </summary>
		public void Load(string levelClass, long level)
		{
			TextAsset asset = AppController.Instance.LoadLevel(levelClass, level);
			Metadata = asset == null ? null : JsonUtility.FromJson<LevelMetadata>(asset.text);
			ThumbnailPrefix = levelClass == "main" ? AppController.DefaultThumbnailPrefix : string.Empty;
		}

		/// <summary>
		/// The first line is drawn: the water pours and the timer runs.
		/// </summary>
		public void StartSimulation()
		{
			if (IsSimulated)
			{
				return;
			}
			IsSimulated = true;
			simulationStartTime = Time.time;
		}

		/// <summary>
		/// The glass is full: the level is finished and the view shows the result.
		/// </summary>
		public void OnGlassFilled()
		{
			if (IsFinished)
			{
				return;
			}
			IsFinished = true;
			GameController.Instance.IsCompleted = true;
			GameController.Instance.View.OnCompleted();
		}
	}
}
