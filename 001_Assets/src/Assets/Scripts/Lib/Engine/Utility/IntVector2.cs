using System;
using UnityEngine;

/// <summary>
/// A simple class to hold x and y integer values in a 2D vector.
/// Handles Serializable so you can modify in editor
/// </summary>
[Serializable]
public class IntVector2 {
	[SerializeField]
	private int m_x;
	[SerializeField]
	private int m_y;

	public IntVector2(int x, int y) {
		m_x = x;
		m_y = y;
	}

	public IntVector2(IntVector2 other) {
		m_x = other.X;
		m_y = other.Y;
	}

	public int X {
		get { return m_x; }
		set { m_x = value; }
	}

	public int Y {
		get { return m_y; }
		set { m_y = value; }
	}

	public bool Equals(IntVector2 other) {
		return other != null && X == other.X && Y == other.Y;
	}
}
