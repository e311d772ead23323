/*
 * Keeps a gamemode button in the shop screen in step with whether its ShopItem (found by _itemID)
 * is bought. Awake subscribes OnChange to that item's OnPurchase event and runs it once. OnChange
 * swaps the lock and unlocked visuals and rebinds the click. OnDestroy removes the subscription.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attached to the gamemode buttons in the shop screen of the main menu
/// </summary>
public class GamemodeShopItemHolder : MonoBehaviour
{
    [SerializeField]
    private int _itemID;

    [SerializeField]
    private Gamemode _gamemode;

    [SerializeField]
    private GameObject _lock;

    [SerializeField]
    private GameObject _unlocked;

    private ShopManager _shopManager;
    private AudioManager _audioManager;

    private Button _button;
    private MainMenuManager _mainMenuManager;

    private void Awake()
    {
        _shopManager = ShopManager.Instance;
        _audioManager = AudioManager.Instance;
        _button = GetComponent<Button>();
        _mainMenuManager = FindObjectOfType<MainMenuManager>();

        // Subscribing here means a purchase made later in the shop rebinds this button without
        // reopening the menu.
        _shopManager.GetShopItem(_itemID).OnPurchase += OnChange;

        OnChange();
    }

    private void OnChange()
    {
        if (_shopManager.GetShopItem(_itemID).Purchased)
        {
            // Listeners are cleared first so they don't stack, because OnChange runs again on
            // every purchase event.
            _button.onClick.RemoveAllListeners();

            _lock.gameObject.SetActive(false);
            _unlocked.gameObject.SetActive(true);

            _button.onClick.AddListener(() =>
            {
                switch (_gamemode)
                {
                    case Gamemode.Fun:
                        _mainMenuManager.SetFun();
                        break;

                    case Gamemode.Rush:
                        _mainMenuManager.SetRush();
                        break;

                    case Gamemode.Nightmare:
                        _mainMenuManager.SetNightmare();
                        break;

                    case Gamemode.Custom:
                        _mainMenuManager.SetCustom();
                        break;
                }

                // Custom leads to the custom night screen instead of a game; every other mode
                // starts the game right after its Set call above.
                if (_gamemode != Gamemode.Custom)
                {
                    _mainMenuManager.GotoGame();
                }
                else
                {
                    _mainMenuManager.GotoCustomNightScreen();
                }
            });
        }
        else
        {
            _button.onClick.RemoveAllListeners();

            _lock.gameObject.SetActive(true);
            _unlocked.gameObject.SetActive(false);

            // A locked mode only plays the error sound when clicked.
            _button.onClick.AddListener(() => _audioManager.PlaySFX("Error"));
        }
    }

    private void OnDestroy()
    {
        // The ShopItem is held by ShopManager and outlives this holder, so the handler is removed
        // to stop purchases calling into a destroyed object.
        _shopManager.GetShopItem(_itemID).OnPurchase -= OnChange;
    }
}
