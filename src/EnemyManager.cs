/*
 * Spawns enemies for each round from a pool of EnemyLogic objects and tracks how many are spawned
 * and killed. When WaveManager starts a round, OnNewRoundStart sets the round quota, shortens the
 * spawn delay, adds newly unlocked enemy types to the spawnable list, and starts a coroutine that
 * calls SpawnEnemy at that delay. Each enemy receives KillEnemy as its death callback. KillEnemy
 * returns the enemy to the pool, updates the remaining-enemies text and raises OnAllEnemiesKilled
 * once the quota is met.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Pool;

public class EnemyManager : MonoBehaviour
{
    /*
    * Inspector variables
    */
    // Enemy stuff
    [SerializeField] private float _enemySpawnDelay;
    /// <summary>
    /// Lower bound for the spawn delay; OnNewRoundStart clamps the delay between this value and 1
    /// second.
    /// </summary>
    [SerializeField] private float _minEnemyDelay;

    /// <summary>
    /// New pooled enemies are instantiated at this position, parented under _enemyTransform.
    /// </summary>
    [SerializeField] private Vector2 _enemyBufferPosition = new Vector2(12f, -6f);
    [Space]
    [SerializeField] private int _enemiesToSpawn;
    /// <summary>
    /// Counts only normal enemies; the Opulent Freddy spawn is not counted, so it does not use up
    /// the round quota.
    /// </summary>
    [SerializeField] private int _enemiesSpawned;
    [SerializeField] private int _enemiesKilled;

    [Space]
    [SerializeField] private Text _enemyLeftText;
    [SerializeField] private EnemyLogic _enemyPrefab;
    [SerializeField] private Transform _enemyTransform;

    [Space]
    [SerializeField] private List<EnemyLogic> _enemies;
    /// <summary>
    /// Live normal enemies: SpawnNormal adds them and KillEnemy removes them. Opulent Freddy is
    /// never added.
    /// </summary>
    public List<EnemyLogic> Enemies => _enemies;

    /// <summary>
    /// Enemy types that can currently be picked. OnNewRoundStart only appends to this list, so
    /// types unlocked in earlier rounds stay in it for later rounds.
    /// </summary>
    private List<Enemy> _spawnableEnemies = new List<Enemy>();

    // Opulent freddy stuff
    [SerializeField] private Enemy _opulentFreddy;
    [SerializeField] private EnemyStats _opulentFreddyStats;
    
    public ObjectPool<EnemyLogic> EnemyPool { get; private set; }

    public PathNode[] StartingPathNodes;

    /* 
     * Singletons
     */
    GameManager _gameManager;
    EnemyDataHolder _enemyDataHolder;

    /*
     * External References
     */
    WaveManager _waveManager;
    SkillManager _skillManager;
    PlayerManager _playerManager;
    PowerupManager _powerupManager;

    /* 
     * Events 
     */
    public Action OnAllEnemiesKilled;

    private void Awake()
    {
        _gameManager = GameManager.Instance;
        _skillManager = SkillManager.Instance;
        _enemyDataHolder = EnemyDataHolder.Instance;

        _waveManager = GameObject.FindObjectOfType<WaveManager>();
        _playerManager = GameObject.FindObjectOfType<PlayerManager>();
        _powerupManager = GameObject.FindObjectOfType<PowerupManager>();

        // Get activates an enemy and Release deactivates it. With collectionCheck off, a double
        // release goes undetected. Up to 60 inactive enemies are kept; a release beyond that
        // destroys the object instead.
        EnemyPool = new ObjectPool<EnemyLogic>(
            createFunc: () => GameObject.Instantiate(_enemyPrefab, _enemyBufferPosition, Quaternion.identity, _enemyTransform),
            actionOnGet: (enemy) => enemy.gameObject.SetActive(true),
            actionOnRelease: (enemy) => enemy.gameObject.SetActive(false),
            actionOnDestroy: (enemy) => Destroy(enemy.gameObject),
            collectionCheck: false,
            defaultCapacity: 40,
            maxSize: 60
        );

        // Round starts drive all spawning; OnDestroy removes this handler again.
        _waveManager.OnRoundStart += OnNewRoundStart;
    }

    /*
     * Enemies
     */
    private bool _spawnOplFreddy;

    private void SpawnEnemy()
    {
        // The enemy is taken from the pool before its type is chosen, so SpawnNormal must hand it
        // back when no type is spawnable.
        EnemyLogic enemy = EnemyPool.Get();

        void SpawnNormal()
        {
            if (_spawnableEnemies.Count <= 0)
            {
                EnemyPool.Release(enemy);
                return;
            }

            _enemiesSpawned += 1;
            _enemies.Add(enemy);

            // Uniform pick; with 4 spawnable types the index runs from 0 to 3, since the int
            // overload excludes the upper bound.
            int randomIndex = UnityEngine.Random.Range(0, _spawnableEnemies.Count);

            if (_gameManager.Gamemode != Gamemode.Custom)
            {
                enemy.Init(KillEnemy, _playerManager, _powerupManager, _skillManager, this, StartingPathNodes, _spawnableEnemies[randomIndex], _spawnableEnemies[randomIndex].Stats, _gameManager.Map);
            }
            else
            {
                // In Custom mode, stats stored in CustomData override the enemy's default Stats;
                // types without an entry fall back to their own Stats.
                if (_enemyDataHolder.CustomData.ContainsKey(_spawnableEnemies[randomIndex]))
                    enemy.Init(KillEnemy, _playerManager, _powerupManager, _skillManager, this, StartingPathNodes, _spawnableEnemies[randomIndex], _enemyDataHolder.CustomData[_spawnableEnemies[randomIndex]], _gameManager.Map);
                else
                    enemy.Init(KillEnemy, _playerManager, _powerupManager, _skillManager, this, StartingPathNodes, _spawnableEnemies[randomIndex], _spawnableEnemies[randomIndex].Stats, _gameManager.Map);
            }
        }

        // The flag set in OnNewRoundStart is cleared by the first spawn that uses it, giving at
        // most one Opulent Freddy per round. Rush mode skips it.
        if (_gameManager.Gamemode != Gamemode.Rush && _spawnOplFreddy)
        {
            enemy.Init(KillEnemy, _playerManager, _powerupManager, _skillManager, this, StartingPathNodes, _opulentFreddy, _opulentFreddyStats, _gameManager.Map);
            _spawnOplFreddy = false;
        }
        else
        {
            SpawnNormal();
        }
    }

    /// <summary>
    /// Passed to every enemy through Init. The player is rewarded only when touchedTable is false.
    /// </summary>
    private void KillEnemy(EnemyLogic enemy, bool touchedTable)
    {
        EnemyPool.Release(enemy);

        // Opulent Freddy is recognised by its base data and does not count toward the quota, so
        // its death never raises OnAllEnemiesKilled.
        if (enemy.BaseData == _opulentFreddy)
        {
            if (!touchedTable)
                _playerManager.TryInfiniteMoney();
        }
        else
        {
            _enemiesKilled += 1;
            _gameManager.LastAmountEnemiesKilled = _enemiesKilled;

            _enemies.Remove(enemy);

            if (!touchedTable)
                _playerManager.OnEnemyKilled();

            // With a quota of 15 and 16 kills the difference is -1, which is shown as 0.
            _enemyLeftText.text = Mathf.Clamp(_enemiesToSpawn - _enemiesKilled, 0,99999).ToString();

            // If all enemies are now dead, tell WaveMaanger
            if (_enemiesKilled >= _enemiesToSpawn)
            {
                OnAllEnemiesKilled?.Invoke();
            }
        }
    }
    /*
     * Listening
     */
    private void OnNewRoundStart()
    {
        // Stops the previous round's spawn loop, including the endless Rush loop, before a new one
        // starts.
        StopAllCoroutines();

        if (SkillFunctions.IsSkillValid(_skillManager.GetSkill(6))) 
        {
            // This is only rolled when skill 6 is valid; otherwise the flag keeps its current
            // value.
            _spawnOplFreddy = SkillFunctions.SpawnOplFreddy();
        }

        if (_gameManager.Gamemode != Gamemode.Rush)
        {
            // Round 3 gives a quota of 15. In Rush mode the quota and counters are left unchanged.
            _enemiesToSpawn = _waveManager.CurrentRound * 5;
            _enemiesSpawned = 0;
            _enemiesKilled = 0;

            _enemyLeftText.text = Mathf.Clamp(_enemiesToSpawn - _enemiesKilled, 0, 99999).ToString();
        }

        // The delay shrinks by 0.015 s each round, so 0.5 becomes 0.485, and a starting value of
        // 1.2 is clamped to 1. WaitForSeconds uses scaled time, so pausing and fast-forward affect
        // spawning.
        _enemySpawnDelay -= 0.015f;
        _enemySpawnDelay = Mathf.Clamp(_enemySpawnDelay, _minEnemyDelay, 1f);
        WaitForSeconds delay = new WaitForSeconds(_enemySpawnDelay);

        // Linear membership test that keeps a type from being added twice.
        bool EnemyIn(Enemy enemy)
        {
            bool inside = false;
            if (_spawnableEnemies.Count <= 0)
                return false;

            foreach (Enemy spawnableEnemy in _spawnableEnemies)
                if (spawnableEnemy == enemy)
                    inside = true;

            return inside;
        }

        // Adds every type whose StartingRound has been reached. Preset data is used except in
        // Custom mode, which reads the CustomData keys and their stats.
        if (_gameManager.Gamemode != Gamemode.Custom)
        {
            // Loop through preset enemies
            for (int i = 0; i < _enemyDataHolder.Enemies.Length; i++)
                if (_waveManager.CurrentRound >= _enemyDataHolder.Enemies[i].Stats.StartingRound)
                {
                    if (!EnemyIn(_enemyDataHolder.Enemies[i]))
                        _spawnableEnemies.Add(_enemyDataHolder.Enemies[i]);
                }
        }
        else
        {
            // Loop through custom enemies
            foreach (KeyValuePair<Enemy, EnemyStats> enemyKVP in _enemyDataHolder.CustomData)
                if (_waveManager.CurrentRound >= enemyKVP.Value.StartingRound)
                {
                    if (!EnemyIn(enemyKVP.Key))
                        _spawnableEnemies.Add(enemyKVP.Key);
                }
        }

        // Start spawning enemies
        if (_gameManager.Gamemode != Gamemode.Rush)
        {
            StartCoroutine(SpawnEachEnemy());
        }
        else
        {
            StartCoroutine(SpawnEndlessEnemies());
        }

        // Both local coroutines share the delay computed above. Only a normal spawn increments
        // _enemiesSpawned. A Freddy spawn or an empty spawnable list therefore costs an extra
        // iteration, and the loop keeps retrying until the quota is reached.
        IEnumerator SpawnEachEnemy()
        {
            while (_enemiesSpawned < _enemiesToSpawn)
            {
                SpawnEnemy();
                yield return delay;
            }
        }

        // The Rush loop runs until the next round start, or until the object's destruction stops
        // it.
        IEnumerator SpawnEndlessEnemies()
        {
            while (true)
            {
                SpawnEnemy();
                yield return delay;
            }
        }
    }

    private void OnDestroy()
    {
        _waveManager.OnRoundStart -= OnNewRoundStart;
    }
}
