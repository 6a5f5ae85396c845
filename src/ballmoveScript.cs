using UnityEngine;

public class ballmoveScript : MonoBehaviour {
    /// <summary>
    /// Rotation captured at Start; nothing shown reads it.
    /// </summary>
    private Quaternion _face;
    
	// Use this for initialization
	void Start () {
        _face = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
