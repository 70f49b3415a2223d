/*
 * Caches the max-lives purchase product chosen by an ABVariables variant. It offers that product
 * only when it exists, has not been bought, and the progression index meets the ABVariables
 * threshold.
 */
using UnityEngine;

public static class LivesMaxIAP {
    public static ProductIAPLivesMax Product {
        get;
        private set;
    }

    public static bool IsAvailable {
        get {
            if( Product == null ) {
                return false;
            }
            if( ProductManager.Instance.HasPurchasedMaxLivesIAP ) {
                return false;
            }
            return LevelManager.Instance.CurrentProgressionIndex >= ABVariables.LIVES_MAX_IAP_RPI.Value;
        }
    }

    /// <summary>
    /// Until this runs, Product is null and IsAvailable is false.
    /// </summary>
    public static void setup() {
        Product = fetch_product();
    }

    static ProductIAPLivesMax fetch_product() {
        if( string.IsNullOrEmpty(ABVariables.LIVES_MAX_IAP_VARIANT.Value) ) {
            return null;
        }
        var variant = ProductIAPLivesMax.get_product_variant(ABVariables.LIVES_MAX_IAP_VARIANT.Value);
        if( variant == ProductIAPLivesMax.Variant.NoVariant ) {
            return null;
        }
        return ProductManager.Instance.get_product(variant);
    }
}
