/*
 * Covers the screen with a CanvasGroup that is fully opaque and blocks input from Init on. Close
 * blocks input at once and fades in, while Open fades out after a delay and stops blocking only
 * once fully clear.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Singleton overlay that covers the screen while scenes load
/// </summary>
public class UICurtains : Singleton<UICurtains>
{
    [SerializeField]
    private CanvasGroup _curtains;
    [SerializeField]
    private float _duration = 0.5f;

    public float Duration => _duration;

    protected override void Init()
    {
        _curtains.alpha = 1f;
        _curtains.blocksRaycasts = true;
    }

    public void Open(float delay)
    {
        // DOKill stops a running fade and drops its OnComplete, so an Open cut short by Close
        // never unblocks input.
        _curtains.DOKill();
        _curtains.DOFade(0f, _duration).SetDelay(delay).OnComplete(() => _curtains.blocksRaycasts = false);
    }

    public void Close()
    {
        _curtains.DOKill();
        _curtains.blocksRaycasts = true;
        _curtains.DOFade(1f, _duration);
    }
}
