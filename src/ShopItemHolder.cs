/*
 * Fills one shop panel from a ShopItem (found by _itemID) and lets the player buy it. Awake writes
 * the name, description and price, wires the button to Buy, and shows either the owned or the
 * purchasable state. Buy switches to the owned state only when ShopManager.BuyItem reports
 * success.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attached the one of the panels in the shop screen of the main menu
/// </summary>
public class ShopItemHolder : MonoBehaviour
{
    private ShopManager _shopManager;

    [SerializeField]
    private int _itemID;

    [SerializeField]
    private TextMeshProUGUI _nameText;

    [SerializeField]
    private TextMeshProUGUI _descText;

    [SerializeField]
    private TextMeshProUGUI _priceText;

    [SerializeField]
    private Button _button;

    [SerializeField]
    private GameObject _checkmark;

    [SerializeField]
    private GameObject _ownRibbon;

    private ShopItem _item;

    private void Awake()
    {
        _shopManager = ShopManager.Instance;
        _item = _shopManager.GetShopItem(_itemID);

        // Drops the first three characters of the name and upper-cases the rest; a name shorter
        // than three characters makes the range throw.
        _nameText.SetText(_item.Name[3..].ToUpper());
        _descText.SetText(_item.Description);
        _priceText.SetText($"Price: {_item.Price}");

        _button.onClick.AddListener(() => Buy());

        // just in case the player closes the main menu and opens it back up
        if (_item.Purchased)
        {
            Own();
        }
        else
        {
            _checkmark.SetActive(false);
            _ownRibbon.SetActive(false);
            _button.interactable = true;
            _button.GetComponentInChildren<TextMeshProUGUI>().SetText("PURCHASE");
        }
    }

    private void Buy()
    {
        // On failure, BuyItem has already played the error sound, so the panel stays as it is.
        if (_shopManager.BuyItem(_item))
        {
            Own();
        }
    }

    private void Own()
    {
        _checkmark.SetActive(true);
        _ownRibbon.SetActive(true);
        // Once owned, the button is disabled, so the item cannot be bought twice from this panel.
        _button.interactable = false;
        _button.GetComponentInChildren<TextMeshProUGUI>().SetText("ITEM PURCHASED");
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveAllListeners();
    }
}
