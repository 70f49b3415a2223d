/*
 * Tagged with the IAP sale name SaleCurrencyPremium01; all behavior is inherited.
 */
using UnityEngine;

[IAPSaleName("SaleCurrencyPremium01")]
public class SaleCurrencyPremium01 : SaleCurrencyPremiumBase
{	
}
