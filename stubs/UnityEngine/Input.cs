// Stand-in for the Unity engine: Input reads from a queue the host fills. Queue (stand-in only) adds one frame of input:
// touches, mouse and keys held in that frame; each player-loop frame takes the next queued frame, or none (nothing held).
// GetKeyDown/GetKeyUp and the mouse button transitions come from comparing a frame with the one before.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public enum KeyCode { Return = 13, Escape = 27, P = 112, KeypadEnter = 271, RightControl = 305, F12 = 293, Menu = 319 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public class Frame
		{
			public List<Touch> touches = new List<Touch>();
			public List<KeyCode> keys = new List<KeyCode>();
			public Vector3? mouse_position;
			public bool mouse_button;
			public float scroll_wheel;
		}

		static readonly Queue<Frame> s_queue = new Queue<Frame>();
		static Frame s_current = new Frame();
		static Frame s_previous = new Frame();
		static Vector3 s_mouse_position;

		public static bool multiTouchEnabled { get; set; } = true;

		// Stand-in only: adds one frame of input to the queue.
		public static void Queue(Frame frame) { s_queue.Enqueue(frame); }
		public static void QueueTouch(Touch touch) { Queue(new Frame { touches = { touch } }); }
		public static void QueueKey(KeyCode key) { Queue(new Frame { keys = { key } }); }

		internal static void begin_frame()
		{
			s_previous = s_current;
			s_current = s_queue.Count > 0 ? s_queue.Dequeue() : new Frame();
			if (s_current.mouse_position != null) s_mouse_position = s_current.mouse_position.Value;
		}

		internal static void reset()
		{
			s_queue.Clear();
			s_current = new Frame();
			s_previous = new Frame();
			s_mouse_position = Vector3.zero;
		}

		public static int touchCount { get { return s_current.touches.Count; } }
		public static Touch GetTouch(int index) { return s_current.touches[index]; }
		public static Vector3 mousePosition { get { return s_mouse_position; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_current.mouse_button; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_current.mouse_button && !s_previous.mouse_button; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_current.mouse_button && s_previous.mouse_button; }
		public static bool GetKeyDown(KeyCode key) { return s_current.keys.Contains(key) && !s_previous.keys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_current.keys.Contains(key) && s_previous.keys.Contains(key); }
		public static bool anyKeyDown { get { return s_current.keys.Any(k => !s_previous.keys.Contains(k)) || GetMouseButtonDown(0); } }
		public static float GetAxis(string axis_name) { return axis_name == "Mouse ScrollWheel" ? s_current.scroll_wheel : 0f; }
	}
}
