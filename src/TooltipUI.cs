/*
 * Shows and hides one tooltip panel with the given text; Awake hides it so that it starts out
 * closed.
 */
using TMPro;
using UnityEngine;

public class TooltipUI : MonoBehaviour
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private TextMeshProUGUI _text;

    private void Awake()
    {
        Hide();
    }

    public void Show(string text)
    {
        _text.SetText(text);
        _panel.SetActive(true);
    }

    public void Hide()
    {
        _panel.SetActive(false);
    }
}
