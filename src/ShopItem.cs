using System;
using UnityEngine;

[Serializable]
public class ShopItem
{
    /// <summary>
    /// Starts with a 3 character prefix that is cut off for display
    /// </summary>
    public string Name;
    [Multiline(3)]
    public string Description;
    public int Price;
    public bool Purchased;

    [NonSerialized]
    public Action OnPurchase;
}
