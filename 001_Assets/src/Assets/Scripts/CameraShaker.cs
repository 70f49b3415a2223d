/*
 * Shakes this object by jittering its local x and y around the local position captured in Awake,
 * one random offset per step delay, then puts it back at that position. Each new shake stops any
 * running shake first, and nothing happens if the serialized delay is zero or negative.
 */
using UnityEngine;
using System.Collections;

public class CameraShaker : MonoBehaviourSingleton<CameraShaker> {
	private const float MAX_SHAKE_INTENSITY = 2f;

	[SerializeField]
	private float m_shake_delay;

	private Transform m_transform;
	private Vector3 m_initial_position = Vector3.zero;

	public void shake(float intensity, float duration){
		// With a zero delay, duration would never shrink and the loop would not end.
		if (m_shake_delay <= 0f) {
			return;
		}

		StopAllCoroutines();
		StartCoroutine(shake_coroutine(intensity, duration));
	}

	private IEnumerator shake_coroutine(float intensity, float duration){
		// An intensity of 5 becomes 2, so each axis moves at most 1 unit either way.
		intensity = Mathf.Clamp(intensity, 0f, MAX_SHAKE_INTENSITY);

		while (duration > 0f) {
			Vector3 position = new Vector3(m_initial_position.x + ((Random.value - 0.5f) * intensity), m_initial_position.y + ((Random.value - 0.5f) * intensity), m_initial_position.z);

			m_transform.localPosition = position;

			// About duration / delay offsets are shown: 0.3 with a delay of 0.1 gives roughly
			// three.
			duration -= m_shake_delay;
			yield return new WaitForSeconds(m_shake_delay);
		}

		m_transform.localPosition = m_initial_position;
	}

	void Awake(){
		Instance = this;

		m_transform = transform;
		m_initial_position = m_transform.localPosition;
	}
}
