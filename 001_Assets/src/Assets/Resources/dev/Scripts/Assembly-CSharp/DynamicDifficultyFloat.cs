using System;
using UnityEngine;
using Rand = UnityEngine.Random;

[Serializable]
public class DynamicDifficultyFloat
{
  [SerializeField]
  private float m_value_easy;

  [SerializeField]
  private float m_value_hard;

  [SerializeField]
  private int m_assist_points;

  [SerializeField]
  private string m_display_name = string.Empty;

  private MonoBehaviour m_owner;
  private float m_value;

  /*********************
   * Public Properties *
   *********************/
  public int AssistPoints          { get { return m_assist_points; } }
  public bool IsOptimal            { get { return m_assist_points == 0 || m_value_easy == m_value_hard || m_value == m_value_easy; } }
  public bool IsRegistered         { get { return m_owner != null; } }
  public float Value
  {
    get
    {
      // Always return without improving if the editor is edit mode.
      if (Application.isEditor && !Application.isPlaying)
        return m_value_hard;

      if (!IsRegistered)
        return 0f;

      return m_value;
    }
    set
    {
      if (!IsRegistered)
        return;

      m_value = value;
    }
  }

  /********************************
   * Public Constructors/Overrides*
   ********************************/
  public DynamicDifficultyFloat(string name, int assist_points, float value_easy, float value_hard)
  {
    m_display_name = name;
    m_assist_points = assist_points;
    m_value_easy = value_easy;
    m_value_hard = value_hard;
  }

  public DynamicDifficultyFloat(DynamicDifficultyFloat other)
  {
    m_assist_points = other.AssistPoints;
    m_value_easy = other.m_value_easy;
    m_value_hard = other.m_value_hard;
  }

  /// <summary>
  /// Returns a <see cref="System.String"/> that represents the current <see cref="DynamicDifficultyFloat"/>.
  /// </summary>
  /// <returns>A <see cref="System.String"/> that represents the current <see cref="DynamicDifficultyFloat"/>.</returns>
  public override string ToString()
  {
    return string.Format("[DDF: Name={0}, Owner={1}, AssistPoints={2}, Value={3}, Easy={4}, Hard={5}, IsOptimal={6}]",
                         m_display_name,
                         m_owner.ToString(),
                         m_assist_points,
                         m_value,
                         m_value_easy,
                         m_value_hard,
                         IsOptimal);
  }

  /*******************
   * Public Methods  *
   *******************/
  public void register(MonoBehaviour owner)
  {
    if (!reset(owner))
      return;

    m_owner = owner;

    // Early exit for non-random values.
    if (m_value_easy == m_value_hard)
    {
      m_value = m_value_hard;
      return;
    }

    float bias = MonoBehaviourSingleton<DynamicDifficultyManager>.Instance.DynamicExponentialBias;
    float reserved = MonoBehaviourSingleton<DynamicDifficultyManager>.Instance.ValueReserved;

    // Generated a random value from the known range.
    m_value = m_value_hard + (m_value_easy - m_value_hard) * (1f - reserved) * Mathf.Pow(Rand.value, bias);
  }

  public bool reset(MonoBehaviour owner)
  {
    if (m_owner != null && m_owner != owner)
      return false;

    m_owner = null;
    m_value = m_value_hard;
    return true;
  }

  public int improve(int max_ap_spend)
  {
    // Early exits
    if (m_owner == null)
      return int.MaxValue;

    if (m_assist_points == 0)
      return int.MaxValue;

    if (m_value_easy == m_value_hard)
      return int.MaxValue;

    // Get a random portion of the remaining range.
    float weighting = Rand.value * (m_value_easy - m_value);

    // Convert the value into AP.
    int ap_spend = Mathf.CeilToInt(m_assist_points * (weighting / (m_value_easy - m_value_hard)));

    // Force correct the ratios.
    if (ap_spend > max_ap_spend)
    {
      ap_spend = max_ap_spend;
      weighting = (float)ap_spend / (float)m_assist_points * (m_value_easy - m_value_hard);
    }

    // Calculate and clamp the new value.
    m_value += weighting;
    m_value = Mathf.Clamp(m_value, Mathf.Min(m_value_easy, m_value_hard), Mathf.Max(m_value_easy, m_value_hard));

    return ap_spend;
  }
}
