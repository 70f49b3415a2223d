/*
 * Confirms abandoning the current level: quitting ends the level with the LevelAbandoned source
 * and shows the map, and back navigation closes the popup only when the base allows it.
 */
using UnityEngine;

public class PopupQuitLevel : PopupBase
{
	// Methods
	public void on_quit_click()
	{
		dismiss();
		quit_level();
	}

	public override bool navigate_backwards()
	{
		if (!base.navigate_backwards())
		{
			return false;
		}

		dismiss();
		return true;
	}

	private void quit_level()
	{
		MonoBehaviourSingleton<LevelManager>.Instance.quit_level(LevelQuitSource.LevelAbandoned);
		MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenMap>().show();
	}
}
