/*
 * Max-lives store products: the offer name is always the consumable key plus the variant's enum
 * name, such as MaxLivesThree for variant Three, and amounts are read under the MaxLives key.
 */
using UnityEngine;

[System.Serializable]
public class ProductIAPLivesMax : ProductIAP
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
		/// <summary>
		/// NoVariant is an alias with the same value, 0, as Invalid.
		/// </summary>
		NoVariant = Invalid,
	}
	
	private const string OFFER_KEY = "MaxLives";

	[SerializeField]
	private Variant m_variant;

	//////////
	/// PROPERTIES
	//////////
	public Variant ProductVariant{ get{ return m_variant; } }
	
	////////////////////
	/// OVERRIDDEN PROPERTIES
	public override PlayerResourceType PlayerResourceType{ get{ return PlayerResourceType.Lives; } }
	
	//////////
	/// IMPLEMENTED ABSTRACT PROPERYIES
	/// Override these...
	protected override string OfferName
	{
		get
		{
			return string.Format(OFFER_ID_PACK_TEMPLATE, OFFER_KEY, this.ProductVariant.ToString());
		}
	}
	
	protected override string SaleName
	{
		get
		{
			return string.Format(OFFER_ID_SALE_TEMPLATE, PlayerResourceType.CurrencyPremium.ToString(), this.ProductVariant.ToString());
		}
	}
	
	protected override string OfferKey{ get { return OFFER_KEY; } }
	
	//////////
	/// METHODS
	//////////
	public static Variant get_product_variant(string product_variant_string)
	{
		try
		{
			// Same parsing as the premium products with MaxLives stripped, so maxlivesTwo parses
			// to Two; a failure or null input returns Invalid.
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
