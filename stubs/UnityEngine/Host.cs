// Stand-in for the Unity engine's player loop: scenes, frames on simulated time, lifecycle messages,
// coroutines, Invoke and object cloning. The host program (example/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameStep = 0.02f;
		public static TextWriter Out = Console.Out;
		public static int ErrorCount;

		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Invocation> invokes = new List<Invocation>();
		static List<Object> doomed = new List<Object>();
		internal static List<WWW> requests = new List<WWW>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static bool building;
		static int pendingLevel = -1;
		static AsyncOperation pendingOperation;

		public static void Print(string line) { Out.WriteLine(line); }

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) DestroyNow(go);
			scenes.Clear();
			objects = new List<GameObject>();
			coroutines = new List<Coroutine>();
			invokes = new List<Invocation>();
			doomed = new List<Object>();
			requests = new List<WWW>();
			pendingLevel = -1;
			pendingOperation = null;
			ErrorCount = 0;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
			Application.loadedLevel = 0;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		public static void Boot() { Load(0, null); }

		public static void Run(float seconds)
		{
			for (int i = 0, n = (int)Math.Round(seconds / FrameStep); i < n; i++) Frame();
		}

		public static void Frame()
		{
			foreach (WWW request in requests.ToArray()) request.Wait();
			requests.RemoveAll(r => r.isDone);
			Time.Advance(FrameStep);
			Input.NextFrame();

			foreach (Behaviour b in Behaviours())
			{
				if (!b.isOn || b.started) continue;
				b.started = true;
				foreach (MethodInfo m in Methods(b.GetType(), "Start"))
					if (m.GetParameters().Length == 0)
					{
						object result = Call(b, m, null);
						if (result is IEnumerator routine) StartCoroutine((MonoBehaviour)b, routine, null);
						break;
					}
			}
			// Each frame sends only Update here: Frame calls no LateUpdate or FixedUpdate, though
			// Unity calls both.
			foreach (Behaviour b in Behaviours())
				if (b.isOn && b.started) CallMessage(b, "Update");

			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.frame < Time.frameCount && co.Ready()) co.Step();
			coroutines.RemoveAll(c => c.done);

			foreach (Invocation due in invokes.Where(i => i.time <= Time.time).ToList())
			{
				invokes.Remove(due);
				MethodInfo m = FindMethod(due.owner.GetType(), due.name, null);
				if (due.owner && m != null) Call(due.owner, m, null);
			}

			foreach (Object o in doomed.ToArray()) DestroyNow(o);
			doomed.Clear();
			if (pendingLevel >= 0) Load(pendingLevel, pendingOperation);
		}

		internal static void RequestLoad(int level, AsyncOperation operation)
		{
			pendingLevel = level;
			pendingOperation = operation;
		}

		static void Load(int level, AsyncOperation operation)
		{
			pendingLevel = -1;
			pendingOperation = null;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keep) DestroyNow(go);
			building = true;
			try { scenes[level](); }
			finally { building = false; }
			Application.loadedLevel = level;
			Print("scene " + level + " loaded");
			foreach (GameObject go in objects.ToArray()) foreach (Component c in go.components.ToArray()) Sync(c);
			if (operation != null) operation.isDone = true;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		static IEnumerable<Behaviour> Behaviours()
		{
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is Behaviour b && !b.destroyed) yield return b;
		}

		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.prefabRoot = true;
			return go;
		}

		public static string PathOf(GameObject go)
		{
			Transform p = go.transform.parent;
			return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
		}

		public static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject root in objects.ToArray())
				if (root.transform.parent == null && !root.prefabRoot && !root.destroyed)
					foreach (GameObject go in Tree(root)) yield return go;
		}

		public static GameObject Find(string nameOrPath)
		{
			return SceneObjects().FirstOrDefault(go => PathOf(go) == nameOrPath)
				?? SceneObjects().FirstOrDefault(go => go.name == nameOrPath);
		}

		public static void Broadcast(string message, object arg)
		{
			foreach (GameObject go in SceneObjects().ToList())
				if (go.activeInHierarchy) Deliver(go, message, arg);
		}

		internal static IEnumerable<GameObject> Tree(GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform.children.ToArray())
				foreach (GameObject go in Tree(child.gameObject)) yield return go;
		}

		// Brings one behaviour's Awake / OnEnable / OnDisable in line with its object's state.
		internal static void Sync(Component c)
		{
			if (building || !(c is Behaviour b)) return;
			bool live = c.gameObject.activeInHierarchy && !b.destroyed;
			if (live && !b.awoken)
			{
				b.awoken = true;
				CallMessage(b, "Awake");
			}
			bool on = live && b.enabled && b.awoken;
			if (on && !b.isOn)
			{
				b.isOn = true;
				CallMessage(b, "OnEnable");
			}
			else if (!on && b.isOn)
			{
				b.isOn = false;
				CallMessage(b, "OnDisable");
			}
			if (!live) StopCoroutines(b, null);
		}

		internal static void SyncTree(GameObject root)
		{
			if (building) return;
			foreach (GameObject go in Tree(root).ToList())
				foreach (Component c in go.components.ToArray()) Sync(c);
		}

		internal static Object FindOfType(Type type)
		{
			foreach (GameObject go in objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		internal static void Destroy(Object obj)
		{
			if (obj && !doomed.Contains(obj)) doomed.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is Component c)
			{
				if (c is Behaviour b && b.isOn)
				{
					b.isOn = false;
					CallMessage(b, "OnDisable");
				}
				if (c is Behaviour d && d.awoken) CallMessage(d, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				if (c is MonoBehaviour mb) StopCoroutines(mb, null);
				return;
			}
			GameObject go = (GameObject)obj;
			List<GameObject> tree = Tree(go).ToList();
			foreach (GameObject g in tree)
				foreach (Component comp in g.components.ToArray())
					if (!(comp is Transform)) DestroyNow(comp);
			foreach (GameObject g in tree)
			{
				g.destroyed = g.transform.destroyed = true;
				objects.Remove(g);
			}
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
		}

		// Instantiate: copies a GameObject tree with its components; references that lead inside the
		// original tree are pointed at the copy, then Awake/OnEnable run on the copy.
		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			bool wasBuilding = building;
			building = true;
			GameObject copy;
			try
			{
				copy = CopyTree(source, null, map);
				copy.name = source.name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in map.ToList())
					if (pair.Key is Component from && !(from is Transform))
						CopyFields(from, pair.Value, from.GetType(), map);
			}
			finally { building = wasBuilding; }
			SyncTree(copy);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.activeSelfValue = source.activeSelfValue;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.parent = parent;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component clone = copy.AddComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)clone).enabled = b.enabled;
				map[c] = clone;
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
					// Unlike Unity, whose serializer skips readonly fields, this also copies a
					// public or [SerializeField] readonly field.
					if (!serialized || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (value.GetType().IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = Activator.CreateInstance(value.GetType(), true) ?? value;
				CopyFields(value, copy, value.GetType(), map);
				return copy;
			}
			// Any other reference, such as an instance of a class without [Serializable], is
			// shared by the original and the copy. Unity does not serialize such a field, so its
			// clone keeps whatever its own construction set.
			return value;
		}

		internal static IEnumerable<MethodInfo> Methods(Type type, string name)
		{
			(Type, string) key = (type, name);
			if (!methodCache.TryGetValue(key, out MethodInfo[] found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod));
				methodCache[key] = found = list.ToArray();
			}
			return found;
		}

		// The method a message or a named coroutine reaches: one that takes the value, else one without
		// parameters (the value is dropped, as in the engine).
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			MethodInfo[] all = Methods(type, name).ToArray();
			return all.FirstOrDefault(m => m.GetParameters().Length == 1 && value != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
				?? all.FirstOrDefault(m => m.GetParameters().Length == 0)
				?? all.FirstOrDefault();
		}

		internal static bool Deliver(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = FindMethod(c.GetType(), name, value);
				if (m == null) continue;
				received = true;
				object[] args = null;
				if (m.GetParameters().Length == 1)
				{
					Type p = m.GetParameters()[0].ParameterType;
					args = new object[] { p.IsInstanceOfType(value) ? value : (value is IConvertible && p.IsPrimitive ? Convert.ChangeType(value, p) : (p.IsValueType ? Activator.CreateInstance(p) : null)) };
				}
				Call(c, m, args);
			}
			return received;
		}

		static void CallMessage(Behaviour b, string name)
		{
			MethodInfo m = Methods(b.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m != null) Call(b, m, null);
		}

		static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			return null;
		}

		// A script's exception is printed and the frame goes on, as in the engine.
		internal static void Report(Exception e)
		{
			ErrorCount++;
			string where = (e.StackTrace ?? string.Empty).Split('\n').FirstOrDefault()?.Trim();
			Print("error: " + e.GetType().Name + ": " + e.Message + " " + where);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, name);
			coroutines.Add(co);
			co.Step();
			return co;
		}

		internal static void StopCoroutines(Behaviour owner, string name)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == owner && (name == null || co.name == name)) co.done = true;
		}

		internal static void Invoke(MonoBehaviour owner, string name, float delay)
		{
			invokes.Add(new Invocation { owner = owner, name = name, time = Time.time + delay });
		}

		class Invocation
		{
			public MonoBehaviour owner;
			public string name;
			public float time;
		}
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly string name;
		readonly IEnumerator routine;
		object waitFor;
		float resumeAt;
		internal int frame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			this.owner = owner;
			this.routine = routine;
			this.name = name;
		}

		internal bool Ready()
		{
			if (!owner) { done = true; return false; }
			if (waitFor is WaitForSeconds) return Time.time >= resumeAt - 1e-4f;
			if (waitFor is WWW www) return www.isDone;
			if (waitFor is AsyncOperation op) return op.isDone;
			if (waitFor is Coroutine inner) return inner.done;
			// Anything else that is yielded, null and WaitForEndOfFrame alike, resumes at the next
			// frame's coroutine pass. Unity resumes a WaitForEndOfFrame at the end of the same
			// frame, after rendering.
			return true;
		}

		internal void Step()
		{
			frame = Time.frameCount;
			try
			{
				if (done || !routine.MoveNext()) { done = true; return; }
				waitFor = routine.Current;
				if (waitFor is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
			}
			catch (Exception e)
			{
				done = true;
				Host.Report(e);
			}
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
