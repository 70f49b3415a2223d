using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void the_app_starts_to_the_login_screen_and_counts_the_session()
	{
		Scene.reset();
		Scene.boot();

		Assert.True(MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenLogin>().gameObject.activeInHierarchy);
		Assert.Equal(1, Main.Session);
	}
}
