/*
 * Serialized integer weight exposed through an overridable Value property.
 */
using UnityEngine;

public class LootWeight : MonoBehaviour {
	[SerializeField] int m_weight = 0;

	public virtual int Value {
		get { return m_weight; }
	}

	public void setup(LootBase loot) {}
}
