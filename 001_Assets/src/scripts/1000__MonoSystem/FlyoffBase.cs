using UnityEngine;
using System;

public class FlyoffBase : Choreography
{
	#region Statics
	public static event Action<FlyoffBase>	on_dismiss_event;
	#endregion

	#region Serialized Data
	[SerializeField] protected FlyoffDepth	m_depth = FlyoffDepth.Popups;
	#endregion

	#region Properties
	public FlyoffDepth Depth
	{
		get { return m_depth; }
	}
	#endregion

	#region Main
	// Hands this flyoff type's duration to the manager, which times its flyoffs by it.
	protected virtual void register()
	{
		MonoBehaviourSingleton<FlyoffManager>.Instance.register_duration(GetType(), calculate_duration(m_options));
	}

	// A finished flyoff is hidden and dismissed, so the manager can pool it.
	protected override bool on_finished()
	{
		if (!base.on_finished())
			return false;

		NGUITools.SetActive(gameObject, false);

		if (on_dismiss_event != null)
			on_dismiss_event(this);

		return true;
	}
	#endregion

	#region MonoBehaviour
	// The manager reads the duration as soon as it has instantiated the flyoff.
	protected override void Awake()
	{
		base.Awake();
		register();
	}
	#endregion
}
