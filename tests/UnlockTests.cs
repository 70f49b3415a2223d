using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs 24 and 29: a power-up's gift when play reaches its unlock level, the power-up unlocked popup shown on the map then, and
// a roadblock level (LevelLock) opened by the friends who accept the request to help unlock it.
public class UnlockTests : LoggedTest
{
	/// <summary>
	/// Clears the signed-in user and the friends list, as boot_as does before adding friends, so no
	/// test inherits them.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		FB.sign_in_for_test(null, null);
		FB.add_friend_for_test(null, null);
	}

	static LevelManager Levels { get { return MonoBehaviourSingleton<LevelManager>.Instance; } }
	static PopupManager Popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }
	static SocialManager Social { get { return MonoBehaviourSingleton<SocialManager>.Instance; } }
	static PlayerResourceManager Resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }

	// The story the map opens with on a first visit, paged through to its end.
	static void read_the_story()
	{
		PopupStoryProgression story = Popups.get<PopupStoryProgression>();
		// The cap of 10 pages stops a story that never closes from looping forever. The assert
		// below then fails.
		for (int i = 0; i < 10 && story.IsShowing; i++)
		{
			// on_next_click is sent only once the popup takes input again.
			PlayerLoop.RunUntil(() => !story.InputDisabled, 100);
			story.on_next_click();
			PlayerLoop.Run(30);
		}
		Assert.False(story.IsShowing);
	}

	[Fact]
	public void reaching_a_pre_level_power_ups_unlock_level_shows_it_unlocked_on_the_map_once()
	{
		Scene.reset();
		Scene.boot();
		Scene.open_map();
		read_the_story();
		PowerUpBase barrel = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up<PowerUpExplosiveBarrel>();

		// Setting progression to the barrel's required index is what brings up the unlocked popup
		// on the map.
		Levels.debug_set_current_progression_index(barrel.RequiredProgressionIndex);
		PopupPowerUpUnlocked popup = Popups.get<PopupPowerUpUnlocked>();
		PlayerLoop.RunUntil(() => popup.IsShowing, 600);
		Assert.True(popup.IsShowing);
		Assert.Equal(StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.PowerUpExplosiveBarrel],
			popup.transform.Find("m_label_description").GetComponent<UILabel>().text);

		popup.dismiss();
		PlayerLoop.Run(10);
		// Once dismissed, the popup is suppressed for this power-up, so a later status check
		// queues nothing.
		Assert.True(PopupPowerUpUnlocked.is_suppressed(PlayerResourceType.PowerUpExplosiveBarrel));
		PopupPowerUpUnlocked.check_status();
		Assert.Null(PopupPowerUpUnlocked.Pending);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void winning_the_level_before_the_lightning_balls_unlock_level_gifts_the_lightning_ball()
	{
		Scene.reset();
		Scene.boot();
		int unlock_index = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up<PowerUpLightningBall>().RequiredProgressionIndex;
		// One level short of the unlock. Winning that level moves progression to unlock_index,
		// which gives the gift.
		Levels.debug_set_current_progression_index(unlock_index - 1);
		Assert.Equal(0, Resources.get_amount(PlayerResourceType.PowerUpLightningBall));

		OutOfBallsTests.start_level(unlock_index - 1);
		MonoBehaviourSingleton<BallManager>.Instance.debug_launch_ball(Vector2.up);
		LevelEndTests.destroy_all_bricks();
		PlayerLoop.RunUntil(() => LevelCelebration.IsPlaying, 300);

		Assert.Equal(unlock_index, Levels.CurrentProgressionIndex);
		Assert.Equal(Host.POWER_UP_UNLOCK_GIFT_AMOUNT, Resources.get_amount(PlayerResourceType.PowerUpLightningBall));
		Assert.Empty(m_errors);
	}

	// A new device signed in to Facebook with these friends, booted until the friends are loaded; with `roadblock` its player
	// has played every level before the roadblock and taps the roadblock's pin: its wait starts now.
	static void boot_as(string user_id, bool roadblock, params string[] friend_ids)
	{
		FB.sign_in_for_test(user_id, "token");
		// The friends of the previous device are cleared before this one's are added.
		FB.add_friend_for_test(null, null);
		foreach (string id in friend_ids) FB.add_friend_for_test(id, "Friend " + id);
		Scene.reset();
		Scene.boot();
		PlayerLoop.RunUntil(() => GCFacebookManager.Instance.FriendsLoaded, 100);
		if (roadblock)
		{
			Levels.debug_set_current_progression_index(Host.ROADBLOCK_INDEX);
			// Tapping the roadblock's pin starts its wait and opens the unlock popup.
			Scene.tap_pin(Host.ROADBLOCK_INDEX);
		}
	}

	// The user's inbox, opened once the requests are polled, with every request picked and accepted.
	static void accept_all_requests()
	{
		// Requests arrive only after a poll, so the inbox is opened once at least one is there.
		PlayerLoop.RunUntil(() => GCFacebookManager.Instance.Requests.Count > 0, 200);
		PopupFacebookInbox inbox = Popups.get<PopupFacebookInbox>();
		inbox.show();
		PlayerLoop.Run(5);
		// The toggle is set and then its handler called, as a tap would do both.
		inbox.transform.Find("m_toggle_select_all").GetComponent<UIToggle>().value = true;
		inbox.on_select_all_click();
		inbox.on_accept_click();
		PlayerLoop.Run(10);
	}

	[Fact]
	public void three_friends_who_accept_the_unlock_request_open_the_roadblock()
	{
		string[] friends = { "5002", "5003", "5004" };
		boot_as("5001", true, friends);
		Popups.get<PopupUnlockLevel>().on_facebook_click();
		PlayerLoop.Run(5);
		PopupFacebookRequest request = Popups.get<PopupFacebookRequest>();
		Assert.True(request.IsShowing);
		request.transform.Find("m_toggle_select_all").GetComponent<UIToggle>().value = true;
		request.on_select_all_click();
		request.on_request_click();
		PlayerLoop.Run(10);

		// Each friend, on their own device, accepts: an agreement goes back.
		foreach (string friend in friends)
		{
			// Each friend boots as their own device, with the asker as their only friend.
			boot_as(friend, false, "5001");
			accept_all_requests();
		}

		// The asker, back at the roadblock, accepts the three agreements: the roadblock opens without gems or waiting.
		boot_as("5001", true, friends);
		Assert.Equal(Host.ROADBLOCK_INDEX, Levels.CurrentProgressionIndex);
		accept_all_requests();
		PlayerLoop.Run(120);

		Assert.Equal(Host.ROADBLOCK_INDEX + 1, Levels.CurrentProgressionIndex);
		// Compared with == instead of Assert.Null, so Unity's equality applies if LevelLock is a
		// Unity object.
		Assert.True(Levels.LevelLock == null);
		Assert.True(PopupUnlockLevelComplete.Pending);
		// The roadblock opened without using any UnlockLevel resource.
		Assert.Equal(0, Resources.get_amount(PlayerResourceType.UnlockLevel));
		Assert.Null(Social.get_unlock_friend(0));
		Assert.Empty(m_errors);
	}
}
