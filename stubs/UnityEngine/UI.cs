// Stand-in for Unity's UI (UnityEvent, pointer events, Graphic, Image, Text, Button, Slider, Outline,
// ColorBlock, CanvasGroup); nothing is drawn. Own code written from this project's callers, not Unity's.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> m_Calls = new();   // runtime listeners only
		public void AddListener(UnityAction call) => m_Calls.Add(call);
		public void RemoveAllListeners() => m_Calls.Clear();
		public void Invoke()
		{
			foreach (var call in m_Calls.ToArray()) try { call(); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public class EventSystem : Behaviour { }
	public class PointerEventData
	{
		public enum InputButton { Left, Right, Middle }
		public InputButton button { get; set; }
		/// <summary>
		/// The eventSystem argument is ignored here, unlike Unity, where the event data keeps a
		/// reference to it.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) { }
	}
}

namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1;
		public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
		[field: SerializeField] public bool interactable { get; set; } = true;
		[field: SerializeField] public bool blocksRaycasts { get; set; } = true;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public Material material { get; set; }
	}

	public class Image : Graphic
	{
		[SerializeField] float m_FillAmount = 1;
		[field: SerializeField] public Sprite sprite { get; set; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class Text : Graphic { [field: SerializeField] public string text { get; set; } = ""; }
	public class Outline : Behaviour { [field: SerializeField] public Color effectColor { get; set; } = new(0, 0, 0, 0.5f); }

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
		public static ColorBlock defaultColorBlock => new()
		{
			normalColor = Color.white, highlightedColor = new(0.96f, 0.96f, 0.96f), pressedColor = new(0.78f, 0.78f, 0.78f),
			selectedColor = new(0.96f, 0.96f, 0.96f), disabledColor = new(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1, fadeDuration = 0.1f,
		};
	}

	public class Selectable : Behaviour
	{
		[field: SerializeField] public bool interactable { get; set; } = true;
		[field: SerializeField] public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
	}

	/// <summary>
	/// Nothing here handles pointer clicks, so onClick runs only when Invoke is called directly,
	/// unlike Unity's Button, which invokes it on a click.
	/// </summary>
	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new();
		public ButtonClickedEvent onClick { get => m_OnClick ??= new(); set => m_OnClick = value; }
	}

	public class Slider : Selectable
	{
		[SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
		/// <summary>
		/// Setting value only clamps it here, while Unity's Slider also applies its whole-number
		/// setting and raises onValueChanged.
		/// </summary>
		public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
	}
}
