// Stand-in for the billing plugin's product listing: what the Play Store says about one product.
using UnityEngine;

public class GoogleProductTemplate
{
    public string SKU;
    public string Title;
    public string Description;
    public string LocalizedPrice;

    /// <summary>
    /// Bought once and kept (true), or used up by each purchase (false).
    /// </summary>
    public bool NonConsumable;

    public Sprite Icon;
}
