/*
 * Holds a static request flag so the unlock-complete popup can be shown later; show_if_pending
 * shows it only when no popup or tutorial is active and the map screen is active.
 */
using UnityEngine;

public class PopupUnlockLevelComplete : PopupBase
{
	#region Events
	#endregion

	#region Interfaces
	#endregion

	#region Fields
	#endregion

	#region Properties
	public static bool Pending
	{
		get; set;
	}
	#endregion

	#region Methods
	#region Static
	public static bool show_if_pending()
	{
		if(Pending == false || MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() == true || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active() == true)
		{
			return false;
		}

		if(MonoBehaviourSingleton<ScreenManager>.Instance.is_active<ScreenMap>() == false)
		{
			return false;
		}

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupUnlockLevelComplete>().show();
		// The flag is cleared only after a successful show, so a call that returns false keeps the
		// request for a later attempt.
		Pending = false;
		return true;
	}
	#endregion
	#endregion
}
