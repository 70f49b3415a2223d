using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

// Flyoffs: FlyoffManager shows them from its pool, times them by the duration they register, and a flyoff that
// finishes its path is dismissed back into the pool.
public class FlyoffTests : IDisposable
{
	const int FLYOFF_ID = 101;
	const float PATH_DURATION = 0.5f;
	const float SPAWN_DELAY = 0.1f;

	FlyoffManager m_manager;

	public void Dispose()
	{
		PlayerLoop.Reset();
	}

	// What the scene holds: the resource records, the ResourceManager, the UI prefab table (as UIManager's setup fills it),
	// a SoundManager, and the FlyoffManager with its three panels.
	FlyoffManager build_scene(out Transform popups)
	{
		Scene.reset();

		Host.register_resource_records(new Dictionary<int, string> { { FLYOFF_ID, "UI/FlyoffPopupPowerUp" } });

		Scene.create<ResourceManager>("ResourceManager");
		Scene.create<UIPrefabReferences>("UIPrefabReferences");
		typeof(UIPrefabReferences).GetField("s_prefab_mappings", BindingFlags.NonPublic | BindingFlags.Static)
			.SetValue(null, new Dictionary<Type, ResourceID> { { typeof(FlyoffPopupPowerUp), new ResourceID(FLYOFF_ID) } });
		Scene.create<SoundManager>("SoundManager");

		GameObject root = new GameObject("UIRoot");
		Transform world = Host.child(root.transform, "PanelWorld").transform;
		Transform screens = Host.child(root.transform, "PanelScreens").transform;
		popups = Host.child(root.transform, "PanelPopups").transform;

		GameObject manager_object = new GameObject("FlyoffManager");
		manager_object.SetActive(false);
		FlyoffManager manager = Scene.add<FlyoffManager>(manager_object,
			"{\"m_panel_transform_popups\":" + Host.reference(popups) + ",\"m_panel_transform_screens\":" + Host.reference(screens) +
			",\"m_panel_transform_world\":" + Host.reference(world) + ",\"m_spawn_delay\":" + SPAWN_DELAY.ToString(CultureInfo.InvariantCulture) +
			",\"m_count_exponent\":0.5,\"m_count_max\":20,\"m_count_linear_cap\":5,\"m_total_resource_max\":30}");
		manager_object.SetActive(true);
		m_manager = manager;

		// The flyoff prefab: the flyoff, its path, and the icon the path carries.
		GameObject prefab = Scene.prefab("UI/FlyoffPopupPowerUp");
		GameObject path = Host.child(prefab.transform, "Path");
		GameObject icon = Host.child(path.transform, "Icon");
		Scene.add<BezierPath>(path, "{\"m_num_points\":3,\"m_points\":[{\"x\":0,\"y\":0,\"z\":0},{\"x\":50,\"y\":120,\"z\":0},{\"x\":100,\"y\":0,\"z\":0}]," +
			"\"m_duration\":" + PATH_DURATION.ToString(CultureInfo.InvariantCulture) + ",\"m_target\":" + Host.reference(icon.transform) + "}");
		Scene.add<FlyoffPopupPowerUp>(prefab, "{\"m_depth\":" + (int)FlyoffDepth.Popups + ",\"m_bezier\":" + Host.reference(path.GetComponent<BezierPath>()) + "}");

		return manager;
	}

	[Fact]
	public void a_flyoff_registers_its_duration_when_the_manager_first_makes_it()
	{
		FlyoffManager manager = build_scene(out Transform popups);

		// The manager has no duration for the type until it instantiates one, which registers it.
		float duration = manager.get_flyoff_duration<FlyoffPopupPowerUp>(1);

		Assert.Equal(PATH_DURATION + SPAWN_DELAY, duration, 4);
	}

	[Fact]
	public void a_flyoff_returns_to_the_pool_when_it_finishes()
	{
		FlyoffManager manager = build_scene(out Transform popups);

		FlyoffPopupPowerUp flyoff = manager.show_flyoff<FlyoffPopupPowerUp>(new Choreography.Options());

		Assert.NotNull(flyoff);
		Assert.Same(popups, flyoff.transform.parent);
		Assert.True(manager.is_active<FlyoffPopupPowerUp>());

		// Half way along its path it is still out.
		PlayerLoop.Run(Mathf.RoundToInt(PATH_DURATION * 0.5f / PlayerLoop.FrameTime));
		Assert.True(manager.is_active<FlyoffPopupPowerUp>());
		Assert.True(flyoff.gameObject.activeSelf);

		// Once the path is done the flyoff is dismissed: hidden, and no longer active.
		Assert.True(PlayerLoop.RunUntil(() => !manager.is_active<FlyoffPopupPowerUp>(), 120));
		Assert.False(flyoff.gameObject.activeSelf);
		Assert.False(manager.is_any_active());

		// The next flyoff of the type is the same one, taken back out of the pool.
		FlyoffPopupPowerUp next = manager.show_flyoff<FlyoffPopupPowerUp>(new Choreography.Options());
		Assert.Same(flyoff, next);
		Assert.True(next.gameObject.activeSelf);
		Assert.True(manager.is_active<FlyoffPopupPowerUp>());
	}
}
