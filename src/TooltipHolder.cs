using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows its text in the tooltip while the pointer is over it
/// </summary>
public class TooltipHolder : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Multiline(3)]
    public string text;

    private TooltipUI _tooltip;

    private void Awake()
    {
        _tooltip = FindObjectOfType<TooltipUI>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _tooltip.Show(text);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _tooltip.Hide();
    }
}
