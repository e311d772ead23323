/*
 * Rocks a UI element back and forth between +90 and -90 degrees, taking three seconds each way,
 * while the object is enabled.
 */
using DG.Tweening;
using UnityEngine;

public class StarSpinTween : MonoBehaviour
{
	private RectTransform _rect;

	private Vector3 _rotateDestIn = new Vector3(0, 0, 90);

	private Vector3 _rotateDestOut = new Vector3(0, 0, -90);

	private void Awake()
	{
		_rect = GetComponent<RectTransform>();
	}

	private void OnEnable()
	{
		_rect.DORotate(_rotateDestIn, 0);
		OutStart();
	}

	private void OnDisable()
	{
		// Both tweens carry the instance id, so this one call stops the ping-pong chain.
		DOTween.Kill(GetInstanceID());
	}

	private void InStart()
	{
		_rect.DORotate(_rotateDestIn, 3).SetEase(Ease.Linear).SetId(GetInstanceID()).OnComplete(OutStart);
	}

	private void OutStart()
	{
		_rect.DORotate(_rotateDestOut, 3).SetEase(Ease.Linear).SetId(GetInstanceID()).OnComplete(InStart);
	}
}
