// Stand-in for Unity's player loop and runtime: lifecycle messages, frames, coroutines, Instantiate,
// Destroy, Time, Input, Application, Debug, Screen, Camera. Own code written from this project's callers, not Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Engine
{
	internal static readonly List<GameObject> s_Objects = new();
	internal static readonly List<Component> s_Components = new();
	internal static readonly List<MonoBehaviour> s_Monos = new();
	internal static readonly List<Collider2D> s_Colliders = new();
	static readonly List<Component> s_StartQueue = new();
	static readonly List<Object> s_PendingDestroy = new();
	static readonly List<Coroutine> s_Coroutines = new();
	static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new();
	static int s_Seq, s_Stamp, s_Building;
	static double s_FixedAccum;
	internal static bool s_InFrame;

	// Host side: one frame of deltaTime unscaled seconds.
	public static void Frame(float deltaTime)
	{
		if (s_InFrame) throw new InvalidOperationException("Engine.Frame is already running");
		s_InFrame = true;
		try
		{
			float dt = deltaTime * Time.timeScale, step = Time.fixedDeltaTime;
			Time.s_Delta = dt; Time.s_Time += dt; Time.s_Frame++;
			RunStarts();
			s_FixedAccum += dt;
			// At most eight fixed steps run per frame here, and any time still owed is thrown
			// away, so a long frame at the default 0.02 step (e.g. 0.5 s, 25 steps owed) runs only
			// 8 FixedUpdates; Unity bounds the catch-up with Time.maximumDeltaTime instead.
			for (int n = 0; step > 0 && s_FixedAccum >= step - 1e-6; n++)
			{
				if (n == 8) { s_FixedAccum = 0; break; }
				s_FixedAccum -= step;
				Time.s_Delta = step;
				Phase("FixedUpdate");
				Physics2D.Step();
			}
			Time.s_Delta = dt;
			Physics2D.MouseStep();
			Phase("Update");
			RunCoroutines();
			DG.Tweening.DOTween.Update(dt);
			Phase("LateUpdate");
			Input.EndFrame();
			while (s_PendingDestroy.Count > 0)
			{
				var batch = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (var o in batch) { o.m_PendingDestroy = false; DestroyNow(o, true); }
			}
		}
		finally { s_InFrame = false; }
		SceneManager.RunPending();
		Compact();
	}

	// Scene build mode: Awake/OnEnable wait for EndBuild, then all run in creation order.
	public static void BeginBuild() => s_Building++;
	public static void EndBuild()
	{
		if (s_Building == 0 || --s_Building > 0) return;
		foreach (var c in s_Components.ToArray()) RefreshComponent(c);
	}

	// Marks a tree as an asset: no messages, not found, not unloaded with the scene.
	public static void MakePrefab(GameObject root)
	{
		root.m_IsPrefab = true;
		foreach (var c in s_Components) if (IsPrefab(c.m_GameObject)) c.m_Live = false;
	}
	public static bool IsPrefab(GameObject go) => Root(go).m_IsPrefab;

	// Host side, for test isolation: drops every object without messages and clears all state.
	public static void Reset()
	{
		foreach (var go in s_Objects.ToArray()) DestroyNow(go, false);
		foreach (var co in s_Coroutines) co.m_Done = true;
		s_Objects.Clear(); s_Components.Clear(); s_Monos.Clear(); s_Colliders.Clear();
		s_StartQueue.Clear(); s_PendingDestroy.Clear(); s_Coroutines.Clear();
		DG.Tweening.DOTween.Clear(); Physics2D.Clear(); Input.Clear(); SceneManager.Clear(); PlayerPrefs.Invalidate();
		Time.s_Time = Time.s_Delta = Time.s_Frame = 0;
		Time.timeScale = 1;
		Application.isMobilePlatform = false;
		s_Building = 0; s_FixedAccum = 0; s_InFrame = false;
	}

	internal static GameObject Root(GameObject go)
	{
		var t = go.m_Transform;
		while (t.m_Parent is not null) t = t.m_Parent;
		return t.m_GameObject;
	}

	internal static void Attach(GameObject go, Component c)
	{
		c.m_GameObject = go;
		c.m_Seq = ++s_Seq;
		go.m_Components.Add(c);
		s_Components.Add(c);
		if (c is MonoBehaviour m) s_Monos.Add(m);
		if (c is Collider2D col) s_Colliders.Add(col);
	}

	internal static Component AddComponent(GameObject go, Type type)
	{
		if (go.m_Destroyed || type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			throw new ArgumentException($"Cannot add a component of type {type} to {go.m_Name}");
		if (typeof(Transform).IsAssignableFrom(type)) return type == typeof(RectTransform) ? ToRect(go) : go.m_Transform;
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			if (!r.m_Type.IsAbstract && go.GetComponent(r.m_Type) is null) AddComponent(go, r.m_Type);
		var c = (Component)Activator.CreateInstance(type, true);
		Attach(go, c);
		Serial.FillDefaults(c, 0);
		RefreshComponent(c);
		return c;
	}

	// AddComponent<RectTransform>: the object's Transform becomes a RectTransform in the same place.
	static RectTransform ToRect(GameObject go)
	{
		if (go.m_Transform is RectTransform rect) return rect;
		var old = go.m_Transform;
		var rt = new RectTransform { m_GameObject = go, m_Seq = old.m_Seq, m_Parent = old.m_Parent, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
		if (old.m_Parent is not null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
		foreach (var child in old.m_Children) { child.m_Parent = rt; rt.m_Children.Add(child); }
		go.m_Components[go.m_Components.IndexOf(old)] = s_Components[s_Components.IndexOf(old)] = go.m_Transform = rt;
		old.m_Destroyed = true;
		return rt;
	}

	internal static List<Object> Find(Type type, bool includeInactive)
	{
		var found = new List<Object>();
		foreach (var go in s_Objects)
			if (!go.m_Destroyed && !IsPrefab(go) && (includeInactive || go.activeInHierarchy))
			{
				if (type.IsInstanceOfType(go)) found.Add(go);
				else found.AddRange(go.m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c) && (includeInactive || c is not Behaviour b || b.enabled)));
			}
		return found;
	}

	// ---- messages ----

	internal static void Refresh(GameObject go)
	{
		if (s_Building > 0 || IsPrefab(go)) return;
		foreach (var c in go.m_Components.ToArray()) RefreshComponent(c);
		foreach (var child in go.m_Transform.m_Children.ToArray()) Refresh(child.m_GameObject);
	}

	// Brings one component's Awake/OnEnable/OnDisable in line with its object's state.
	internal static void RefreshComponent(Component c)
	{
		var go = c.m_GameObject;
		if (s_Building > 0 || c.m_Destroyed || go.m_Destroyed || IsPrefab(go)) return;
		if (!c.m_Awoken && go.activeInHierarchy)
		{
			c.m_Awoken = true;
			Send(c, "Awake");
			if (c.m_Destroyed) return;
		}
		bool want = c.m_Awoken && go.activeInHierarchy && (c is not Behaviour b || b.enabled);
		if (want && !c.m_Live)
		{
			c.m_Live = true;
			c.m_Stamp = ++s_Stamp;
			if (c is MonoBehaviour && !c.m_Started && !c.m_StartQueued) { c.m_StartQueued = true; s_StartQueue.Add(c); }
			Send(c, "OnEnable");
		}
		else if (!want && c.m_Live) { c.m_Live = false; Send(c, "OnDisable"); }
		if (c is MonoBehaviour mb && !go.activeInHierarchy) StopCoroutines(mb);
	}

	// The message declared nearest the most derived type (private ones too); cached per type.
	internal static MethodInfo Method(Type type, string name)
	{
		if (s_Methods.TryGetValue((type, name), out var m)) return m;
		for (var t = type; m == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition);
		return s_Methods[(type, name)] = m;
	}

	internal static object Send(Component c, string name, object arg = null)
	{
		var m = Method(c.GetType(), name);
		try { return m?.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		catch (Exception e) { Debug.LogException(e); }
		return null;
	}

	static void RunStarts()
	{
		var queue = s_StartQueue.ToArray();
		s_StartQueue.Clear();
		foreach (var c in queue)
		{
			if (c.m_Destroyed) continue;
			if (!c.m_Live) { s_StartQueue.Add(c); continue; }
			c.m_StartQueued = false;
			c.m_Started = true;
			if (Send(c, "Start") is IEnumerator e) StartCoroutine((MonoBehaviour)c, e);
		}
	}

	static bool Pending(Component c)
	{
		for (var t = c.m_GameObject.m_Transform; t is not null; t = t.m_Parent) if (t.m_GameObject.m_PendingDestroy) return true;
		return c.m_PendingDestroy;
	}

	static void Phase(string name)
	{
		foreach (var m in s_Monos.ToArray())
			if (Method(m.GetType(), name) != null && m.m_Started && m.m_Live && !m.m_Destroyed && !Pending(m)) Send(m, name);
	}

	// ---- coroutines ----

	internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
	{
		if (routine == null) throw new ArgumentNullException(nameof(routine));
		if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
		{
			Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
			return null;
		}
		var co = new Coroutine { m_Owner = owner, m_Routine = routine };
		s_Coroutines.Add(co);
		Step(co);
		return co;
	}

	internal static void StopCoroutines(MonoBehaviour owner)
	{
		foreach (var co in s_Coroutines) if (co.m_Owner == owner) co.m_Done = true;
	}

	static void Step(Coroutine co)
	{
		co.m_Wait = null;
		co.m_Until = -1;
		try
		{
			if (!co.m_Routine.MoveNext()) { co.m_Done = true; return; }
		}
		catch (Exception e) { co.m_Done = true; Debug.LogException(e); return; }
		if (co.m_Done) return;
		co.m_ReadyFrame = Time.s_Frame + 1;
		var current = co.m_Routine.Current;
		if (current is WaitForSeconds w) co.m_Until = Time.s_Time + w.m_Seconds;
		else if (current is Coroutine other) co.m_Wait = other;
		else if (current is IEnumerator nested) co.m_Wait = StartCoroutine(co.m_Owner, nested);
	}

	static void RunCoroutines()
	{
		foreach (var co in s_Coroutines.ToArray())
		{
			if (co.m_Done || Time.s_Frame < co.m_ReadyFrame || (co.m_Until >= 0 && Time.s_Time < co.m_Until - 1e-5)) continue;
			if (co.m_Wait == null || co.m_Wait.m_Done) Step(co);
		}
		s_Coroutines.RemoveAll(c => c.m_Done);
	}

	// ---- Instantiate, Destroy, scene unload ----

	internal static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
	{
		var source = original as GameObject ?? (original as Component)?.m_GameObject;
		if (original == null || source is null) throw new ArgumentException("The Object you want to instantiate is null or not a GameObject or component.");
		var map = new Dictionary<Object, Object>();
		var pairs = new List<(Component, Component)>();
		var root = CloneTree(source, map, pairs);
		foreach (var (from, to) in pairs) Serial.CopyFields(from, to, map);
		root.m_Name = source.m_Name + " (Clone)";
		if (parent != null) root.m_Transform.Reparent(parent, false);
		if (place) { root.m_Transform.position = position; root.m_Transform.rotation = rotation; }
		Refresh(root);
		return (T)map[original];
	}

	// New objects and components of the same types; fields are copied once the whole tree exists.
	static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
	{
		var go = new GameObject(src.m_Name, src.m_Transform is RectTransform) { tag = src.tag, layer = src.layer, m_Active = src.m_Active };
		map[src] = go;
		foreach (var c in src.m_Components.Where(c => !c.m_Destroyed))
		{
			var copy = c is Transform ? go.m_Transform : (Component)Activator.CreateInstance(c.GetType(), true);
			if (copy != go.m_Transform) Attach(go, copy);
			map[c] = copy;
			pairs.Add((c, copy));
		}
		foreach (var child in src.m_Transform.m_Children)
			go.m_Transform.m_Children.Add(CloneTree(child.m_GameObject, map, pairs).m_Transform.With(go.m_Transform));
		return go;
	}
	static Transform With(this Transform t, Transform parent) { t.m_Parent = parent; return t; }

	internal static void Destroy(Object o)
	{
		if (o is null || o.m_Destroyed || o.m_PendingDestroy) return;
		if (o is Transform) Debug.LogError("Destroying the Transform component is not allowed.");
		else if (s_InFrame) { o.m_PendingDestroy = true; s_PendingDestroy.Add(o); }
		else DestroyNow(o, true);
	}

	// Children first; OnDisable (if live) then OnDestroy (if awoken) for each component.
	internal static void DestroyNow(Object o, bool messages)
	{
		if (o.m_Destroyed) return;
		if (o is GameObject go)
		{
			foreach (var child in go.m_Transform.m_Children.ToArray()) DestroyNow(child.m_GameObject, messages);
			foreach (var c in go.m_Components.ToArray()) DestroyNow(c, messages);
			go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
			go.m_Transform.m_Parent = null;
		}
		else if (o is Component c)
		{
			if (messages && c.m_Live) { c.m_Live = false; Send(c, "OnDisable"); }
			if (messages && c.m_Awoken) Send(c, "OnDestroy");
			if (c is MonoBehaviour mb) StopCoroutines(mb);
			if (c is not Transform) c.m_GameObject.m_Components.Remove(c);
		}
		o.m_Destroyed = true;
	}

	internal static void UnloadScene()
	{
		foreach (var go in s_Objects.ToArray())
			if (!go.m_Destroyed && go.m_Transform.m_Parent is null && !go.m_DontDestroy && !go.m_IsPrefab) DestroyNow(go, true);
		Compact();
	}

	static void Compact()
	{
		s_Objects.RemoveAll(o => o.m_Destroyed);
		s_Components.RemoveAll(o => o.m_Destroyed);
		s_Monos.RemoveAll(o => o.m_Destroyed);
		s_Colliders.RemoveAll(o => o.m_Destroyed);
	}
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
	internal readonly float m_Seconds;
	public WaitForSeconds(float seconds) { m_Seconds = seconds; }
}

public sealed class Coroutine : YieldInstruction
{
	internal MonoBehaviour m_Owner;
	internal IEnumerator m_Routine;
	internal Coroutine m_Wait;
	internal bool m_Done;
	internal int m_ReadyFrame;
	internal double m_Until = -1;
}

public static class Time
{
	internal static double s_Time;
	internal static float s_Delta;
	internal static int s_Frame;
	static float s_Scale = 1;

	public static float deltaTime => s_Delta;
	public static float time => (float)s_Time;
	public static float timeScale { get => s_Scale; set => s_Scale = Math.Max(0, value); }
	public static float fixedDeltaTime { get; set; } = 0.02f;
}

public enum KeyCode
{
	/// <summary>
	/// Only these keys are defined here, with the same numbers Unity's KeyCode gives them; any
	/// other key can't be named or pressed.
	/// </summary>
	Tab = 9, Escape = 27, Space = 32,
	Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7,
	S = 115, F2 = 283,
}

public static class Input
{
	static Vector3 s_Mouse;
	static readonly HashSet<int> s_Buttons = new();
	static readonly HashSet<KeyCode> s_Keys = new();

	public static Vector3 mousePosition => s_Mouse;
	public static bool GetMouseButtonDown(int button) => s_Buttons.Contains(button);
	public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key);

	// Host side: a press is seen during the next frame only.
	public static void SetMousePosition(Vector3 screen) => s_Mouse = screen;
	public static void PressMouseButton(int button) => s_Buttons.Add(button);
	public static void PressKey(KeyCode key) => s_Keys.Add(key);
	internal static void EndFrame() { s_Buttons.Clear(); s_Keys.Clear(); }
	internal static void Clear() { EndFrame(); s_Mouse = Vector3.zero; }
}

public enum LogType { Error, Assert, Warning, Log, Exception }

public static class Application
{
	static string s_DataPath;
	/// <summary>
	/// Settable here, and by default a "save" folder under the working directory, created on every
	/// read; Unity's persistentDataPath is read-only and depends on the platform.
	/// </summary>
	public static string persistentDataPath
	{
		get => Directory.CreateDirectory(s_DataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "save")).FullName;
		set { s_DataPath = value; PlayerPrefs.Invalidate(); }
	}
	/// <summary>
	/// Settable here and false by default; in Unity it is read-only and reports the platform the
	/// player runs on.
	/// </summary>
	public static bool isMobilePlatform { get; set; }

	public delegate void LogCallback(string condition, string stackTrace, LogType type);
	public static event LogCallback logMessageReceived;
	internal static void Log(string condition, string stackTrace, LogType type)
	{
		foreach (var h in logMessageReceived?.GetInvocationList() ?? Array.Empty<Delegate>())
			try { ((LogCallback)h)(condition, stackTrace, type); } catch (Exception) { }
	}
}

