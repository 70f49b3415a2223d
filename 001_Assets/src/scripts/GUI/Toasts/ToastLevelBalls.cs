/*
 * Shows the player's balls for the current level as balls in sockets, driven by events for ball
 * state, trajectory, pause, celebration, quitting and resource changes that are subscribed in
 * Awake. show_coroutine waits until no popup is open and at most one pre-level power-up is
 * pending, then lays out the sprites and plays the tweens. When the show tweens finish, the flags
 * m_show_power_up_extra_ball and m_ready_to_celebrate decide whether to flash an extra-ball flyoff
 * or fly every remaining ball off and dismiss. The dismiss tweens clear both flags.
 */
using System;
using System.Collections;
using UnityEngine;

public class ToastLevelBalls : ToastBase
{
    [SerializeField] private GameObject m_display_power_up_extra_ball;
    [SerializeField] private UISprite m_background;
    [SerializeField] private UIGrid m_grid_balls;
    [SerializeField] private UIGrid m_grid_sockets;
    [SerializeField] private float m_flyoff_delay;
    /// <summary>
    /// Indexed in parallel with m_sprites_ball. flyoffs_coroutine sends ball i toward
    /// m_flyoff_ends[i].
    /// </summary>
    [SerializeField] private Transform[] m_flyoff_ends;
    /// <summary>
    /// Indexed by starting balls minus 1, so a level with 3 starting balls uses entry 2.
    /// </summary>
    [SerializeField] private int[] m_background_widths;

    private UISprite[] m_sprites_ball;
    private UISprite[] m_sprites_socket;
    private bool m_show_power_up_extra_ball;
    /// <summary>
    /// Set only by the final celebration explosion. It is consumed when the show tweens finish,
    /// which starts the flyoffs.
    /// </summary>
    private bool m_ready_to_celebrate;

    public static event Action on_celebration_flyoffs_complete_event;

    public ToastLevelBalls()
    {

    }

    /*****************************************
     * PUBLIC METHODS
     *****************************************/
    public void show()
    {
        // A new show cancels any pending show or flyoff coroutine and activates the object before
        // the wait begins.
        StopAllCoroutines();
        gameObject.SetActive(true);
        StartCoroutine(show_coroutine());
    }

    /*****************************************
     * PROTECTED
     *****************************************/
    protected override void on_show_tweens_finished()
    {
        base.on_show_tweens_finished();

        if (m_show_power_up_extra_ball)
        {
            // The extra ball appears on the last socket, at index StartingBalls − 1. With 4
            // starting balls that is sprite 3.
            Transform end_point = m_sprites_ball[LevelManager.Instance.CurrentLevel.StartingBalls - 1].transform;
            m_display_power_up_extra_ball.transform.position = end_point.position;
            NGUITools.SetActive(m_display_power_up_extra_ball, true);

            Choreography.Options options = new Choreography.Options()
            {
                ChoreographyOrigin = end_point,
                Text = StringDefinitions.build_string(PlayerResourceType.LevelBalls, 1, 1)
            };

            FlyoffManager.Instance.show_flyoff<FlyoffTextUp>(options);

            m_show_power_up_extra_ball = false;
        }

        // The flag is cleared before the coroutine starts, so a later show tween does not repeat
        // the flyoffs.
        if (m_ready_to_celebrate)
        {
            m_ready_to_celebrate = false;
            StartCoroutine(flyoffs_coroutine());
        }
    }

    protected override void on_dismiss_tweens_finished()
    {
        base.on_dismiss_tweens_finished();
        NGUITools.SetActive(m_display_power_up_extra_ball, false);
        m_show_power_up_extra_ball = false;
        m_ready_to_celebrate = false;
    }

    /*****************************************
     * COROUTINES
     *****************************************/
    private IEnumerator show_coroutine()
    {
        // Wait for PopupManager and PowerUpManager to not show anything pre-level.
        bool use_power_up = false;
        do
        {
            yield return new WaitForFixedUpdate();
            // The loop runs at least one fixed update and exits only when no popup is active and
            // one or fewer pre-level power-ups are pending.
            use_power_up = PowerUpManager.Instance.NumPendingPreLevelPowerUps <= 1;
        } while ((PopupManager.Instance.is_any_active() || !use_power_up));

        if (LevelManager.Instance.CurrentLevel == null)
        {
            yield break;
        }

        int starting_balls = LevelManager.Instance.CurrentLevel.StartingBalls;
        int current_balls = PlayerResourceManager.Instance.get_amount(PlayerResourceType.LevelBalls);
        // For example, with 3 starting balls and 2 current balls, sockets 0–2 and balls 0–1 are
        // shown. m_sprites_socket must be at least as long as m_sprites_ball.
        for (int i = 0; i < m_sprites_ball.Length; i++)
        {
            NGUITools.SetActive(m_sprites_socket[i], i < starting_balls);
            NGUITools.SetActive(m_sprites_ball[i], i < current_balls);
        }

        m_background.width = m_background_widths[starting_balls - 1];
        play_tweens();
    }

