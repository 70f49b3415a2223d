/*
 * Holds pending share options in a static field. Assigning options that differ from a default
 * Options asks the popup manager to show pending popups. show_if_pending shows this confirmation
 * only when options are pending and no popup or tutorial is active, then resets them. Confirming
 * runs the base confirm, then try_post_to_feed.
 */
using UnityEngine;

public partial class PopupFacebookShare : PopupConfirmation
{
	private static Options s_pending_options = new Options();

	public static Options PendingOptions
	{
		set
		{
			s_pending_options = value;

			// A default-constructed Options, compared with Equals, means nothing is pending.
			if (!s_pending_options.Equals(new Options()))
			{
				MonoBehaviourSingleton<PopupManager>.Instance.show_pending_popups();
			}
		}
	}

	public override void on_confirm_click()
	{
		base.on_confirm_click();

		try_post_to_feed();
	}

	public static bool show_if_pending()
	{
		if (s_pending_options.Equals(new Options()) || MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
			return false;

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookShare>().show(new Options());

		// Reset after showing, so each assignment produces at most one popup.
		s_pending_options = new Options();

		return true;
	}

	public void show(Options options)
	{
		string title = "TODO";
		string description = "TODO";

		show(title, description);
	}

	protected override void post_to_feed(string picture_name, string post_name, string description)
	{
		base.post_to_feed(picture_name, post_name, description);
	}
}
