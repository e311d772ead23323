/*
 * Makes a clickable tab within a group held by a TabMaster. It colours itself from the group's
 * ColorBlock and deselects its siblings when clicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tab : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private TabMaster master;

	public UnityEvent onClick;

	private Image image;

	private void Awake()
	{
		image = GetComponent<Image>();
		// The first tab in the master's list starts out selected, and every other tab starts
		// normal.
		if (this == master.tabs[0])
		{
			image.color = master.colors.selectedColor;
		}
		else
		{
			image.color = master.colors.normalColor;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Every tab, this one included, is reset to normal before this one is coloured as
		// selected.
		foreach (Tab tab in master.tabs)
		{
			tab.Deselect();
		}
		image.color = master.colors.selectedColor;
		onClick?.Invoke();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Hover colours are skipped while the tab shows its selected colour, so selection survives
		// hovering.
		if (image.color != master.colors.selectedColor)
		{
			image.color = master.colors.highlightedColor;
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (image.color != master.colors.selectedColor)
		{
			image.color = master.colors.normalColor;
		}
	}

	public void Deselect()
	{
		image.color = master.colors.normalColor;
	}
}
