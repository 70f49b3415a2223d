/*
 * Exposes the arrow's serialized visual object to other code.
 */
using UnityEngine;


public class TutorialArrow : MonoBehaviour
{
	[SerializeField] GameObject m_visual;

	public GameObject Visual
	{
		get { return m_visual; }
	}
}
