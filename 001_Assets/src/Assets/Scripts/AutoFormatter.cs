#if UNITY_EDITOR
using UnityEngine;

[ExecuteInEditMode]
public class AutoFormatter : MonoBehaviour {
}
#endif
