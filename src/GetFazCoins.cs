/*
 * Keeps a text label in sync with the shop's coin balance, refreshing it on every purchase.
 */
using TMPro;
using UnityEngine;

public class GetFazCoins : MonoBehaviour
{
	private ShopManager _shopManager;
	private TextMeshProUGUI _amount;

	private void Awake()
	{
		_amount = GetComponent<TextMeshProUGUI>();
		_shopManager = Singleton<ShopManager>.Instance;
		_shopManager.onPurchase += OnChange;
		// The first call fills the label immediately, before any purchase event arrives.
		OnChange();
	}

	private void OnChange()
	{
		_amount.SetText($"{_shopManager.FazCoins}");
	}

	private void OnDestroy()
	{
		// Unsubscribing stops the shop from calling into a destroyed label.
		_shopManager.onPurchase -= OnChange;
	}
}
