/*
 * Scrolls a UI element from a start point to an end point at a constant speed, looping for as long
 * as the object is enabled.
 */
using DG.Tweening;
using UnityEngine;

public class ScrollingText : MonoBehaviour
{
	[SerializeField]
	private Vector2 _startPoint;
	[SerializeField]
	private Vector2 _endPoint;
	[SerializeField]
	private float _duration;

	private RectTransform _rect;

	private void Awake()
	{
		_rect = GetComponent<RectTransform>();
	}

	private void OnEnable()
	{
		Animate();
	}

	private void OnDisable()
	{
		_rect.DOKill();
	}

	private void Animate()
	{
		// Each pass snaps back to the start and, on completion, calls itself again, giving an
		// endless loop that only DOKill in OnDisable ends.
		void In()
		{
			_rect.DOAnchorPos3D(_startPoint, 0f);
			_rect.DOAnchorPos3D(_endPoint, _duration).SetEase(Ease.Linear).OnComplete(In);
		}
		In();
	}
}
