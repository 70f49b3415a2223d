/*
 * Sets the enabled property of each listed component, found by reflection, to
 * Application.isPlaying. Components without such a property are skipped.
 */
using UnityEngine;
using System.Reflection;

public class ConditionalEnabler : MonoBehaviour {
	[SerializeField]
	private Component[] m_disable_in_edit_mode;

	void Awake(){
		if (m_disable_in_edit_mode != null) {
			foreach (Component component in m_disable_in_edit_mode) {
				PropertyInfo info = component.GetType().GetProperty("enabled");

				if (info != null){
					info.SetValue(component, Application.isPlaying, null);
				}
			}
		}
	}
}
