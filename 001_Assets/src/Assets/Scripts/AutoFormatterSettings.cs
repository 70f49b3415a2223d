/*
 * Holds four inspector-set flags as serialized private fields and exposes each through a read-only
 * property, so other code can read them but not change them.
 */
using UnityEngine;

public class AutoFormatterSettings : MonoBehaviour {
	/// <summary>
	/// All four flags start as false until changed in the inspector.
	/// </summary>
	[SerializeField]
	private bool m_zero_out_z = false;

	[SerializeField]
	private bool m_scale_to_one = false;

	[SerializeField]
	private bool m_scale_rounding = false;

	[SerializeField]
	private bool m_ignore_children = false;

	public bool ZeroOutZ{
		get{ return m_zero_out_z; }
	}

	public bool ScaleToOne{
		get{ return m_scale_to_one; }
	}

	public bool ScaleRounding{
		get{ return m_scale_rounding; }
	}

	public bool IgnoreChildren{
		get{ return m_ignore_children; }
	}
}
