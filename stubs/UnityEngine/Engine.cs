// Stand-in for the game engine (UnityEngine), not the engine itself: the frame loop, scene loading,
// cloning, coroutines and Invoke, and the few host calls the example and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Call
		{
			internal MonoBehaviour owner; internal string method; internal float due, repeat;
			internal Call(MonoBehaviour owner, string method, float due, float repeat)
			{
				this.owner = owner; this.method = method; this.due = due; this.repeat = repeat;
			}
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(GameObject target, float due)> destroys = new List<(GameObject, float)>();
		internal static readonly List<Call> invokes = new List<Call>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static string pendingLevel;
		static bool endOfFrame;
		static int frame;

		/// <summary>Host: builds the scene of that name, as the engine would load it from its file.</summary>
		public static Action<string> sceneBuilder = name => { };

		/// <summary>Host: the pointer in screen pixels and whether the button is held this frame.</summary>
		public static Vector3 pointer;
		public static bool pointerHeld;

		/// <summary>Host: forgets every object, call, asset and input, as a fresh start of the engine.</summary>
		public static void Reset()
		{
			objects.Clear(); destroys.Clear(); invokes.Clear(); coroutines.Clear();
			Resources.assets.Clear();
			Physics2D.contacts.Clear();
			Input.Reset();
			pointerHeld = false;
			pendingLevel = null;
			Time.time = 0;
			frame = 0;
			AudioListener.volume = 1;
		}

		/// <summary>Host: an object that is a prefab or asset, not part of any scene.</summary>
		public static GameObject Asset(string name)
		{
			GameObject g = new GameObject(name);
			g.asset = true;
			return g;
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject g in objects.Where(g => !g.Root().kept && !g.Root().asset).ToList()) Kill(g);
			Application.loadedLevelName = name;
			sceneBuilder(name);
		}

		internal static void Awake(Component c)
		{
			if (c is MonoBehaviour m && m.gameObject.activeInHierarchy) Send(m, "Awake");
		}

		internal static void RequestLoad(string name) => pendingLevel = name;

		static List<MonoBehaviour> Live() => SceneObjects<MonoBehaviour>().ToList();

		/// <summary>Host: runs one frame of Time.deltaTime in the engine's order.</summary>
		public static void Frame()
		{
			frame++;
			Time.time += Time.deltaTime;
			endOfFrame = false;
			foreach (var (target, message) in Input.Step(pointer, pointerHeld)) Send(target, message);
			Physics2D.Step();
			List<MonoBehaviour> fresh;
			while ((fresh = Live().Where(m => !m.started).ToList()).Count > 0)
				foreach (MonoBehaviour m in fresh)
				{
					m.started = true;
					Send(m, "Start");
				}
			foreach (MonoBehaviour m in Live()) if (m.started && m.enabled && m.gameObject.activeInHierarchy) Send(m, "Update");
			foreach (Call c in invokes.ToList())
			{
				if (c.due > Time.time + 1e-4f || !c.owner.gameObject.activeInHierarchy || c.owner.destroyed) continue;
				if (c.repeat < 0) invokes.Remove(c);
				else c.due += c.repeat;
				Send(c.owner, c.method);
			}
			RunCoroutines();
			GUI.labels.Clear();
			foreach (MonoBehaviour m in Live()) if (m.started && m.enabled && m.gameObject.activeInHierarchy) Send(m, "OnGUI");
			endOfFrame = true;
			RunCoroutines();
			foreach (var d in destroys.ToList())
				if (d.due <= Time.time + 1e-4f)
				{
					destroys.Remove(d);
					Kill(d.target);
				}
			invokes.RemoveAll(c => c.owner.destroyed);
			coroutines.RemoveAll(c => c.owner.destroyed);
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		/// <summary>Host: runs frames for that many seconds of game time.</summary>
		public static void Run(float seconds)
		{
			for (int i = 0; i < Mathf.RoundToInt(seconds / Time.deltaTime); i++) Frame();
		}

		static void Kill(GameObject g)
		{
			if (g.destroyed) return;
			foreach (Transform c in g.transform) Kill(c.gameObject);
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
			g.transform.parent = null;
			objects.Remove(g);
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		/// <summary>Host: whether a press on the object reaches a script (OnMouseDown or OnMouseDrag).</summary>
		public static bool Tappable(GameObject g) =>
			g.components.Any(c => Find(c.GetType(), "OnMouseDown") != null || Find(c.GetType(), "OnMouseDrag") != null);
		static MethodInfo Find(Type t, string message)
		{
			if (!methods.TryGetValue((t, message), out MethodInfo mi))
			{
				for (Type s = t; s != null && mi == null; s = s.BaseType)
					mi = s.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= 1);
				methods[(t, message)] = mi;
			}
			return mi;
		}

		/// <summary>Calls a script's method by name, private ones too, as the engine's messages do.</summary>
		internal static void Send(Component c, string message, object argument = null)
		{
			MethodInfo mi = Find(c.GetType(), message);
			if (mi == null) return;
			try
			{
				// An exception from a script leaves Send and stops the whole Frame in this stub.
				// Unity logs it and goes on with the other scripts.
				object r = mi.Invoke(c, mi.GetParameters().Length == 1 ? new[] { argument } : null);
				if (r is IEnumerator e && c is MonoBehaviour m) StartCoroutine(m, e);
			}
			catch (TargetInvocationException ex)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (!c.routine.MoveNext())
			{
				coroutines.Remove(c);
				return;
			}
			c.waitingOn = c.routine.Current;
			if (c.waitingOn is WaitForSeconds w) c.waitingOn = Time.time + w.seconds;
			c.readyFrame = c.waitingOn is WaitForEndOfFrame && !endOfFrame ? frame : frame + 1;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy || c.readyFrame > frame) continue;
				if ((c.waitingOn is WaitForEndOfFrame) != endOfFrame) continue;
				if (c.waitingOn is float until && until > Time.time + 1e-4f) continue;
				// The frame blocks until the request ends here. Unity resumes the coroutine on a
				// later frame without stalling.
				if (c.waitingOn is WWW www) www.Wait();
				Step(c);
			}
		}

		internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(original, original.transform.position, position, map);
			root.name = original.name + "(Clone)";
			root.transform.rotation = rotation;
			// Only public fields are copied in this stub. Unity also copies private
			// [SerializeField] fields and skips public fields it cannot serialize. Arrays of plain
			// values stay shared with the original here, where Unity gives the clone its own copy.
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform))
					foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
						f.SetValue(pair.Value, Remap(f.GetValue(from), map));
			foreach (Object o in map.Values) if (o is Component c) Awake(c);
			return root;
		}

		static GameObject CloneTree(GameObject from, Vector3 origin, Vector3 position, Dictionary<Object, Object> map)
		{
			GameObject to = new GameObject(from.name) { tag = from.tag, activeSelf = from.activeSelf };
			map[from] = to;
			map[from.transform] = to.transform;
			to.transform.position = from.transform.position - origin + position;
			to.transform.localScale = from.transform.localScale;
			to.transform.rotation = from.transform.rotation;
			foreach (Component c in from.components)
				if (!(c is Transform)) map[c] = to.Attach((Component)Activator.CreateInstance(c.GetType()));
			foreach (Transform child in from.transform)
				CloneTree(child.gameObject, origin, position, map).transform.parent = to.transform;
			return to;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o && map.TryGetValue(o, out Object clone)) return clone;
			if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}

		/// <summary>Host: the components of this type on the active objects of the scene.</summary>
		public static IEnumerable<T> SceneObjects<T>() where T : Component =>
			objects.Where(g => g.inScene && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());
	}
}
