using UnityEngine;

/// <summary>
/// The pooled visual of a status effect on a character (slime, web, snow...). It plays the status'
/// remove and shake effects where the controller asks, and leaves either at once or after its
/// remove animation, going back to the ResourceManager's pool.
/// </summary>
public class StatusEffectVisual : MonoBehaviour, IPoolResource
{
    #region Fields

    [SerializeField] private VisualEffectStatusType m_remove_effect = VisualEffectStatusType.Invalid;
    [SerializeField] private VisualEffectStatusType m_shake_effect = VisualEffectStatusType.Invalid;
    [SerializeField] private Animation m_animation;
    [SerializeField] private AnimationClip m_remove_clip;

    #endregion

    #region Properties

    public int ResourceID { get; set; }

    #endregion

    #region Functions

    public void remove(bool immediate)
    {
        StopAllCoroutines();

        if (immediate || !gameObject.activeInHierarchy || m_animation == null || m_remove_clip == null)
        {
            recycle();
            return;
        }

        m_animation.Play(m_remove_clip.name);
        GameHelper.wait_to_call(this, recycle, m_remove_clip.length);
    }

    public void play_remove_effect(Transform attach_point)
    {
        play_effect(m_remove_effect, attach_point);
    }

    public void play_shake_effect(Transform attach_point)
    {
        play_effect(m_shake_effect, attach_point);
    }

    #endregion

    #region Backend

    private void play_effect(VisualEffectStatusType effect, Transform attach_point)
    {
        if (effect == VisualEffectStatusType.Invalid || attach_point == null)
        {
            return;
        }

        MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(effect, attach_point);
    }

    private void recycle()
    {
        gameObject.SetActive(false);
        transform.parent = MonoBehaviourSingleton<Main>.Instance.RecyclingBin;

        MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(this);
    }

    #endregion
}
