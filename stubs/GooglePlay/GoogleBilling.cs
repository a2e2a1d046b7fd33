// Stand-in for Play Store billing. Nothing is ever paid here: a purchase fails with an error and no product reads
// as purchased, unless a test's own call (MarkPurchased) says the account holds a paid purchase of the product.
using System.Collections.Generic;
using UnityEngine;

public class GoogleBilling
{
    private readonly List<GoogleProductTemplate> m_products = new List<GoogleProductTemplate>();
    private readonly HashSet<string> m_purchased = new HashSet<string>();

    /// <summary>
    /// The game's products in the Play Store; the host's part lists them.
    /// </summary>
    public List<GoogleProductTemplate> Products
    {
        get { return m_products; }
    }

    public bool IsProductNonConsumable(string sku)
    {
        GoogleProductTemplate product = FindProduct(sku);
        return product != null && product.NonConsumable;
    }

    /// <summary>
    /// True while the account holds a paid purchase of the product that was not used up.
    /// </summary>
    public bool IsProductPurchased(string sku)
    {
        return m_purchased.Contains(sku);
    }

    /// <summary>
    /// Succeeds only for a product held as purchased; buying a consumable uses the purchase up.
    /// </summary>
    public GooglePurchaseTask PurchaseProduct(string sku)
    {
        if (FindProduct(sku) == null)
        {
            return new GooglePurchaseTask(false, "Unknown product " + sku);
        }
        if (!m_purchased.Contains(sku))
        {
            return new GooglePurchaseTask(false, "The payment for " + sku + " was not made.");
        }

        if (!IsProductNonConsumable(sku))
        {
            m_purchased.Remove(sku);
        }
        return new GooglePurchaseTask(true, null);
    }

    public Sprite GetProductIcon(string sku)
    {
        GoogleProductTemplate product = FindProduct(sku);
        return product != null ? product.Icon : null;
    }

    /// <summary>
    /// Stand-in only, for tests: the account now holds a paid purchase of the product.
    /// </summary>
    public void MarkPurchased(string sku)
    {
        m_purchased.Add(sku);
    }

    private GoogleProductTemplate FindProduct(string sku)
    {
        return m_products.Find(p => p.SKU == sku);
    }
}
