/*
 * Plays one celebration burst: play activates the object, sounds the explosion and runs its cached
 * particle systems. Once the duration returned by UIHelper.play_particles has passed, it
 * deactivates the object, and static start and complete events are raised around the burst. Being
 * active is what marks it busy to LevelCelebration.
 */
using System;
using UnityEngine;

public class LevelCelebrationExplosion : MonoBehaviour
{
    private ParticleSystem[] m_particle_systems;
    public static event Action on_level_celebration_explosion_start_event;
    public static event Action on_level_celebration_explosion_complete_event;

    public void setup()
    {
        // Cached once, including particle systems on inactive children, since the object sits
        // inactive between plays.
        if (m_particle_systems == null)
        {
            m_particle_systems = base.GetComponentsInChildren<ParticleSystem>(true);
        }
    }

    public void play()
    {
        if (LevelCelebrationExplosion.on_level_celebration_explosion_start_event != null)
        {
            LevelCelebrationExplosion.on_level_celebration_explosion_start_event();
        }
        base.gameObject.SetActive(true);
        MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.EventCelebrationExplosion00, 0f);
        float duration = UIHelper.play_particles(m_particle_systems);
        GameHelper.wait_to_call(this, this.on_complete, duration, false);
    }

    private void on_complete()
    {
        base.gameObject.SetActive(false);
        if (LevelCelebrationExplosion.on_level_celebration_explosion_complete_event != null)
        {
            LevelCelebrationExplosion.on_level_celebration_explosion_complete_event();
        }
    }
}
