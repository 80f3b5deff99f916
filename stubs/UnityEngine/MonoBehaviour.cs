// Stand-in for the Unity engine (UnityEngine.dll): MonoBehaviour with Invoke and coroutines, the yield
// instructions, and Engine, the player loop that the host drives (Engine is not part of Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mOn, mStarted;

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, Mathf.Max(repeatRate, 0.001f)); }
		public void CancelInvoke() { Engine.sInvokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Engine.sInvokes.RemoveAll(i => i.owner == this && i.method == methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName, null));
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait;
		internal int waitFrame;
		internal float waitUntil;
		internal bool waitedInEndOfFrame;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress here is only ever 0 or 1 and jumps to 1 when the pending level has been built,
		/// unlike Unity, which reports fractional progress while a load is under way.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	/// <summary>The player loop of the stand-in, driven by the host and the tests (not part of Unity).</summary>
	public static class Engine
	{
		internal sealed class InvokeCall { internal MonoBehaviour owner; internal string method; internal float due, repeat; }

		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> sPendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static readonly List<InvokeCall> sInvokes = new List<InvokeCall>();
		static readonly List<KeyValuePair<Object, float>> sPendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Action> sNextFrame = new List<Action>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static GameObject sConstructing;
		static bool sInEndOfFrame;
		static string sPendingLevel;
		static AsyncOperation sPendingLevelOperation;

		/// <summary>How many exceptions thrown by the game's callbacks were printed.</summary>
		public static int ExceptionCount { get; private set; }

		/// <summary>Runs one frame: Start for new behaviours, Update, Invokes and coroutines that are
		/// due, LateUpdate, end-of-frame coroutines, pending Destroy calls and a pending level load.</summary>
		public static void Frame()
		{
			Time.Advance();
			foreach (Action a in sNextFrame.ToArray()) { sNextFrame.Remove(a); Protect(a); }
			for (int pass = 0; pass < 10 && sPendingStart.Count > 0; pass++)
			{
				MonoBehaviour[] starting = sPendingStart.ToArray();
				sPendingStart.Clear();
				foreach (MonoBehaviour mb in starting)
				{
					if (mb.mDestroyed || !mb.mOn || mb.mStarted) continue;
					mb.mStarted = true;
					if (Call(mb, "Start", null) is IEnumerator routine) StartCoroutine(mb, routine);
				}
			}
			CallAll("Update");
			RunInvokes();
			RunCoroutines(false);
			CallAll("LateUpdate");
			sInEndOfFrame = true;
			RunCoroutines(true);
			sInEndOfFrame = false;
			foreach (var pending in sPendingDestroy.ToArray())
			{
				if (pending.Value > Time.time) continue;
				sPendingDestroy.Remove(pending);
				if (!pending.Key.mDestroyed) DestroyNow(pending.Key);
			}
			if (sPendingLevel != null) LoadPendingLevel();
		}

		/// <summary>Runs frames for the given game time; paced, each frame waits for its moment on the
		/// clock, so that what the game times by the clock runs along.</summary>
		public static void Run(float seconds, bool paced = false)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / Time.kFrameTime - 1e-3));
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			for (int i = 0; i < frames; i++)
			{
				int ahead = (int)(i * Time.kFrameTime * 1000f - clock.ElapsedMilliseconds);
				if (paced && ahead > 0) System.Threading.Thread.Sleep(ahead);
				Frame();
			}
		}

		/// <summary>The device, as the host works it: a key down for one frame, a turn, a shake for one frame.</summary>
		public static void PressKey(KeyCode key)
		{
			Input.sKeyDown = key;
			Frame();
			Input.sKeyDown = null;
		}
		public static void Turn(DeviceOrientation orientation) { Input.sOrientation = orientation; }
		public static void Shake()
		{
			Input.sAcceleration = new Vector3(0f, -1f, 3f);
			Frame();
			Input.sAcceleration = new Vector3(0f, -1f, 0f);
		}

		/// <summary>The app goes to the background (true) or comes back: focus and pause, in a phone's order.</summary>
		public static void Pause(bool paused)
		{
			if (paused) SendToAll("OnApplicationFocus", new object[] { false });
			SendToAll("OnApplicationPause", new object[] { paused });
			if (!paused) SendToAll("OnApplicationFocus", new object[] { true });
		}
		public static void Quit()
		{
			SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		/// <summary>Destroys every object, DontDestroyOnLoad ones included, and forgets all pending work.</summary>
		public static void Reset()
		{
			Unload(sObjects.Where(go => go.transform.mParent == null).ToArray());
			sObjects.Clear();
			sBehaviours.Clear();
			sPendingStart.Clear();
			sCoroutines.Clear();
			sInvokes.Clear();
			sPendingDestroy.Clear();
			sNextFrame.Clear();
			sPendingLevel = null;
			sPendingLevelOperation = null;
			Application.loadedLevelName = "";
			Resources.ClearCache();
			PlayerPrefs.Unload();
			ExceptionCount = 0;
		}

		// --- objects ---

		internal static void Register(GameObject go) { sObjects.Add(go); }
		internal static IEnumerable<GameObject> SceneObjects() { return sObjects.Where(go => !go.mDestroyed && go.inScene).ToArray(); }
		internal static GameObject TakeConstructingObject() { GameObject go = sConstructing; sConstructing = null; return go; }

		internal static Component CreateComponent(Type type, GameObject go, bool activate)
		{
			GameObject previous = sConstructing;
			Component c;
			sConstructing = go;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
			finally { sConstructing = previous; }
			c.mGameObject = go;
			go.mComponents.Add(c);
			if (c is MonoBehaviour mb)
			{
				sBehaviours.Add(mb);
				if (activate) RefreshBehaviour(mb);
			}
			return c;
		}

		/// <summary>Set by the host: answers GetComponent on an object that lacks the type (a blank
		/// placeholder that a scene would have given it), or null.</summary>
		public static Func<GameObject, Type, Component> ComponentFallback;

		/// <summary>Set by the host: answers GetChild past the last child of a blank placeholder, or
		/// throws as Unity does.</summary>
		public static Func<Transform, int, Transform> ChildFallback;

		/// <summary>Adds a component, lets the host wire its fields, then wakes it as a scene load would.</summary>
		public static Component AddComponent(GameObject go, Type type, Action<Component> wire)
		{
			Component c = CreateComponent(type, go, false);
			if (c != null) wire(c);
			if (c is MonoBehaviour mb) RefreshBehaviour(mb);
			return c;
		}

		internal static Type FindComponentType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t;
				try { t = a.GetTypes().FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x)); }
				catch (ReflectionTypeLoadException) { continue; }
				if (t != null) return t;
			}
			return null;
		}

		/// <summary>Announces a change of activeInHierarchy to the components of go and its children.</summary>
		internal static void RefreshActivation(GameObject go)
		{
			if (go == null || go.mDestroyed) return;
			bool active = go.activeInHierarchy;
			if (active != go.mActiveCached)
			{
				go.mActiveCached = active;
				if (!active) StopCoroutines(c => c.owner.gameObject == go);
				foreach (MonoBehaviour mb in go.mComponents.OfType<MonoBehaviour>().ToArray())
				{
					if (go.mActiveCached != active) break;
					RefreshBehaviour(mb);
				}
			}
			foreach (Transform child in go.transform.mChildren.ToArray()) RefreshActivation(child.gameObject);
		}

		/// <summary>Awake on first activation, then OnEnable or OnDisable as the behaviour's state asks.</summary>
		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			GameObject go = mb.gameObject;
			if (mb.mDestroyed || go == null || !go.mActiveCached && !mb.mOn) return;
			if (go.mActiveCached && !mb.mAwoken)
			{
				mb.mAwoken = true;
				Call(mb, "Awake", null);
				if (mb.mDestroyed) return;
			}
			bool on = go.mActiveCached && mb.enabled;
			if (on && !mb.mOn)
			{
				mb.mOn = true;
				if (!mb.mStarted) sPendingStart.Add(mb);
				Call(mb, "OnEnable", null);
			}
			else if (!on && mb.mOn)
			{
				mb.mOn = false;
				Call(mb, "OnDisable", null);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			sPendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.mDestroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.mChildren.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.mComponents.ToArray()) if (!(c is Transform)) DestroyNow(c);
				go.transform.mParent?.mChildren.Remove(go.transform);
				go.transform.mParent = null;
				go.transform.mDestroyed = true;
				go.mDestroyed = true;
				sObjects.Remove(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.mOn) { mb.mOn = false; Call(mb, "OnDisable", null); }
					if (mb.mAwoken) Call(mb, "OnDestroy", null);
					sBehaviours.Remove(mb);
					StopCoroutines(x => x.owner == mb);
					sInvokes.RemoveAll(i => i.owner == mb);
				}
				c.gameObject?.mComponents.Remove(c);
				c.mDestroyed = true;
			}
			else obj.mDestroyed = true;
		}

		// --- scenes ---

		internal static AsyncOperation RequestLevel(string name)
		{
			sPendingLevel = name;
			sPendingLevelOperation = new AsyncOperation();
			return sPendingLevelOperation;
		}

		/// <summary>A scene unloads as Unity unloads it: every behaviour is disabled before any is
		/// destroyed.</summary>
		static void Unload(GameObject[] roots)
		{
			foreach (GameObject go in roots) { go.mActiveSelf = false; RefreshActivation(go); }
			foreach (GameObject go in roots) if (!go.mDestroyed) DestroyNow(go);
		}

		static void LoadPendingLevel()
		{
			string name = sPendingLevel;
			AsyncOperation operation = sPendingLevelOperation;
			sPendingLevel = null;
			Unload(SceneObjects().Where(go => go.transform.mParent == null && !go.mKeepOnLoad).ToArray());
			Application.loadedLevelName = name;
			if (Application.SceneBuilder != null) Protect(() => Application.SceneBuilder(name));
			operation.isDone = true;
		}

		// --- callbacks ---

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (!sMethods.TryGetValue(type, out var methods)) sMethods[type] = methods = new Dictionary<string, MethodInfo>();
			if (methods.TryGetValue(name, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			return methods[name] = found;
		}

		/// <summary>Calls a method of the behaviour by name; an exception is printed, as Unity logs it.</summary>
		internal static object Call(MonoBehaviour mb, string name, object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return null;
			int count = m.GetParameters().Length;
			if (args == null || args.Length != count) args = count == 0 ? null : new object[] { args?.FirstOrDefault() };
			// A number goes to a parameter of another number type converted, as iTween sends floats.
			Type wanted = count == 1 ? m.GetParameters()[0].ParameterType : null;
			if (wanted != null && wanted.IsPrimitive && args[0] is IConvertible && args[0].GetType().IsPrimitive && args[0].GetType() != wanted)
				args[0] = Convert.ChangeType(args[0], wanted);
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (ArgumentException e) { LogException(e); }
			return null;
		}

		internal static bool CallByName(MonoBehaviour mb, string name, object value)
		{
			if (FindMethod(mb.GetType(), name) == null) return false;
			Call(mb, name, new[] { value });
			return true;
		}

		static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
				if (mb.mOn && mb.mStarted && !mb.mDestroyed && FindMethod(mb.GetType(), name) != null) Call(mb, name, null);
		}

		static void SendToAll(string name, object[] args)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
				if (mb.mAwoken && !mb.mDestroyed && mb.gameObject.activeInHierarchy) Call(mb, name, args);
		}

		/// <summary>Runs a callback as Unity runs one: an exception is printed and counted, not thrown.</summary>
		public static void Protect(Action action)
		{
			try { action(); }
			catch (Exception e) { LogException(e); }
		}

		/// <summary>
		/// Each exception is written to standard output as a single line with its first frame
		/// outside System and UnityEngine, and is counted. Unity instead sends it to its own log
		/// with the full stack trace.
		/// </summary>
		internal static void LogException(Exception e)
		{
			ExceptionCount++;
			string[] frames = (e.StackTrace ?? "").Split('\n').Select(f => f.Trim()).Where(f => f.Length > 0).ToArray();
			string where = frames.FirstOrDefault(f => !f.StartsWith("at System.") && !f.StartsWith("at UnityEngine.")) ?? frames.FirstOrDefault();
			Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message.Replace('\n', ' ') + (where != null ? " " + where : ""));
		}

		// --- Invoke ---

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			sInvokes.Add(new InvokeCall { owner = owner, method = method, due = Time.time + delay, repeat = repeat });
		}

		static void RunInvokes()
		{
			foreach (InvokeCall call in sInvokes.OrderBy(i => i.due).ToArray())
			{
				if (call.due > Time.time + 1e-4f || !sInvokes.Contains(call)) continue;
				if (call.repeat > 0f) { do call.due += call.repeat; while (call.due <= Time.time + 1e-4f); }
				else sInvokes.Remove(call);
				if (call.owner.mDestroyed) { sInvokes.Remove(call); continue; }
				if (FindMethod(call.owner.GetType(), call.method) == null)
				{
					Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.method + " couldn't be called.");
					sInvokes.Remove(call);
					continue;
				}
				Call(call.owner, call.method, null);
			}
		}

		// --- coroutines ---

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (Object.IsDead(owner) || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			sCoroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (Coroutine co in sCoroutines.Where(c => match(c)).ToArray()) { co.done = true; sCoroutines.Remove(co); }
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; break; }
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); co.done = true; break; }
				if (co.done) break;
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = y;
				co.waitFrame = Time.frameCount;
				co.waitedInEndOfFrame = sInEndOfFrame;
				co.waitUntil = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
				return;
			}
			sCoroutines.Remove(co);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.wait;
			if (w is WaitForEndOfFrame) return endOfFrame && (Time.frameCount > co.waitFrame || !co.waitedInEndOfFrame);
			if (endOfFrame) return false;
			if (w is Coroutine other) return other.done;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			if (Time.frameCount <= co.waitFrame) return false;
			return !(w is WaitForSeconds) || Time.time + 1e-4f >= co.waitUntil;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in sCoroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.mDestroyed) { co.done = true; sCoroutines.Remove(co); continue; }
				if (Ready(co, endOfFrame)) Step(co);
			}
		}
	}
}
