using UnityEngine;

public class colball : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // Spins 190 degrees per second about the x axis, frame-rate independent.
        transform.Rotate(Time.deltaTime * 190, 0, 0);
	}
}
