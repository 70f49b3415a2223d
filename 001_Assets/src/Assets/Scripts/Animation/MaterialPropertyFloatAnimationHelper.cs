/*
 * Every late update writes one serialized float into a named shader property on every renderer
 * under this object, inactive children included, both in play mode and in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaterialPropertyFloatAnimationHelper : MonoBehaviour
{
    [SerializeField]
    private string m_property_name;

    [SerializeField]
    private float m_value;

    [SerializeField]
    private bool m_use_instance_material;

    private Renderer[] m_renderers;

    public string PropertyName
    {
        get { return m_property_name; }
    }

    void LateUpdate()
    {
        foreach (Renderer renderer in m_renderers)
        {
            if (renderer == null)
            {
                continue;
            }

            // Renderer.material gives a per-renderer copy, while sharedMaterial changes the asset
            // for all of its users, so the copy is used when asked for or when no shared material
            // exists.
            if (m_use_instance_material || renderer.sharedMaterial == null)
            {
                renderer.material.SetFloat(PropertyName, m_value);
            }
            else
            {
                renderer.sharedMaterial.SetFloat(PropertyName, m_value);
            }
        }
    }

    void Awake()
    {
        m_renderers = GetComponentsInChildren<Renderer>(true);
    }
}
