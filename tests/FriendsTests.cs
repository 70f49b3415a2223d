using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 33 and 34: asking Facebook friends for help and answering their requests (PopupFacebookRequest, PopupFacebookInbox,
// SocialManager's daily limits), and friends' scores on the level leaderboards (LevelManager posting to GCLeaderboards,
// PopupLevelLeaderboards). Facebook here knows only the users and friends a test signs in and makes known.
public class FriendsTests : LoggedTest
{
	/// <summary>
	/// This clears the test Facebook sign-in and friends, so no test inherits the previous one's
	/// user.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		FB.sign_in_for_test(null, null);
		FB.add_friend_for_test(null, null);
	}

	static PopupManager Popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }
	static SocialManager Social { get { return MonoBehaviourSingleton<SocialManager>.Instance; } }
	static PlayerResourceManager Resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }

	// A new device where the user is signed in to Facebook with these friends, booted until the friends are loaded.
	static void boot_as(string user_id, params string[] friend_ids)
	{
		FB.sign_in_for_test(user_id, "token", "Player " + user_id);
		// The null call clears the friends before adding new ones, as Dispose relies on. A second
		// boot_as in one test then swaps friend lists cleanly.
		FB.add_friend_for_test(null, null);
		foreach (string id in friend_ids) FB.add_friend_for_test(id, "Friend " + id);
		Scene.reset();
		Scene.boot_tutorials_read();
		// The cap is 100 frames. If friends never load, the test's later assertions fail rather
		// than the wait.
		PlayerLoop.RunUntil(() => GCFacebookManager.Instance.FriendsLoaded, 100);
	}

	// The friends picked with the list's "select all" toggle.
	static void select_all(PopupFacebookScrollable popup)
	{
		// This sets the toggle's state and also runs its click handler, as a real tap would.
		popup.transform.Find("m_toggle_select_all").GetComponent<UIToggle>().value = true;
		popup.on_select_all_click();
	}

	// PopupLives' Facebook button, pressed with the lives popup up.
	static void ask_friends_for_lives()
	{
		Popups.get<PopupLives>().show();
		PlayerLoop.Run(5);
		Popups.get<PopupLives>().on_facebook_click();
		PlayerLoop.Run(5);
	}

	// The inbox opened once the user's requests have been polled.
	static PopupFacebookInbox open_inbox()
	{
		// Requests arrive by polling, so this waits for at least one request, for up to 200
		// frames.
		PlayerLoop.RunUntil(() => GCFacebookManager.Instance.Requests.Count > 0, 200);
		PopupFacebookInbox inbox = Popups.get<PopupFacebookInbox>();
		inbox.show();
		PlayerLoop.Run(5);
		return inbox;
	}

	[Fact]
	public void asking_friends_for_lives_sends_a_request_to_each_selected_friend_once_a_day()
	{
		boot_as("1001", "1002", "1003");

		ask_friends_for_lives();
		PopupFacebookRequest popup = Popups.get<PopupFacebookRequest>();
		Assert.True(popup.IsShowing);
		select_all(popup);
		popup.on_request_click();
		PlayerLoop.Run(10);

		Assert.False(popup.IsShowing);
		// User 1001 has two friends, so two requests are sent. Each one is taken off the daily
		// limit.
		Assert.Equal(2, Social.NumRequestSent);
		Assert.Equal(ABVariables.FACEBOOK_REQUEST_LIMIT_PER_DAY.Value - 2, Social.NumRemainingRequests);
		// A friend asked for lives today cannot be asked for lives again. The same friends stay
		// available for other request types.
		Assert.Empty(Social.get_available_friends(PlayerResourceType.Lives.ToString()));
		Assert.Equal(2, Social.get_available_friends(PlayerResourceType.UnlockLevel.ToString()).Count);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void a_friend_list_scrolled_then_opened_again_still_scrolls_to_the_friends_past_its_widgets()
	{
		// Six friends make the list longer than its pooled widgets. Scrolling to 250 reaches the
		// entry past the last widget.
		boot_as("1050", "1051", "1052", "1053", "1054", "1055", "1056");
		ask_friends_for_lives();
		PopupFacebookRequest popup = Popups.get<PopupFacebookRequest>();
		UIScrollableBase list = popup.GetComponent<UIScrollableBase>();
		list.ScrollViewTransform.localPosition = new Vector3(0f, 250f, 0f);
		PlayerLoop.Run(2);
		popup.dismiss();
		PlayerLoop.Run(5);

		popup.show();
		PlayerLoop.Run(5);
		list.ScrollViewTransform.localPosition = new Vector3(0f, 250f, 0f);
		PlayerLoop.Run(2);

		// The list holds one more entry than it has widgets. The last entry is shown only if a
		// widget was recycled for it after the reopen.
		Assert.Equal(Host.FACEBOOK_LIST_WIDGETS + 1, list.Data.Length);
		Assert.Contains(popup.GetComponentsInChildren<WidgetScrollable>(true), widget => widget.Data == list.Data[Host.FACEBOOK_LIST_WIDGETS]);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void once_the_daily_request_limit_is_spent_asking_shows_the_limit_reached()
	{
		// There are exactly as many friends as the daily limit allows. One select-all send
		// therefore spends the whole day's allowance.
		string[] friends = Enumerable.Range(0, ABVariables.FACEBOOK_REQUEST_LIMIT_PER_DAY.Value).Select(i => (1101 + i).ToString()).ToArray();
		boot_as("1100", friends);
		ask_friends_for_lives();
		select_all(Popups.get<PopupFacebookRequest>());
		Popups.get<PopupFacebookRequest>().on_request_click();
		PlayerLoop.Run(10);

		ask_friends_for_lives();

		Assert.False(Social.can_send_requests());
		Assert.False(Popups.get<PopupFacebookRequest>().IsShowing);
		Assert.True(Popups.get<PopupFacebookLimitReached>().IsShowing);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void a_friend_who_accepts_a_lives_request_sends_back_a_life()
	{
		boot_as("1201", "1202");
		ask_friends_for_lives();
		select_all(Popups.get<PopupFacebookRequest>());
		Popups.get<PopupFacebookRequest>().on_request_click();
		PlayerLoop.Run(10);

		// The friend, on their device, accepts the request: an agreement goes back.
		boot_as("1202", "1201");
		PopupFacebookInbox inbox = open_inbox();
		select_all(inbox);
		inbox.on_accept_click();
		PlayerLoop.Run(10);
		Assert.False(inbox.IsShowing);
		// Accepting sends an agreement back, which counts as one request sent by the friend.
		Assert.Equal(1, Social.NumRequestSent);

		// The asker, short of lives, finds the agreement in the inbox: accepting it gives the life.
		boot_as("1201", "1202");
		Resources.remove_amount(PlayerResourceType.Lives, 2, PlayerResourceSource.DebugMenu);
		int lives = Resources.get_amount(PlayerResourceType.Lives);
		inbox = open_inbox();
		// The only request waiting is the friend's agreement, not the original ask.
		Assert.Equal("AgreementLives", GCFacebookManager.Instance.Requests.Single().RequestType);
		select_all(inbox);
		inbox.on_accept_click();
		PlayerLoop.Run(120);

		Assert.Equal(lives + 1, Resources.get_amount(PlayerResourceType.Lives));
		// An accepted request is taken off the inbox.
		Assert.Empty(GCFacebookManager.Instance.Requests);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void a_friend_who_completed_every_level_shows_on_the_last_level()
	{
		// The scores are posted before boot so the leaderboard load finds them. The keys are
		// Level_001 up to Level_ followed by LEVEL_COUNT in three digits, for example level 7 is
		// Level_007.
		GCLeaderboards.post_score("3102", Enumerable.Range(1, Host.LEVEL_COUNT).ToDictionary(i => string.Format("Level_{0:000}", i), i => 1000));
		boot_as("3101", "3102");
		PlayerLoop.RunUntil(() => Social.IsLeaderboardLoaded, 100);

		Assert.True(Social.IsLeaderboardLoaded);
		// Progression indices are zero-based, so LEVEL_COUNT - 1 is the last level.
		Assert.Equal("3102", Social.get_friend_for_progression_index(Host.LEVEL_COUNT - 1).Id);
		Assert.Empty(m_errors);
	}

	// Logged out before the friends' data asked for at login has loaded; a friend asks for lives; logged in again.
	[Fact]
	public void logging_out_while_the_friends_data_loads_and_in_again_receives_new_requests()
	{
		boot_as("3201", "3202");
		Popups.get<PopupFacebookInfo>().on_logout_click();
		PlayerLoop.Run(30);

		// This signs in as the friend only to send a request to 3201, then signs 3201 back in.
		FB.sign_in_for_test("3202", "token");
		FB.AppRequest("Lives", null, string.Empty, new[] { "3201" }, "{\"AppRequestType\":\"Lives\"}", "Lives");
		FB.sign_in_for_test("3201", "token", "Player 3201");
		Popups.get<PopupFacebookConnecting>().show();
		PlayerLoop.RunUntil(() => GCFacebookManager.Instance.Requests.Count > 0, 200);

		Assert.Equal("3202", GCFacebookManager.Instance.Requests.Single().FriendUID);
		Assert.Empty(m_errors);
	}

	// The text of a leaderboard widget's label.
	static string label(WidgetFacebookFriend widget, string name)
	{
		return widget.transform.Find(name).GetComponent<UILabel>().text;
	}

	[Fact]
	public void a_won_level_posts_its_score_and_level_complete_ranks_it_among_the_friends_scores()
	{
		// The friend's own game posted their best score on the first level.
		GCLeaderboards.post_score("3002", new Dictionary<string, int> { { "Level_001", 1000000 } });
		boot_as("3001", "3002");
		PlayerLoop.RunUntil(() => Social.IsLeaderboardLoaded, 100);

		Host.start_level(0);
		MonoBehaviourSingleton<BallManager>.Instance.debug_launch_ball(Vector2.up);
		LevelEndTests.destroy_all_bricks();
		PlayerLoop.RunUntil(() => Popups.is_active<PopupLevelComplete>() && !Popups.get<PopupLevelComplete>().InputDisabled, 3000);

		int score = MonoBehaviourSingleton<LevelManager>.Instance.LevelDefinitions[0].Score;
		Assert.True(score > 0);
		// The leaderboard is ordered best score first, so the friend's 1000000 comes before the
		// player's score.
		Assert.Equal(new[] { "3002:1000000", "3001:" + score },
			GCLeaderboards.get_level_leaderboard("Level_001").Select(x => x.ID + ":" + x.Score));
		// The widgets are sorted by name so the indices follow slot order. With two entries, the
		// third slot stays hidden.
		WidgetFacebookFriend[] widgets = Popups.get<PopupLevelComplete>().GetComponentsInChildren<WidgetFacebookFriend>(true).OrderBy(x => x.name).ToArray();
		Assert.Equal("Friend 3002", label(widgets[0], "m_label_name"));
		// "N0" formats with the current culture's group separators, the same way the label is
		// expected to show it.
		Assert.Equal(1000000.ToString("N0"), label(widgets[0], "m_label_score"));
		Assert.Equal("Player 3001", label(widgets[1], "m_label_name"));
		Assert.Equal(score.ToString("N0"), label(widgets[1], "m_label_score"));
		Assert.False(widgets[2].gameObject.activeSelf);
		Assert.Empty(m_errors);
	}

	// The world map, opened from the login screen.
	static ScreenMap open_map()
	{
		ScreenManager screens = MonoBehaviourSingleton<ScreenManager>.Instance;
		screens.get<ScreenLogin>().on_play_click();
		PlayerLoop.RunUntil(() => screens.is_instantiated<ScreenMap>() && screens.get<ScreenMap>().IsShowing && !ScreenMap.IsLoading, 600);
		return screens.get<ScreenMap>();
	}

	[Fact]
	public void inviting_from_the_map_without_facebook_shows_the_invite_limit()
	{
		Scene.reset();
		Scene.boot();

		// No one is signed in to Facebook, so inviting shows the invite variant of the limit
		// popup, not the request variant.
		open_map().on_facebook_invite_click();
		PlayerLoop.Run(5);

		PopupFacebookLimitReached popup = Popups.get<PopupFacebookLimitReached>();
		Assert.True(popup.IsShowing);
		Assert.True(popup.transform.Find("m_display_max_invite").gameObject.activeSelf);
		Assert.False(popup.transform.Find("m_display_max_request").gameObject.activeSelf);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void an_invite_dialog_closed_without_sending_counts_no_invite()
	{
		boot_as("4001");
		ScreenMap map = open_map();

		map.on_facebook_invite_click();
		PlayerLoop.Run(10);

		// Closing the dialog without sending spends nothing from the daily invite allowance.
		Assert.Equal(0, Social.NumInviteSent);
		Assert.Equal(ABVariables.FACEBOOK_INVITE_LIMIT_PER_DAY.Value, Social.NumRemainingInvites);
		Assert.False(Popups.get<PopupFacebookLimitReached>().IsShowing);
		Assert.Empty(m_errors);
	}
}
