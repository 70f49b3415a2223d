// Stand-in for the Unity engine: the renderers (Renderer, SpriteRenderer, MeshRenderer, LineRenderer, TrailRenderer) and
// MeshFilter. They hold what the code gives them and draw nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_shared_material;
        [NonSerialized] Material m_instance_material;
        int m_sorting_order;

        // The draw order within the renderer's sorting layer.
        public int sortingOrder { get { return m_sorting_order; } set { m_sorting_order = value; } }

        public Material sharedMaterial { get { return m_shared_material; } set { m_shared_material = value; m_instance_material = null; } }

        // The renderer's own copy of its material, made on first use, as in Unity.
        public Material material
        {
            get
            {
                if (m_instance_material == null)
                {
                    m_instance_material = m_shared_material != null ? new Material(m_shared_material) : new Material();
                    m_instance_material.name = (m_shared_material != null ? m_shared_material.name : "Default-Material") + " (Instance)";
                    m_shared_material = m_instance_material;
                }
                return m_instance_material;
            }
            set { m_shared_material = value; m_instance_material = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_sprite;
        Color m_color = Color.white;

        public Sprite sprite { get { return m_sprite; } set { m_sprite = value; } }
        public Color color { get { return m_color; } set { m_color = value; } }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[2];

        public void SetVertexCount(int count)
        {
            Vector3[] positions = new Vector3[Math.Max(0, count)];
            Array.Copy(m_positions, positions, Math.Min(m_positions.Length, positions.Length));
            m_positions = positions;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_positions.Length) { throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds!"); }
            m_positions[index] = position;
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        float m_time = 5f;

        // How long a point of the trail lasts, in seconds.
        public float time { get { return m_time; } set { m_time = value; } }
    }
}
