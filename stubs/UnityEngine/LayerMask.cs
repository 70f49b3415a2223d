// Stand-in for the Unity engine: LayerMask, with the project's layer table (Unity's built-in layers, then the game's user layers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        // The project's tag manager: Unity's built-in layers 0-7, the user layers from 8 on.
        static readonly string[] s_layer_names = new string[] {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "UILower", "UIUpper", "TouchInput", "Tutorial", "WorldObject", "WorldBounds", "Ball", "Paddle",
            "FailZone", "Automation", "Loot", "Projectile", "PaddleProjectile", "", "", "",
            "", "", "", "", "", "", "", ""
        };


        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) { return -1; }
            return Array.IndexOf(s_layer_names, layerName);
        }

    }
}
