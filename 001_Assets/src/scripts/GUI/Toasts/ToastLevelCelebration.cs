using UnityEngine;

public class ToastLevelCelebration : ToastBase
{
    [SerializeField] private UILabel m_label_complete_perfect;

    public ToastLevelCelebration()
    {

    }

    /*****************************************
     * PUBLIC METHODS
     *****************************************/
    public void show()
    {
        StopAllCoroutines();
        m_remaining_wait = m_wait_duration;

        // We only want to show the PERFECT label if the player ended the level with all the balls they started out with, minus 1.
        int balls = PlayerResourceManager.Instance.get_amount(PlayerResourceType.LevelBalls);
        NGUITools.SetActive(m_label_complete_perfect, balls >= LevelManager.Instance.CurrentLevel.StartingBalls - 1);

        play_tweens();
    }

    /*****************************************
     * PUBLIC EVENT LISTENERS
     *****************************************/
    public override void setup_listeners()
    {
        base.setup_listeners();
        LevelCelebrationExplosion.on_level_celebration_explosion_start_event += on_level_celebration_explosion_start_listener;
    }

    /*****************************************
     * PROTECTED
     *****************************************/
    protected override void on_show_tweens_finished()
    {
        base.on_show_tweens_finished();
        StartCoroutine(waiting_coroutine());
    }

    /*****************************************
     * EVENT LISTENERS
     *****************************************/
    private void on_level_celebration_explosion_start_listener()
    {
        if (LevelCelebration.ExplosionsRemaining == 0)
        {
            show();
        }
    }
}
