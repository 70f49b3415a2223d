using UnityEngine;
using Xunit;

// Flyoffs: FlyoffManager shows them from its pool, times them by the duration they register, and a flyoff that
// finishes its path is dismissed back into the pool.
public class FlyoffTests
{
	static FlyoffManager manager { get { return MonoBehaviourSingleton<FlyoffManager>.Instance; } }

	[Fact]
	public void a_flyoff_registers_its_duration_when_the_manager_first_makes_it()
	{
		Scene.reset();
		Scene.boot();

		// The manager has no duration for the type until it instantiates one, which registers it.
		float duration = manager.get_flyoff_duration<FlyoffPopupPowerUp>(1);

		// The registered duration is the path time plus the manager's spawn delay. It is compared
		// to 4 decimal places.
		Assert.Equal(Host.FLYOFF_PATH_DURATION + manager.SpawnDelay, duration, 4);
	}

	[Fact]
	public void a_flyoff_returns_to_the_pool_when_it_finishes()
	{
		Scene.reset();
		Scene.boot();

		FlyoffPopupPowerUp flyoff = manager.show_flyoff<FlyoffPopupPowerUp>(new Choreography.Options());

		Assert.NotNull(flyoff);
		Assert.Same(manager.transform.Find("m_panel_transform_popups"), flyoff.transform.parent);
		Assert.True(manager.is_active<FlyoffPopupPowerUp>());

		// Half way along its path it is still out.
		PlayerLoop.Run(Mathf.RoundToInt(Host.FLYOFF_PATH_DURATION * 0.5f / PlayerLoop.FrameTime));
		Assert.True(manager.is_active<FlyoffPopupPowerUp>());
		Assert.True(flyoff.gameObject.activeSelf);

		// Once the path is done the flyoff is dismissed: hidden, and no longer active.
		Assert.True(PlayerLoop.RunUntil(() => !manager.is_active<FlyoffPopupPowerUp>(), 120));
		Assert.False(flyoff.gameObject.activeSelf);
		Assert.False(manager.is_any_active());

		// The next flyoff of the type is the same one, taken back out of the pool.
		FlyoffPopupPowerUp next = manager.show_flyoff<FlyoffPopupPowerUp>(new Choreography.Options());
		// Same instance, not a new one: a dismissed flyoff is reused from the pool.
		Assert.Same(flyoff, next);
		Assert.True(next.gameObject.activeSelf);
		Assert.True(manager.is_active<FlyoffPopupPowerUp>());
	}
}