    private IEnumerator flyoffs_coroutine()
    {
        int current_balls = PlayerResourceManager.Instance.get_amount(PlayerResourceType.LevelBalls);
        // Balls fly off from the highest index down. For example, 3 balls go as 2, 1, 0, each
        // hidden one fixed update after its flyoff starts and followed by m_flyoff_delay.
        for (int i = current_balls - 1; i >= 0; i--)
        {
            Choreography.Options options = new Choreography.Options()
            {
                BezierOptions = new BezierPath.Options()
                {
                    Start = m_sprites_ball[i].transform,
                    End = m_flyoff_ends[i]
                }
            };
            FlyoffManager.Instance.show_flyoff<FlyoffScreenLevelBall>(options);

            yield return new WaitForFixedUpdate();
            NGUITools.SetActive(m_sprites_ball[i], false);
            yield return new WaitForSeconds(m_flyoff_delay);
        }

        // The coroutine waits for one ball's flyoff duration so the last ball lands before
        // dismissing and raising the completion event.
        float delay = FlyoffManager.Instance.get_flyoff_duration<FlyoffScreenLevelBall>(1);
        yield return new WaitForSeconds(delay);

        dismiss();

        if (on_celebration_flyoffs_complete_event != null)
        {
            on_celebration_flyoffs_complete_event();
        }
    }

    /*****************************************
     * LISTENERS
     *****************************************/
    private void on_ball_state_changed_listener(BallState state)
    {
        if (LevelManager.Instance.CurrentLevel == null)
        {
            return;
        }

        // The toast is shown only while a ball waits for launch; every other state dismisses it.
        if (state == BallState.PendingLaunch)
        {
            show();
        }
        else
        {
            dismiss();
        }
    }

    private void on_ball_trajectory_toggled_listener(bool enabled)
    {
        if (LevelManager.Instance.CurrentLevel == null)
        {
            return;
        }

        if (enabled)
        {
            dismiss();
        }
        else
        {
            show();
        }
    }

    private void on_level_celebration_explosion_start_listener()
    {
        // Only the final explosion, with zero remaining, arms the celebration flyoffs.
        if (LevelCelebration.ExplosionsRemaining == 0)
        {
            m_ready_to_celebrate = true;
            show();
        }
    }

    private void on_level_quitting_listener(LevelQuitSource source)
    {
        dismiss();
    }

    private void on_player_resource_level_balls_changed_listener(int amount, int delta, PlayerResourceSource source)
    {
        // Only ball changes from power-up activation trigger the extra-ball display.
        if (source != PlayerResourceSource.PowerUpActivation)
        {
            return;
        }

        m_show_power_up_extra_ball = true;
        show();
    }

    private void on_world_pause_listener()
    {
        if (!LevelCelebration.IsPlaying)
        {
            // When paused outside a celebration, the toast moves to the upper UI layer and shows.
            // on_world_unpause_listener returns it to the lower layer only when a ball is in play.
            NGUITools.SetLayer(gameObject, LayerDefinitions.UIUpper);
            show();
        }
    }

    private void on_world_unpause_listener()
    {
        if (BallManager.Instance.BallState == BallState.InPlay)
        {
            NGUITools.SetLayer(gameObject, LayerDefinitions.UILower);
            dismiss();
        }
    }

    /*****************************************
     * UNITY
     *****************************************/
    protected override void Awake()
    {
        base.Awake();

        // Ball and socket sprites are sorted, and their indices must line up with each other, with
        // m_flyoff_ends and with ball counts.
        m_sprites_ball = GameHelper.get_sorted_components_in_direct_children<UISprite>(m_grid_balls, false);
        m_sprites_socket = GameHelper.get_sorted_components_in_direct_children<UISprite>(m_grid_sockets, false);

        BallManager.on_ball_state_changed_event += on_ball_state_changed_listener;
        BallTrajectory.on_ball_trajectory_toggled_event += on_ball_trajectory_toggled_listener;
        LevelCelebrationExplosion.on_level_celebration_explosion_start_event += on_level_celebration_explosion_start_listener;
        LevelManager.on_level_quiting_event += on_level_quitting_listener;
        Main.on_world_pause_event += on_world_pause_listener;
        Main.on_world_unpause_event += on_world_unpause_listener;
        PlayerResource.on_level_balls_changed_event += on_player_resource_level_balls_changed_listener;
    }
}
