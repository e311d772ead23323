using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Red overlay that flashes when the player takes damage
/// </summary>
public class DamageOverlay : MonoBehaviour
{
    [SerializeField] private float _alpha = 0.4f;
    [SerializeField] private float _duration = 0.5f;

    private Image _image;

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    public void Show()
    {
        _image.DOKill();
        _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, _alpha);
        _image.DOFade(0f, _duration);
    }
}
