/*
 * Slows each enemy inside the trigger to this tower's Potency on every physics step while it is
 * placed, and restores normal speed when a flagged enemy leaves.
 */
using UnityEngine;

public class Flashlight : Tower
{
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!placed) return;

        if (collision.CompareTag("Enemy"))
        {
            EnemyLogic _enemy = collision.GetComponent<EnemyLogic>();
            _enemy.SetSlowSpeed(_currentTowerStats.Potency);
            _enemy.inFlashlight = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!placed) return;

        if (collision.GetComponent<EnemyLogic>() != null)
        {
            EnemyLogic _enemy = collision.GetComponent<EnemyLogic>();
            // The flag ensures speed is restored only for enemies that a flashlight has slowed.
            if (_enemy.inFlashlight)
            {
                _enemy.SetNormalSpeed();
                _enemy.inFlashlight = false;
            }
        }
    }

    public override void OnPlace()
    {
        base.OnPlace();
    }
}
