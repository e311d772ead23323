// Stand-in for Unity's object model (Object, GameObject, components, ScriptableObject, attributes,
// blank assets, SpriteRenderer). Own code written from this project's callers, not Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
	static int s_NextId;
	internal readonly int m_Id = ++s_NextId;
	internal string m_Name = "";
	internal bool m_Destroyed, m_PendingDestroy;

	public string name
	{
		get => this is Component c ? c.m_GameObject?.m_Name : m_Name;
		set { if (this is Component c) c.m_GameObject.m_Name = value; else m_Name = value; }
	}
	public int GetInstanceID() => m_Id;
	public override string ToString() => $"{name} ({GetType().Name})";
	/// <summary>
	/// Equality here is plain reference identity, so a destroyed object's Equals(null) gives false,
	/// while Unity's Equals compares like == and gives true for a destroyed object against null.
	/// </summary>
	public override bool Equals(object other) => ReferenceEquals(this, other);
	public override int GetHashCode() => m_Id;

	static bool Dead(Object o) => o is null || o.m_Destroyed;
	public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	public static implicit operator bool(Object o) => !Dead(o);

	public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, false, default, default);
	public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, false, default, default);
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		=> Engine.Clone(original, null, true, position, rotation);
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		=> Engine.Clone(original, parent, true, position, rotation);
	public static void Destroy(Object obj) => Engine.Destroy(obj);
	public static void DontDestroyOnLoad(Object target)
	{
		var go = target as GameObject ?? (target as Component)?.m_GameObject;
		// Here an object under a parent marks its root to be kept, whereas Unity only accepts root
		// objects and logs a warning for any other.
		if (go is not null) Engine.Root(go).m_DontDestroy = true;
	}
	public static T FindObjectOfType<T>() where T : Object => (T)Engine.Find(typeof(T), false).FirstOrDefault();
	public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
		=> Engine.Find(typeof(T), includeInactive).Cast<T>().ToArray();
}

public sealed class GameObject : Object
{
	internal readonly List<Component> m_Components = new();
	internal Transform m_Transform;
	internal bool m_Active = true, m_IsPrefab, m_DontDestroy;

	public GameObject(string name) : this(name, false) { }
	public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
	{
		foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
	}
	internal GameObject(string name, bool rect)
	{
		m_Name = name;
		Engine.s_Objects.Add(this);
		Engine.Attach(this, m_Transform = rect ? new RectTransform() : new Transform());
	}

	public Transform transform => m_Transform;
	public GameObject gameObject => this;
	/// <summary>
	/// Any string is accepted as a tag here, unlike Unity, whose tag setter throws for a tag not
	/// defined in the project.
	/// </summary>
	public string tag { get; set; } = "Untagged";
	public int layer { get; set; }
	public bool CompareTag(string tag) => this.tag == tag;
	public bool activeSelf => m_Active;
	public bool activeInHierarchy => m_Active && (m_Transform.m_Parent is null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);
	public void SetActive(bool value)
	{
		if (m_Active == value || m_Destroyed) return;
		m_Active = value;
		Engine.Refresh(this);
	}

	public T GetComponent<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().FirstOrDefault();
	public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));
	public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
	// Self first, then the children depth-first; active objects only.
	public T GetComponentInChildren<T>()
	{
		if (!activeInHierarchy) return default;
		var own = GetComponent<T>();
		if (own != null) return own;
		return m_Transform.m_Children.Select(c => c.m_GameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
	}
	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);
}

public class Component : Object
{
	internal GameObject m_GameObject;
	internal int m_Seq, m_Stamp;
	internal bool m_Awoken, m_Live, m_Started, m_StartQueued;

	public GameObject gameObject => m_GameObject;
	public Transform transform => m_GameObject.m_Transform;
	public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
	public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);
	public T GetComponent<T>() => m_GameObject.GetComponent<T>();
	public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
}

public class Behaviour : Component
{
	[SerializeField] bool m_Enabled = true;
	public bool enabled
	{
		get => m_Enabled;
		set { if (m_Enabled == value) return; m_Enabled = value; Engine.RefreshComponent(this); }
	}
	public bool isActiveAndEnabled => m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
	public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
	public void StopAllCoroutines() => Engine.StopCoroutines(this);
}

public class ScriptableObject : Object
{
	/// <summary>
	/// Only the constructor runs and the defaults are filled here; Unity's CreateInstance also
	/// calls the instance's Awake and OnEnable.
	/// </summary>
	public static T CreateInstance<T>() where T : ScriptableObject
	{
		var o = (T)Activator.CreateInstance(typeof(T), true);
		Serial.FillDefaults(o, 0);
		return o;
	}
}

// Blank assets the host can make as placeholders.
public class Sprite : Object { }
public class Material : Object { }
public class Texture2D : Object { }
public class AudioClip : Object { }

public class Renderer : Component
{
	[field: SerializeField] public bool enabled { get; set; } = true;
}

public sealed class SpriteRenderer : Renderer
{
	[field: SerializeField] public Sprite sprite { get; set; }
	[field: SerializeField] public Color color { get; set; } = Color.white;
}

// Inspector attributes: markers, except SerializeField and RequireComponent, which the stand-in reads.
[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
/// <summary>
/// These drop their arguments, while Unity's attributes keep them in public fields such as height,
/// header, lines, min, max and tooltip.
/// </summary>
public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
	internal readonly Type m_Type;
	public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
}
