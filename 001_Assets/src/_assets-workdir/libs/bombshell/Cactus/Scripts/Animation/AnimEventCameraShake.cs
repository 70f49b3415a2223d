using System.Collections.Generic;
using UnityEngine;

public class AnimEventCameraShake : MonoBehaviour
{
	[System.Serializable]
	public class AnimEventDefinitionCameraShake
	{
		[SerializeField] public float m_shake_intensity;
		[SerializeField] public float m_shake_duration;
	}

	/// <summary>List of  anim event definitions that are tied to the clip with animation controller attached to this game object</summary>
	[SerializeField] private List<AnimEventDefinitionCameraShake> m_camera_shake_definitions = new List<AnimEventDefinitionCameraShake>();

	public void camera_shake(int index)
	{
		if (m_camera_shake_definitions.Count == 0)
		{
			return;
		}
		
		if (! MathHelper.within(index, 0, m_camera_shake_definitions.Count))
		{
			return;
		}
		
		float shake_intensity	= m_camera_shake_definitions[index].m_shake_intensity;
		float shake_duration	= m_camera_shake_definitions[index].m_shake_duration;
		
		MonoBehaviourSingleton<CameraShaker>.Instance.shake(shake_intensity, shake_duration);
	}
}
