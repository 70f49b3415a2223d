/*
 * Holds the starter pack's product, which setup looks up from the A/B contents variable, and says
 * whether the pack can be offered: a product was found, ProductManager reports no IAP purchase,
 * and the session is within the A/B maximum. Until setup runs, Product is null and IsAvailable is
 * false.
 */
using UnityEngine;

public static class StarterPack {
    public static ProductIAPCurrencyPremium Product {
        get;
        private set;
    }

    public static bool IsAvailable {
        get {
            if( Product == null ) {
                return false;
            }
            if( ProductManager.Instance.HasPurchasedProductIAP ) {
                return false;
            }
            // The maximum itself still counts, e.g. session 3 with a maximum of 3 qualifies.
            return Main.Session <= ABVariables.STARTER_PACK_SESSION_MAX.Value;
        }
    }

    public static void setup() {
        Product = fetch_product();
    }

    // The first line of the contents names the pack's offer, e.g. "CurrencyPremiumPackOne".
    static ProductIAPCurrencyPremium fetch_product() {
        if( string.IsNullOrEmpty(ABVariables.STARTER_PACK_CONTENTS.Value) ) {
            return null;
        }
        // Only the first line is read, and Trim drops spaces and a trailing '\r'.
        string offer_name = ABVariables.STARTER_PACK_CONTENTS.Value.Split('\n')[0].Trim();
        var variant = ProductIAPCurrencyPremium.get_product_vairant(offer_name);
        // Any variant ordered before PackOne yields no product.
        if( variant < ProductIAPCurrencyPremium.Variant.PackOne ) {
            return null;
        }
        return ProductManager.Instance.get_product(variant);
    }
}
