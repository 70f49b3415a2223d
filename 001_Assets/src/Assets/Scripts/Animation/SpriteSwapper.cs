/*
 * Applies sprite sets by type: each swap pairs renderers with replacement sprites by index, and
 * types are looked up through a dictionary built in Awake or on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpriteSwapper : MonoBehaviour
{
    [Serializable]
    public class Swap
    {
        [SerializeField]
        private SpriteSwapType m_type;

        [SerializeField]
        private SpriteRenderer[] m_sprite_renderers;

        [SerializeField]
        private Sprite[] m_replacements;

        public SpriteSwapType Type
        {
            get { return m_type; }
        }

        public SpriteRenderer[] Renderers
        {
            get { return m_sprite_renderers; }
        }

        public Sprite[] Replacements
        {
            get { return m_replacements; }
        }
    }

    [SerializeField]
    private Swap[] m_swaps;

    private Dictionary<SpriteSwapType, Swap> m_swaps_dictionary;

    public void perform_swap(SpriteSwapType type)
    {
        // Covers calls made before Awake has run.
        if (m_swaps_dictionary == null)
        {
            build_dictionary();
        }

        Swap swap = null;
        m_swaps_dictionary.TryGetValue(type, out swap);
        // An unknown type, or a type with no configured swap, leaves the sprites unchanged.
        if (swap == null)
        {
            return;
        }

        // Stops at the shorter array: 3 renderers and 2 sprites change only the first two
        // renderers.
        for (int i = 0; i < swap.Renderers.Length && i < swap.Replacements.Length; i++)
        {
            swap.Renderers[i].sprite = swap.Replacements[i];
        }
    }

    private void build_dictionary()
    {
        m_swaps_dictionary = new Dictionary<SpriteSwapType, Swap>();

        if (m_swaps == null)
        {
            return;
        }

        foreach (Swap s in m_swaps)
        {
            // When two swaps share a type, the later one in the array wins.
            m_swaps_dictionary[s.Type] = s;
        }
    }

    private void Awake()
    {
        build_dictionary();
    }
}
