/*
 * Sets an objective icon's sprite from a serialized table that maps level types to sprite names.
 * populate takes the first entry whose type matches and applies its name to the sprite. It also
 * applies the name to the button's normal state when a button is assigned. With no match, the icon
 * is left unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class WidgetObjectiveIcon : MonoBehaviour
{
    [System.Serializable]
    private class ObjectiveIconDefinition
    {
        [SerializeField]
        private string m_sprite_name;

        /// <summary>
        /// Defaults to Invalid, so an entry left unset only matches a lookup for Invalid.
        /// </summary>
        [SerializeField]
        private LevelType m_level_type = LevelType.Invalid;

        public LevelType LevelType
        {
            get
            {
                return m_level_type;
            }
        }

        public string SpriteName
        {
            get
            {
                return m_sprite_name;
            }
        }
    }

    [SerializeField]
    private UISprite m_sprite;

    [SerializeField]
    private UIButton m_button;

    [SerializeField]
    private List<ObjectiveIconDefinition> m_definitions;

    public void populate(LevelType level_type)
    {
        for (int i = 0; i < m_definitions.Count; ++i)
        {
            if (m_definitions[i].LevelType == level_type)
            {
                m_sprite.spriteName = m_definitions[i].SpriteName;
                if (m_button != null)
                {
                    m_button.normalSprite = m_definitions[i].SpriteName;
                }
                return;
            }
        }
    }
}
