// Part of the Unity engine stand-in (stubs/UnityEngine): the frame loop. It sends Unity's messages
// (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnGUI,
// OnApplicationPause) by reflection, runs coroutines, Invoke, delayed Destroy and the animators,
// and loads the scenes the host registered. The host (run/, tests/) registers a builder per scene
// and calls Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
		static readonly List<Component> pending = new List<Component>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		static int deferDepth;
		static string pendingScene;
		static AsyncOperation pendingOp;
		static bool fixedStepDone;
		static readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();

		internal static string activeScene = "";
		internal static float time, unscaledTime, deltaTime, unscaledDeltaTime, fixedTime, timeScale = 1f, fixedDeltaTime = 0.02f;
		internal static int frameCount;

		/// <summary>Errors the game's scripts threw; Unity logs them and goes on, and so does this.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		/// <summary>Set when the game calls Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		public static void RegisterScene(string name, Action builder) => builders[name] = builder;

		/// <summary>Runs an action on the main thread at the start of the next frame, as a device callback arrives.</summary>
		public static void Post(Action action) => posted.Enqueue(action);
		public static string ActiveScene => activeScene;

		/// <summary>
		/// The app quits (OnApplicationQuit, then every object is destroyed) and all state is
		/// forgotten, the static fields of the game's classes too, as a new start of the process.
		/// </summary>
		public static void Reset()
		{
			foreach (MonoBehaviour b in Behaviours()) Call(b, "OnApplicationQuit");
			foreach (GameObject go in objects.ToArray()) if (go.transform.parentT == null) Kill(go);
			foreach (AssemblyName name in Assembly.GetCallingAssembly().GetReferencedAssemblies()) Assembly.Load(name);
			RestoreStatics();
			while (posted.TryDequeue(out _)) { }
			objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); pending.Clear(); Errors.Clear();
			deferDepth = 0; pendingScene = null; pendingOp = null; activeScene = "";
			time = unscaledTime = deltaTime = unscaledDeltaTime = fixedTime = 0; timeScale = 1; fixedDeltaTime = 0.02f; frameCount = 0;
			QuitRequested = false;
			Input.Reset();
			PlayerPrefs.Reload();
		}

		static List<(FieldInfo field, object value)> statics;

		/// <summary>
		/// Puts every static field of the classes with scripts (the game's, and the stand-ins') back
		/// to its first value; collections made at start are emptied.
		/// </summary>
		static void RestoreStatics()
		{
			if (statics == null)
			{
				statics = new List<(FieldInfo, object)>();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException) { continue; }
					if (!types.Any(t => t.IsSubclassOf(typeof(MonoBehaviour)))) continue;
					foreach (Type t in types)
					{
						if (t.ContainsGenericParameters || t == typeof(EngineHost)) continue;
						System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
						foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (!f.IsLiteral) statics.Add((f, f.GetValue(null)));
					}
				}
			}
			foreach (var (f, value) in statics)
			{
				if (!f.IsInitOnly) f.SetValue(null, value);
				else if (value is IEnumerable && !(value is Array) && !(value is string)) value.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
			}
		}

		/// <summary>Runs one frame that lasts dt seconds of real time.</summary>
		public static void Step(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt; unscaledTime += dt;
			deltaTime = dt * timeScale; time += deltaTime;
			while (fixedTime + fixedDeltaTime <= time)
			{
				fixedTime += fixedDeltaTime;
				// Only deltaTime is swapped for the fixed step, so Time.time still reads the whole
				// frame's time inside FixedUpdate here, unlike Unity, where Time.time inside
				// FixedUpdate returns fixedTime.
				float saved = deltaTime; deltaTime = fixedDeltaTime;
				foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "FixedUpdate");
				Physics.Simulate(fixedDeltaTime);
				fixedStepDone = true;
				RunCoroutines(c => c.wait is WaitForFixedUpdate);
				fixedStepDone = false;
				deltaTime = saved;
			}
			Input.BeginFrame();
			while (posted.TryDequeue(out Action a)) { try { a(); } catch (Exception e) { Report(e); } }
			RunStarts();
			foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "Update");
			RunInvokes();
			RunCoroutines(c => !(c.wait is WaitForFixedUpdate || c.wait is WaitForEndOfFrame));
			foreach (Animator a in Object.FindObjectsOfType<Animator>())
				if (a.enabled && !a.destroyed) a.Tick(a.updateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDeltaTime : deltaTime);
			foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "LateUpdate");
			foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "OnGUI");
			RunCoroutines(c => c.wait is WaitForEndOfFrame);
			foreach (var d in destroys.ToArray())
				if (d.due <= time) { destroys.Remove(d); DestroyNow(d.obj); }
			if (pendingScene != null) LoadNow();
		}

		/// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the device would.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in Behaviours()) CallByName(b, "OnApplicationPause", paused, true);
		}

		#region scenes
		internal static void RequestScene(string name, AsyncOperation op)
		{
			// An unknown scene throws ArgumentException in this stub, unlike Unity, where
			// SceneManager.LoadScene logs this error and returns without loading anything.
			if (!builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			pendingScene = name; pendingOp = op;
		}

		static void LoadNow()
		{
			string name = pendingScene; AsyncOperation op = pendingOp;
			pendingScene = null; pendingOp = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentT == null && !go.persistent) DestroyNow(go);
			activeScene = name;
			Defer(() => builders[name]());
			if (op != null) op.Finish();
		}
		#endregion

		#region objects
		internal static void Register(GameObject go) => objects.Add(go);
		/// <summary>The first live object of a type, inactive ones too.</summary>
		public static Object FindAny(Type type) => FindObjects(type, true).FirstOrDefault();
		internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed).ToArray();
		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (GameObject go in AllObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
			}
		}
		static IEnumerable<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components) if (c is MonoBehaviour b && b.enabledFlag && b.awoken) list.Add(b);
			return list.Where(b => !b.destroyed && b.enabledFlag && b.go.activeInHierarchy);
		}

		/// <summary>Components added inside wait for their blanks and Awake until all of them exist.</summary>
		internal static void Defer(Action build)
		{
			deferDepth++;
			try { build(); }
			finally { deferDepth--; }
			if (deferDepth > 0) return;
			deferDepth++;
			try { for (int i = 0; i < pending.Count; i++) SceneContent.Fill(pending[i]); }
			finally { deferDepth--; }
			var ready = pending.ToArray();
			pending.Clear();
			foreach (Component c in ready) if (!c.destroyed && c.go.activeInHierarchy) Wake(c);
		}

		internal static void ComponentAdded(Component c)
		{
			if (deferDepth > 0) { pending.Add(c); return; }
			Defer(() => pending.Add(c));
		}

		static void Wake(Component c)
		{
			if (!(c is MonoBehaviour b) || b.destroyed) return;
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b.enabledFlag && !b.destroyed && b.go.activeInHierarchy) Call(b, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			var list = new List<Component>();
			Collect(go.transform, list);
			foreach (Component c in list)
			{
				if (pending.Contains(c) || !(c is MonoBehaviour b) || b.destroyed) continue;
				if (active) Wake(b);
				else if (b.awoken && b.enabledFlag) { Call(b, "OnDisable"); StopCoroutines(b, x => true); }
				else StopCoroutines(b, x => true);
			}
		}
		static void Collect(Transform t, List<Component> list)
		{
			list.AddRange(t.gameObject.components);
			foreach (Transform c in t.children.ToArray()) if (c.gameObject.activeFlag) Collect(c, list);
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			if (!(b is MonoBehaviour m) || !m.awoken || !b.go.activeInHierarchy) return;
			Call(m, value ? "OnEnable" : "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj, float t) => destroys.Add((obj, t <= 0 ? float.NegativeInfinity : time + t));

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go) Kill(go);
			else if (obj is Component c)
			{
				// Destroying a Transform is silently ignored in this stub, unlike Unity, which
				// logs an error saying the Transform component can't be destroyed.
				if (c is Transform) return;
				KillComponent(c, c.go.activeInHierarchy);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}
		static void Kill(GameObject go)
		{
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray()) KillComponent(c, active);
			foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
			go.transform.parentT?.children.Remove(go.transform);
			go.destroyed = true;
			objects.Remove(go);
		}
		static void KillComponent(Component c, bool active)
		{
			if (c is MonoBehaviour b && b.awoken)
			{
				if (active && b.enabledFlag) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			c.destroyed = true;
			pending.Remove(c);
		}
		#endregion

		#region messages
		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var toStart = Behaviours().Where(b => !b.started).ToList();
				if (toStart.Count == 0) return;
				foreach (MonoBehaviour b in toStart)
				{
					if (b.started || b.destroyed) continue;
					b.started = true;
					object r = Call(b, "Start");
					if (r is IEnumerator e) StartCoroutine(b, e, null);
				}
			}
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (methodCache.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
				if (m == null && argCount == 0)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().All(p => p.IsOptional));
				if (m != null) break;
			}
			methodCache[key] = m;
			return m;
		}

		static object Call(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 0);
			if (m == null) return null;
			return Invoke(m, c, m.GetParameters().Length == 0 ? null : m.GetParameters().Select(p => p.DefaultValue).ToArray());
		}

		/// <summary>Calls a method by name with one argument (or none), private ones too.</summary>
		internal static bool CallByName(object target, string name, object arg, bool withArg)
		{
			MethodInfo m = withArg ? FindMethod(target.GetType(), name, 1) : null;
			if (m != null)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				if (arg != null && !pt.IsInstanceOfType(arg))
				{
					try { arg = Convert.ChangeType(arg, pt, System.Globalization.CultureInfo.InvariantCulture); }
					catch (Exception) { m = null; }
				}
				if (m != null) { Invoke(m, target, new[] { arg }); return true; }
			}
			m = FindMethod(target.GetType(), name, 0);
			if (m == null) return false;
			Invoke(m, target, m.GetParameters().Length == 0 ? null : m.GetParameters().Select(p => p.DefaultValue).ToArray());
			return true;
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
		}

		public static void Report(Exception e)
		{
			Errors.Add(e);
			Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
			Reporter.Keep("Exception: " + e.GetType().Name + ": " + e.Message);
		}
		#endregion

		#region coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && which(c)) { c.done = true; coroutines.Remove(c); }
		}

		static void RunCoroutines(Func<Coroutine, bool> phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) { coroutines.Remove(c); continue; }
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
				if (phase(c) && Ready(c)) Advance(c);
			}
		}

		static bool Ready(Coroutine c)
		{
			switch (c.wait)
			{
				case null: return c.readyFrame <= frameCount;
				case WaitForSeconds w: return time >= c.resumeAt;
				case WaitForFixedUpdate _: return fixedStepDone;
				case WaitForEndOfFrame _: return true;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case AsyncOperation op: return op.isDone;
				case Coroutine other: return other.done;
				default: return c.readyFrame <= frameCount;
			}
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); more = false; c.stack.Clear(); }
				if (!more)
				{
					if (c.stack.Count > 0) c.stack.Pop();
					if (c.stack.Count == 0) { c.done = true; coroutines.Remove(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.wait = y;
				c.readyFrame = frameCount + 1;
				if (y is WaitForSeconds w) c.resumeAt = time + w.seconds;
				return;
			}
		}
		#endregion

		#region invoke
		sealed class InvokeCall { public MonoBehaviour owner; public string name; public float due, rate; }

		internal static void AddInvoke(MonoBehaviour owner, string name, float t, float rate) =>
			invokes.Add(new InvokeCall { owner = owner, name = name, due = time + t, rate = rate });
		internal static void CancelInvoke(MonoBehaviour owner, string name) =>
			invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
		internal static bool IsInvoking(MonoBehaviour owner, string name) =>
			invokes.Any(i => i.owner == (object)owner && (name == null || i.name == name));

		static void RunInvokes()
		{
			foreach (InvokeCall i in invokes.ToArray())
			{
				if (!invokes.Contains(i)) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.due > time) continue;
				if (i.rate >= 0) i.due += Math.Max(i.rate, 0.0001f); else invokes.Remove(i);
				if (!CallByName(i.owner, i.name, null, false))
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
			}
		}
		#endregion
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int readyFrame;
		internal float resumeAt;
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}
	/// <summary>
	/// This AsyncOperation has only isDone, which becomes true when the scene is built at the end
	/// of the frame. Unity's also has progress, allowSceneActivation, priority and the completed
	/// event.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone => done;
		internal void Finish() => done = true;
	}

	public static class Time
	{
		public static float time => EngineHost.time;
		public static float deltaTime => EngineHost.deltaTime;
		public static float unscaledTime => EngineHost.unscaledTime;
		public static float unscaledDeltaTime => EngineHost.unscaledDeltaTime;
		/// <summary>
		/// realtimeSinceStartup is the sum of the dt values passed to Step. It stands still within
		/// a frame, and WaitForSecondsRealtime follows stepped time. This is unlike Unity, where it
		/// reads the wall clock.
		/// </summary>
		public static float realtimeSinceStartup => EngineHost.unscaledTime;
		public static float fixedTime => EngineHost.fixedTime;
		public static int frameCount => EngineHost.frameCount;
		public static float timeScale { get => EngineHost.timeScale; set => EngineHost.timeScale = value; }
		public static float fixedDeltaTime { get => EngineHost.fixedDeltaTime; set => EngineHost.fixedDeltaTime = value; }
	}
}
