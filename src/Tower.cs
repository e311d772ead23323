/*
 * Base class for towers that the player drags into place. Init caches the managers and components,
 * hides the sprite and starts Placing. Each frame, Placing follows the cursor, tints the ghost
 * according to overlap, records whether the tower sits on the table zone, and on a left click asks
 * the tower manager to place it. The loop ends only once placed becomes true, which it does not
 * set itself; OnPlace then loads the level-0 stats through Upgrade and shows the sprite.
 * Subclasses extend OnPlace and OnUpgrade. Placed towers enlarge on hover and may strike back at
 * enemies that touch them, losing health if destroyable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tower : MonoBehaviour
{
    public bool placed { get; set; }
    public bool placeable { get; private set; }

    [SerializeField] private bool _destroyable;
    [SerializeField] private TowerStats[] _towerStats;

    private int _currentTowerLevel;
    private int _health;
    private Vector3 _offset = new Vector3(0, 0, 10);
    private Collider2D _collider;
    private Vector2 _defaultSize;
    private Vector2 _grandSize;
    private bool _onTable;
    private SpriteRenderer _ghost;
    private WaitForSeconds _placeDelay = new WaitForSeconds(0.05f);

    protected TowerStats _currentTowerStats;
    protected SpriteRenderer _spriteRenderer;
    protected ElementAnimator _elementAnimator;
    protected AudioManager _audioManager;
    protected WaveManager _waveManager;
    protected EnemyManager _enemyManager;
    protected TowerManager _towerManager;
    protected PlayerManager _playerManager;
    protected LayerMask _enemyLayer;
    protected LayerMask _towerLayer;
    protected SkillManager _skillManager;
    protected PowerupManager _powerupManager;

    public void Init(WaveManager waveManager, EnemyManager enemyManager, TowerManager towerManager, PlayerManager playerManager,
                              SkillManager skillManager, PowerupManager powerupManager)
    {
        placeable = false;

        _defaultSize = transform.localScale;
        // The hover size is the starting scale plus 0.1 on x and y, so a scale of (1,1) becomes
        // (1.1,1.1).
        _grandSize = transform.localScale;
        _grandSize.x += 0.1f; _grandSize.y += 0.1f;

        _health = SkillFunctions.GetTowerHealth();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _elementAnimator = GetComponent<ElementAnimator>();
        _audioManager = Singleton<AudioManager>.Instance;
        _waveManager = waveManager;
        _enemyManager = enemyManager;
        _towerManager = towerManager;
        _playerManager = playerManager;
        _skillManager = skillManager;
        _powerupManager = powerupManager;

        _collider = GetComponent<Collider2D>();
        _enemyLayer = LayerMask.GetMask("Enemies");
        _towerLayer = LayerMask.GetMask("Towers");
        _ghost = transform.GetChild(0).GetComponent<SpriteRenderer>();
        _spriteRenderer.enabled = false;

        StartCoroutine(Placing());
    }

    public IEnumerator Placing()
    {
        while (!placed)
        {
            if (this == null)
                yield break;

            transform.position = _towerManager.Camera.ScreenToWorldPoint(Input.mousePosition) + _offset;

            if (_collider.IsTouching(_towerManager.NoPlacementZone) || _collider.IsTouchingLayers(_towerLayer))
            {
                placeable = false;
            }
            else
            {
                placeable = true;
            }

            if (placeable && !placed)
            {
                _ghost.color = Color.white;
            }

            if (!placeable && !placed)
            {
                _ghost.color = Color.red;
            }

            if (_collider.IsTouching(_towerManager.TablePlacementZone))
            {
                _onTable = true;
            }
            else
            {
                _onTable = false;
            }

            if (placeable && Input.GetMouseButtonDown(0))
            {
                // After the 0.05 s wait, only the no-placement zone is checked again; if it now
                // overlaps, no placement happens and the loop waits for another click.
                yield return _placeDelay;

                if (!_collider.IsTouching(_towerManager.NoPlacementZone))
                {
                    _towerManager.PlaceTower(this);
                }
            }

            if (Input.GetMouseButtonDown(2) || Input.GetKeyDown(KeyCode.Escape))
            {
                _towerManager.CancelPlacingTower(this);
            }

            yield return null;
        }

        // This is reached only after placed turns true, so OnPlace runs once per placement.
        OnPlace();
    }

    private void OnMouseOver()
    {
        if (placed && !_towerManager.placingTower)
        {
            transform.localScale = _grandSize;
        }
    }

    private void OnMouseExit()
    {
        if (placed && !_towerManager.placingTower)
        {
            transform.localScale = _defaultSize;
        }
    }

    public void Upgrade()
    {
        _currentTowerLevel++;
        // OnPlace sets the level to -1 so the first Upgrade reads _towerStats[0]; each later call
        // advances one entry, so the array length limits how many upgrades can be read.
        _currentTowerStats = _towerStats[_currentTowerLevel];

        _spriteRenderer.sprite = _currentTowerStats.Sprites[0];
        // With an ElementAnimator, the animation restarts at frame 0 using the new level's sprite
        // list; without one, the first sprite stays as a static image.
        if (_elementAnimator == null)
        {
            _spriteRenderer.sprite = _currentTowerStats.Sprites[0];
        }
        else
        {
            _elementAnimator.CurrentFrame = 0;
            _elementAnimator.frame = _currentTowerStats.Sprites;
        }

        OnUpgrade();
    }

    public virtual void OnPlace()
    {
        _currentTowerLevel = -1;
        Upgrade();
        _spriteRenderer.enabled = true;
        _ghost.gameObject.SetActive(false);
    }

    public virtual void OnUpgrade()
    {

    }

    #region Getters
    public int CurrentTowerLevel
    {
        get { return _currentTowerLevel; }
    }

    public TowerStats[] TowerStats
    {
        get { return _towerStats; }
    }

    public bool IsDestroyable
    {
        get { return _destroyable; }
    }

    public bool IsOnTable
    {
        get { return _onTable; }
    }
    #endregion

    #region Temporary
    private void OnDestroy()
    {
        StopAllCoroutines();
        // Removing the tower from TowerList on destruction keeps the manager's list from holding
        // destroyed towers.
        _towerManager.TowerList.Remove(this);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.CompareTag("Enemy")) return;
        // Towers on the table, or not yet placed, ignore enemies entirely.
        if (IsOnTable || !placed) return;

        // Skill 16 adds a counter-strike whose damage depends on Basic or Mastered proficiency;
        // any other proficiency deals no damage.
        if (SkillFunctions.IsSkillValid(_skillManager.GetSkill(16)))
        {
            EnemyLogic enemy = collision.GetComponent<EnemyLogic>();
            if (_skillManager.GetSkill(16).Proficiency == SkillProficiency.Basic)
            {
                enemy.TakeDamage(SkillFunctions.BasicCounterStrike, false);
            }
            else if (_skillManager.GetSkill(16).Proficiency == SkillProficiency.Mastered)
            {
                enemy.TakeDamage(SkillFunctions.MasteredCounterStrike, false);
            }
        }

        // Only destroyable towers lose health, one point per enemy entering, starting from
        // SkillFunctions.GetTowerHealth, and they are destroyed at 0.
        if (!IsDestroyable) return;
        _health--;
        if (_health <= 0)
        {
            Destroy(gameObject);
        }
    }
    #endregion
}
