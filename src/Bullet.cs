/*
 * Moves a pooled projectile along its local up axis, damages enemies it touches, and hands itself
 * back to the pool through the release callback given to Init. Init has to run on every reuse,
 * since it resets the pierce count, plays the shot sound, sets the damage and sprite, and starts
 * the decay timer. A hit or the timer both end in that same callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Bullet : MonoBehaviour
{ 
    [SerializeField] private Sprite[] sprites;
    
    private int speed;
    private int damage;

    private SpriteRenderer sr;
    private AudioManager _audioManager;

    private int _pierceCount;
    private bool _isAOE;

    private LayerMask _enemyLayer;

    private Action Release;

    /// <summary>
    /// sprite is an index into the serialized sprites array; Cake and Cupcake both pass 0.
    /// </summary>
    public void Init(Action release, int speed, int dmg, TowerManager towerManager, AudioManager audioManager, int sprite, bool isAOE = false)
    {
        _enemyLayer = LayerMask.GetMask("Enemies");
        // Reset here because the pooled object comes back still carrying the count from its
        // previous flight.
        _pierceCount = 0;
        
        Release = release;
        _isAOE = isAOE;
        sr = GetComponent<SpriteRenderer>();
        _audioManager = AudioManager.Instance;

        if(isAOE)
            _audioManager.PlaySFX("ShootAOE");
        else
            _audioManager.PlaySFX("Shoot");

        this.speed = speed;
        damage = SkillFunctions.CalculateBulletDamage(dmg);
        sr.sprite = sprites[sprite];
        StartCoroutine(Decay(towerManager));
    }

    private void Update()
    {
        // Speed is in world units per second along the bullet's own up axis, so the rotation set
        // before Init decides the direction.
        transform.Translate(Vector3.up * speed * Time.deltaTime);
    }
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.CompareTag("Enemy")) return;

        // A single-target bullet can hit several enemies in turn: each hit raises the count, and
        // the bullet is released once SkillFunctions.CanPierce rejects the new count.
        if (!_isAOE)
        {
            var enemy = collision.GetComponent<EnemyLogic>();
            enemy.TakeDamage(damage);
            
            _pierceCount++;
            if (!SkillFunctions.CanPierce(_pierceCount))
                Release.Invoke();
            
        }
        else
        {
            // Radius 3 in world units around the impact point, limited to the Enemies layer;
            // colliders without EnemyLogic are skipped.
            Collider2D[] nearbyEnemies = Physics2D.OverlapCircleAll(transform.position, 3, _enemyLayer);
            _audioManager.PlaySFX("Explosion");
            foreach (var enemyCol in nearbyEnemies)
            {
                var enemy = enemyCol.GetComponent<EnemyLogic>();
                if(enemy != null)
                    enemy.TakeDamage(damage);
            }
            Release.Invoke();
        }
    }

    private IEnumerator Decay(TowerManager towerManager)
    {
        yield return towerManager.BulletDecayTime;
        Release.Invoke();
    }
}
