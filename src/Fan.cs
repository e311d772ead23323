/*
 * Turns a firing point toward the cursor and fires pooled bullets on a timer that runs only during
 * rounds. Once the tower is placed, Update rotates its second child every frame using the cursor's
 * world position. OnPlace starts Delay, which fires once per Firerate seconds while the round is
 * playing. When the round stops, Delay hands over to Wait, which checks every frame until play
 * resumes and then restarts Delay. OnUpgrade rebuilds the cached wait so a new Firerate takes
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fan : Tower
{
    private Transform actionPoint;
    private Vector3 mousePosition;
    private WaitForSeconds _firerateDelay;

    private void Start()
    {
        actionPoint = this.transform.GetChild(1);
        _firerateDelay = new WaitForSeconds(_currentTowerStats.Firerate);
    }

    private void Update()
    {
        if (!placed) return;

        mousePosition = Input.mousePosition;
        mousePosition = _towerManager.Camera.ScreenToWorldPoint(mousePosition);

        Quaternion rot = Quaternion.LookRotation(actionPoint.position - mousePosition, Vector3.forward);
        actionPoint.rotation = rot;
        // Zeroing x and y keeps only the z angle from LookRotation, so the firing point turns
        // within the 2D plane.
        actionPoint.eulerAngles = new Vector3(0, 0, actionPoint.eulerAngles.z);
    }

    private IEnumerator Delay()
    {
        while (_waveManager.state == RoundState.PlayingRound)
        {
            yield return _firerateDelay;
            Shoot();
        }

        // Control passes to Wait instead of ending here, so firing resumes next round without
        // OnPlace running again.
        StartCoroutine(Wait());
    }

    private IEnumerator Wait()
    {
        while (_waveManager.state != RoundState.PlayingRound) yield return null;
        StartCoroutine(Delay());
    }

    private void OnDestroy() => StopAllCoroutines();

    private void Shoot()
    {
        Bullet bullet = _towerManager.BulletPool.Get();
        bullet.transform.position = actionPoint.transform.position;
        bullet.transform.rotation = actionPoint.transform.rotation;

        bullet.Init(() =>
        {
            // The callback hands the bullet back to the shared pool it was taken from.
            _towerManager.BulletPool.Release(bullet);
        }, _currentTowerStats.BulletSpeed, _currentTowerStats.Damage, _towerManager, _audioManager, 1, false);
    }

    public override void OnPlace()
    {
        base.OnPlace();

        StartCoroutine(Delay());
    }

    public override void OnUpgrade()
    {
        _firerateDelay = new WaitForSeconds(_currentTowerStats.Firerate);
    }
}
