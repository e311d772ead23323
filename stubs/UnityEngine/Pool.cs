// Stand-in for Unity's ObjectPool<T>. Own code written from this project's callers, not Unity's.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool;

public class ObjectPool<T> where T : class
{
	readonly Stack<T> m_Inactive;
	readonly Func<T> m_Create;
	readonly Action<T> m_OnGet, m_OnRelease, m_OnDestroy;
	readonly bool m_CollectionCheck;
	readonly int m_MaxSize;

	public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null,
		Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
	{
		m_Create = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
		m_OnGet = actionOnGet; m_OnRelease = actionOnRelease; m_OnDestroy = actionOnDestroy;
		m_CollectionCheck = collectionCheck;
		m_MaxSize = maxSize;
		m_Inactive = new Stack<T>(defaultCapacity);
	}

	public T Get()
	{
		T item = null;
		while (item == null && m_Inactive.Count > 0)
		{
			item = m_Inactive.Pop();
			// Destroyed Unity objects left in the pool are skipped here; Unity's ObjectPool hands
			// back whatever it pops.
			if (item is Object o && o == null) item = null;
		}
		if (item == null) item = m_Create();
		m_OnGet?.Invoke(item);
		return item;
	}

	public void Release(T element)
	{
		if (m_CollectionCheck && m_Inactive.Contains(element))
			throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
		m_OnRelease?.Invoke(element);
		if (m_Inactive.Count < m_MaxSize) m_Inactive.Push(element);
		else m_OnDestroy?.Invoke(element);
	}
}
