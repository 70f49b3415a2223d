/*
 * Creates at most one screen per type on first request and tracks the shown screens as a stack in
 * show order. In Awake it subscribes to the static ScreenBase events. When a new screen shows, it
 * goes on top and the previous top is tombstoned, or the main camera is turned off if the stack
 * was empty. When a screen is dismissed it is removed, and the new top is shown again or the
 * camera is re-enabled. Back navigation, input toggling and dismissal all act on the top entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenManager : MonoBehaviourSingleton<ScreenManager>
{
	#region Events
	#endregion

	#region Interfaces
	#endregion

	#region Fields
	[SerializeField]Transform m_screens_root = null;
	
	/// <summary>
	/// Keyed by the exact type passed to get, so a subclass and its base type get separate entries.
	/// </summary>
	Dictionary<System.Type, ScreenBase> m_screens = new Dictionary<System.Type, ScreenBase>();
	List<ScreenBase> m_screen_stack = new List<ScreenBase>();
	#endregion
	
	#region Properties
	#endregion

	#region Unity
	#endregion

	#region Methods
	public T get<T>() where T : ScreenBase
	{
		ScreenBase screen = null;
		
		// On a cache miss the screen is created and registered, so get also instantiates as a side
		// effect.
		if(m_screens.TryGetValue(typeof(T), out screen) == false)
		{
			screen = instantiate_screen<T>();
		}
		
		return screen as T;
	}
	
	public bool is_instantiated<T>() where T : ScreenBase
	{
		return m_screens.ContainsKey(typeof(T));
	}
	
	public bool is_active<T>() where T : ScreenBase
	{
		if(MonoBehaviourSingleton<UIManager>.Instance.is_active<T>(m_screens_root) == true)
		{
			// Called with ScreenBase itself (from is_any_active), this test is false and the
			// UIManager result alone is returned; for a concrete screen it also requires the
			// GameObject to be active, calling get, which creates the screen if absent.
			if(typeof(T).IsSubclassOf(typeof(ScreenBase)))
			{
				ScreenBase screen = this.get<T>();
				return screen.gameObject.activeSelf;
			}
			
			return true;
		}
		
		return false;
	}
	
	public bool is_any_active()
	{
		foreach(ScreenBase screen in m_screen_stack)
		{
			if(screen.IsShowing == true)
			{
				return true;
			}
		}
		
		return is_active<ScreenBase>();
	}
	
	public void navigate_backwards()
	{
		if(m_screen_stack.Count > 0)
		{
			m_screen_stack[m_screen_stack.Count-1].navigate_backwards();
		}
	}
	
	public bool toggle_input_top_screen(MonoBehaviour requester, bool enable)
	{
		if(m_screen_stack.Count > 0)
		{
			ScreenBase screen = m_screen_stack[m_screen_stack.Count-1];
			
			if(enable == true)
			{
				screen.enable_input(requester);
			}
			else
			{
				screen.disable_input(requester);
			}
			
			return true;
		}
		
		return false;
	}
	
	public bool dismiss_top_screen()
	{
		// The login screen alone at the bottom of the stack is never dismissed; this call also
		// creates the login screen if it does not exist yet.
		if(m_screen_stack.Count == 1 && m_screen_stack[0] == this.get<ScreenLogin>())
		{
			return false;
		}
		
		if(m_screen_stack.Count > 0)
		{
			m_screen_stack[m_screen_stack.Count-1].dismiss();
			return true;
		}
		
		return false;
	}

	public ScreenBase debug_get_top_screen()
	{
		// Returns null in release builds even when screens are open.
		if(Debug.isDebugBuild == false || m_screen_stack.Count == 0)
		{
			return null;
		}

		return m_screen_stack[m_screen_stack.Count-1];
	}
	#endregion
	
	#region Private
	void on_screen_show_listener(ScreenBase screen)
	{
		// The Contains check keeps a screen from being stacked twice, so re-showing the new top
		// after a dismiss does not tombstone anything.
		if(screen != null && m_screen_stack.Contains(screen) == false)
		{
			if(m_screen_stack.Count > 0)
			{
				m_screen_stack[m_screen_stack.Count-1].tombstone(this);
			}
			else
			{
				// The main camera stays off while at least one screen is on the stack.
				Main.Camera.enabled = false;
			}
			
			m_screen_stack.Add(screen);
		}
	}
	
	void on_screen_dismiss_listener(ScreenBase screen)
	{
		if(screen != null)
		{
			if(m_screen_stack.Contains(screen) == true)
			{	
				// Removes the screen wherever it sits, not only from the top.
				m_screen_stack.Remove(screen);
				
				if(m_screen_stack.Count > 0)
				{
					m_screen_stack[m_screen_stack.Count-1].show();
				}
				else
				{
					Main.Camera.enabled = true;
				}
			}
		}

		// A full garbage collection runs on every dismiss event, including null screens and
		// screens not on the stack.
		System.GC.Collect();
	}
	
	T instantiate_screen<T>() where T : ScreenBase
	{
		ScreenBase screen = UIPrefabReferences.instantiate<T>(true);
		// Parented under the screens root, the same root is_active checks through UIManager.
		GameHelper.add_child_to_parent(screen.transform, m_screens_root, true);
		
		m_screens[typeof(T)] = screen;
		
		return screen as T;
	}
	#endregion
	
	#region MonoBehaviourSingletonBase
	void Awake()
	{
		MonoBehaviourSingleton<ScreenManager>.Instance = this;
		
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
	}
	#endregion
}
