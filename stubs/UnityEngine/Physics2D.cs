// Stand-in for Unity's 2D physics queries and trigger/mouse messages (circles, axis-aligned boxes; no
// dynamics). Own code written from this project's callers, not Unity's.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

// A collider's world shape: circle (c, r) or box (c, half extents h).
internal struct Shape
{
	public Vector2 c, h;
	public float r;
	public bool circle;
	public float MinX => c.x - (circle ? r : h.x);
	public float MaxX => c.x + (circle ? r : h.x);
	Vector2 Near(Vector2 p) => new(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));

	public bool Contains(Vector2 p) => circle ? (p - c).sqrMagnitude <= r * r : Near(p) == p;
	public static bool Overlap(Shape a, Shape b)
	{
		if (a.circle && b.circle) return (a.c - b.c).sqrMagnitude <= (a.r + b.r) * (a.r + b.r);
		if (!a.circle && !b.circle) return Math.Abs(a.c.x - b.c.x) <= a.h.x + b.h.x && Math.Abs(a.c.y - b.c.y) <= a.h.y + b.h.y;
		var (circ, box) = a.circle ? (a, b) : (b, a);
		return (box.Near(circ.c) - circ.c).sqrMagnitude <= circ.r * circ.r;
	}
}

public abstract class Collider2D : Behaviour
{
	[field: SerializeField] public bool isTrigger { get; set; }
	[field: SerializeField] public Vector2 offset { get; set; }
	internal abstract Shape WorldShape();
	internal Vector2 Center() => transform.position + Vector3.Scale(offset, transform.lossyScale);

	public bool IsTouching(Collider2D other) => other is not null && Physics2D.Touch(this, other);
	public bool IsTouchingLayers(int layerMask = -1)
		=> Engine.s_Colliders.Any(c => Physics2D.InMask(c, layerMask) && Physics2D.Touch(this, c));
}

public sealed class CircleCollider2D : Collider2D
{
	[field: SerializeField] public float radius { get; set; } = 0.5f;
	internal override Shape WorldShape()
	{
		var s = transform.lossyScale;
		return new() { circle = true, c = Center(), r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
	}
}

public sealed class BoxCollider2D : Collider2D
{
	[field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
	internal override Shape WorldShape()
	{
		var s = transform.lossyScale;
		return new() { c = Center(), h = new(size.x * Math.Abs(s.x) / 2, size.y * Math.Abs(s.y) / 2) };
	}
}

public struct RaycastHit2D
{
	public Collider2D collider { get; internal set; }
}

public static class Physics2D
{
	static readonly Dictionary<long, (Collider2D a, Collider2D b)> s_Pairs = new();
	static Collider2D s_Hover;

	// Only enabled colliders on active scene objects (never prefabs) take part.
	internal static bool Active(Collider2D c) => !c.m_Destroyed && c.enabled && c.m_GameObject.activeInHierarchy && !Engine.IsPrefab(c.m_GameObject);
	internal static bool InMask(Collider2D c, int mask) => ((1 << c.m_GameObject.layer) & mask) != 0;
	// Colliders on one object, or on an object and its ancestor, are one body and never touch.
	static bool Related(Collider2D a, Collider2D b) => Above(a.transform, b.transform) || Above(b.transform, a.transform);
	static bool Above(Transform top, Transform t)
	{
		for (; t is not null; t = t.m_Parent) if (t == top) return true;
		return false;
	}
	internal static bool Touch(Collider2D a, Collider2D b)
		=> a != b && Active(a) && Active(b) && !Related(a, b) && Shape.Overlap(a.WorldShape(), b.WorldShape());
	static List<Collider2D> Live() => Engine.s_Colliders.Where(Active).ToList();

	public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
	{
		var probe = new Shape { circle = true, c = point, r = radius };
		return Live().Where(c => InMask(c, layerMask) && Shape.Overlap(probe, c.WorldShape())).ToArray();
	}

