/*
 * Holds the FazCoins balance and the ShopItem array. It buys items, awards coins after a game and
 * restores both from save data. GetShopPurchases and LoadPurchases exchange ownership as a bool
 * array in the same index order as _shopItems.
 */
using UnityEngine;

/// <summary>
/// Singleton class that handles custom shop logic
/// </summary>
public class ShopManager : Singleton<ShopManager>
{
    public int FazCoins
    {
        get => _fazcoins;
    }

    [SerializeField]
    private int _fazcoins;

    [SerializeField]
    private ShopItem[] _shopItems;

    private AudioManager _audioManager;

    public System.Action onPurchase;

    protected override void Init()
    {
    }

    private void Start()
    {
        _audioManager = AudioManager.Instance;
    }

    public bool BuyItem(ShopItem item)
    {
        // A price equal to the balance is allowed: a balance of 300 buys a 300 item and leaves 0.
        if (_fazcoins < item.Price || item.Purchased)
        {
            _audioManager.PlaySFX("Error");
            return false;
        }

        _audioManager.PlaySFX("BuyItem");
        _audioManager.PlaySFX("LevelUp");

        // The item is marked bought and the balance reduced before either event fires, so the
        // item's listeners and then the global ones see the new state.
        item.Purchased = true;

        _fazcoins -= item.Price;
        item.OnPurchase?.Invoke();
        onPurchase?.Invoke();
        return true;
    }

    public ShopItem GetShopItem(int index)
    {
        return _shopItems[index];
    }

    public bool[] GetShopPurchases()
    {
        bool[] purchases = new bool[_shopItems.Length];

        for (int i = 0; i < _shopItems.Length; i++)
        {
            purchases[i] = _shopItems[i].Purchased;
        }

        return purchases;
    }

    /// <summary>
    /// Flags are applied by index; items past the end of the given array keep their current state.
    /// </summary>
    public void LoadPurchases(bool[] purchases)
    {
        for (int i = 0; i < purchases.Length; i++)
        {
            _shopItems[i].Purchased = purchases[i];
        }
    }

    public void LoadFazCoins(int amount)
    {
        _fazcoins = amount;
    }

    /// <summary>
    /// Calculates the number of FazCoins earnted by the player
    /// </summary>
    /// <param name="stats">The stats of the player</param>
    /// <param name="gamemode">The gamemode played</param>
    /// <returns>Int total of FazCoins earned</returns>
    public int CalculateFazCoins(GameStats stats, Gamemode gamemode)
    {
        // Example: 10 rounds and 7 kills give 650 + floor(10.5) = 660. Fun halves this with
        // integer division to 330, Nightmare makes it 990, and any other mode keeps 660.
        int coins = (stats.RoundsSurvived * 65);
        coins += Mathf.FloorToInt(stats.EnemiesKilled * 1.5f);

        switch (gamemode)
        {
            case Gamemode.Fun:
                coins /= 2;
                break;

            case Gamemode.Nightmare:
                coins = Mathf.RoundToInt(coins * 1.5f);
                break;

            default:
                break;
        }

        // The earned amount is added to the balance here as well as returned.
        _fazcoins += coins;

        return coins;
    }
}
