/*
 * Drives a map button in the shop from the bought state of its ShopItem (found by _itemID). When
 * the map is bought, the button shows the unlocked visuals and the map icon. A click then plays a
 * sound, opens the gamemode submenu and selects the matching map on MainMenuManager. When it is
 * not bought, the button shows the lock and a click plays an error sound. Awake applies the state
 * once and then subscribes to the item's OnPurchase; OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds each button for map purchases in the <see cref="MainMenuManager"/>
/// </summary>
public class MapShopItemHolder : MonoBehaviour
{
    [SerializeField]
    private int _itemID;

    [SerializeField]
    private Map _map;

    [SerializeField]
    private GameObject _unlock;

    [SerializeField]
    private GameObject _lock;

    [SerializeField]
    private GameObject _mapIcon;

    [SerializeField]
    private Submenu _gamemodesSubmenu;

    private Button _button;
    private ShopManager _shopManager;
    private MainMenuManager _mainMenuManager;

    private void Awake()
    {
        _shopManager = ShopManager.Instance;
        _mainMenuManager = FindObjectOfType<MainMenuManager>();

        _button = GetComponent<Button>();
        // _button must be fetched before this call, since OnPurchase rebinds its listeners.
        OnPurchase();

        _shopManager.GetShopItem(_itemID).OnPurchase += OnPurchase;
    }

    //after one is purchased do stuff
    private void OnPurchase()
    {
        var item = _shopManager.GetShopItem(_itemID);
        // Listeners are cleared up front for both branches, so repeated purchase events never
        // leave listeners from an earlier state.
        _button.onClick.RemoveAllListeners();
        if (item.Purchased)
        {
            _unlock.SetActive(true);
            _lock.SetActive(false);
            _mapIcon.SetActive(true);

            // Listeners run in the order they are added: first the sound, then the submenu, then
            // the map setter from the switch below.
            _button.onClick.AddListener(() =>
            {
                _mainMenuManager.PlaySound("ButtonClick1");
            });

            _button.onClick.AddListener(() =>
            {
                _mainMenuManager.OpenSubmenu(_gamemodesSubmenu);
            });

            // A _map value with no case adds no setter, so the click still opens the submenu but
            // selects no map.
            switch (_map)
            {
                case Map.PartyRoom:
                    _button.onClick.AddListener(() => _mainMenuManager.SetParty());
                    break;

                case Map.Fright:
                    _button.onClick.AddListener(() => _mainMenuManager.SetFright());
                    break;

                case Map.Bedroom:
                    _button.onClick.AddListener(() => _mainMenuManager.SetBedroom());
                    break;

                case Map.Hallway:
                    _button.onClick.AddListener(() => _mainMenuManager.SetHallway());
                    break;

                case Map.Scooping:
                    _button.onClick.AddListener(() => _mainMenuManager.SetScooping());
                    break;
            }
        }
        else
        {
            _unlock.SetActive(false);
            _lock.SetActive(true);
            _mapIcon.SetActive(false);
            _button.onClick.AddListener(() => _mainMenuManager.PlaySound("Error"));
        }
    }

    private void OnDestroy()
    {
        // The handler is removed so the ShopItem, held by ShopManager, stops calling this
        // destroyed holder.
        _shopManager.GetShopItem(_itemID).OnPurchase -= OnPurchase;
    }
}
