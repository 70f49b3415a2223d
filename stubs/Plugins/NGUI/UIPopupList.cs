// Stand-in for NGUI: UIPopupList, a drop-down list of strings. A click (OnClick) opens the list: a child object
// "Drop-down List" with a background sprite and one label per item, each answering the press and click messages as in
// NGUI (a press selects the item, a click closes the list). Selecting sets `value`; a new, non-null value calls the
// handler the prefab wires: the parameterless method `onChangeMethod` of `onChangeTarget`.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	// NGUI's default label size (16) and padding (4 on each side) give each item its height.
	const float k_font_size = 16f;
	const float k_padding = 4f;

	/// <summary>The items the list offers.</summary>
	public List<string> items = new List<string>();

	/// <summary>The script whose method a new value calls (the prefab's wiring).</summary>
	public MonoBehaviour onChangeTarget;

	/// <summary>The name of the parameterless method a new value calls on onChangeTarget.</summary>
	public string onChangeMethod;

	[SerializeField] string mSelectedItem;

	[System.NonSerialized] protected GameObject mChild;
	[System.NonSerialized] protected UISprite mBackground;
	[System.NonSerialized] protected List<UILabel> mLabelList = new List<UILabel>();

	/// <summary>The selected item.</summary>
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;

			mSelectedItem = value;
			if (mSelectedItem != null) NGUITools.Call(onChangeTarget, onChangeMethod);
		}
	}

	/// <summary>Whether the drop-down list is shown.</summary>
	public bool isOpen
	{
		get { return mChild != null; }
	}

	/// <summary>Closes the drop-down list.</summary>
	public void Close()
	{
		if (mChild != null)
		{
			mLabelList.Clear();
			mBackground = null;
			Destroy(mChild);
			mChild = null;
		}
	}

	/// <summary>The click: opens the drop-down list.</summary>
	public void OnClick()
	{
		if (enabled && gameObject.activeInHierarchy && mChild == null) Show();
	}

	/// <summary>Builds the drop-down list below the popup: a background and one label per item, top to bottom.</summary>
	void Show()
	{
		mChild = new GameObject("Drop-down List");
		mChild.layer = gameObject.layer;
		mChild.transform.SetParent(transform, false);

		mBackground = mChild.AddComponent<UISprite>();
		mBackground.pivot = UIWidget.Pivot.TopLeft;

		float item_height = k_font_size + k_padding * 2f;
		int width = 0;

		for (int i = 0; i < items.Count; ++i)
		{
			GameObject item = new GameObject(items[i]);
			item.layer = mChild.layer;
			item.transform.SetParent(mChild.transform, false);
			item.transform.localPosition = new Vector3(k_padding, -k_padding - i * item_height, 0f);

			UILabel label = item.AddComponent<UILabel>();
			label.pivot = UIWidget.Pivot.TopLeft;
			label.text = items[i];
			label.height = (int)k_font_size;
			width = Mathf.Max(width, label.width);

			UIEventListener listener = UIEventListener.Get(item);
			listener.parameter = items[i];
			listener.onPress = OnItemPress;
			listener.onClick = OnItemClick;

			mLabelList.Add(label);
		}

		mBackground.width = width + (int)(k_padding * 2f);
		mBackground.height = (int)(items.Count * item_height + k_padding * 2f);
	}

	/// <summary>A press on an item selects it.</summary>
	void OnItemPress(GameObject go, bool isPressed)
	{
		if (isPressed) value = UIEventListener.Get(go).parameter as string;
	}

	/// <summary>A click on an item closes the list.</summary>
	void OnItemClick(GameObject go)
	{
		Close();
	}
}
