// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// RectTransform, Behaviour and MonoBehaviour. Messages (Awake, OnEnable, Start, Update, OnDisable,
// OnDestroy) are found by name and sent by Host, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		/// <summary>Set once the object is really gone; from then on it compares equal to null.</summary>
		internal bool destroyed;
		/// <summary>Set by Destroy; the object goes at the end of the frame.</summary>
		internal bool pendingDestroy;

		public virtual string name { get => objectName; set => objectName = value; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = x is null || x.destroyed;
			bool yNull = y is null || y.destroyed;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object o) => !(o == null);
		public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// Gives the name alone; Unity's ToString also adds the type in brackets.
		/// </summary>
		public override string ToString() => name;

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			if (original is GameObject go)
				return (T)(Object)Cloner.Clone(go, parent).gameObject;
			if (original is Component component)
			{
				Dictionary<Object, Object> map = Cloner.Clone(component.gameObject, parent).map;
				return (T)map[component];
			}
			throw new NotSupportedException("Instantiate of " + original.GetType().Name);
		}

		public static void Destroy(Object obj)
		{
			if (obj is null || obj.destroyed)
				return;
			// Only a GameObject waits for the end of the frame here. A component goes at once,
			// gets no OnDisable or OnDestroy, and stays in its object's component list. Unity
			// removes a component at the end of the frame and sends those messages to a behaviour.
			if (obj is GameObject go)
				Host.QueueDestroy(go);
			else
				obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			go.transform.root.gameObject.ownScene = SceneManager.dontDestroyOnLoad;
		}

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

		/// <summary>Active objects of the loaded scenes only, as in Unity.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Host.gameObjects.Where(g => !g.pendingDestroy && g.IsLive && g.activeInHierarchy)
				.SelectMany(g => g.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		/// <summary>The scene of a root object; children use their root's. Null for a prefab asset.</summary>
		internal SceneData ownScene;
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform here; Unity's new GameObject gets a plain
			// Transform.
			transform = new RectTransform();
			transform.gameObject = this;
			components.Add(transform);
			ownScene = SceneManager.SceneForNewObject();
			Host.gameObjects.Add(this);
		}

		internal SceneData scene => transform.root.gameObject.ownScene;
		/// <summary>In a loaded scene (or kept across loads), so it gets messages.</summary>
		internal bool IsLive => !destroyed && scene != null && scene.isLoaded;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			List<Behaviour> wasActive = Behaviours().Where(b => b.IsActiveAndEnabled).ToList();
			active = value;
			Host.Refresh(this, wasActive);
		}

		/// <summary>The behaviours of this object and all its children.</summary>
		internal IEnumerable<Behaviour> Behaviours()
		{
			foreach (Component c in components)
				if (c is Behaviour b)
					yield return b;
			foreach (Transform child in transform.children.ToList())
				foreach (Behaviour b in child.gameObject.Behaviours())
					yield return b;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return default;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b)
			{
				Host.behaviours.Add(b);
				if (IsLive && activeInHierarchy)
					Host.Activate(b);
			}
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => parentTransform; set => SetParent(value); }
		public Transform root => parentTransform == null ? this : parentTransform.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		/// <summary>World position: the parent's plus the local one (scale and rotation are not applied).</summary>
		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			SceneData oldScene = gameObject.scene;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			if (newParent == null)
				gameObject.ownScene = oldScene;
			position = world;
		}

		public void SetAsLastSibling()
		{
			if (parentTransform == null)
				return;
			parentTransform.children.Remove(this);
			parentTransform.children.Add(this);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;
		internal bool awoken;
		internal bool started;

		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value)
					return;
				bool was = IsActiveAndEnabled;
				isEnabled = value;
				Host.Refresh(this, was);
			}
		}

		internal bool IsActiveAndEnabled => isEnabled && !destroyed && gameObject.IsLive && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Starts even on an inactive object and runs to its first yield; Unity refuses with an
		/// error there.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal int lastStepFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}
}
