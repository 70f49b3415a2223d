/*
 * Holds a serialized status-effect source and value, exposed read-only, plus a Duration that Unity
 * does not serialize and that is set at runtime.
 */
using UnityEngine;

[System.Serializable]
public class ProjectileEffectTypeDescription
{
	[SerializeField] float					m_effect_value;
	[SerializeField] StatusEffectSource		m_effect_source = StatusEffectSource.Invalid;

	public	float							Duration				{get; set;}

	public	StatusEffectSource				StatusEffectSource		{get{ return m_effect_source;}}
	public	float							EffectValue				{get{ return m_effect_value;}}
}
