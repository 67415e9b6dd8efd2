using Five;
using UnityEngine;
using Water.Flows.Views;

namespace Water
{
	/// <summary>
	/// Runs one level in the Game scene: the level set by SetGameInfo is loaded with its flow and
	/// its view, and restarts when the simulation time runs out before the glass is full.
	/// </summary>
	public class GameController : SceneSingleton<GameController>
	{
		static string nextGameClass = "main";
		static long nextLevel = 1;

		/// <summary>
		/// Set when a watched answer preview restarts the level: the hint shows from the start.
		/// </summary>
		public static bool showHintOnRetry;

		private bool isRestarting;

		public string CurrentGameClass { get; private set; }
		public long CurrentLevel { get; private set; }
		public bool IsCompleted { get; set; }
		public BaseFlowView View { get; private set; }

		/// <summary>
		/// Seconds left before the level restarts: game/sim_max_duration less the time since the
		/// simulation started.
		/// </summary>
		public float TimeRemaining
		{
			get
			{
				return RemoteVars.Get<float>("game", "sim_max_duration") - LevelController.Instance.SimulationTime;
			}
		}

		public float SimulationMinResetDuration
		{
			get
			{
				return RemoteVars.Get<float>("game", "sim_min_reset_duration");
			}
		}

		/// <summary>
		/// The level the next Game scene plays; kept across the scene load.
		/// </summary>
		public static void SetGameInfo(string gameClass, long level)
		{
			nextGameClass = gameClass;
			nextLevel = level;
		}

		protected override void Awake()
		{
			base.Awake();
			CurrentGameClass = nextGameClass;
			CurrentLevel = nextLevel;
		}

		private void Start()
		{
			LevelController.Instance.Load(CurrentGameClass, CurrentLevel);
			LevelController.Instance.Flow = AppController.Instance.LoadFlow(CurrentGameClass);
			View = Instantiate(AppController.Instance.LoadView(CurrentGameClass), transform);
			View.Initialize();
			AppController.Instance.ApplyWaterColor();
			if (CurrentGameClass != "main")
			{
				AppController.Instance.LogPlayChallengeEvent();
			}
			if (showHintOnRetry)
			{
				DrawController.Instance.Hint();
			}
		}

		private void Update()
		{
			if (!IsCompleted && !isRestarting && LevelController.Instance.IsSimulated && !LevelController.Instance.IsFinished && TimeRemaining <= 0)
			{
				isRestarting = true;
				View.Retry();
			}
		}
	}
}
