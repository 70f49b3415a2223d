/*
 * Serializable data for one level, plus its persisted best score and score tier. LevelType, Index
 * and DisplayIndex are runtime values filled by setup, which falls back to DestroyAll when the
 * serialized type is unset or unavailable at that index. Scores are stored through SaveSystem
 * under keys built from the unique id and are updated by score_level, score_unlock_level and
 * update_score_from_leaderboard. The editor_ methods exist only in editor builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelDefinition : ISortable
{
    [SerializeField]
    private string m_unique_id;

    [SerializeField]
    private LevelType m_level_type = LevelType.Invalid;

    [SerializeField]
    private int m_default_index;

    [SerializeField]
    private float m_par;

    [SerializeField]
    private ResourceID m_resource_id;

    public LevelType LevelType { get; private set; }
    public int Index { get; private set; }
    public int DisplayIndex { get; private set; }
    public ResourceID ResourceID { get { return m_resource_id; } }
    public string UniqueID { get { return m_unique_id; } }

    public string DisplayName
    {
        get
        {
            if (Debug.isDebugBuild)
            {
                // Outside play mode the serialized index plus one is shown instead of
                // DisplayIndex, e.g. default index 4 and id Level_Forest give "5: Forest".
                int index = (Application.isPlaying) ? this.DisplayIndex : m_default_index + 1;
                return string.Format("{0}: {1}", index.ToString("N0"), m_unique_id.Replace("Level_", string.Empty));
            }
            // Release builds show e.g. "Level 12"; N0 adds group separators to large numbers.
            return string.Format("Level {0}", this.DisplayIndex.ToString("N0"));
        }
    }

    public string ObjectName
    {
        get { return m_unique_id.ToString(); }
    }

    /// <summary>
    /// Sort order comes from the serialized default index, which the setter overwrites.
    /// </summary>
    public int SortWeight
    {
        get { return m_default_index; }
        set { m_default_index = value; }
    }

    public float Par
    {
        get { return m_par; }
    }

    public int Score
    {
        get { return SaveSystem.get_int(this.SaveKeyScore, 0); }
        set { SaveSystem.set_int(this.SaveKeyScore, value); }
    }

    public ScoreTier ScoreTier
    {
        get { return SaveSystem.get_enum<ScoreTier>(this.SaveKeyScoreTier, ScoreTier.Zero); }
        set { SaveSystem.set_enum(this.SaveKeyScoreTier, value); }
    }

    /// <summary>
    /// Keys are per unique id, e.g. id Level_07 stores its score under Level[Level_07]::Score, so
    /// renaming an id leaves earlier saved values unread.
    /// </summary>
    private string SaveKeyBase { get { return string.Format("Level[{0}]::", m_unique_id); } }
    private string SaveKeyScoreTier { get { return this.SaveKeyBase + "ScoreTier"; } }
    private string SaveKeyScore { get { return this.SaveKeyBase + "Score"; } }

    /// <summary>
    /// Conditional on UNITY_EDITOR, so calls vanish from other builds. The level type becomes the
    /// first enum value, in GetValues order, whose name appears in the id; with no match it is left
    /// unchanged.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void editor_set_unique_id(string id)
    {
        m_unique_id = id;
        foreach (LevelType level_type in System.Enum.GetValues(typeof(LevelType)))
        {
            if (m_unique_id.Contains(level_type.ToString()))
            {
                m_level_type = level_type;
                break;
            }
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void editor_override_index(int index)
    {
        this.Index = index;
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void editor_override_level_type(LevelType level_type)
    {
        this.LevelType = level_type;
    }

    public void setup(int index, int display_index)
    {
        this.Index = index;
        this.DisplayIndex = display_index;
        // The fallback is written back into the serialized field, so later setup calls start from
        // DestroyAll.
        if (m_level_type == LevelType.Invalid || !MonoBehaviourSingleton<LevelManager>.Instance.is_level_type_available(m_level_type, index))
        {
            m_level_type = LevelType.DestroyAll;
        }
        this.LevelType = m_level_type;
    }

    public void score_level()
    {
        // Only the level being played is scored, and only a score higher than the saved best
        // replaces it.
        if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition != this)
        {
            return;
        }
        int score = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.LevelScore);
        if (score <= this.Score)
        {
            return;
        }
        this.Score = score;
        // The tier is derived from the newly saved score by the current level's score definition.
        this.ScoreTier = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel.ScoreDefinition.get_score_tier(this.Score);
    }

    public void score_unlock_level(int score)
    {
        // Unlock levels take the given score with the top tier on any call.
        if (this.LevelType == LevelType.UnlockLevel)
        {
            this.Score = score;
            this.ScoreTier = ScoreTier.Three;
        }
    }

    public void update_score_from_leaderboard()
    {
        // Levels at or beyond the player's progression index have their saved score and tier
        // reset.
        if (this.Index >= MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex)
        {
            this.Score = 0;
            this.ScoreTier = ScoreTier.Invalid;
            return;
        }
        if (this.LevelType == LevelType.UnlockLevel)
        {
            this.score_unlock_level(3);
            return;
        }
        // Without a logged-in user and a loaded leaderboard, the saved values stay as they are.
        if (!GCFacebookManager.Instance.IsLoggedIn || !MonoBehaviourSingleton<SocialManager>.Instance.IsLeaderboardLoaded)
        {
            return;
        }
        List<GCLeaderboards.LevelUserScorePair> leaderboard = GCLeaderboards.get_level_leaderboard(this.UniqueID);
        if (leaderboard == null)
        {
            return;
        }
        GCLeaderboards.LevelUserScorePair pair = leaderboard.Find((x) => { return x.ID == GCFacebookManager.Instance.CurrentUser.Id; });
        // A leaderboard score below the saved one never lowers it; an equal or higher score is
        // taken.
        if (pair.Score < this.Score)
        {
            return;
        }
        // The tier needs the level's score definition, so the level is prepared unless it is
        // already pending; if that still yields no level, nothing is updated.
        if (MonoBehaviourSingleton<LevelManager>.Instance.PendingLevelDefinition != this || MonoBehaviourSingleton<LevelManager>.Instance.PendingLevel == null)
        {
            MonoBehaviourSingleton<LevelManager>.Instance.prep_level(this);
        }
        if (MonoBehaviourSingleton<LevelManager>.Instance.PendingLevel == null)
        {
            return;
        }
        // Score is saved before the tier because the tier is computed from this.Score.
        this.Score = pair.Score;
        this.ScoreTier = MonoBehaviourSingleton<LevelManager>.Instance.PendingLevel.ScoreDefinition.get_score_tier(this.Score);
    }
}
