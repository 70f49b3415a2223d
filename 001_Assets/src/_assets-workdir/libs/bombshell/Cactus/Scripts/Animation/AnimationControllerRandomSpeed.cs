/*
 * Scales the reported clip length, and therefore the Duration set in init, by a random factor
 * chosen on each init call.
 */
using UnityEngine;
using System;

public class AnimationControllerRandomSpeed : AnimationControllerSimple
{
	[SerializeField]
	private float		m_max_speed_adjustment_factor;

	private float 		m_speed_factor; 	// Represents the Random Speed Factor for the Animation

	public override float AnimationClipLength 	
	{
		get 
		{
			return base.AnimationClipLength * m_speed_factor;
		}
	}

	
	public override void init()
	{
		// For example, an adjustment of 0.2 gives a factor between 0.8 and 1.2, so a 2 s clip
		// reports 1.6 to 2.4 s.
		m_speed_factor = 1.0f + UnityEngine.Random.Range(-m_max_speed_adjustment_factor, m_max_speed_adjustment_factor);

		Duration 		= AnimationClipLength;
	}
}
