/*
 * Aims a child pointer at an enemy in range and fires pooled bullets from it every Firerate
 * seconds, but only once the tower has been placed.
 */
using UnityEngine;

public class Cupcake : Tower
{
    private GameObject actionPoint;

    private float nextShootTimer;

    private Collider2D[] collidedEnemies;

    private void Awake()
    {
        // The second child serves as the muzzle; each bullet takes its position and rotation.
        actionPoint = transform.GetChild(1).gameObject;
    }

    private void FixedUpdate()
    {
        if (!placed) return;
        
        collidedEnemies = Physics2D.OverlapCircleAll(transform.position, _currentTowerStats.Range, _enemyLayer);

        if (collidedEnemies.Length != 0)
        {
            actionPoint.transform.rotation = LookAtEnemy();

            // The timer counts down only while an enemy is in range. It starts at zero, so the
            // first enemy to enter is fired at in the same physics step; after that, one shot
            // follows per Firerate seconds of enemy presence.
            nextShootTimer -= Time.deltaTime;
            if (nextShootTimer <= 0)
            {
                Shoot();
                nextShootTimer = _currentTowerStats.Firerate;
            }
        }
    }

    private void Shoot()
    {
        var bullet = _towerManager.BulletPool.Get();
        bullet.transform.position = actionPoint.transform.position;
        bullet.transform.rotation = actionPoint.transform.rotation;
        
        bullet.Init(()=>_towerManager.BulletPool.Release(bullet), 
            _currentTowerStats.BulletSpeed, _currentTowerStats.Damage, _towerManager, _audioManager, 0);
    }

    private Quaternion LookAtEnemy()
    {
        // Targets whichever collider OverlapCircleAll lists first, which is not necessarily the
        // nearest one. The +270 offset points the local up axis at it, since Bullet travels along
        // up.
        Vector3 direction = collidedEnemies[0].transform.position - actionPoint.transform.position;
        
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 270.0f;
        
        return Quaternion.AngleAxis(angle, Vector3.forward);
    }

    public override void OnPlace()
    {
        base.OnPlace();
    }
}
