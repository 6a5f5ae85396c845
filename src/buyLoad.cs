/*
 * Button handler that loads the Buy scene synchronously when clicked.
 */
using UnityEngine;

public class buyLoad : MonoBehaviour {
    
  

	// Use this for initialization
	void Start () {
	        
      
        
     
	}
	
    public void buyOnLoad()
    {
     
        Application.LoadLevel("Buy");
    }
}
