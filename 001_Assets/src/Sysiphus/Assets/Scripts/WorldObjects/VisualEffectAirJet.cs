using UnityEngine;

// One of the pre-made wind visuals of an air jet, made for one jet length: the jet shows the one
// whose length is its current range.
public class VisualEffectAirJet : MonoBehaviour
{
  [SerializeField]
  private int m_air_jet_length = 0;

  public int AirJetLength
  {
    get { return m_air_jet_length; }
  }
}
