/*
 * Plays particle branches in a loop that reschedules itself: each call either continues the
 * current weighted branch or draws a new one, plays that branch's systems, then schedules itself
 * again after the override delay or the play time. A branch is replayed LoopMin more times before
 * a new draw, and a branch that cannot repeat is left out of the draw that follows it. stop ends
 * the loop by stopping this component's coroutines.
 */
using System;
using UnityEngine;

public class ParticleSystemRandom : MonoBehaviour
{
    [Serializable]
    public class ParticleSystemBranch : IWeightedObject
    {
        [SerializeField]
        private GameObject m_node;

        [SerializeField]
        private float m_delay_override;

        [SerializeField]
        private int m_weight;

        [SerializeField]
        private int m_loops_min;

        [SerializeField]
        private bool m_can_repeat;

        private ParticleSystem[] m_particle_systems;

        /// <summary>
        /// Runtime counter of replays left, not serialized; it is reset to LoopMin whenever the
        /// branch is drawn.
        /// </summary>
        public int LoopsRemaining
        {
            get;
            set;
        }

        public ParticleSystem[] ParticleSystems
        {
            get
            {
                // Filled on first access only, so particle systems added under the node later are
                // not picked up.
                if (m_particle_systems == null)
                {
                    m_particle_systems = m_node.GetComponentsInChildren<ParticleSystem>();
                }

                return m_particle_systems;
            }
        }

        public float DelayOverride
        {
            get { return m_delay_override; }
        }

        public int Weight
        {
            get { return (m_weight); }
        }

        public int LoopMin
        {
            get { return m_loops_min; }
        }

        public bool CanRepeat
        {
            get { return m_can_repeat; }
        }
    }

    [SerializeField]
    private ParticleSystemBranch[] m_branches;
    private ParticleSystemBranch m_current_branch;

    [SerializeField]
    private bool m_play_on_enable = true;

    public void play_random_particle_system()
    {
        // With LoopMin 2: the first call draws and plays, the second and third calls decrement the
        // counter to 1 and then 0, and the fourth call draws again, giving three plays per draw.
        if (m_current_branch == null
           || m_current_branch.LoopsRemaining == 0)
        {
            //Get a new branch
            ParticleSystemBranch new_branch = null;
            if (m_current_branch != null
               && !m_current_branch.CanRepeat)
            {
                // Removes only the current branch from the candidates, so it cannot be drawn twice
                // in a row.
                new_branch = WeightedObjectHelper.get_random_weighted_entry(Array.FindAll(m_branches, x => x != m_current_branch));
            }
            else
            {
                new_branch = WeightedObjectHelper.get_random_weighted_entry(m_branches);
            }

            m_current_branch = new_branch;
            m_current_branch.LoopsRemaining = m_current_branch.LoopMin;
        }
        else
        {
            m_current_branch.LoopsRemaining--;
        }

        float time = UIHelper.play_particles(m_current_branch.ParticleSystems);
        // A positive override replaces the play time returned by play_particles as the wait before
        // the next call.
        float delay = (m_current_branch.DelayOverride > 0f ? m_current_branch.DelayOverride : time);
        GameHelper.wait_to_call(this, play_random_particle_system, delay);
    }

    public void stop()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Each enable starts the loop over, keeping whatever branch and counter were current.
    /// </summary>
    private void OnEnable()
    {
        if (m_play_on_enable)
        {
            play_random_particle_system();
        }
    }
}
