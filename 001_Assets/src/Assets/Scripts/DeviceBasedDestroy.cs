using UnityEngine;
using System.Collections.Generic;

public class DeviceBasedDestroy : MonoBehaviour
{
    [SerializeField]
    private List<iPhoneGeneration> m_black_listed_iphones;

    [SerializeField]
    private bool m_test_in_editor;
    private static bool TEST_IN_EDITOR = false;

    void Awake()
    {
#if UNITY_EDITOR
        if (Application.isEditor)
        {
            if (m_test_in_editor || TEST_IN_EDITOR)
            {
                Destroy(this.gameObject);
                return;
            }
        }
#endif
    }
}
