/*
 * Shared behaviour for popups built on UIBase. Showing plays the serialized show tweens, and once
 * the returned tween's delay plus duration has passed it resets every tweened transform.
 * Dismissing stops the particle systems. The end of a show or a dismiss is announced through two
 * static events, so a single listener hears about every popup. Only PopupManager may request a
 * tombstone, and a finished timer dismisses the popup.
 */
using System;

using UnityEngine;

public abstract class PopupBase : UIBase
{
	#region Member Variables

	[SerializeField] protected UITweener[] m_show_tweens;

	#endregion

	#region Events

	public static event Action<PopupBase> on_popup_show_event;
	public static event Action<PopupBase> on_popup_dismiss_event;
	
	#endregion

	#region UIBase Methods

	protected override void on_show_start()
	{
		base.on_show_start();
		
		UITweener playing = UIHelper.play_tweens(m_show_tweens, true, true);
		if (playing != null)
		{
			// The extra 0.01 s places the reset just after the tween ends; for example, a delay of
			// 0.2 and a duration of 0.3 schedule the call at 0.51 s. If play_tweens returns null,
			// nothing is scheduled and the transforms are left as the tweens set them.
			GameHelper.wait_to_call(this, on_show_tweens_complete, playing.delay + playing.duration + 0.01f);
		}
	}
	
	
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		
		UIHelper.stop_particles(m_particle_systems, true);
	}
	
	
	/// <summary>
	/// Sealed, so a subclass cannot stop the show event from being raised.
	/// </summary>
	protected sealed override void on_show_complete()
	{
		if (on_popup_show_event != null)
		{
			on_popup_show_event(this);
		}
	}
	
	
	protected sealed override void on_dismiss_complete()
	{
		base.on_dismiss_complete();
		
		if (on_popup_dismiss_event != null)
		{
			on_popup_dismiss_event(this);
		}
	}
	
	
	protected sealed override bool verify_tombstone_request(MonoBehaviour requester)
	{
		// A tombstone request from any other MonoBehaviour is refused.
		return (requester is PopupManager);
	}
	
	#endregion

	#region Virtual Methods

	protected virtual void purchase()
	{
		// Do nothing here.
	}

	/// <summary>
	/// Dismisses this popup before opening the shared confirmation popup, whose confirm action is
	/// purchase. Because purchase is empty here, confirming has no effect unless a subclass
	/// overrides it.
	/// </summary>
	protected virtual void confirm_purchase(string product, PlayerResourceChangeData price)
	{
		dismiss();
		string body = string.Format("Purchase {0} for {1}?", product, StringDefinitions.build_string(price));
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupConfirmation>().show("Purchase", body, purchase);
	}
	
	
	protected override void on_timer_complete()
	{
		base.on_timer_complete();
		dismiss();
	}

	#endregion

	#region Helper Methods

	private void on_show_tweens_complete()
	{
		foreach (UITweener tween in m_show_tweens)
		{
			Transform tween_transform = tween.transform;
			GameHelper.reset_locals(tween_transform);
			// DontRequireReceiver lets objects without a MarkAsChanged method pass without an
			// error.
			tween_transform.BroadcastMessage("MarkAsChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	#endregion
}
