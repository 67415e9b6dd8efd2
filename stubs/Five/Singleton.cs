// Stand-in for the maker's framework (Five): the two singleton bases its games build on.
using UnityEngine;

namespace Five
{
	/// <summary>
	/// One instance for the whole app, kept across scene loads. Instance finds the one there is, or
	/// makes it; a second one destroys itself in Awake.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
					if (instance == null)
						instance = new GameObject(typeof(T).Name).AddComponent<T>();
					DontDestroyOnLoad(instance.gameObject);
				}
				return instance;
			}
		}

		public static bool IsInstantiated => instance != null;

		protected virtual void Awake()
		{
			if (instance != null && instance != this)
			{
				Destroy(gameObject);
				return;
			}
			instance = this as T;
			DontDestroyOnLoad(gameObject);
		}
	}

	/// <summary>The one instance in a loaded scene; null when no loaded scene has one.</summary>
	public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
					instance = FindObjectOfType<T>();
				return instance;
			}
		}

		protected virtual void Awake()
		{
			instance = this as T;
		}
	}
}
