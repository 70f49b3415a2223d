using System.Collections;
using UnityEngine;

/// <summary>
/// USED FOR:
/// This class is used to wipe stored data for the test client.
///
/// Attach to a GameObject that loads without Title Scene
///
/// It is important to make sure this object is not active in any other builds as this
/// will delete player data.
///
/// NOTE:
/// After wiping the data close kindle then reopen or reboot the device if testing this
/// on hardware.
/// </summary>

public class DebugDataWipe : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        StartCoroutine(data_wipe_coroutine());
    }

    IEnumerator data_wipe_coroutine()
    {
        foreach (GameObject obj in FindObjectsOfType(typeof(GameObject)) as GameObject[])
        {
            if (obj != this.gameObject)
            {
                obj.SetActive(false);
            }
        }

        yield return new WaitForEndOfFrame();

        SaveSystem.delete_all("BoASave");
        PlayerPrefs.DeleteAll();

        yield return new WaitForEndOfFrame();

        Application.Quit();
    }
}
