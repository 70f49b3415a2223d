/*
 * Pairs a target AI state type with a difficulty-scaled weight; the weight is rounded to an int
 * for weighted random branch picking, and its float is exposed for difficulty tuning.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AIStateBranch : IWeightedObject
{
	public AIStateType AIStateType
	{
		get
		{
			return m_state_type;
		}
	}

	public int Weight
	{
		get
		{
			return Mathf.RoundToInt(m_weight.Value);
		}
	}

	public List<DynamicDifficultyFloat> fetch_dynamic_dificulty_floats()
	{
		return new List<DynamicDifficultyFloat>()
		{
			m_weight
		};
	}

	[SerializeField]
	private DynamicDifficultyFloat m_weight = null;

	[SerializeField]
	private AIStateType m_state_type = AIStateType.Invalid;
}
