/*
 * A shop button that starts buying its prefab's tower. Awake reads the price and appends it to the
 * tooltip, then wires the click to BuyTower. This always happens for a negative shop ID, and
 * otherwise only if that shop item is purchased. An unpurchased item instead shows the lock,
 * disables the tooltip and disables this component. While enabled, the hotkey clicks the button
 * unless upgrades are open or a tower is being placed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerButton : MonoBehaviour
{
    [HideInInspector] public int price;
    public KeyCode hotkey;
    public GameObject prefab;
    public Material monochrome;
    [SerializeField] private int _itemShopID;
    [SerializeField] private GameObject _lockedObj;

    private TowerManager _towerManager;
    private ShopManager _shopManager;
    private Image icon;
    private Button button;
    private TooltipHolder _tooltipHolder;
    private Tower tower;

    private void Awake()
    {
        _towerManager = FindObjectOfType<TowerManager>();
        button = GetComponent<Button>();
        tower = prefab.GetComponent<Tower>();
        // On the prefab the level field keeps its default of 0, so this reads the level-0 price,
        // the same one the tooltip shows.
        price = tower.TowerStats[tower.CurrentTowerLevel].Price;
        icon = transform.GetChild(0).GetComponent<Image>();
        _shopManager = Singleton<ShopManager>.Instance;
        _tooltipHolder = GetComponent<TooltipHolder>();
        _tooltipHolder.text += $"\n<color=yellow>Price: ${tower.TowerStats[0].Price}</color>";

        if (_itemShopID < 0)
        {
            button.onClick.AddListener(() =>
            {
                _towerManager.BuyTower(this);
            });
            // Free buttons return early and skip the shop lookups below.
            return;
        }
        else if (_shopManager.GetShopItem(_itemShopID).Purchased)
        {
            button.onClick.AddListener(() =>
            {
                _towerManager.BuyTower(this);
            });

            _lockedObj.SetActive(false);
        }
        if (!_shopManager.GetShopItem(_itemShopID).Purchased)
        {
            _lockedObj.SetActive(true);
            _tooltipHolder.enabled = false;
            this.enabled = false;
        }
    }

    private void Update()
    {
        // Unpurchased items with a positive ID are skipped here; an ID of 0 or less is not
        // checked.
        if (_itemShopID > 0 && !_shopManager.GetShopItem(_itemShopID).Purchased) return;

        if (Input.GetKeyDown(hotkey) && _towerManager.isUpgradesOpened == false && _towerManager.placingTower == false)
        {
            button.onClick.Invoke();
        }
    }

    #region Outline
    public void SetSpriteMonochrome(bool toggle)
    {
        // Does nothing while the button is locked and disabled, or before Awake has found the
        // icon.
        if (!this.enabled || icon == null)
        {
            return;
        }

        if (toggle)
        {
            icon.material = monochrome;
        }
        else
        {
            icon.material = null;
        }
    }
    #endregion
}
