// Stand-in for NGUI: UIGrid, lays its active children out in cells of cellWidth by cellHeight, in their child order,
// from its top left: along a row (Horizontal) or down a column (Vertical). As in NGUI, it does so on Start, then disables itself.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	/// <summary>Along a row or down a column.</summary>
	public Arrangement arrangement = Arrangement.Horizontal;

	/// <summary>The width of a cell.</summary>
	public float cellWidth = 200f;

	/// <summary>The height of a cell.</summary>
	public float cellHeight = 200f;

	void Start()
	{
		Reposition();
		enabled = false;
	}

	/// <summary>Puts each active child in its cell, keeping its depth (z).</summary>
	public void Reposition()
	{
		Transform t = transform;
		int index = 0;

		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeSelf) continue;

			float depth = child.localPosition.z;
			child.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * index, 0f, depth) :
				new Vector3(0f, -cellHeight * index, depth);
			++index;
		}
	}
}
