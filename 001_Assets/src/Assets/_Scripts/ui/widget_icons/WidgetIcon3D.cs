/*
 * Holds a 3D object as an icon: init clears previous children, parents the new object under this
 * transform, and pushes its sprites behind others. Update spins the holder around Y while a
 * rotation speed is set.
 */
using UnityEngine;

public class WidgetIcon3D : MonoBehaviour 
{
	#region Properties
	[SerializeField] private float m_rotation_speed;

	private Transform m_transform;
	#endregion
	
	#region Methods
	public void init(GameObject obj)
	{
		clear();
		
		if (obj == null)
			return;

		GameHelper.add_child_to_parent(obj.transform, m_transform, false);
		// Propagates the object's own layer to all its children.
		NGUITools.SetLayer(obj, obj.layer);

		SpriteRenderer[] sprite_renderers = obj.GetComponentsInChildren<SpriteRenderer>();
		
		foreach (SpriteRenderer sprite_renderer in sprite_renderers)
		{
			// Each renderer is lowered by the count plus one, e.g. by 4 with 3 renderers, so they
			// draw behind their previous order.
			sprite_renderer.sortingOrder -= sprite_renderers.Length + 1;
		}		
	}
	
	public void clear()
	{
		// Caches the transform lazily because init can call clear before anything else sets it.
		if (m_transform == null)
			m_transform = transform;
		
		foreach (Transform child in m_transform)
		{
			Destroy(child.gameObject);
		}		
	}	
	#endregion
	
	#region Mono
	void Update()
	{
		if (m_transform != null && m_rotation_speed != 0.0f)
		{
			// Rotation is in degrees per frame, not per second, so speed depends on frame rate.
			m_transform.Rotate(0.0f, m_rotation_speed, 0.0f);
		}
	}	
	#endregion
	
	#region Properties
	public float RotationSpeed { get { return m_rotation_speed; } set { m_rotation_speed = value; } }
	#endregion	
}
