/*
 * Steps a SpriteRenderer through frame on a fixed timer, wrapping back to the first sprite after
 * the last.
 */
using UnityEngine;

/// <summary>
/// Cycles a sprite renderer through its frames
/// </summary>
public class ElementAnimator : MonoBehaviour
{
    public Sprite[] frame;
    public int CurrentFrame;

    [SerializeField] private float _frameTime = 0.15f;

    private SpriteRenderer _spriteRenderer;
    private float _timer;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        if (frame.Length == 0) return;

        _timer += Time.deltaTime;
        if (_timer < _frameTime) return;

        // Resetting to zero instead of subtracting drops any leftover time, so each frame shows
        // for at least _frameTime.
        _timer = 0f;
        CurrentFrame = (CurrentFrame + 1) % frame.Length;
        _spriteRenderer.sprite = frame[CurrentFrame];
    }
}
