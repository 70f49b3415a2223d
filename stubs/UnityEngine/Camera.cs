// Stand-in for the Unity engine: Camera and Screen. A camera renders nothing; it converts between world, screen and
// viewport points from its transform, its projection (orthographic or perspective) and the screen's size.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        // The player's window, in pixels: a portrait phone screen.
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }

    }

    public sealed class Camera : Behaviour
    {
        bool m_orthographic;
        float m_orthographic_size = 5f;
        float m_field_of_view = 60f;
        float m_near_clip_plane = 0.3f;
        float m_aspect = -1f;
        int m_culling_mask = -1;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera")) { return camera; }
                }
                return null;
            }
        }

        // The camera rendering at the moment: none, since the stand-in does not render.
        public static Camera current { get { return null; } }

        public bool orthographic { get { return m_orthographic; } set { m_orthographic = value; } }
        public float orthographicSize { get { return m_orthographic_size; } set { m_orthographic_size = value; } }

        // The layers the camera sees (all of them by default).
        public int cullingMask { get { return m_culling_mask; } set { m_culling_mask = value; } }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        // Width over height: the screen's, unless set.
        public float aspect
        {
            get { return m_aspect > 0f ? m_aspect : (float)pixelWidth / pixelHeight; }
            set { m_aspect = value; }
        }

        // Half the view's size at the given distance in front of the camera.
        void half_extents(float depth, out float half_width, out float half_height)
        {
            half_height = m_orthographic ? m_orthographic_size : depth * (float)Math.Tan(m_field_of_view * 0.5f * Mathf.Deg2Rad);
            half_width = half_height * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half_width, half_height;
            half_extents(local.z, out half_width, out half_height);
            if (half_width == 0f || half_height == 0f) { return new Vector3(0.5f, 0.5f, local.z); }
            return new Vector3(0.5f + local.x / half_width * 0.5f, 0.5f + local.y / half_height * 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float half_width, half_height;
            half_extents(position.z, out half_width, out half_height);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * half_width, (position.y - 0.5f) * 2f * half_height, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        // The ray from the near plane through the screen point, into the scene.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, m_near_clip_plane));
            Vector3 direction = m_orthographic ? transform.forward : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }
    }
}
