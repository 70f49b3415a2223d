/*
 * Spins the transform about z while the tween runs, by a negative angle when m_clockwise is set.
 * ResetToBeginning restores the identity rotation.
 */
using UnityEngine;

public class TweenSpin : UITweener {
	[UnityEngine.SerializeField]
	private bool m_clockwise;

	private Transform m_transform;

	public override void ResetToBeginning(){
		base.ResetToBeginning ();

		m_transform.localRotation = Quaternion.identity;
	}

	protected override void OnUpdate(float factor, bool is_finished){
		if (is_finished == false && m_transform != null) {
			// With a duration of 2, a deltaTime of 0.02 and a factor of 1, one frame turns 3.6
			// degrees. A duration of zero or less is treated as one second.
			m_transform.Rotate(0f, 0f, ((m_clockwise == true)? -1:1) * 360f * Time.deltaTime / ((duration > 0f)? duration:1f) * factor);
		}
	}

	// Use this for initialization.
	void Awake(){
		m_transform = transform;
	}
}
