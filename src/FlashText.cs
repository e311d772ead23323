/*
 * Pops a message up at 1.3 times its size, shrinks it back over 0.3 seconds and fades it out after
 * a 0.6 second delay. Killing the old tweens first lets a new flash cut off the previous one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FlashText : MonoBehaviour
{
    private Text _text;

    private void Awake()
    {
        _text = GetComponent<Text>();
    }

    public void Flash(string message)
    {
        _text.DOKill();
        transform.DOKill();
        _text.text = message;
        _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, 1f);
        transform.localScale = Vector3.one * 1.3f;
        transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutCirc);
        _text.DOFade(0f, 0.3f).SetDelay(0.6f);
    }
}
