/*
 * Confirms quitting the app. The quit button shows a progress display, blocks input and, one fixed
 * update later, asks AdManager to show an interstitial and quit. If that is cancelled,
 * on_quit_cancelled hides the display, restores input and closes the popup.
 */
using System.Collections;
using UnityEngine;

public class PopupQuitGame : PopupBase
{
	// Methods
	public void on_quit_game_click()
	{
		NGUITools.SetActive(m_display_transaction_in_progress, true);
		disable_input(this);
		StartCoroutine(quit_coroutine());
	}

	private IEnumerator quit_coroutine()
	{
		yield return new WaitForFixedUpdate();

		MonoBehaviourSingleton<AdManager>.Instance.show_interstitial_and_quit(on_quit_cancelled);
	}

	private void on_quit_cancelled()
	{
		NGUITools.SetActive(m_display_transaction_in_progress, false);
		enable_input(this);
		dismiss();
	}

	// Variables
	[SerializeField] GameObject m_display_transaction_in_progress;
}
