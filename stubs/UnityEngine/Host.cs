// Stand-in for the Unity engine's player loop, on the host side: the program that runs the game here
// (the start, the tests) calls Frame to advance time, load and unload scenes, send Start and Update,
// resume coroutines, advance tweens and destroy what was destroyed. Reset clears everything for a
// test; Build fills a behaviour's serialized references as a scene or prefab file would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<GameObject> destroyQueue = new List<GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		const float DeltaTime = 1f / 30f;

		/// <summary>One frame of the player loop.</summary>
		public static void Frame()
		{
			Time.Advance(DeltaTime);
			SceneManager.ProcessPending();
			foreach (Behaviour b in behaviours.ToList())
			{
				if (!b.started && b.IsActiveAndEnabled && !b.gameObject.pendingDestroy)
				{
					b.started = true;
					if (Send(b, "Start") is IEnumerator routine)
						Host.StartCoroutine((MonoBehaviour)b, routine);
				}
			}
			foreach (Behaviour b in behaviours.ToList())
			{
				if (b.started && b.IsActiveAndEnabled && !b.gameObject.pendingDestroy)
					Send(b, "Update");
			}
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.lastStepFrame != Time.frameCount && IsReady(c))
					Step(c);
			}
			DG.Tweening.DOTween.Advance(Time.deltaTime);
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.waitingFor is WaitForEndOfFrame && !c.done && c.owner != null)
				{
					c.waitingFor = null;
					Step(c);
				}
			}
			coroutines.RemoveAll(c => c.done);
			foreach (GameObject go in destroyQueue.ToList())
				DestroyNow(go);
			destroyQueue.Clear();
			Input.EndFrame();
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				Frame();
		}

		/// <summary>Runs frames for the given seconds of game time.</summary>
		public static void RunFor(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end)
				Frame();
		}

		/// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
					return true;
				Frame();
			}
			return condition();
		}

		/// <summary>The operating system's pause or resume, sent to every live behaviour.</summary>
		public static void Pause(bool pause)
		{
			foreach (Behaviour b in behaviours.ToList())
				if (b.IsActiveAndEnabled)
					Send(b, "OnApplicationPause", pause);
		}

		/// <summary>Forgets every object, scene, coroutine, tween and host setting (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in gameObjects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			gameObjects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			SceneManager.Reset();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			DG.Tweening.DOTween.KillAll();
			MNPopup.shown.Clear();
			WWW.Reset();
			Five.SecurePrefs.Reset();
			Five.RemoteVars.Reset();
			Five.Localization.Reset();
			Albeza.Tracker.Reset();
			Albeza.CloudPrefs.Reset();
			UTNotifications.Manager.Instance = new UTNotifications.Manager();
			Facebook.Unity.FB.loggedEvents.Clear();
		}

		#region Messages
		internal static object Send(Behaviour b, string message, params object[] args)
		{
			Type type = b.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo method))
			{
				Type[] argTypes = args.Select(a => a.GetType()).ToArray();
				for (Type t = type; t != null && method == null; t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, argTypes, null);
				messages[(type, message)] = method;
			}
			if (method == null)
				return null;
			try
			{
				return method.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		/// <summary>Awake once, then OnEnable, for a behaviour whose object is live and active.</summary>
		internal static void Activate(Behaviour b)
		{
			AwakeOnce(b);
			if (b.IsActiveAndEnabled)
				Send(b, "OnEnable");
		}

		static void AwakeOnce(Behaviour b)
		{
			if (b.awoken)
				return;
			b.awoken = true;
			Send(b, "Awake");
		}

		internal static void Refresh(GameObject go, List<Behaviour> wasActive)
		{
			foreach (Behaviour b in go.Behaviours().ToList())
			{
				bool was = wasActive.Contains(b);
				if (b.gameObject.IsLive && b.gameObject.activeInHierarchy)
					AwakeOnce(b);
				Refresh(b, was);
			}
		}

		internal static void Refresh(Behaviour b, bool was)
		{
			bool now = b.IsActiveAndEnabled;
			if (!b.awoken && now)
				Activate(b);
			else if (now && !was)
				Send(b, "OnEnable");
			else if (was && !now)
				Send(b, "OnDisable");
		}
		#endregion

		#region Destroy
		internal static void QueueDestroy(GameObject go)
		{
			go.pendingDestroy = true;
			foreach (Transform child in go.transform)
				QueueDestroy(child.gameObject);
			destroyQueue.Add(go);
		}

		/// <summary>OnDisable and OnDestroy for the object and its children, then it is gone.</summary>
		internal static void DestroyNow(GameObject go)
		{
			if (go.destroyed)
				return;
			foreach (Transform child in go.transform)
				DestroyNow(child.gameObject);
			foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
			{
				if (b.IsActiveAndEnabled)
					Send(b, "OnDisable");
			}
			foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
			{
				if (b.awoken)
					Send(b, "OnDestroy");
				behaviours.Remove(b);
			}
			foreach (Component comp in go.components)
				comp.destroyed = true;
			coroutines.Where(co => co.owner.gameObject == go).ToList().ForEach(co => co.done = true);
			go.transform.parentTransform?.children.Remove(go.transform);
			go.destroyed = true;
			gameObjects.Remove(go);
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static bool IsReady(Coroutine c)
		{
			if (c.done)
				return false;
			if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
			{
				c.done = true;
				return false;
			}
			switch (c.waitingFor)
			{
				case WaitUntilTime w:
					return Time.time >= w.time;
				case Coroutine other:
					return other.done;
				case WaitForEndOfFrame:
					return false;
				default:
					return true;
			}
		}

		/// <summary>Runs the coroutine to its next yield; nested routines run in place.</summary>
		static void Step(Coroutine c)
		{
			c.waitingFor = null;
			c.lastStepFrame = Time.frameCount;
			while (c.stack.Count > 0 && !c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch
				{
					c.done = true;
					throw;
				}
				if (!more)
				{
					c.stack.Pop();
					continue;
				}
				switch (top.Current)
				{
					case IEnumerator nested:
						c.stack.Push(nested);
						continue;
					case WaitForSeconds w:
						c.waitingFor = new WaitUntilTime { time = Time.time + w.seconds };
						return;
					default:
						c.waitingFor = top.Current;
						return;
				}
			}
			c.done = true;
		}

		class WaitUntilTime
		{
			internal float time;
		}
		#endregion

		#region Build
		/// <summary>
		/// Builds a behaviour as a scene or prefab file would: every public reference field
		/// that is null gets a fresh child object of its type, nested
		/// behaviours are filled the same way, and arrays get the length named in arrays (else 0).
		/// A field whose name ends in "Prefab" gets a prefab asset instead of a child; a Rigidbody2D or
		/// LineRenderer field is filled on the object itself. An asset is
		/// in no scene and gets no messages; Instantiate makes live copies of it.
		/// </summary>
		public static T Build<T>(string name = null, bool asset = false, params (string field, int length)[] arrays) where T : Component
		{
			return (T)Build(typeof(T), name ?? typeof(T).Name, null, asset, arrays.ToDictionary(a => a.field, a => a.length));
		}

		static Component Build(Type type, string name, Transform parent, bool asset, Dictionary<string, int> arrays)
		{
			GameObject go = new GameObject(name);
			go.active = false;
			if (parent != null)
				go.transform.SetParent(parent);
			if (asset)
				go.ownScene = null;
			Component component = type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
			for (Type t = type; t != null && t.Assembly != typeof(Host).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsPublic || field.GetValue(component) != null)
						continue;
					Type fieldType = field.FieldType;
					if (fieldType.IsArray && Fillable(fieldType.GetElementType()))
					{
						Array array = Array.CreateInstance(fieldType.GetElementType(), arrays.TryGetValue(field.Name, out int length) ? length : 0);
						for (int i = 0; i < array.Length; i++)
							array.SetValue(Child(fieldType.GetElementType(), $"{field.Name}[{i}]", go, asset, arrays), i);
						field.SetValue(component, array);
					}
					else if (Fillable(fieldType))
					{
						bool prefab = field.Name.EndsWith("Prefab");
						field.SetValue(component, prefab ? Child(fieldType, field.Name, null, true, arrays) : Child(fieldType, field.Name, go, asset, arrays));
					}
				}
			}
			go.SetActive(true);
			return component;
		}

		static bool Fillable(Type type) => type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract);

		static Object Child(Type type, string name, GameObject parent, bool asset, Dictionary<string, int> arrays)
		{
			// A body and its line renderer sit on the object itself, as they do in the game's prefabs.
			if ((type == typeof(Rigidbody2D) || type == typeof(LineRenderer)) && parent != null && !parent.components.Any(c => c.GetType() == type))
				return parent.AddComponent(type);
			if (type == typeof(GameObject))
				return Build(typeof(Transform), name, parent?.transform, asset, arrays).gameObject;
			return Build(type, name, parent?.transform, asset, arrays);
		}
		#endregion
	}

	/// <summary>Instantiate: copies a hierarchy with its components and their fields.</summary>
	static class Cloner
	{
		internal static (GameObject gameObject, Dictionary<Object, Object> map) Clone(GameObject original, Transform parent)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(original, parent, map);
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform))
					CopyFields(from, (Component)pair.Value, map);
			if (copy.IsLive && copy.activeInHierarchy)
				Host.Refresh(copy, new List<Behaviour>());
			return (copy, map);
		}

		static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.active = original.active;
			if (parent != null)
				copy.transform.SetParent(parent);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.rotation = original.transform.rotation;
			copy.transform.localScale = original.transform.localScale;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component c in original.components)
			{
				if (c is Transform)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				copy.components.Add(cc);
				if (cc is Behaviour b)
				{
					b.isEnabled = ((Behaviour)c).isEnabled;
					Host.behaviours.Add(b);
				}
				map[c] = cc;
			}
			foreach (Transform child in original.transform)
				CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					field.SetValue(to, CopyValue(field.GetValue(from), map));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case Array array:
					Array newArray = (Array)array.Clone();
					for (int i = 0; i < array.Length; i++)
						newArray.SetValue(CopyValue(array.GetValue(i), map), i);
					return newArray;
				case IList list when value.GetType().IsGenericType:
					IList newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list)
						newList.Add(CopyValue(item, map));
					return newList;
				default:
					return value;
			}
		}
	}
}
