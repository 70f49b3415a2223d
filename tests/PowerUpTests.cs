/*
 * Drives the power-up flow through the booted scene's singletons and checks the outcomes: queuing
 * and un-queuing from PopupLevelReady, locked-power-up messages, unlock gifts, cancelling, and
 * spending a charge only when the power-up fires. Each test starts with Scene.reset and a boot
 * call, so state left by earlier tests does not carry over. The two internal helpers open
 * PopupLevelReady for the first level; play_with also takes the level to the point where it is
 * ready to play.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 6, 21, 22 and 24: power-ups queued before play, fired at level start or on launch, and given as gifts when they unlock.
public class PowerUpTests
{
	/// <summary>
	/// Shortcuts to the singletons, read on every access, so they always point at the current
	/// scene's instances after a reset.
	/// </summary>
	static PowerUpManager power_ups { get { return MonoBehaviourSingleton<PowerUpManager>.Instance; } }
	static PlayerResourceManager resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }

	// PopupLevelReady for the first level, as a tap on its pin shows it, and its widget for a pre-level power-up.
	internal static WidgetPowerUp level_ready_widget<T>() where T : PowerUpBase
	{
		LevelManager levels = MonoBehaviourSingleton<LevelManager>.Instance;
		// The level must be prepped before show, which builds the popup for that level's
		// definition.
		levels.prep_level(levels.LevelDefinitions[0]);
		PopupLevelReady ready = MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLevelReady>();
		ready.show();
		// Waits, with a bound of 100, until the popup accepts input; taps made before then would
		// be ignored. First throws if no widget holds a power-up of type T.
		PlayerLoop.RunUntil(() => !ready.InputDisabled, 100);
		return ready.GetComponentsInChildren<WidgetPowerUp>().First(w => w.PowerUp is T);
	}

	// The player owns one of a pre-level power-up, taps its widget on PopupLevelReady, then Play: returns when the level is set
	// up and its first ball waits on the paddle.
	internal static LevelBase play_with<T>() where T : PowerUpBase
	{
		// Owning one charge is what lets the toggle queue the power-up; the assert below fails
		// fast if it did not.
		resources.add_amount(power_ups.get_power_up<T>().PlayerResourceType, 1, PlayerResourceSource.Shop);
		level_ready_widget<T>().on_toggle_click();
		Assert.True(power_ups.is_queued<T>());
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLevelReady>().on_play_click();
		return Host.run_until_level_ready();
	}

	[Fact]
	public void a_power_up_tapped_before_play_is_queued_and_a_second_tap_takes_it_back()
	{
		Scene.reset();
		Scene.boot();
		resources.add_amount(PlayerResourceType.PowerUpLevelBalls, 1, PlayerResourceSource.Shop);
		WidgetPowerUp level_balls = level_ready_widget<PowerUpLevelBalls>();

		level_balls.on_toggle_click();
		Assert.True(power_ups.is_queued<PowerUpLevelBalls>());
		// Queuing also sets the widget's IsNewSuppressed flag.
		Assert.True(level_balls.IsNewSuppressed);

		level_balls.on_toggle_click();
		Assert.False(power_ups.is_queued<PowerUpLevelBalls>());
	}

	[Fact]
	public void a_ball_power_up_activated_while_no_ball_is_out_keeps_its_charge()
	{
		Scene.reset();
		Scene.boot();
		resources.add_amount(PlayerResourceType.PowerUpFireball, 1, PlayerResourceSource.Shop);
		int fireballs = resources.get_amount(PlayerResourceType.PowerUpFireball);
		// Precondition: right after boot there is no ball waiting to launch.
		Assert.Null(MonoBehaviourSingleton<BallManager>.Instance.LaunchBall);

		power_ups.get_power_up<PowerUpFireball>().activate();

		// The count is unchanged, so activating with no ball spends nothing.
		Assert.Equal(fireballs, resources.get_amount(PlayerResourceType.PowerUpFireball));
	}

	[Fact]
	public void a_locked_power_up_with_none_owned_is_not_queued_and_says_at_which_level_it_unlocks()
	{
		Scene.reset();
		Scene.boot();
		PopupManager popups = MonoBehaviourSingleton<PopupManager>.Instance;

		// None is owned here, so the tap hits the locked path.
		level_ready_widget<PowerUpExplosiveBarrel>().on_toggle_click();

		Assert.False(power_ups.is_queued<PowerUpExplosiveBarrel>());
		Assert.True(popups.is_active<PopupGenericMessage>());
		// The label shows the progression index plus one, so an index of 4 reads "Unlocks at Level
		// 5".
		Assert.Equal("Unlocks at Level " + (ABVariables.POWER_UP_REQUIRED_PROGRESSION_INDEX_EXPLOSIVE_BARREL.Value + 1),
			popups.get<PopupGenericMessage>().transform.Find("Message").GetComponent<UILabel>().text);
	}

	[Fact]
	public void reaching_the_level_that_unlocks_a_power_up_gives_it_as_a_gift()
	{
		Scene.reset();
		Scene.boot();
		LevelManager levels = MonoBehaviourSingleton<LevelManager>.Instance;

		// Jumping straight to this index is expected to gift every power-up unlocked up to it,
		// slow field included, but not fireball.
		levels.debug_set_current_progression_index(ABVariables.POWER_UP_REQUIRED_PROGRESSION_INDEX_MAGIC_MISSILE.Value);

		Assert.Equal(Host.POWER_UP_UNLOCK_GIFT_AMOUNT, resources.get_amount(PlayerResourceType.PowerUpSlowField));
		Assert.Equal(Host.POWER_UP_UNLOCK_GIFT_AMOUNT, resources.get_amount(PlayerResourceType.PowerUpMagicMissile));
		Assert.Equal(0, resources.get_amount(PlayerResourceType.PowerUpFireball));
	}

	[Fact]
	public void cancelling_the_level_ready_popup_takes_back_every_queued_power_up()
	{
		Scene.reset();
		Scene.boot();
		resources.add_amount(PlayerResourceType.PowerUpMeteorStorm, 1, PlayerResourceSource.Shop);
		resources.add_amount(PlayerResourceType.PowerUpLevelBalls, 1, PlayerResourceSource.Shop);
		level_ready_widget<PowerUpMeteorStorm>().on_toggle_click();
		level_ready_widget<PowerUpLevelBalls>().on_toggle_click();

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLevelReady>().on_cancel_click();

		Assert.False(power_ups.is_queued<PowerUpMeteorStorm>());
		Assert.False(power_ups.is_queued<PowerUpLevelBalls>());
		// Queuing spent no charge, so the one bought charge is still owned after cancelling.
		Assert.Equal(1, resources.get_amount(PlayerResourceType.PowerUpMeteorStorm));
	}

	[Fact]
	public void a_queued_level_balls_power_up_fires_when_the_level_starts_and_adds_its_balls()
	{
		Scene.reset();
		Scene.boot_tutorials_read();

		LevelBase level = play_with<PowerUpLevelBalls>();
		// Waits, with a bound of 600, until no pre-level power-up is still pending.
		PlayerLoop.RunUntil(() => !power_ups.HasPendingPreLevelPowerUps, 600);

		Assert.Equal(0, resources.get_amount(PlayerResourceType.PowerUpLevelBalls));
		// Three base balls plus NumBalls; with NumBalls of 2 the level starts with 5.
		Assert.Equal(3 + power_ups.get_power_up<PowerUpLevelBalls>().NumBalls, level.StartingBalls);
	}

	[Fact]
	public void a_queued_fireball_fires_on_launch_and_burns_on_the_ball()
	{
		PreLaunchPowerUpTests.start_with<PowerUpFireball>();
		// Still owned before launch: the charge is only spent when the ball is launched.
		Assert.Equal(1, resources.get_amount(PlayerResourceType.PowerUpFireball));

		MonoBehaviourSingleton<BallManager>.Instance.debug_launch_ball(Vector2.up);
		// Two loop steps let the launch be handled before the charge and state are checked.
		PlayerLoop.Run(2);

		Assert.Equal(0, resources.get_amount(PlayerResourceType.PowerUpFireball));
		Assert.True(power_ups.get_power_up<PowerUpFireball>().IsActive);
		Assert.False(power_ups.is_queued<PowerUpFireball>());
	}
}
