// Stand-in for the Unity engine's object model, scene loading and frame loop (plus Host, the one
// host-side class): it lets the game code run, draws nothing, and computes only what the code reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return (!a || !b) ? (!a && !b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public static void Destroy(Object obj) { Host.destroyQueue.Add(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			// Unity keeps only root objects through a load and warns for any other; this stub
			// marks the root of whatever object it is given.
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.transform.root.gameObject.persistent = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool persistent;
		bool active = true;
		public int layer;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject(string name)
		{
			this.name = name;
			transform = new RectTransform();
			transform.gameObject = this;
			components.Add(transform);
			Host.roots.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
				Host.Activation(this, !was);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy)
				Host.Activate(c as Behaviour);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return default(T);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(this, list, includeInactive, true);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list, bool includeInactive, bool first)
		{
			if (!first && !includeInactive && !go.active)
				return;
			foreach (Component c in go.components)
				if (c is T t)
					list.Add(t);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, list, includeInactive, false);
		}

		/// <summary>
		/// Matches the bare name in every root's tree; a name containing '/', which Unity treats as
		/// a path, is compared whole here.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject root in Host.roots.ToArray())
			{
				foreach (Transform t in root.GetComponentsInChildren<Transform>())
					if (t.name == name && t.gameObject.activeInHierarchy)
						return t.gameObject;
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 position;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// worldPositionStays is ignored, and no position is recomputed when the parent changes.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			bool was = gameObject.activeInHierarchy;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			else
				Host.roots.Remove(gameObject);
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			else
				Host.roots.Add(gameObject);
			if (was != gameObject.activeInHierarchy)
				Host.Activation(gameObject, !was);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}
	}

	// Every object's transform is a RectTransform here; a screen-space canvas puts world units at screen pixels.
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		/// <summary>
		/// Corners come only from position and sizeDelta, centred, in Unity's order (bottom-left,
		/// top-left, top-right, bottom-right); anchors, pivot, rotation and scale play no part.
		/// </summary>
		public void GetWorldCorners(Vector3[] corners)
		{
			float w = sizeDelta.x / 2, h = sizeDelta.y / 2;
			corners[0] = new Vector3(position.x - w, position.y - h, 0);
			corners[1] = new Vector3(position.x - w, position.y + h, 0);
			corners[2] = new Vector3(position.x + w, position.y + h, 0);
			corners[3] = new Vector3(position.x + w, position.y - h, 0);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken, started;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				if (awoken && gameObject.activeInHierarchy)
					Host.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Apart from a pending WWW or an unfinished coroutine, any yielded value resumes on the
		/// next frame, so timed waits last one frame here.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine, owner = this };
			Host.coroutines.Add(c);
			Host.Step(c);
			return c;
		}
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal int resumeFrame;
		internal bool done;
	}

	public static class Host
	{
		public static List<string> log = new List<string>();
		public static string[] joysticks = new string[0];
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> destroyQueue = new List<Object>();
		static Queue<Action> inputs = new Queue<Action>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static void Log(string line)
		{
			log.Add(line);
			Console.WriteLine("[host] " + line);
		}

		public static void Tap(float x, float y)
		{
			inputs.Enqueue(() => { Input.mousePosition = new Vector3(x, y, 0); Input.mouseDown = true; });
			inputs.Enqueue(() => Input.mouseUp = true);
		}

		public static void Key(KeyCode key) { inputs.Enqueue(() => Input.keyDown = key); }

		public static void Touch(float x, float y, TouchPhase phase)
		{
			inputs.Enqueue(() => Input.touches.Add(new Touch { position = new Vector2(x, y), phase = phase }));
		}

		public static bool Click(UI.Button button)
		{
			if (!button.gameObject.activeInHierarchy || !button.IsInteractable())
				return false;
			button.onClick.Invoke();
			return true;
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		/// <summary>
		/// Each frame applies at most one queued input and steps coroutines after LateUpdate,
		/// whereas Unity resumes them between Update and LateUpdate.
		/// </summary>
		public static void Frame()
		{
			SceneManagement.SceneManager.LoadPending();
			Time.Advance();
			Input.Clear();
			if (inputs.Count > 0)
				inputs.Dequeue()();

			List<Behaviour> live = new List<Behaviour>();
			foreach (GameObject root in roots.ToArray())
				live.AddRange(root.GetComponentsInChildren<Behaviour>());
			foreach (Behaviour b in live)
			{
				if (b && b.isActiveAndEnabled && b.awoken && !b.started)
				{
					b.started = true;
					if (Call(b, "Start") is IEnumerator routine)
						((MonoBehaviour)b).StartCoroutine(routine);
				}
			}
			foreach (string step in new[] { "Update", "LateUpdate" })
				foreach (Behaviour b in live)
					if (b && b.isActiveAndEnabled && b.started)
						Call(b, step);
			foreach (Coroutine c in coroutines.ToArray())
				if (c.resumeFrame <= Time.frameCount)
					Step(c);
			DestroyQueued();
		}

		internal static void DestroyQueued()
		{
			foreach (Object o in destroyQueue.ToArray())
				DestroyNow(o);
			destroyQueue.Clear();
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy)
					Activation(go, false);
				go.transform.SetParent(null);
				roots.Remove(go);
				foreach (Component c in go.GetComponentsInChildren<Component>(true))
					c.destroyed = c.gameObject.destroyed = true;
				return;
			}
			Component comp = (Component)obj;
			if (comp is Behaviour b && b.enabled && comp.gameObject.activeInHierarchy)
				Call(b, "OnDisable");
			comp.gameObject.components.Remove(comp);
			comp.destroyed = true;
		}

		internal static void Step(Coroutine c)
		{
			if (c.done)
				return;
			if (c.routine.Current is WWW www && !www.isDone)
				return;
			if (c.routine.Current is Coroutine inner && !inner.done)
				return;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				c.done = true;
				coroutines.Remove(c);
			}
			c.resumeFrame = Time.frameCount + 1;
		}

		// Runs Awake/OnEnable (or OnDisable) through the part of the hierarchy whose activity changed.
		internal static void Activation(GameObject go, bool nowActive, bool first = true)
		{
			if (!first && !go.activeSelf)
				return;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is Behaviour b))
					continue;
				if (nowActive)
				{
					if (!go.activeInHierarchy)
						return;
					Activate(b);
				}
				else
				{
					if (b.awoken && b.enabled)
						Call(b, "OnDisable");
					coroutines.RemoveAll(co => co.owner == b);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				Activation(child.gameObject, nowActive, false);
		}

		internal static void Activate(Behaviour b)
		{
			if (b == null)
				return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.enabled && b.gameObject.activeInHierarchy)
				Call(b, "OnEnable");
		}

		// Unity finds its magic methods by name, whatever their access.
		internal static object Call(Component target, string methodName)
		{
			Type type = target.GetType();
			string key = type.FullName + "." + methodName;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[key] = m;
			}
			if (m == null)
				return null;
			try
			{
				return m.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		static string active = "Start";
		static string pending;
		static Dictionary<string, Action> builders = new Dictionary<string, Action>();

		public static Scene GetActiveScene() { return new Scene { name = active }; }

		public static void LoadScene(string sceneName)
		{
			Host.Log("LoadScene " + sceneName);
			pending = sceneName;
		}

		public static void Register(string sceneName, Action build) { builders[sceneName] = build; }

		// Replaces the scene at once: every root but the DontDestroyOnLoad ones goes, then the new one is built.
		public static void Load(string sceneName, Action build)
		{
			pending = null;
			foreach (GameObject root in Host.roots.ToArray())
				if (!root.persistent)
					Host.DestroyNow(root);
			Host.DestroyQueued();
			active = sceneName;
			build();
		}

		internal static void LoadPending()
		{
			string sceneName = pending;
			pending = null;
			Action build;
			// A name with no registered builder only changes the active scene name; nothing is
			// destroyed or built.
			if (sceneName != null && builders.TryGetValue(sceneName, out build))
				Load(sceneName, build);
			else if (sceneName != null)
				active = sceneName;
		}
	}
}
