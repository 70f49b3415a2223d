using UnityEngine;

// The debug menu's popup list: NGUI's UIPopupList, with access to the parts of its open drop-down list.
public class GCPopupList : UIPopupList
{
	// The open drop-down list (null while closed); its children are the items.
	public GameObject DropDownList
	{
		get { return mChild; }
	}

	public float get_background_width()
	{
		return mBackground != null ? mBackground.width : 0.0f;
	}

	// World position of the item's label in the open drop-down list (the nearest item's when the index is past either end).
	public Vector3 get_label_position(int index)
	{
		return mLabelList[Mathf.Clamp(index, 0, mLabelList.Count - 1)].transform.position;
	}
}
