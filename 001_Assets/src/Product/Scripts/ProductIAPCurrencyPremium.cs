/*
 * Premium currency store products, one per Variant, whose offer and sale names are built from the
 * variant's enum name. Pack variants have no sale offer, and an AB flag swaps variant One for
 * variant Seven.
 */
using UnityEngine;

[System.Serializable]
public class ProductIAPCurrencyPremium : ProductIAP
{
	public enum Variant
	{
		Invalid = 0,
		One = 1,
		Two = 2,
		Three = 3,
		Four = 4,
		Five = 5,
		Six = 6,
		Seven = 7,
		/// <summary>
		/// Pack values start at 101 and continue from 102 to 105, so a single &gt;= PackOne
		/// comparison separates packs from plain variants.
		/// </summary>
		PackOne = 101,
		PackTwo,
		PackThree,
		PackFour,
		PackFive,
	}

	private const string OFFER_KEY = "CurrencyPremium";
	
	[SerializeField]
	private Variant m_variant;

	//////////
	/// PROPERTIES
	//////////
	public Variant ProductVariant{ get{ return m_variant; } }
	public bool IsAvailable
	{
		get
		{
			//Variant One is hidden while the two dollar pack AB is on, Variant Seven is shown only then
			if(this.ProductVariant == Variant.One && ABVariables.IAP_TWO_DOLLAR_GEM_PACKAGE_ACTIVE.Value) return false;
			return (this.ProductVariant != Variant.Seven || ABVariables.IAP_TWO_DOLLAR_GEM_PACKAGE_ACTIVE.Value);
		}
	}

	////////////////////
	/// OVERRIDDEN PROPERTIES
	public override PlayerResourceType PlayerResourceType{ get{ return PlayerResourceType.CurrencyPremium; } }
	
	//////////
	/// IMPLEMENTED ABSTRACT PROPERYIES
	/// Override these...
	protected override string OfferName
	{
		get
		{
			bool is_pack = (this.ProductVariant >= Variant.PackOne);
			// Variant Three gives CurrencyPremiumVariantThree, while PackTwo gives
			// CurrencyPremiumPackTwo.
			return string.Format((is_pack ? OFFER_ID_PACK_TEMPLATE : OFFER_ID_TEMPLATE), PlayerResourceType.CurrencyPremium.ToString(), this.ProductVariant.ToString());
		}
	}
	
	protected override string SaleName
	{
		get
		{
			bool is_pack = (this.ProductVariant >= Variant.PackOne);
			// Packs get an empty sale name; plain variants get names such as
			// CurrencyPremiumSaleThree.
			return (is_pack ? string.Empty : string.Format(OFFER_ID_SALE_TEMPLATE, PlayerResourceType.CurrencyPremium.ToString(), this.ProductVariant.ToString()));
		}
	}
	
	protected override string OfferKey{ get { return OFFER_KEY; } }
	
	//////////
	/// METHODS
	//////////
	public static Variant get_product_vairant(string product_variant_string)
	{
		try
		{
			// Strips the consumable key, then parses case-insensitively, so CurrencyPremiumPackTwo
			// becomes PackTwo; any failure, including null input, returns Invalid.
			product_variant_string = product_variant_string.Replace(OFFER_KEY, string.Empty);
			return ((Variant)System.Enum.Parse(typeof(Variant), product_variant_string, true));
		}
		catch(System.Exception ex)
		{
			ex.GetType();
		}
		
		return Variant.Invalid;
	}
}
