/*
 * Buttons that return to levelPage. The animated ones tween BuyAnim with a spring ease, wait 0.09
 * seconds and then start an asynchronous load. Once that load has begun, OnGUI covers the screen
 * with a Loading... button.
 */
using UnityEngine;
using System.Collections;

public class backbuttonScript : MonoBehaviour {
    public GameObject BuyAnim;
    private AsyncOperation ao;
	// Use this for initialization
	void Start () {
       
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public void OnBack()
    {
        // The load starts 0.09 seconds in, long before this 1.5-second tween ends, so the tween
        // runs while the level loads.
        iTween.MoveTo(BuyAnim, iTween.Hash("position", new Vector3(19.5f, 5f, 0), "time", 1.5f, "easetype", iTween.EaseType.spring));
        StartCoroutine(animDelay(0.09f));
    }

    IEnumerator animDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        ao = Application.LoadLevelAsync("levelPage");
    }

    public void OnShopBack()
    {
        Application.LoadLevel("levelPage");
    }

    public void OnBuyBack()
    {
        iTween.MoveTo(BuyAnim, iTween.Hash("position", new Vector3(19.5f, 10.5f, 0), "time", 1f, "easetype", iTween.EaseType.spring));
        StartCoroutine(BuyanimDelay(0.09f));
    }

    IEnumerator BuyanimDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        ao = Application.LoadLevelAsync("levelPage");
    }

    void OnGUI()
    {
        // Font size is a tenth of the screen width, for example 108 on a 1080-pixel-wide screen.
        GUI.skin.button.fontSize = (Screen.width / 10);
        if (ao != null)
        {
            GUI.Button(new Rect(0, 0, Screen.width, Screen.height), "Loading...");
        }
    }
}
