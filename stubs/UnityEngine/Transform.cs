// Stand-in for Unity's Transform and RectTransform. Own code written from this project's callers, not Unity's.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
	[SerializeField] Vector3 m_LocalPosition;
	[SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
	[SerializeField] Vector3 m_LocalScale = Vector3.one;
	internal Transform m_Parent;
	internal readonly List<Transform> m_Children = new();

	public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
	public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
	public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
	public Vector3 position
	{
		get => m_Parent is null ? m_LocalPosition : m_Parent.ToWorld(m_LocalPosition);
		set => m_LocalPosition = m_Parent is null ? value : m_Parent.ToLocal(value);
	}
	public Quaternion rotation
	{
		get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
		set => m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
	}
	public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
	/// <summary>
	/// The scales multiply axis by axis, ignoring any rotation, whereas Unity's lossyScale folds
	/// parent rotations into its estimate.
	/// </summary>
	public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
	public void Translate(Vector3 translation) => position += rotation * translation;

	// A point from this transform's space to the world, and back.
	internal Vector3 ToWorld(Vector3 p)
	{
		var q = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
		return m_Parent is null ? q : m_Parent.ToWorld(q);
	}
	internal Vector3 ToLocal(Vector3 p)
		=> Div(Quaternion.Inverse(m_LocalRotation) * ((m_Parent is null ? p : m_Parent.ToLocal(p)) - m_LocalPosition), m_LocalScale);
	static Vector3 Div(Vector3 a, Vector3 b) => new(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

	public Transform parent { get => m_Parent; set => SetParent(value); }
	public int childCount => m_Children.Count;
	public Transform GetChild(int index) => m_Children[index];
	public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
	public void SetParent(Transform parent) => SetParent(parent, true);
	public void SetParent(Transform parent, bool worldPositionStays)
	{
		if (Reparent(parent, worldPositionStays)) Engine.Refresh(m_GameObject);
	}

	internal bool Reparent(Transform p, bool worldPositionStays)
	{
		if (p is not null && p.m_Destroyed) p = null;
		for (var t = p; t is not null; t = t.m_Parent) if (t == this) return false;
		if (p == m_Parent) return false;
		Vector3 pos = position, scale = lossyScale;
		Quaternion rot = rotation;
		m_Parent?.m_Children.Remove(this);
		(m_Parent = p)?.m_Children.Add(this);
		if (worldPositionStays)
		{
			position = pos;
			rotation = rot;
			m_LocalScale = p is null ? scale : Div(scale, p.lossyScale);
		}
		return true;
	}
}

public sealed class RectTransform : Transform
{

	/// <summary>
	/// Here anchoredPosition is just localPosition, whereas Unity measures it from the anchor
	/// reference point; anchorMin, anchorMax and sizeDelta have no effect on position or size in
	/// this class.
	/// </summary>
	public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
	public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
	[field: SerializeField] public Vector2 anchorMin { get; set; } = new(0.5f, 0.5f);
	[field: SerializeField] public Vector2 anchorMax { get; set; } = new(0.5f, 0.5f);
	[field: SerializeField] public Vector2 sizeDelta { get; set; } = new(100, 100);
}
