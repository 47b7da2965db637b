// Stand-in for the Unity engine's player loop and its small static services: the host's entry
// (Engine: build a scene with messages held, load it, run frames, reset everything), Unity
// messages called by name, coroutines, Time, Debug, PlayerPrefs, Screen, Input and the
// inspector attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static bool holding;
		static float fixedAccumulator;

		/// <summary>Exceptions thrown by scripts; logged and swallowed as Unity does.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>Frame time used by Run.</summary>
		public static float FrameTime = 1f / 60f;

		/// <summary>Unloads the scene (OnDisable and OnDestroy, as Unity does) and clears every static of the engine; messages are held until LoadScene.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentField == null) DestroyTree(go);
			objects.Clear();
			pendingDestroy.Clear();
			routines.Clear();
			Errors.Clear();
			holding = true;
			fixedAccumulator = 0;
			Time.ResetClock();
			Input.ResetInput();
			PlayerPrefs.ResetStore();
			AudioSource.ResetStandIn();
			DG.Tweening.DOTween.ResetStandIn();
			Physics2D.ResetStandIn();
			OnePF.OpenIAB.ResetStandIn();
			AdmobManager.ResetStandIn();
			RateMePlugin.RateMeModule.ResetStandIn();
			ObtavelPushService.ResetStandIn();
		}

		/// <summary>Lets the built scene load: Awake and OnEnable of every active object, in creation order.</summary>
		public static void LoadScene()
		{
			holding = false;
			foreach (GameObject go in objects.ToArray())
				Refresh(go, null, false);
		}

		internal static bool HoldMessages(bool hold)
		{
			bool was = holding;
			holding = hold;
			return was;
		}

		/// <summary>Keeps a built object out of the scene as a prefab: no messages, not found, cloned by Instantiate.</summary>
		public static void Prefab(GameObject go)
		{
			go.prefabRoot = true;
			if (go.transform.parent != null) go.transform.SetParent(null, false);
		}

		/// <summary>The components of this type on the scene's live objects.</summary>
		public static IEnumerable<T> FindAll<T>() where T : class
		{
			foreach (GameObject go in objects.Where(o => !o.destroyed && !o.isPrefab).ToArray())
				foreach (Component c in go.components)
					if (c is T t && !c.destroyed) yield return t;
		}

		internal static void Created(GameObject go) { objects.Add(go); }

		internal static void Added(GameObject go) { Refresh(go); }

		internal static void Refresh(GameObject go, Component only = null, bool recurse = true)
		{
			if (holding || go.destroyed || go.isPrefab) return;
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b && (only == null || only == c)) UpdateState(b);
			if (recurse && only == null)
				foreach (Transform child in go.transform.children.ToArray())
					Refresh(child.gameObject);
		}

		static void UpdateState(Behaviour b)
		{
			if (b.destroyed) return;
			if (b.gameObject.activeInHierarchy && !b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
			bool live = !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
			if (live && !b.enabledCalled)
			{
				b.enabledCalled = true;
				Send(b, "OnEnable");
			}
			else if (!live && b.enabledCalled)
			{
				b.enabledCalled = false;
				Send(b, "OnDisable");
			}
		}

		static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
			methods[(type, name)] = m;
			return m;
		}

		/// <summary>Calls a Unity message by name, private ones included; an exception is logged, not thrown.</summary>
		internal static void Send(Component c, string name, object arg = null)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return;
			object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
			try
			{
				object result = m.Invoke(c, args);
				if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException, c.GetType().Name + "." + name);
			}
		}

		internal static void Report(Exception e, string where)
		{
			Errors.Add(e);
			Console.Error.WriteLine("Exception in " + where + ": " + e);
		}

		static IEnumerable<Behaviour> Live()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed) continue;
				foreach (Component c in go.components.ToArray())
					if (c is Behaviour b && b.enabledCalled && !b.destroyed && b.enabled && go.activeInHierarchy) yield return b;
			}
		}

		static void CallOnLive(string name)
		{
			foreach (Behaviour b in Live())
			{
				if (!b.started)
				{
					b.started = true;
					Send(b, "Start");
					if (!b.enabledCalled || b.destroyed) continue;
				}
				Send(b, name);
			}
		}

		/// <summary>One frame: Update, tweens, coroutines, the fixed steps that fit (FixedUpdate, fixed tweens, physics), then destroys.</summary>
		public static void Frame(float dt)
		{
			Time.BeginFrame(dt);
			// Only Update is sent each frame. Unity also sends LateUpdate after Update and the
			// resumed coroutines, and this loop never calls it.
			CallOnLive("Update");
			DG.Tweening.DOTween.UpdateStandIn(Time.deltaTime, dt, false);
			TickRoutines();
			fixedAccumulator += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			// Fixed steps run here after Update and coroutines, while Unity runs FixedUpdate and
			// physics before Update in the same frame. There is also no cap on how many steps one
			// long frame can take, unlike Unity's Time.maximumDeltaTime.
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallOnLive("FixedUpdate");
				DG.Tweening.DOTween.UpdateStandIn(Time.fixedDeltaTime, Time.fixedDeltaTime, true);
				Physics2D.Simulate(Time.fixedDeltaTime);
			}
			Time.deltaTime = frameDelta;
			DestroyPending();
			Input.EndFrame();
		}

		/// <summary>Runs frames of FrameTime for the given seconds of unscaled time.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames; i++) Frame(FrameTime);
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		static void DestroyPending()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object obj in batch)
				{
					if (obj.destroyed) continue;
					if (obj is GameObject go) DestroyTree(go);
					else if (obj is Component c) DestroyComponent(c);
				}
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			if (go.transform.parentField != null) go.transform.parentField.children.Remove(go.transform);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c is Behaviour b && b.enabledCalled)
			{
				b.enabledCalled = false;
				Send(b, "OnDisable");
			}
			if (c is Behaviour d && d.awoken) Send(d, "OnDestroy");
			c.destroyed = true;
			if (!(c is Transform)) c.gameObject.components.Remove(c);
		}

		class Routine
		{
			public MonoBehaviour owner;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public float waitLeft;
			public int lastFrame;
			public Coroutine handle = new Coroutine();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var r = new Routine { owner = owner };
			r.stack.Push(routine);
			Step(r);
			if (!r.handle.done) routines.Add(r);
			return r.handle;
		}

		static void Step(Routine r)
		{
			r.lastFrame = Time.frameCount;
			while (true)
			{
				IEnumerator top = r.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Report(e, r.owner.GetType().Name + " coroutine");
					r.handle.done = true;
					return;
				}
				if (!moved)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) { r.handle.done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
				r.wait = y;
				if (y is WaitForSeconds w) r.waitLeft = w.seconds;
				return;
			}
		}

		static bool Ready(Routine r)
		{
			switch (r.wait)
			{
				case WaitForSeconds _:
					r.waitLeft -= Time.deltaTime;
					return r.waitLeft <= 0;
				case CustomYieldInstruction c:
					return !c.keepWaiting;
				case Coroutine other:
					return other.done;
				default:
					return true;
			}
		}

		static void TickRoutines()
		{
			foreach (Routine r in routines.ToArray())
			{
				if (r.owner == null || !r.owner.gameObject.activeInHierarchy)
				{
					routines.Remove(r);
					continue;
				}
				if (r.lastFrame == Time.frameCount || !Ready(r)) continue;
				Step(r);
				if (r.handle.done) routines.Remove(r);
			}
		}
	}

	public class YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal bool done;
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		internal static void ResetClock()
		{
			deltaTime = unscaledDeltaTime = time = 0;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	public static class Debug
	{
		/// <summary>Set false to keep the scripts' logs off standard output.</summary>
		public static bool Enabled = true;

		public static void Log(object message)
		{
			if (Enabled) Console.WriteLine("[log] " + message);
		}
	}

	/// <summary>Kept in memory and in a file whose path the host or a test sets; Save writes the file.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string path;

		/// <summary>Setting the path loads what the file holds.</summary>
		public static string FilePath
		{
			get { return path; }
			set
			{
				path = value;
				values.Clear();
				if (path == null || !File.Exists(path)) return;
				foreach (string line in File.ReadAllLines(path))
				{
					string[] p = line.Split('\t');
					if (p.Length < 3) continue;
					string text = Uri.UnescapeDataString(p[2]);
					values[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? int.Parse(text, CultureInfo.InvariantCulture)
						: p[1] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
				}
			}
		}

		internal static void ResetStore()
		{
			values.Clear();
			path = null;
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }

		public static void Save()
		{
			if (path == null) return;
			File.WriteAllLines(path, values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t"
				+ (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
				+ Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed at 1280 by 720 unless the host assigns them. In Unity they are read-only
		/// properties giving the actual screen or window size.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	/// <summary>Mouse button 0 only; the host sets it with SetMouse.</summary>
	public static class Input
	{
		static bool held, wasHeld;

		public static Vector3 mousePosition { get; private set; }

		public static void SetMouse(bool pressed, Vector3 position)
		{
			held = pressed;
			mousePosition = position;
		}

		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }

		internal static void EndFrame() { wasHeld = held; }

		internal static void ResetInput()
		{
			held = wasHeld = false;
			mousePosition = Vector3.zero;
		}
	}

	/// <summary>
	/// The constructor arguments of these inspector attributes are dropped. Unity's versions keep
	/// them in fields (header, min, max) for the editor to read.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	/// <summary>
	/// The type argument is dropped, so nothing can learn which component is required. Unity keeps
	/// it and adds the required component when the script is added.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}
}
