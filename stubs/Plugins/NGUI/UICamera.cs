// Stand-in for NGUI: UICamera, on a camera that draws the UI and takes its input. The stand-in answers which UI collider
// (an enabled 2D collider on a layer the camera draws and listens to) lies under a screen point, and raises
// onScreenResize when the screen's size changes. Touches are not dispatched to widgets here: the host calls a button's OnClick.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public delegate void OnScreenResize();

	/// <summary>Raised when the screen's width or height changes.</summary>
	static public event OnScreenResize onScreenResize;

	/// <summary>The enabled UI cameras, the first being the one that handles events.</summary>
	static List<UICamera> list = new List<UICamera>();

	static int s_screen_width = -1;
	static int s_screen_height = -1;

	/// <summary>The layers whose colliders this camera's events reach (of those the camera draws).</summary>
	public LayerMask eventReceiverMask = -1;

	/// <summary>The camera of the UI camera that handles events.</summary>
	static public Camera mainCamera
	{
		get { list.RemoveAll(c => c == null); return (list.Count > 0) ? list[0].GetComponent<Camera>() : null; }
	}

	/// <summary>Whether a UI collider lies under the screen point.</summary>
	static public bool Raycast(Vector2 inPos)
	{
		// Cameras destroyed with their scene (a new run) are gone from the list.
		list.RemoveAll(c => c == null);
		Object[] colliders = Object.FindObjectsOfType(typeof(Collider2D));

		for (int i = 0; i < list.Count; ++i)
		{
			Camera cam = list[i].GetComponent<Camera>();
			int mask = cam.cullingMask & list[i].eventReceiverMask;
			Vector3 world = cam.ScreenToWorldPoint(new Vector3(inPos.x, inPos.y, 0f));

			foreach (Collider2D c in colliders)
			{
				if (!c.enabled || ((1 << c.gameObject.layer) & mask) == 0) continue;

				Bounds b = c.bounds;
				if (world.x >= b.min.x && world.x <= b.max.x && world.y >= b.min.y && world.y <= b.max.y) return true;
			}
		}
		return false;
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Update()
	{
		if (list.Count == 0 || list[0] != this) return;

		int width = Screen.width;
		int height = Screen.height;

		if (width != s_screen_width || height != s_screen_height)
		{
			bool resized = s_screen_width != -1;
			s_screen_width = width;
			s_screen_height = height;

			if (resized && onScreenResize != null) onScreenResize();
		}
	}
}
