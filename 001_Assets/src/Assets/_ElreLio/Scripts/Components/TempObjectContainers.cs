/*
 * On Awake, destroys every direct child not listed as a manager container, then empties each
 * listed container except this transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class TempObjectContainers : MonoBehaviour {
	[SerializeField] List<Transform> m_manager_containers;

	public void destroy_objects() {
		foreach( Transform child in transform ) {
			if( m_manager_containers.Contains(child) ) {
				continue;
			}
			GameHelper.destroy_object(child);
		}
		foreach( Transform trans in m_manager_containers ) {
			if( trans == transform ) {
				continue;
			}
			GameHelper.destroy_children(trans);
		}
	}

	void Awake() {
		destroy_objects();
	}
}
