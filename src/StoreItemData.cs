/*
 * Fills one store listing from a store product's info: the trimmed title, description and price,
 * the coin and gem amounts from the price tables, and the most-popular and best-value badges.
 * UpdateInterface is the entry point and stores the product. UpdateValues then sets isPopular and
 * isBest. UpdateTokens reads those flags to label a best-value item with its bonus over the
 * baseValueComparator package.
 */
using UnityEngine;
using System.Globalization;

public class StoreItemData : MonoBehaviour
{
    public tk2dTextMesh title;
    public tk2dTextMesh description;
    public tk2dTextMesh cost;
    public tk2dTextMesh coinAmount;
    public tk2dTextMesh gemAmount;
    public GameObject bestValueToken;
    public tk2dTextMesh bestValueText;
    public GameObject mostPopularToken;
    

    public string baseValueComparator;
    public bool compareCoins = false;
    public bool compareGems = false;

    protected bool isPopular;
    protected bool isBest;
    public GoogleSkuInfo ProductInfo { get { return productInfo; } }
    protected GoogleSkuInfo productInfo;
    

    public void UpdateInterface(GoogleSkuInfo product)
    {
        productInfo = product;

        // Keeps only the text before the fixed suffix and trims it; the title must contain that
        // suffix for the cut to work.
        string prefix = product.title.Substring(0, product.title.IndexOf(" (MacGuffin Quest)"));
        prefix = prefix.Trim();

        title.SetText(prefix);
        description.SetText(product.description);
        cost.SetText(product.price);
        UpdateValues(product.productId);        
        UpdateTokens(product, product.productId);
    }

    protected void UpdateValues(string id)
    {
        if (coinAmount != null)
        {
            coinAmount.SetText(MainEngine.Prices.CoinValues[id].ToString());
        }
        
        if (gemAmount != null)
        {
            gemAmount.SetText(MainEngine.Prices.GemValues[id].ToString());
        }

        isPopular = MainEngine.Prices.MostPopularList.Contains(id);
        isBest = MainEngine.Prices.BestValueList.Contains(id);

        mostPopularToken.SetActive(isPopular);
        bestValueToken.SetActive(isBest);

    }

    protected void UpdateTokens(GoogleSkuInfo product, string id)
    {
        if (isBest)
        {
            // With no comparator, or when this item is the comparator itself, there is nothing to
            // compare, so the percentage label is hidden.
            if (string.IsNullOrEmpty(baseValueComparator) || baseValueComparator == id)
            {
                bestValueText.gameObject.SetActive(false);                
            }
            else 
            {
                GoogleSkuInfo basePackage = null;
                if (MainEngine.StoreHelper.ProductsById.TryGetValue(baseValueComparator, out basePackage))
                {
                    float best = 0;
                    float bestCoins = 0;
                    float bestGems = 0;


                    if (compareCoins) 
                    {                        
                        float itemBaseCoinP = MainEngine.Prices.CoinValues[baseValueComparator];

                        // Prices are parsed as currency in the current culture and rounded to
                        // whole units. Example: base 1.99 and selected 9.99 round to 2 and 10, so
                        // freqPrice is 5. With 100 base coins and 600 selected coins, the bonus is
                        // (600 / (100 * 5) - 1) * 100 = 20, shown as +20%.
                        float baseP = Mathf.Round(float.Parse(basePackage.price, NumberStyles.Currency));
                        float selectedP = Mathf.Round(float.Parse(product.price, NumberStyles.Currency));
                        float freqPrice = selectedP / baseP;                        
                        bestCoins = (MainEngine.Prices.CoinValues[id] / (itemBaseCoinP * freqPrice) - 1) * 100;
                    }

                    if (compareGems) 
                    {
                        float itemBaseGemP = MainEngine.Prices.GemValues[baseValueComparator];

                        float baseP = Mathf.Round(float.Parse(basePackage.price, NumberStyles.Currency));
                        float selectedP = Mathf.Round(float.Parse(product.price, NumberStyles.Currency));
                        float freqPrice = selectedP / baseP;
                        bestGems = (MainEngine.Prices.GemValues[id] / (itemBaseGemP * freqPrice) - 1) * 100;
                    }
                    // A disabled comparison leaves its bonus at 0, so the enabled one wins; with
                    // both off, the label reads +0%.
                    best = Mathf.Max(bestCoins, bestGems);

                    bestValueText.SetText("+" + Mathf.RoundToInt(best) + "%");
                } else {
                    // A comparator id that is not among the loaded products hides the label.
                    bestValueText.gameObject.SetActive(false);                        
                }
                
            }            
        }
    }

}
