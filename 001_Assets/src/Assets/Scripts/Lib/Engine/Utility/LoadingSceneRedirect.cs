using UnityEngine;

//A component used to direct the game to the loading scene while in editor
public class LoadingSceneRedirect : MonoBehaviour {
	
	void Awake(){
        if (LoadingSceneLogic.LoadingSceneShown || !UnityEngine.Application.isEditor)
        {
			GameHelper.destroy_component (this);
			return;
		}
        GameObject[] all_objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        for (int n = 0; n < all_objects.Length; n++)
        {
            if (all_objects[n] == gameObject) continue;
            DestroyImmediate(all_objects[n]);
        }
		Application.LoadLevel(0);
	}
}