public static class Debug
{
	public static void Log(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Log);
	public static void LogWarning(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Warning);
	public static void LogError(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Error);
	public static void LogException(Exception exception)
		=> Application.Log(exception == null ? "Null" : $"{exception.GetType().Name}: {exception.Message}", exception?.StackTrace ?? "", LogType.Exception);
}

public static class Screen
{
	/// <summary>
	/// Fixed at 1920 by 1080 here; Unity reports the real size of the window or screen.
	/// </summary>
	public static int width => 1920;
	public static int height => 1080;
}

public class Camera : Behaviour
{
	/// <summary>
	/// Starts at 5.4 here, while a new Unity camera starts at 5; at 5.4 one pixel maps to 2 * 5.4 /
	/// 1080 = 0.01 world units.
	/// </summary>
	[field: SerializeField] public float orthographicSize { get; set; } = 5.4f;
	public static Camera main => (Camera)Engine.Find(typeof(Camera), false).FirstOrDefault(c => ((Camera)c).CompareTag("MainCamera"));

	// Orthographic mapping: world units per pixel = 2 * size / height.
	float Unit => 2 * orthographicSize / Screen.height;
	/// <summary>
	/// Treats the camera as orthographic and unrotated: only its position and size are used, and z
	/// is simply added to the camera's z. Unity also applies the camera's rotation and, for a
	/// perspective camera, its projection. Example: with the camera at the origin, pixel (1060,
	/// 540) maps to x = (1060 - 960) * 0.01 = 1.
	/// </summary>
	public Vector3 ScreenToWorldPoint(Vector3 position)
	{
		var c = transform.position;
		return new(c.x + (position.x - Screen.width / 2f) * Unit, c.y + (position.y - Screen.height / 2f) * Unit, c.z + position.z);
	}
}
