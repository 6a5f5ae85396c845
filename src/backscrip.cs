using UnityEngine;

public class backscrip : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Escape also maps to the Android back key, so back quits the app from this scene.
        if(Input.GetKey("escape"))
        {
            Application.Quit();	
        }
	}
}
