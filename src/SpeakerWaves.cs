using DG.Tweening;
using UnityEngine;

/// <summary>
/// The waves of the Cannon: they grow, hurt each enemy they reach, then go
/// </summary>
public class SpeakerWaves : MonoBehaviour
{
    private int _damage;

    public void Init(int damage, float timeDelay, Vector2 expansion)
    {
        _damage = damage;
        transform.localScale = Vector3.zero;
        transform.DOScale(expansion, timeDelay).SetEase(Ease.Linear).OnComplete(() => Destroy(gameObject));
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.CompareTag("Enemy")) return;

        collision.GetComponent<EnemyLogic>().TakeDamage(_damage);
    }
}
