/*
 * Runs tower purchase, placement, selling and upgrading from mouse and key input, and pools the
 * bullets towers fire. A purchase instantiates the prefab and enters placement mode. Money is only
 * taken when PlaceTower commits the tower and adds it to TowerList, while CancelPlacingTower
 * destroys it. Clicks are raycast against placed towers: left opens the upgrade menu, right sells,
 * and middle, Tab or Space upgrade directly. The selected tower is shared by the menu,
 * UpgradeTower and CheckForUpgradeCost, and skill 12 decides whether upgrades stop at level 3 or
 * at the last stats entry.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Pool;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public class TowerManager : MonoBehaviour
{
    /// <summary>
    /// World position where the pool instantiates each new bullet.
    /// </summary>
    private Vector2 _bulletBufferPosition = new(12, -6);

    [SerializeField] private Transform towerGroup;
    [SerializeField] private GameObject placeTowerbuttons;
    [SerializeField] private GameObject _mustache;
    public Collider2D NoPlacementZone;
    public Collider2D TablePlacementZone;

    [SerializeField] private Transform TowerGrid;
    [SerializeField] private Button _cancelButton;
    [SerializeField] private GameObject insFundsText;

    [Header("Upgrades")]
    
    [SerializeField] private GameObject UpgradesMenu;
    [SerializeField] private GameObject _raycastBlock;
    [SerializeField] private GameObject UpgradeMenuNormal;
    [SerializeField] private GameObject UpgradeMenuMax;
    [SerializeField] private Text UpgradeCostText;
    [SerializeField] private Image CurrentUpgradeIcon;
    [SerializeField] private Image NextUpgradeIcon;
    [SerializeField] private Image MaxUpgradeIcon;
    [SerializeField] private Text UpgradeCurrentText;
    [SerializeField] private Text UpgradeNextText;
    [SerializeField] private Button upgradeButton;
    [SerializeField] private TooltipUI tooltip;

    [SerializeField] private Bullet _bulletPrefab;
    [SerializeField] private RegHubHeart _regHubHeart;

    [Space]
    [SerializeField] private List<GameObject> _buttonList;
    public List<Tower> TowerList;

    /// <summary>
    /// A single 2.5-second wait instance, public so it can be yielded repeatedly without allocating
    /// a new one each time.
    /// </summary>
    public WaitForSeconds BulletDecayTime = new(2.5f);

    private Tower _currentlySelectedTower;

    private WaveManager waveManager;
    private EnemyManager _enemyManager;
    private GameManager _gameManager;
    private AudioManager _audioManager;
    private PlayerManager _playerManager;
    private SkillManager _skillManager;
    private PowerupManager _powerupManager;
    public ObjectPool<Bullet> BulletPool { get; private set; }

    /// <summary>
    /// Set by BuyTower and cleared by PlaceTower or CancelPlacingTower. While it is set, clicks
    /// neither open the menu nor quick-upgrade.
    /// </summary>
    [HideInInspector] public bool placingTower;
    [HideInInspector] public bool isUpgradesOpened;
    [HideInInspector] public List<RegHub> RegHubs;
    public GameObject PlaceTowerButtons => placeTowerbuttons;
    public Camera Camera { get; private set; }
    public CameraShake CameraShake { get; private set; }

    /// <summary>
    /// The tower instantiated by BuyTower that is not yet placed; ClickCancel passes it to
    /// CancelPlacingTower.
    /// </summary>
    private Tower _currentPlacingTower;

    private void Awake()
    {
        _gameManager = Singleton<GameManager>.Instance;
        _audioManager = Singleton<AudioManager>.Instance;
        _skillManager = Singleton<SkillManager>.Instance;
        waveManager = FindObjectOfType<WaveManager>();
        _enemyManager = FindObjectOfType<EnemyManager>();
        _playerManager = FindObjectOfType<PlayerManager>();
        _powerupManager = FindObjectOfType<PowerupManager>();

        Camera = Camera.main;
        CameraShake = Camera.GetComponent<CameraShake>();
        
        UpgradeMenuNormal.SetActive(false);
        UpgradeMenuMax.SetActive(false);

        _cancelButton.onClick.AddListener(ClickCancel);
        _cancelButton.gameObject.SetActive(false);

        waveManager.OnRoundStart += OnNewRoundStart;

        // The pool creates bullets at the buffer position under this manager. It activates them on
        // Get and deactivates them on Release, and it destroys them when released beyond the 1200
        // it keeps. Collection checks are off and the initial capacity is 60.
        BulletPool = new ObjectPool<Bullet>(() => { return Instantiate(_bulletPrefab, _bulletBufferPosition, Quaternion.identity, transform); },
            bullet => { bullet.gameObject.SetActive(true); },
            bullet => { bullet.gameObject.SetActive(false); },
            bullet => { Destroy(bullet.gameObject); }, false, 60, 1200);

        placeTowerbuttons.SetActive(false);

        // The mustache object is active only when the game manager's option is on; each branch
        // sets its state explicitly.
        if (_gameManager.IsMustacheOn)
        {
            _mustache.SetActive(true);
            return;
        }

        _mustache.SetActive(false);
    }

    private void Update()
    {
        // Left click opens the menu and right click sells. Middle click, Tab or Space upgrade the
        // tower under the cursor without opening the menu.
        if (Input.GetMouseButtonDown(0)) TryOpenTowerMenu();
        if (Input.GetMouseButtonDown(1)) TrySell();
        if (Input.GetMouseButtonDown(2) || Input.GetKeyDown(KeyCode.Tab) || Input.GetKeyDown(KeyCode.Space)) QuickUpgrade();
    }

    private void TrySell()
    {
        // Mouse x and y are converted to world space separately and combined. A raycast with zero
        // direction then returns the collider at that point. Only colliders tagged Tower whose
        // Tower is placed count, so a tower still being placed is not sold.
        var hit = Physics2D.Raycast(
            new Vector2(Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, 0, 0)).x,
                Camera.ScreenToWorldPoint(new Vector3(0, Input.mousePosition.y, 0)).y), Vector2.zero);
        if (!hit.collider || !hit.collider.CompareTag("Tower") || !hit.collider.GetComponent<Tower>().placed) return;
        SellTower(hit.collider.GetComponent<Tower>());
    }

    public void SellTower(Tower tower)
    {
        // The refund uses only the price of the tower's current level. At level 0 it is the price
        // minus 20, so 100 gives 80. Higher levels pay the price divided by 1.1 and truncated, so
        // 150 gives 136.
        if (tower.CurrentTowerLevel == 0)
            _playerManager.AddMoney(tower.TowerStats[tower.CurrentTowerLevel].Price - 20);
        else
            _playerManager.AddMoney((int)(tower.TowerStats[tower.CurrentTowerLevel].Price / 1.1f));

        _audioManager.PlaySFX("SellTower");
        _playerManager.OnTowerSell();
        Destroy(tower.gameObject);
    }

    public void SellTowerInMenu()
    {
        SellTower(_currentlySelectedTower);
        CloseTowerMenu();
    }

    public void BuyTower(TowerButton towerButton)
    {
        // A time scale of zero means the game is paused, so purchases are ignored.
        if (Time.timeScale == 0f) return;
        if (_playerManager.money < towerButton.price)
        {
            insFundsText.SetActive(true);
            _audioManager.PlaySFX("Error");
            return;
        }
        // Money is only checked here; PlaceTower deducts it.
        insFundsText.SetActive(false);
        tooltip.Hide();
        
        ToggleButtons(false);
        // Desktop shows the placement buttons, while mobile shows the cancel button instead.
        if (!Application.isMobilePlatform) placeTowerbuttons.SetActive(true);
        if (Application.isMobilePlatform) _cancelButton.gameObject.SetActive(true);
        NoPlacementZone.gameObject.SetActive(true);
        TablePlacementZone.gameObject.SetActive(true);
        _audioManager.PlaySFX("BuyTower");
        
        // Init hands the tower the managers it uses. Its placed flag stays false until PlaceTower
        // sets it.
        var tower = Instantiate(towerButton.prefab);
        var towerComponent = tower.GetComponent<Tower>();
        _currentPlacingTower = towerComponent;
        placingTower = true;
        tower.transform.SetParent(towerGroup);
        
        towerComponent.Init(waveManager, _enemyManager, this, _playerManager, _skillManager, _powerupManager);
    }

    private void ClickCancel()
    {
        CancelPlacingTower(_currentPlacingTower);
    }

    public void PlaceTower(Tower tower)
    {
        // Placement is refused while the camera is shaking, so the tower stays in placement mode.
        if (CameraShake.shakeAmount > 0f) return;
        // Charges the price of the tower's current level at the moment of placement.
        _playerManager.TakeAwayMoney(tower.TowerStats[tower.CurrentTowerLevel].Price);
        _currentPlacingTower = null;
        NoPlacementZone.gameObject.SetActive(false);
        TablePlacementZone.gameObject.SetActive(false);
        _audioManager.PlaySFX("PlaceTower");
        tower.placed = true;
        TowerList.Add(tower);
        ToggleButtons(true);
        placeTowerbuttons.SetActive(false);
        _cancelButton.gameObject.SetActive(false);
        
        _playerManager.OnTowerPlace();

        placingTower = false;
    }

    public void CancelPlacingTower(Tower tower)
    {
        // No money has been taken yet, so cancelling only destroys the tower and restores the
        // purchase UI.
        Destroy(tower.gameObject);
        _currentPlacingTower = null;
        placingTower = false;
        NoPlacementZone.gameObject.SetActive(false);
        TablePlacementZone.gameObject.SetActive(false);
        _cancelButton.gameObject.SetActive(false);
        ToggleButtons(true);
        placeTowerbuttons.SetActive(false);
    }

    private void TryOpenTowerMenu()
    {
        // Clicks are ignored while the menu is already open, the game is paused or a tower is
        // being placed.
        if (isUpgradesOpened || Time.timeScale == 0f || placingTower) return;
        var hit = Physics2D.Raycast(
            new Vector2(Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, 0, 0)).x,
                Camera.ScreenToWorldPoint(new Vector3(0, Input.mousePosition.y, 0)).y), Vector2.zero);
        if (!hit.collider || !hit.collider.CompareTag("Tower") || !hit.collider.GetComponent<Tower>().placed) return;
        _currentlySelectedTower = hit.collider.GetComponent<Tower>();
        OpenTowerMenu();
    }

    private void OpenTowerMenu()
    {
        UpgradeMenuMax.SetActive(false);
        isUpgradesOpened = true;
        UpgradesMenu.SetActive(true);
        _raycastBlock.SetActive(true);
        CheckForUpgradeCost(_currentlySelectedTower);
        _audioManager.PlaySFX("Click1");
    }

    public void CloseTowerMenu()
    {
        UpgradeMenuNormal.SetActive(false);
        UpgradeMenuMax.SetActive(false);
        UpgradesMenu.SetActive(false);
        _raycastBlock.SetActive(false);
        _currentlySelectedTower = null;
        isUpgradesOpened = false;
        _audioManager.PlaySFX("Click2");
    }

    public void UpgradeTower()
    {

        if (_currentlySelectedTower == null) return;

        // The max-level test comes first, so the short-circuiting or never reads the stats entry
        // past the end. The cost is the next level's price as adjusted by SkillFunctions.
        if (_currentlySelectedTower.CurrentTowerLevel ==
            _currentlySelectedTower.TowerStats.Length - 1 ||
            _playerManager.money <
            SkillFunctions.CalculateTowerUpgradeCost(_currentlySelectedTower.TowerStats[_currentlySelectedTower
                .CurrentTowerLevel + 1].Price)) return;

        // Going past level 3 also requires skill 12 to be valid.
        if (_currentlySelectedTower.CurrentTowerLevel == 3 && !SkillFunctions.IsSkillValid(_skillManager.GetSkill(12))) return;
        
        _playerManager.TakeAwayMoney(SkillFunctions.CalculateTowerUpgradeCost(_currentlySelectedTower
            .TowerStats[_currentlySelectedTower.CurrentTowerLevel + 1].Price));

        _currentlySelectedTower.Upgrade();
        // Refreshes the menu so it shows the new level and the next cost, or the max panel.
        CheckForUpgradeCost(_currentlySelectedTower);
        _audioManager.PlaySFX("TowerUpgrade");

    }

    private void QuickUpgrade()
    {
        
        // Uses the same guards and hit test as opening the menu, but upgrades the tower directly;
        // UpgradeTower enforces the level cap and the cost.
        if (isUpgradesOpened || Time.timeScale == 0f || placingTower) return;
        var hit = Physics2D.Raycast(
            new Vector2(Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, 0, 0)).x,
                Camera.ScreenToWorldPoint(new Vector3(0, Input.mousePosition.y, 0)).y), Vector2.zero);
        if (!hit.collider || !hit.collider.CompareTag("Tower") || !hit.collider.GetComponent<Tower>().placed) return;
        _currentlySelectedTower = hit.collider.GetComponent<Tower>();
        UpgradeTower();
    }

    public void CheckForUpgradeCost(Tower tower)
    {
        if (tower == null) return;
        // The highest level is the last stats entry when skill 12 is valid, and 3 otherwise. For
        // example, a tower with 6 stats entries at level 3 shows the max panel without the skill
        // and the normal panel with it.
        if (SkillFunctions.IsSkillValid(_skillManager.GetSkill(12)))
        {
            if (tower.CurrentTowerLevel >= tower.TowerStats.Length - 1)
            {
                // In this branch the max panel is set only when the upgrade menu is active.
                if (UpgradesMenu.activeInHierarchy)
                {
                    MaxUpgradeIcon.sprite = tower.TowerStats[tower.CurrentTowerLevel].Icon;
                    UpgradeMenuMax.SetActive(true);
                }
                return;
            }
        }
        else if (tower.CurrentTowerLevel >= 3)
        {
            MaxUpgradeIcon.sprite = tower.TowerStats[tower.CurrentTowerLevel].Icon;
            UpgradeMenuMax.SetActive(true);
            return;
        }
        
        UpgradeMenuNormal.SetActive(true);
        
        CurrentUpgradeIcon.sprite = tower.TowerStats[tower.CurrentTowerLevel].Icon;
        NextUpgradeIcon.sprite = tower.TowerStats[tower.CurrentTowerLevel + 1].Icon;
        UpgradeCostText.text = "$" + SkillFunctions
            .CalculateTowerUpgradeCost(tower.TowerStats[tower.CurrentTowerLevel + 1].Price);
        UpgradeCurrentText.text = tower.TowerStats[tower.CurrentTowerLevel].Name;
        UpgradeNextText.text = tower.TowerStats[tower.CurrentTowerLevel + 1].Name;

        // The upgrade button is enabled only when money covers the adjusted cost, which matches
        // the check in UpgradeTower.
        if (_playerManager.money <
            SkillFunctions.CalculateTowerUpgradeCost(tower.TowerStats[tower.CurrentTowerLevel + 1].Price))
            upgradeButton.interactable = false;
        else
            upgradeButton.interactable = true;
    }

    public void CheckTowerCosts()
    {
        // Each child of the grid is expected to carry a TowerButton. Buttons the player cannot
        // afford are drawn monochrome.
        foreach (Transform child in TowerGrid)
        {
            var button = child.GetComponent<TowerButton>();
            if (_playerManager.money >= button.price)
                button.SetSpriteMonochrome(false);
            else
                button.SetSpriteMonochrome(true);
        }
    }

    private void OnNewRoundStart()
    {
        // At each round start, the list of placed towers is handed to SkillFunctions for a random
        // upgrade.
        SkillFunctions.RandomUpgradeTower(TowerList, this);
    }

    public int CalculateRegHubHPoutput()
    {
        var total = 0;

        // With no hubs the method returns 0 without showing the heart or playing the sound.
        if (RegHubs.Count <= 0) return 0;

        // Potency is truncated per hub before summing, so two hubs of 2.5 and 3 give 2 plus 3,
        // which is 5.
        foreach (var hub in RegHubs) total += (int)hub.TowerStats[hub.CurrentTowerLevel].Potency;

        _regHubHeart.gameObject.SetActive(true);
        _audioManager.PlaySFX("RegHub");
        return total;
    }

    public void ToggleButtons(bool toggle)
    {
        // Shows or hides every purchase button; BuyTower hides them during placement and placing
        // or cancelling shows them again.
        foreach (var button in _buttonList) button.gameObject.SetActive(toggle);
    }
}
