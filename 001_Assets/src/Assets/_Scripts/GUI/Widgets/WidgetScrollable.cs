/*
 * Base for scrollable list rows: subclasses expose ISortable data and implement populate and
 * refresh.
 */
using UnityEngine;

public abstract class WidgetScrollable : MonoBehaviour
{
	#region Exposed to Inspector
	[SerializeField] private Transform m_center = null;
	#endregion
	
	#region Properties
	public abstract ISortable Data { get; }
	
	public Transform Center
	{
		// Falls back to the widget's own transform when no center is assigned.
		get { return m_center ?? transform; }
	}
	#endregion
	
	#region Interface
	public abstract void populate(object data);
	public abstract void refresh();
	#endregion
}
