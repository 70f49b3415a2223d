/*
 * Announces a power-up that unlocks at the current progression index, once per resource type.
 * check_status stores the candidate in the static Pending, and show_if_pending opens the popup
 * when nothing else is on screen. Closing the popup writes a saved suppress flag, so the same type
 * is not announced again.
 */
using UnityEngine;

public class PopupPowerUpUnlocked : PopupBase
{
	// XSEC
	private const string SUPPRESS_SAVE_KEY = "PopupPowerUpUnlocked::Suppress{0}";

	// Properties
	public static PowerUpBase Pending { get; set; }

	// Methods
	public static bool is_suppressed(PlayerResourceType player_resource_type)
	{
		return SaveSystem.get_bool(string.Format(SUPPRESS_SAVE_KEY, player_resource_type), false);
	}

	public static void set_suppressed(PlayerResourceType player_resource_type)
	{
		SaveSystem.set_bool(string.Format(SUPPRESS_SAVE_KEY, player_resource_type), true);
	}

	public static void check_status()
	{
		Pending = null;
		// Find returns the first power-up whose required index equals the current progression and
		// that has not been suppressed; with no match, Pending stays null.
		PowerUpBase powerUp = MonoBehaviourSingleton<PowerUpManager>.Instance.PowerUps.Find((PowerUpBase x) => {
			return (x.RequiredProgressionIndex == MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex && !is_suppressed(x.PlayerResourceType));
		});

		if (powerUp == null)
		{
			return;
		}

		Pending = powerUp;
	}

	public static bool show_if_pending()
	{
		if (Pending == null || MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return false;
		}

		// Power-ups with a non-default activation type wait until a level is loaded.
		if (Pending.PowerUpActivationType != default(PowerUpActivationType) && MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null)
		{
			return false;
		}

		// A type that was suppressed after check_status ran is dropped rather than shown.
		if (is_suppressed(Pending.PlayerResourceType))
		{
			Pending = null;
			return false;
		}

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupPowerUpUnlocked>().show(Pending);
		// Pending is cleared after showing, so each check_status result is shown at most once.
		Pending = null;
		return true;
	}

	public void show(PowerUpBase power_up)
	{
		m_power_up = power_up;
		show();
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		m_label_description.text = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[m_power_up.PlayerResourceType];
		// One of the three widgets stays on when the power-up is one of these types; any other
		// type shows none of them.
		NGUITools.SetActive(m_widget_magic_missle, m_power_up is PowerUpMagicMissile);
		NGUITools.SetActive(m_widget_multi_ball, m_power_up is PowerUpMultiBall);
		NGUITools.SetActive(m_widget_slow_field, m_power_up is PowerUpSlowField);
		// Old children are removed first so widgets from an earlier show don't pile up, and Loot
		// power-ups then get no attached widget.
		GameHelper.destroy_children(m_widget_attach);

		if (m_power_up.PowerUpActivationType == PowerUpActivationType.Loot)
		{
			return;
		}

		UIHelper.attach_widget(m_power_up, m_widget_attach);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		// Closing by any route marks this type as announced, and nothing in this class clears the
		// flag.
		set_suppressed(m_power_up.PlayerResourceType);
	}

	// Variables
	[SerializeField] protected UILabel m_label_description;
	[SerializeField] protected GameObject m_widget_magic_missle;
	[SerializeField] protected GameObject m_widget_multi_ball;
	[SerializeField] protected GameObject m_widget_slow_field;
	[SerializeField] protected Transform m_widget_attach;
	private PowerUpBase m_power_up;
}
