/*
 * Polls the pointer once per frame and turns it into an InputState, the last input position in
 * world space, a swipe direction and an idle time. Update first raises the key events and stores
 * last frame's state. It then either lets a debug-injected state stand or reads editor mouse or
 * first-touch input through update_level_input, which runs update_swipe before refreshing
 * WorldPoint so the swipe sees the movement since the previous point. Finally it updates IdleTime
 * and raises on_input_changed_event only when the state differs from the previous frame.
 */
using UnityEngine;
using System;

public class InputHandler : MonoBehaviourSingleton<InputHandler> {
	public static event Action on_android_back_button_event;
	public static event Action on_android_menu_button_event;
	public static event Action on_enter_button_event;
	public static event Action<InputState, InputState> on_input_changed_event;

	public Vector2 WorldPoint { get; private set; }
	public SwipeDirection SwipeDirection { get; private set; }
	public InputState InputState { get; private set; }
	public float IdleTime { get; private set; }
	private InputState m_previous_state;
	
	/// <summary>
	/// World-space distance from the last WorldPoint at which a held mouse counts as Drag rather
	/// than Hold in the editor.
	/// </summary>
	private const float DRAG_THRESHOLD = 0.018f;
	
	private const float SWIPE_THRESHOLD = 0.054f;
	/// <summary>
	/// Subtracted from the swipe delta's length each second. At 60 frames per second that is about
	/// 2.67 units a frame, so any accumulated delta shorter than that is cleared before a drag
	/// frame adds its own movement.
	/// </summary>
	private const float SWIPE_BLEED_PER_SEC = 160f;
	private Vector2 m_swipe_delta = Vector2.zero;
	
	/// <summary>
	/// While positive, Update skips update_level_input so an injected state persists; it counts
	/// down by one each frame.
	/// </summary>
	private int m_debug_sticky_frames = 0;
	
	/// <summary>
	/// Calls compile away unless UNITY_EDITOR or DEBUG is defined. An injection is ignored while an
	/// earlier one is still counting down.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	public void debug_set_input(InputState input_state, Vector3 world_position, int sticky_frames = 1) {
		if (m_debug_sticky_frames > 0) return;
		InputState = input_state;
		WorldPoint = world_position;
		m_debug_sticky_frames = sticky_frames;
	}
	
	private InputState fetch_editor_input() {
		if (Input.GetMouseButtonDown(0)) return InputState.NewTouch;
		if (Input.GetMouseButtonUp(0)) return InputState.Release;
		if (Input.GetMouseButton(0)) {
			Vector2 pos = (Vector2)get_world_point();
			return ((pos - WorldPoint).magnitude >= DRAG_THRESHOLD) ? InputState.Drag : InputState.Hold;
		}
		return InputState.None;
	}
	
	private InputState fetch_device_input() {
		if (Input.touchCount == 0) return InputState.None;
		// Only the first touch is read; phases not listed, such as Canceled, give None.
		switch (Input.GetTouch(0).phase) {
		case TouchPhase.Began: return InputState.NewTouch;
		case TouchPhase.Ended: return InputState.Release;
		case TouchPhase.Moved: return InputState.Drag;
		case TouchPhase.Stationary: return InputState.Hold;
		default: return InputState.None;
		}
	}
	
	private void update_swipe() {
		// early out if there is no input.
		if (InputState == InputState.None) return;
		
		Vector2 world_point = (Vector2)get_world_point();
		Vector2 delta = world_point - WorldPoint;
		
		if (InputState == InputState.NewTouch) {
			// clear delta
			m_swipe_delta = Vector2.zero;
		} else if (InputState == InputState.Release) {
			// if swipe threshold achieved in any direction, issue swipe release and clear delta
			if (Mathf.Abs(m_swipe_delta.x) > SWIPE_THRESHOLD || Mathf.Abs(m_swipe_delta.y) > SWIPE_THRESHOLD) {
				InputState = InputState.SwipeRelease;
				
				// set swipe direction
				if (Mathf.Abs(m_swipe_delta.x) > Mathf.Abs(m_swipe_delta.y)) {
					SwipeDirection = (m_swipe_delta.x > 0f) ? SwipeDirection.Right : SwipeDirection.Left;
				} else {
					SwipeDirection = (m_swipe_delta.y > 0f) ? SwipeDirection.Up : SwipeDirection.Down;
				}
			}
			// always clear delta on release
			m_swipe_delta = Vector2.zero;
			
		} else if (InputState == InputState.Drag) {
			// bleed off some of the swipe so that accumulation over time doesn't occur
			m_swipe_delta = m_swipe_delta.normalized * Mathf.Max(m_swipe_delta.magnitude - SWIPE_BLEED_PER_SEC * Time.deltaTime, 0f);
			// increment swipe delta
			m_swipe_delta.x = m_swipe_delta.x + delta.x;
			m_swipe_delta.y = m_swipe_delta.y + delta.y;
		} else if (InputState == InputState.Hold) {
			// bleed off some of the swipe so that delayed accumulation doesn't occur
			m_swipe_delta = m_swipe_delta.normalized * Mathf.Max(m_swipe_delta.magnitude - SWIPE_BLEED_PER_SEC * Time.deltaTime, 0f);
		}
	}
	
	private void update_level_input() {
		// Paused or level-less frames report None and leave WorldPoint as it was.
		if (Main.IsWorldPaused || LevelManager.Instance.CurrentLevel == null) {
			InputState = InputState.None;
			return;
		}
		
		InputState = Application.isEditor ? fetch_editor_input() : fetch_device_input();
		// Two idle frames in a row skip the swipe and position work.
		if (InputState == InputState.None && m_previous_state == InputState.None) return;
		// A touch for which UICamera.Raycast reports a hit is treated as no input, so taps on the
		// UI do not reach the level.
		if (Input.touchCount > 0) {
			if (UICamera.Raycast(Input.GetTouch(0).position)) {
				InputState = InputState.None;
				return;
			}
		}
		
		update_swipe();
		
		// if we have input, fetch the world space input location.
		if (InputState != InputState.None) {
			WorldPoint = (Vector2)get_world_point();
		}
	}
	
	private Vector3 get_world_point() {
		Vector3 screen_point = (Input.touchCount > 0) ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
		return Main.Camera.ScreenToWorldPoint(screen_point);
	}
	
	private void Update() {
		if (Application.platform == RuntimePlatform.Android || Application.isEditor) {
			if (on_android_back_button_event != null && Input.GetKeyUp(KeyCode.Escape)) {
				on_android_back_button_event();
			}
			if (on_android_menu_button_event != null) {
				if (Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.RightControl)) {
					on_android_menu_button_event();
				}
			}
			if (on_enter_button_event != null) {
				if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)) {
					on_enter_button_event();
				}
			}
			
			if (Input.GetKeyUp(KeyCode.F12)) {
				Application.CaptureScreenshot("Screenshot.png", 4);
			}
			
			if (Debug.isDebugBuild && Application.isEditor && Input.GetKeyDown(KeyCode.P)) {
				Debug.Break();
			}
		}
		
		m_previous_state = InputState;
		
		if (m_debug_sticky_frames > 0) {
			m_debug_sticky_frames--;
		} else {
			update_level_input();
		}
		
		if (InputState == InputState.None) {
			IdleTime += Time.deltaTime;
		} else {
			IdleTime = 0f;
		}
		
		if (m_previous_state == InputState) return;
		
		if (on_input_changed_event != null) {
			on_input_changed_event(m_previous_state, InputState);
		}
	}
	
	void Awake() {
		Instance = this;
	}
}
