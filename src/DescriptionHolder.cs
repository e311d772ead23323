/*
 * Shows a text element filled with this object's description while the pointer is over it, and
 * hides that element when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class DescriptionHolder : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Multiline(3)][SerializeField] string description;
    [Space]
    [SerializeField] TextMeshProUGUI text;

    public void OnPointerEnter(PointerEventData eventData)
    {
        text.SetText(description);
        text.gameObject.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        text.gameObject.SetActive(false);
    }
}
