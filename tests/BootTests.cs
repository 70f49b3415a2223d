using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BootTests : LoggedTest
{
	[Fact]
	public void the_app_starts_to_the_login_screen_and_counts_the_session()
	{
		Scene.reset();
		Scene.boot();

		Assert.True(MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenLogin>().gameObject.activeInHierarchy);
		Assert.Equal(1, Main.Session);
	}

	// The start holds a prefab for every UI type UIPrefabReferences maps: each instantiates with its component.
	[Fact]
	public void every_ui_prefab_the_game_maps_instantiates()
	{
		Scene.reset();
		Scene.boot();
		IDictionary mappings = (IDictionary)typeof(UIPrefabReferences).GetField("s_prefab_mappings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		MethodInfo instantiate = typeof(UIPrefabReferences).GetMethod("instantiate", new[] { typeof(bool) });

		foreach (Type type in mappings.Keys)
		{
			Assert.True(instantiate.MakeGenericMethod(type).Invoke(null, new object[] { false }) != null, type.Name);
		}
		PlayerLoop.Run(2);

		Assert.Empty(m_errors);
	}
}
