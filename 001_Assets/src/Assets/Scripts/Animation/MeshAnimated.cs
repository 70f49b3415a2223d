/*
 * Poolable holder that exposes a mesh's Animation and its projectile launch point, and caches its
 * own Transform in Awake so callers avoid repeated transform lookups.
 */
using UnityEngine;

public class MeshAnimated : MonoBehaviour, IPoolResource
{
    private Transform m_transform;

    [SerializeField]
    private Animation m_animation_cached;

    [SerializeField]
    private Transform m_transform_projectile_launch_cached;

    public int ResourceID
    {
        get;
        set;
    }

    public Transform Transform
    {
        get { return m_transform; }
        set { m_transform = value; }
    }

    public Animation Animation
    {
        get { return m_animation_cached; }
    }

    public Transform ProjectileLaunchTransform
    {
        get { return m_transform_projectile_launch_cached; }
    }

    /// <summary>
    /// The public setter can still replace this cached value later.
    /// </summary>
    private void Awake()
    {
        m_transform = transform;
    }
}
