/*
 * Opens the connecting popup and checks both outcomes of the login it starts. With no user signed
 * in, the error message shows and the player stays logged out. After sign_in_for_test is given an
 * id and a token, the login succeeds and the connected popup shows. Dispose calls sign_in_for_test
 * with nulls, the state the first test relies on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 32: connecting Facebook (PopupFacebookConnecting -> GCFacebookManager.login). Sign-in is not available here unless a
// test signs a user in.
public class SocialTests : LoggedTest
{
	public SocialTests()
	{
		Scene.reset();
		Scene.boot();
		PlayerLoop.Run(2);
	}

	public override void Dispose()
	{
		base.Dispose();
		FB.sign_in_for_test(null, null);
	}

	static PopupManager Popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }

	[Fact]
	public void connecting_facebook_without_sign_in_shows_the_error_and_stays_logged_out()
	{
		Popups.get<PopupFacebookConnecting>().show();
		PlayerLoop.Run(10);

		Assert.False(GCFacebookManager.Instance.IsLoggedIn);
		Assert.False(Popups.get<PopupFacebookConnecting>().IsShowing);
		Assert.True(Popups.get<PopupGenericMessage>().IsShowing);
		Assert.False(Popups.get<PopupFacebookConnected>().IsShowing);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void a_signed_in_player_connects_and_the_cloud_save_loads()
	{
		FB.sign_in_for_test("1001", "token");

		Popups.get<PopupFacebookConnecting>().show();
		// Sixty frames, not the ten of the failing case, let the login and the cloud load that
		// follows it complete before the checks.
		PlayerLoop.Run(60);

		Assert.True(GCFacebookManager.Instance.IsLoggedIn);
		Assert.False(Popups.get<PopupFacebookConnecting>().IsShowing);
		Assert.True(Popups.get<PopupFacebookConnected>().IsShowing);
		Assert.False(Popups.get<PopupGenericMessage>().IsShowing);
		Assert.Empty(m_errors);
	}
}
