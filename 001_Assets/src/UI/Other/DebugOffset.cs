/*
 * In debug builds only, shifts the local position by m_offset once on Awake.
 */
using UnityEngine;


public class DebugOffset : MonoBehaviour
{
	[SerializeField] Vector3 m_offset = Vector3.zero;

	#region MonoBehaviour
	void Awake()
	{
		if(Debug.isDebugBuild)
			transform.localPosition += m_offset;
	}
	#endregion
}