	// Every caller passes a zero direction: the collider containing origin.
	public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		=> PointQuery(origin, Live().Where(c => c.m_GameObject.layer != 2)) is Collider2D hit ? new() { collider = hit } : default;

	// Nearest the camera (smallest z) first, ties to the most recently enabled.
	static Collider2D PointQuery(Vector2 p, IEnumerable<Collider2D> candidates)
		=> candidates.Where(c => c.WorldShape().Contains(p)).OrderBy(c => c.transform.position.z).ThenByDescending(c => c.m_Stamp).FirstOrDefault();

	// One physics step: trigger enter/stay/exit for pairs where at least one is a trigger.
	internal static void Step()
	{
		var live = Live().Select(c => (c, s: c.WorldShape())).OrderBy(x => x.s.MinX).ToList();
		var now = new List<(long, Collider2D, Collider2D)>();
		for (int i = 0; i < live.Count; i++)
			for (int j = i + 1; j < live.Count && live[j].s.MinX <= live[i].s.MaxX; j++)
			{
				var (a, b) = live[i].c.m_Seq < live[j].c.m_Seq ? (live[i].c, live[j].c) : (live[j].c, live[i].c);
				if ((a.isTrigger || b.isTrigger) && !Related(a, b) && Shape.Overlap(live[i].s, live[j].s))
					now.Add((((long)a.m_Seq << 32) | (uint)b.m_Seq, a, b));
			}
		var seen = new HashSet<long>();
		foreach (var (key, a, b) in now)
		{
			seen.Add(key);
			bool had = s_Pairs.ContainsKey(key);
			if (!had && (!Active(a) || !Active(b))) continue;
			s_Pairs[key] = (a, b);
			var msg = had ? "OnTriggerStay2D" : "OnTriggerEnter2D";
			Deliver(a, b, msg, true);
			Deliver(b, a, msg, true);
		}
		foreach (var pair in s_Pairs.Where(p => !seen.Contains(p.Key)).ToList())
		{
			s_Pairs.Remove(pair.Key);
			Deliver(pair.Value.a, pair.Value.b, "OnTriggerExit2D", false);
			Deliver(pair.Value.b, pair.Value.a, "OnTriggerExit2D", false);
		}
	}

	// To each behaviour of the object declaring msg, checking before each that the objects are still active.
	static void Deliver(Collider2D to, Collider2D other, string msg, bool needOther)
	{
		foreach (var c in to.m_GameObject.m_Components.ToArray())
		{
			if (c is not MonoBehaviour || Engine.Method(c.GetType(), msg) == null) continue;
			if (to.m_Destroyed || !to.m_GameObject.activeInHierarchy || (needOther && (other.m_Destroyed || !other.m_GameObject.activeInHierarchy))) return;
			if (!c.m_Destroyed && c.m_Awoken) Engine.Send(c, msg, other);
		}
	}

	// Each frame: OnMouseOver to the collider under the mouse, OnMouseExit when it leaves.
	internal static void MouseStep()
	{
		var cam = Camera.main;
		var hit = cam == null ? null : PointQuery(cam.ScreenToWorldPoint(Input.mousePosition), Live().Where(c => c.m_GameObject.layer != 2));
		if (s_Hover is not null && s_Hover != hit)
		{
			var old = s_Hover;
			s_Hover = null;
			if (Active(old)) SendMouse(old, "OnMouseExit");
		}
		if ((s_Hover = hit) is not null) SendMouse(hit, "OnMouseOver");
	}
	static void SendMouse(Collider2D col, string msg)
	{
		foreach (var c in col.m_GameObject.m_Components.ToArray())
			if (c is MonoBehaviour && c.m_Live && col.m_GameObject.activeInHierarchy) Engine.Send(c, msg);
	}

	internal static void Clear() { s_Pairs.Clear(); s_Hover = null; }
}
