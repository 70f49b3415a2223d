using UnityEngine;

using System;

public abstract class TutorialBase : UIBase
{
	public static event Action<TutorialBase> on_tutorial_show_event;
	public static event Action<TutorialBase> on_tutorial_dismiss_event;

	// if you set 'disable_ui', you are responsible for ensuring that side effects do not remain
	// after dismissal

	// ex. if you disable the HUD during some tutorial, you need to ensure nothing escapes the dismissal
	// that needs to occur during the tutorial - otherwise the player could get stuck with no way
	// back to the main menu

	[SerializeField] protected bool m_disable_ui;
	[SerializeField] protected bool m_dismisses_on_hardware;
	[SerializeField] protected bool m_duck_music;
	[SerializeField] protected bool m_uses_faded_background;

	// ex. for position an arrow over an object
	[SerializeField] protected GameObject m_interaction;
	[SerializeField] protected float m_interaction_delay;

	[SerializeField] protected UITweener[] m_show_tweens;

	protected static bool is_ui_busy(bool include_screens=false)
	{
		if (MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() ||
			MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return true;
		}

		if (include_screens)
		{
			return MonoBehaviourSingleton<ScreenManager>.Instance.is_any_active();
		}

		return false;
	}

	public bool UsesFadedBackground
	{
		get { return m_uses_faded_background; }
	}

	public virtual void cache()
	{}

	//
	// IHardwareReactive
	//

	public override bool navigate_backwards()
	{
		if (!m_dismisses_on_hardware)
		{
			return false;
		}

		return base.navigate_backwards();
	}

	//
	// UIBase
	//


	protected override void on_show_start()
	{
		base.on_show_start();

		if (m_interaction != null)
		{
			if (m_interaction_delay > 0.0f)
			{
				// hide the interaction until the delay passes
				NGUITools.SetActive(m_interaction, false);

				GameHelper.wait_to_call(
					this, set_interaction_active, m_interaction_delay);
			}
			else
			{
				set_interaction_active();
			}
		}

		if (m_disable_ui)
		{
			if (UIManager.Instance.is_active<HUDBottom>())
			{
				UIManager.HUDBottom.disable_input(this);
			}

			if (UIManager.Instance.is_active<HUDTop>())
			{
				UIManager.HUDTop.disable_input(this);
			}

			if (UIManager.Instance.is_active<Toaster>())
			{
				UIManager.Toaster.disable_input(this);
			}
		}

		// note - the faded background needs to hide behind other tutorials - 
		// it's not strictly a side effect
		if (m_uses_faded_background)
		{
			MonoBehaviourSingleton<UIManager>.Instance.enable_faded_background(this);
		}

		if (m_duck_music)
		{
			MonoBehaviourSingleton<SoundManager>.Instance.duck_music();
		}

		UIHelper.play_tweens(m_show_tweens, true, true);
	}

	protected sealed override void on_show_complete()
	{
		if (on_tutorial_show_event != null)
		{
			on_tutorial_show_event(this);
		}
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		if (m_disable_ui)
		{
			if (UIManager.Instance.is_active<HUDBottom>())
			{
				UIManager.HUDBottom.enable_input(this);
			}

			if (UIManager.Instance.is_active<HUDTop>())
			{
				UIManager.HUDTop.enable_input(this);
			}

			if (UIManager.Instance.is_active<Toaster>())
			{
				UIManager.Toaster.enable_input(this);
			}
		}

		if (m_uses_faded_background)
		{
			MonoBehaviourSingleton<UIManager>.Instance.disable_faded_background(this);
		}

		if (m_duck_music)
		{
			MonoBehaviourSingleton<SoundManager>.Instance.lift_music();
		}
	}

	protected sealed override void on_dismiss_complete()
	{
		base.on_dismiss_complete();

		if (on_tutorial_dismiss_event != null)
		{
			on_tutorial_dismiss_event(this);
		}

		Destroy(gameObject);
	}

	protected sealed override bool verify_tombstone_request(MonoBehaviour requester)
	{
		return requester is TutorialManager;
	}

	protected override void on_load_game_state_finished_listener(bool success)
	{
		base.on_load_game_state_finished_listener(success);

		if (MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial(this))
		{
			dismiss();
		}
	}

	protected virtual void position_interaction()
	{}

	protected virtual void set_interaction_active()
	{
		NGUITools.SetActive(m_interaction, true);

		position_interaction();
	}
}
