/*
 * Jitters the object around the local position it had on Awake while shakeAmount is positive. The
 * amount shrinks each frame until it reaches zero, and then the object snaps back.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public float shakeAmount;

    [SerializeField] private float _decreaseFactor = 1f;

    private Vector3 _restPosition;

    private void Awake()
    {
        _restPosition = transform.localPosition;
    }

    private void Update()
    {
        if (shakeAmount > 0f)
        {
            transform.localPosition = _restPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * shakeAmount;
            // _decreaseFactor is the drop per second, so a shake of 0.5 with a factor of 1 lasts
            // half a second.
            shakeAmount -= Time.deltaTime * _decreaseFactor;
        }
        else
        {
            shakeAmount = 0f;
            transform.localPosition = _restPosition;
        }
    }

    public void Shake(float amount)
    {
        shakeAmount = amount;
    }
}
