/*
 * Holds a total score and three tier thresholds set in the inspector; the setters only write while
 * in the editor and not playing, so at play time the values are read-only. get_percent turns a
 * tier into a fraction of the total, get_required_score turns that back into a score rounded up,
 * and get_score_tier walks the tiers upward to find the highest one a score reaches.
 */
using UnityEngine;

// Allows defining what kind of score this world object provides.
public class ScoreDefinition : MonoBehaviour
{
  [SerializeField] private int m_score_total;
  [SerializeField] private int m_score_tier_one;
  [SerializeField] private int m_score_tier_two;
  [SerializeField] private int m_score_tier_three;

  public int ScoreTotal
  {
    get
    {
      return m_score_total;
    }
    set
    {
      if (Application.isEditor && !Application.isPlaying) {
        m_score_total = value;
      }
    }
  }

  public int ScoreTierOne
  {
    get
    {
      return m_score_tier_one;
    }
    set
    {
      if (Application.isEditor && !Application.isPlaying) {
        m_score_tier_one = value;
      }
    }
  }

  public int ScoreTierTwo
  {
    get
    {
      return m_score_tier_two;
    }
    set
    {
      if (Application.isEditor && !Application.isPlaying) {
        m_score_tier_two = value;
      }
    }
  }

  public int ScoreTierThree
  {
    get
    {
      return m_score_tier_three;
    }
    set
    {
      if (Application.isEditor && !Application.isPlaying) {
        m_score_tier_three = value;
      }
    }
  }

  public float get_percent(ScoreTier score_tier)
  {
    // A zero total avoids dividing by zero; every tier then requires a score of 0.
    if (m_score_total == 0) {
      return 0.0f;
    }
    switch(score_tier) {
      case ScoreTier.Invalid: 
      case ScoreTier.Zero:     return 0.0f;
      case ScoreTier.One:      return (float)m_score_tier_one / m_score_total;
      case ScoreTier.Two:      return (float)m_score_tier_two / m_score_total;
      case ScoreTier.Three:    return (float)m_score_tier_three / m_score_total;
      // Any unlisted value, such as Three + 1 from get_score_tier, requires the whole total.
      default: return 1.0f;
    }
  }

  public int get_required_score(ScoreTier score_tier)
  {
    // Example: total 1000 with tier one 250 gives 0.25, and 1000 × 0.25 = 250; CeilToInt rounds
    // any fractional result up.
    return Mathf.CeilToInt(m_score_total * get_percent(score_tier));
  }
  
  public ScoreTier get_score_tier(int score)
  { 
    ScoreTier score_tier = ScoreTier.Invalid;
    // Stops at the first tier whose next tier needs more than the score. With tiers 250/500/750 of
    // 1000, a score of 600 passes One and stops at Two because 600 < 750; a score of 1000 never
    // breaks and ends at Three.
    for (int index = (int)ScoreTier.Zero; index <= (int)ScoreTier.Three; ++index) {
      score_tier = (ScoreTier)index;
      if (score < get_required_score(score_tier + 1)) {
        break;
      }
    }

    return score_tier;
  }
}
