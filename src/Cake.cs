/*
 * Fires a volley at a fixed interval while a round is playing, sending one pooled bullet from the
 * tower toward each of the enemy starting path nodes. Placement starts Shoot. When the round state
 * leaves PlayingRound, Shoot ends and starts Wait, which polls every frame and starts Shoot again,
 * so the two loops take turns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cake : Tower
{
    private WaitForSeconds _firerateDelay;

    private void Start()
    {
        // The WaitForSeconds is cached, and OnUpgrade rebuilds it so that a changed Firerate
        // applies from the next wait.
        _firerateDelay = new WaitForSeconds(_currentTowerStats.Firerate);
    }

    private IEnumerator Shoot()
    {
        while (_waveManager.state == RoundState.PlayingRound)
        {       
            yield return _firerateDelay;

            for (int i = 0; i < _enemyManager.StartingPathNodes.Length; i++)
            {
                
                var bullet = _towerManager.BulletPool.Get();
                bullet.transform.position = transform.position;
                bullet.transform.rotation = LookAtPoint(_enemyManager.StartingPathNodes[i].transform, bullet.transform);
                
                bullet.Init(() => {_towerManager.BulletPool.Release(bullet);},
                    _currentTowerStats.BulletSpeed, _currentTowerStats.Damage, _towerManager, _audioManager, 0);
                
            }
            
            yield return null;
        }
        // Wait for a new round to start
        StartCoroutine(Wait());
    }

    private IEnumerator Wait()
    {
        while (_waveManager.state != RoundState.PlayingRound)
        {
            yield return null;
        }

        StartCoroutine(Shoot());
    }

    private Quaternion LookAtPoint(Transform point, Transform baseTarget)
    {
        Vector3 direction = point.position - baseTarget.position;
        // Adding 270 degrees turns the bullet's local up axis, which Bullet moves along, toward
        // the point. For a point straight to the right, atan2 gives 0, the angle becomes 270, and
        // up rotated by 270 degrees points right.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 270.0f;
        return Quaternion.AngleAxis(angle, Vector3.forward);
    }
    
    public override void OnPlace()
    {
        base.OnPlace();
        
        StartCoroutine(Shoot());
    }

    public override void OnUpgrade()
    {
        _firerateDelay = new WaitForSeconds(_currentTowerStats.Firerate);
    }
}
