/*
 * Adds a serialized resource price to the shared product base; Price can be overridden.
 */
using UnityEngine;

public abstract class ProductStandard : ProductBase
{
	[SerializeField]
	protected PlayerResourceChangeData m_price;
	
	//////////
	/// PROPERTIES
	//////////
	public virtual PlayerResourceChangeData Price{ get{ return m_price; } }
}
