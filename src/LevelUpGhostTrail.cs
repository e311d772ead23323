using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Ghost of the new level number that grows and fades out
/// </summary>
public class LevelUpGhostTrail : MonoBehaviour
{
    private TextMeshProUGUI _text;

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
    }

    public void Trail(string level)
    {
        gameObject.SetActive(true);
        _text.DOKill();
        transform.DOKill();

        _text.SetText(level);
        _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, 1f);
        transform.localScale = Vector3.one;

        _text.DOFade(0f, 0.6f);
        transform.DOScale(Vector3.one * 1.6f, 0.6f);
    }
}
