using UnityEngine;

/// <summary>
/// A pooled visual effect: the VisualEffectsManager places and plays it, and it goes back to the
/// ResourceManager's pool once its life span is over (the span does not run while the world is paused).
/// </summary>
public class VisualEffectBase : MonoBehaviour, IPoolResource
{
    #region Fields

    [SerializeField] private float m_life_span = 1.0f;

    private Transform m_transform;

    #endregion

    #region Properties

    public int ResourceID { get; set; }

    public float LifeSpan
    {
        get { return m_life_span; }
    }

    public Vector3 Position
    {
        get { return m_transform.position; }
        set { m_transform.position = value; }
    }

    #endregion

    #region Functions

    public void play()
    {
        gameObject.SetActive(true);

        StopAllCoroutines();
        GameHelper.wait_while_paused(this, recycle, m_life_span);
    }

    #endregion

    #region Backend

    private void recycle()
    {
        gameObject.SetActive(false);
        m_transform.parent = MonoBehaviourSingleton<Main>.Instance.RecyclingBin;

        MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(this);
    }

    private void Awake()
    {
        m_transform = transform;
    }

    #endregion
}
