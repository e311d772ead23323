/*
 * Shows one powerup in the world, fades it out over the manager's decay time and then destroys it.
 * Hovering the mouse over it first collects it instead.
 */
using UnityEngine;
using DG.Tweening;

public class PowerupPickup : MonoBehaviour
{
    SpriteRenderer _spriteRenderer;

    Powerup _data;
    PowerupManager _powerupManager;

    public void Setup(Powerup powerup, PowerupManager powerupManager)
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _data = powerup;
        _powerupManager = powerupManager;

        _spriteRenderer.sprite = _data.PickupIcon;
        _spriteRenderer.DOFade(0f, _powerupManager.PowerupPickupDecay).OnComplete(Destroy);
    }

    private void Destroy()
    {
        _spriteRenderer.DOKill();
        Destroy(gameObject);
    }

    private void OnMouseOver()
    {
        // The fade is killed first so its completion callback can't run for a destroyed object.
        _spriteRenderer.DOKill();
        _powerupManager.PickupPowerup(_data);
        Destroy(gameObject);
    }
}
