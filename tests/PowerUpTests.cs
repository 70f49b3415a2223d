using UnityEngine;
using Xunit;

// Jobs 6, 21, 22 and 24: power-ups queued before play, fired at level start or on launch, and given as gifts when they unlock.
public class PowerUpTests
{
	static PowerUpManager power_ups { get { return MonoBehaviourSingleton<PowerUpManager>.Instance; } }
	static PlayerResourceManager resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }

	static WidgetPowerUp widget<T>() where T : PowerUpBase
	{
		WidgetPowerUp widget = Host.create<WidgetPowerUp>("WidgetPowerUp");
		widget.populate(power_ups.get_power_up<T>());
		return widget;
	}

	[Fact]
	public void a_power_up_tapped_before_play_is_queued_and_a_second_tap_takes_it_back()
	{
		Scene.reset();
		Scene.boot();
		resources.add_amount(PlayerResourceType.PowerUpFireball, 1, PlayerResourceSource.Shop);
		WidgetPowerUp fireball = widget<PowerUpFireball>();

		fireball.on_toggle_click();
		Assert.True(power_ups.is_queued<PowerUpFireball>());
		Assert.True(fireball.IsNewSuppressed);

		fireball.on_toggle_click();
		Assert.False(power_ups.is_queued<PowerUpFireball>());
	}

	[Fact]
	public void a_locked_power_up_with_none_owned_is_not_queued_and_says_at_which_level_it_unlocks()
	{
		Scene.reset();
		Host.ui_prefab<PopupGenericMessage>();
		Scene.boot();
		WidgetPowerUp fireball = widget<PowerUpFireball>();

		fireball.on_toggle_click();

		Assert.False(power_ups.is_queued<PowerUpFireball>());
		Assert.True(MonoBehaviourSingleton<PopupManager>.Instance.is_active<PopupGenericMessage>());
	}

	[Fact]
	public void reaching_the_level_that_unlocks_a_power_up_gives_it_as_a_gift()
	{
		Scene.reset();
		Scene.boot();
		LevelManager levels = MonoBehaviourSingleton<LevelManager>.Instance;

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
		resources.add_amount(PlayerResourceType.PowerUpFireball, 1, PlayerResourceSource.Shop);
		resources.add_amount(PlayerResourceType.PowerUpLevelBalls, 1, PlayerResourceSource.Shop);
		widget<PowerUpFireball>().on_toggle_click();
		widget<PowerUpLevelBalls>().on_toggle_click();
		MonoBehaviourSingleton<LevelManager>.Instance.prep_level(MonoBehaviourSingleton<LevelManager>.Instance.LevelDefinitions[0]);
		PopupLevelReady ready = MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLevelReady>();
		ready.show();
		PlayerLoop.RunUntil(() => !ready.InputDisabled, 100);

		ready.on_cancel_click();

		Assert.False(power_ups.is_queued<PowerUpFireball>());
		Assert.False(power_ups.is_queued<PowerUpLevelBalls>());
		Assert.Equal(1, resources.get_amount(PlayerResourceType.PowerUpFireball));
	}

	[Fact]
	public void a_queued_level_balls_power_up_fires_when_the_level_starts_and_adds_its_balls()
	{
		Scene.reset();
		Scene.boot();
		resources.add_amount(PlayerResourceType.PowerUpLevelBalls, 1, PlayerResourceSource.Shop);
		widget<PowerUpLevelBalls>().on_toggle_click();

		LevelBase level = Host.start_level(0);
		PlayerLoop.RunUntil(() => !power_ups.HasPendingPreLevelPowerUps, 600);

		Assert.Equal(0, resources.get_amount(PlayerResourceType.PowerUpLevelBalls));
		Assert.Equal(3 + power_ups.get_power_up<PowerUpLevelBalls>().NumBalls, level.StartingBalls);
	}

	[Fact]
	public void a_queued_fireball_fires_on_launch_and_burns_on_the_ball()
	{
		Scene.reset();
		Scene.boot();
		resources.add_amount(PlayerResourceType.PowerUpFireball, 1, PlayerResourceSource.Shop);
		widget<PowerUpFireball>().on_toggle_click();
		Host.start_level(0);
		Assert.Equal(1, resources.get_amount(PlayerResourceType.PowerUpFireball));

		MonoBehaviourSingleton<BallManager>.Instance.debug_launch_ball(Vector2.up);
		PlayerLoop.Run(2);

		Assert.Equal(0, resources.get_amount(PlayerResourceType.PowerUpFireball));
		Assert.True(power_ups.get_power_up<PowerUpFireball>().IsActive);
		Assert.False(power_ups.is_queued<PowerUpFireball>());
	}
}
