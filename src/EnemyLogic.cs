/*
 * Drives one enemy. Init sets its stats and places it on a random starting node, and Update then
 * walks it from node to node along NextNode links. When the links run out the enemy has reached
 * the table: it deals its damage unless a shield or a dodge stops it, then reports itself through
 * the kill callback with true. Dying to TakeDamage pays its point value and reports with false. In
 * both cases _targetNode ends up null, which stops further movement and further hits.
 */
using System;
using UnityEngine;

public class EnemyLogic : MonoBehaviour
{
    public bool inFlashlight;

    private Action<EnemyLogic, bool> _kill;
    private PlayerManager _playerManager;
    private PowerupManager _powerupManager;

    private Enemy _data;
    private EnemyStats _stats;
    private PathNode _targetNode;
    private int _health;
    private float _speed;

    public Enemy BaseData => _data;

    public void Init(Action<EnemyLogic, bool> kill, PlayerManager playerManager, PowerupManager powerupManager, SkillManager skillManager,
                     EnemyManager enemyManager, PathNode[] startingNodes, Enemy data, EnemyStats stats, Map map)
    {
        _kill = kill;
        _playerManager = playerManager;
        _powerupManager = powerupManager;
        _data = data;
        _stats = stats;
        _health = stats.Health;
        _speed = stats.Speed;
        inFlashlight = false;

        GetComponent<SpriteRenderer>().sprite = data.Icon;

        // The int overload of Random.Range excludes the upper bound, so every node can be picked;
        // an empty array fails here.
        _targetNode = startingNodes[UnityEngine.Random.Range(0, startingNodes.Length)];
        transform.position = _targetNode.transform.position;
    }

    private void Update()
    {
        // not walking: not set up yet, or already killed
        if (_targetNode == null) return;

        transform.position = Vector3.MoveTowards(transform.position, _targetNode.transform.position, _speed * Time.deltaTime);
        // MoveTowards returns the target itself once it is within one step, so the comparison
        // succeeds on arrival.
        if (transform.position != _targetNode.transform.position) return;

        _targetNode = _targetNode.NextNode;
        if (_targetNode == null)
        {
            ReachTable();
        }
    }

    private void ReachTable()
    {
        if (!_powerupManager.Shield.IsActive && !SkillFunctions.Dodge())
        {
            _playerManager.TakeDamage(_stats.Damage, _data);
        }

        _kill(this, true);
    }

    public void SetSlowSpeed(float potency)
    {
        // potency is the fraction taken off, so 0.25 on a speed of 2 gives 1.5. The result is
        // worked out from the base speed, so a second slow replaces the first rather than
        // compounding it.
        _speed = _stats.Speed * (1f - potency);
    }

    public void SetNormalSpeed()
    {
        _speed = _stats.Speed;
    }

    public void TakeDamage(int damage, bool canCrit = true)
    {
        if (_targetNode == null) return;

        if (_powerupManager.InstaKill.IsActive)
        {
            _health = 0;
        }
        else
        {
            // A crit doubles the hit, so 5 damage becomes 10; passing canCrit as false skips the
            // roll.
            if (canCrit && SkillFunctions.Crit()) damage *= 2;
            _health -= damage;
        }

        if (_health > 0) return;

        int money = _stats.PointValue;
        if (_powerupManager.DoublePoints.IsActive) money *= 2;
        // The bonuses multiply together: 10 points with double points active in Fun mode gives 20
        // times pointModifier.
        if (GameManager.Instance.Gamemode == Gamemode.Fun) money *= FunModeSettings.pointModifier;
        _playerManager.AddMoney(money);

        // Clearing the node before the callback means a second hit in the same frame returns early
        // instead of paying again.
        _targetNode = null;
        _kill(this, false);
    }
}
