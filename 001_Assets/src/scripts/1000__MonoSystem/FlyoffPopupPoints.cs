/*
 * Points flyoff that finds its child particle systems, inactive ones included, on first show, then
 * stops and clears them when it finishes.
 */
using UnityEngine;

public class FlyoffPopupPoints : FlyoffBase
{
	private ParticleSystem[] m_particle_systems;

	protected override void on_show()
	{
		base.on_show();

		if (m_particle_systems == null)
		{
			m_particle_systems = GetComponentsInChildren<ParticleSystem>(true);
		}
	}

	protected override bool on_finished()
	{
		foreach(ParticleSystem particle_system in m_particle_systems)
		{
			particle_system.Stop();
			particle_system.Clear();
		}		
		return base.on_finished();
	}
}
