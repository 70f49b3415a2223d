// Stand-in for the Unity engine: the art and sound assets (Texture, Texture2D, Sprite, Material, Font, AudioClip).
// They hold their values and draw or play nothing; each has a public parameterless constructor for Resources' placeholders.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        int m_width;
        int m_height;

        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D() { }

    }

    public sealed class Sprite : Object
    {
        public Sprite() { }
    }

    public sealed class Font : Object
    {
        public Font() { }
    }

    public class Material : Object
    {
        Color m_color = Color.white;
        Texture m_main_texture;
        string[] m_float_names = new string[0];
        float[] m_float_values = new float[0];

        public Material() { }

        // A copy of another material, as Renderer.material makes for its own use.
        public Material(Material source)
        {
            m_color = source.m_color;
            m_main_texture = source.m_main_texture;
            m_float_names = (string[])source.m_float_names.Clone();
            m_float_values = (float[])source.m_float_values.Clone();
            name = source.name;
        }

        public Color color { get { return m_color; } set { m_color = value; } }
        public Texture mainTexture { get { return m_main_texture; } set { m_main_texture = value; } }

        public void SetFloat(string propertyName, float value)
        {
            int index = Array.IndexOf(m_float_names, propertyName);
            if (index < 0)
            {
                index = m_float_names.Length;
                Array.Resize(ref m_float_names, index + 1);
                Array.Resize(ref m_float_values, index + 1);
                m_float_names[index] = propertyName;
            }
            m_float_values[index] = value;
        }

    }

    public sealed class AudioClip : Object
    {
        float m_length;

        public AudioClip() { }

        // Stand-in: a placeholder clip has no samples, so its length is what the host sets (0 by default).
        public float length { get { return m_length; } set { m_length = value; } }
    }
}
