/*
 * Base for full-screen UI. It raises static show and dismiss events that ScreenManager uses to
 * keep its screen stack, and it accepts tombstone requests only from ScreenManager. While showing,
 * it stops its particle systems whenever a popup opens and replays them when a popup closes. It
 * also dismisses itself when a level setup starts and refreshes after a Facebook logout.
 */
using UnityEngine;

public abstract class ScreenBase : UIBase
{
	#region Events
	/// <summary>
	/// Static events, so each subscriber hears about every screen of every subclass, not one
	/// instance.
	/// </summary>
	public static event System.Action<ScreenBase> on_screen_show_event;
	public static event System.Action<ScreenBase> on_screen_dismiss_event;
	#endregion

	#region Interfaces
	#endregion

	#region Fields
	#endregion

	#region Properties
	#endregion

	#region UIBase
	protected sealed override void on_show_complete()
	{
		if(on_screen_show_event != null)
		{
			on_screen_show_event(this);
		}
	}
	
	protected sealed override void on_dismiss_complete()
	{
		base.on_dismiss_complete();
		if(on_screen_dismiss_event != null)
		{
			on_screen_dismiss_event(this);
		}
	}
	
	protected sealed override bool verify_tombstone_request(MonoBehaviour requester)
	{
		return requester is ScreenManager;
	}
	#endregion

	#region Virtuals
	public virtual void refresh(){}

	protected override void setup_listeners()
	{
		base.setup_listeners();
		GCFacebookManager.on_logout_complete_event += on_logout_complete_listener;
		LevelManager.on_level_setup_start_event += on_level_setup_start_listener;
		PopupBase.on_popup_show_event += on_popup_show_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
	}
	
	protected virtual void on_popup_dismiss_listener(PopupBase popup)
	{
		// Only a showing screen replays particles, so hidden screens stay still when a popup
		// closes.
		if(IsShowing == true)
		{
			UIHelper.play_particles(m_particle_systems);
		}
	}
	
	protected virtual void on_popup_show_listener(PopupBase popup)
	{
		if(IsShowing == true)
		{
			UIHelper.stop_particles(m_particle_systems);
		}
	}
	
	protected virtual void on_level_setup_start_listener()
	{
		dismiss();
	}
	#endregion
	
	#region Private
	void on_logout_complete_listener()
	{
		if(IsShowing == true)
		{
			refresh();
		}
	}
	#endregion

	#region MonoBehaviourBase
	protected override void Awake()
	{
		base.Awake();
		// Collected once at wake, including particle systems on inactive children, so later play
		// and stop calls cover effects that are toggled on afterwards.
		m_particle_systems = GetComponentsInChildren<ParticleSystem>(true);
	}
	#endregion
}
