/*
 * Eases one named float property on a material from a start value to an end value over a set time,
 * shaped by an animation curve. It runs as a coroutine the caller must start.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MaterialPropertyFloatInterpolationData {
	[SerializeField]
	private string m_property_name;
	[SerializeField]
	private float m_start_value;
	[SerializeField]
	private float m_end_value;
	[SerializeField]
	private float m_duration;
	[SerializeField]
	private AnimationCurve m_curve;

	public string PropertyName { get { return m_property_name; } }
	public float StartValue { get { return m_start_value; } }
	public float EndValue { get { return m_end_value; } }
	public float Duration { get { return m_duration; } }
	public AnimationCurve Curve { get { return m_curve; } }

	public IEnumerator interpolate_coroutine(Material target) {
		if (target == null) yield break;
		if (Duration <= 0f) yield break;
		float time = 0f;
		float t = 0f;
		while (t < 1f) {
			// Time only advances while the world is unpaused; paused frames still yield, so the
			// loop waits instead of ending.
			if (!Main.IsWorldPaused) {
				if (target == null) yield break;
				target.SetFloat(PropertyName, Mathf.Lerp(StartValue, EndValue, Curve.Evaluate(t)));
				time += Time.deltaTime;
				t = time / Duration;
			}
			yield return new WaitForEndOfFrame();
		}
		if (target == null) yield break;
		// Inside the loop each write uses t from before it passed 1, so this final write at curve
		// position 1 lands the end value exactly.
		target.SetFloat(PropertyName, Mathf.Lerp(StartValue, EndValue, Curve.Evaluate(1f)));
	}
}
