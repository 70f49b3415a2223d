/*
 * Picks clips by weight from the branch list, crossfades to them, and calls itself again after
 * each clip's length or its delay override. A branch can stay for extra cycles through its minimum
 * loop count, and a non-repeating branch is left out of the next draw. stop halts every coroutine
 * on this component and clears the current branch, so the next play draws afresh.
 */
using UnityEngine;

/// <summary>
/// Class to play an random Animation in the animation list
/// </summary>
public class AnimationRandom : MonoBehaviour
{
	[System.Serializable]
	public class AnimationBranch : IWeightedObject
	{
		[SerializeField]
		private AnimationClip		m_clip;
		[SerializeField]
		private float				m_cross_fade;
		[SerializeField]
		private float				m_delay_override;
		[SerializeField]
		private int					m_weight;
		
		[SerializeField]
		private int					m_loops_min;
		/// <summary>
		/// Counts the extra cycles left for the current branch; it is reset to LoopMin whenever the
		/// branch is chosen.
		/// </summary>
		public int					LoopsRemaining			{ get; set; } 
		[SerializeField]
		private bool				m_can_repeat;
		
		public AnimationClip		AnimationClip			{ get { return m_clip; } }
		public float				CrossFade				{ get { return m_cross_fade; } }
		public float				DelayOverride			{ get { return m_delay_override; } }
		public int					Weight					{ get { return m_weight; } }
		public int					LoopMin					{ get { return m_loops_min; } }
		public bool					CanRepeat				{ get { return m_can_repeat; } }
	}
	
	[SerializeField]
	private Animation				m_animation;
	[SerializeField]
	private AnimationBranch[]		m_branches;
	
	private AnimationBranch			m_current_branch;
	
	[SerializeField]
	private bool					m_play_on_enable		= true;
	
	public void play_random_animation()
	{
		if (m_animation == null) 
		{
			return;
		}
		
		if (m_current_branch != null && m_current_branch.LoopsRemaining > 0)
		{
			// While cycles remain, the clip is not crossfaded again; only the next call is
			// scheduled. For example, LoopMin 2 keeps a branch for three cycles in all.
			--m_current_branch.LoopsRemaining;
		}
		else
		{
			if (m_current_branch != null && !m_current_branch.CanRepeat)
			{
				m_current_branch = WeightedObjectHelper.get_random_weighted_entry(System.Array.FindAll(m_branches, x => x != m_current_branch));
			}
			else
			{
				m_current_branch = WeightedObjectHelper.get_random_weighted_entry(m_branches);
			}
			
			m_current_branch.LoopsRemaining = m_current_branch.LoopMin;

			m_animation.CrossFade(m_current_branch.AnimationClip.name, m_current_branch.CrossFade);
		}
		
		var delay = m_current_branch.DelayOverride > 0 ? m_current_branch.DelayOverride : m_current_branch.AnimationClip.length;
			
		GameHelper.wait_to_call(this, play_random_animation, delay);
	}

	public void stop()
	{
		StopAllCoroutines();
		m_current_branch = null;
	}

	private void OnEnable()
	{
		if (m_play_on_enable)
		{
			play_random_animation();
		}
	}
}
