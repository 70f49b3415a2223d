// Stand-in for NGUI: NGUITools, the static helpers the game calls (activation, layers, parent lookup, parent-changed notice).
using UnityEngine;

static public class NGUITools
{
	/// <summary>Activates or deactivates the game object.</summary>
	static public void SetActive(GameObject go, bool state)
	{
		if (go)
		{
			go.SetActive(state);
		}
	}

	/// <summary>Activates or deactivates the component's game object.</summary>
	static public void SetActive(Component comp, bool state)
	{
		if (comp)
		{
			SetActive(comp.gameObject, state);
		}
	}

	/// <summary>Activates or deactivates the game object of every component in the array.</summary>
	static public void SetActive<T>(T[] comps, bool state) where T : Component
	{
		if (comps == null) return;

		for (int i = 0; i < comps.Length; ++i)
		{
			SetActive(comps[i], state);
		}
	}

	/// <summary>Puts the game object and all of its children on the layer.</summary>
	static public void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;

		Transform t = go.transform;

		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			SetLayer(t.GetChild(i).gameObject, layer);
		}
	}

	/// <summary>The component of type T on the game object or on the nearest of its parents that has one.</summary>
	static public T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	/// <summary>The component of type T on the transform's object or on the nearest of its parents that has one.</summary>
	static public T FindInParents<T>(Transform trans) where T : Component
	{
		T comp = null;

		while (trans != null && comp == null)
		{
			comp = trans.GetComponent<T>();
			trans = trans.parent;
		}
		return comp;
	}

	/// <summary>Tells every rect under the game object that its parent has changed.</summary>
	static public void MarkParentAsChanged(GameObject go)
	{
		UIRect[] rects = go.GetComponentsInChildren<UIRect>();

		for (int i = 0, imax = rects.Length; i < imax; ++i)
		{
			rects[i].ParentHasChanged();
		}
	}

	/// <summary>Calls the parameterless method of the target, as the wiring of a prefab would (NGUI's EventDelegate).</summary>
	static internal void Call(MonoBehaviour target, string method_name)
	{
		if (target == null || string.IsNullOrEmpty(method_name)) return;

		System.Reflection.MethodInfo method = null;

		for (System.Type type = target.GetType(); type != null && method == null; type = type.BaseType)
		{
			method = type.GetMethod(method_name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
		}

		if (method == null)
		{
			Debug.LogError("Could not find method '" + method_name + "' on " + target.GetType());
			return;
		}
		((System.Action)System.Delegate.CreateDelegate(typeof(System.Action), target, method))();
	}
}
