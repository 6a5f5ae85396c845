using UnityEngine;
using System.Collections;

/// <summary>
/// Pauses by setting timeScale to 0; _shootPause is static so other scripts can block shooting
/// while paused.
/// </summary>
public class buttonPause : MonoBehaviour {
    public GameObject pause;
    public GameObject black;
    static public bool _pause;
    static public bool _shootPause;
    // Use this for initialization
    void Start()
    {
        _shootPause = true;
    }

    public void OnPause()
    {
        Debug.Log("pause");
        _shootPause = false;
        black.SetActive(true);
        pause.SetActive(true);
        Time.timeScale = 0f;
    }

    public void OnResume()
    {
        pause.SetActive(false);
        black.SetActive(false);
        Time.timeScale = 1f;
        StartCoroutine(resume(0.25f));
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so it works only because timeScale is reset to 1 first.
    /// </summary>
    IEnumerator resume(float delay)
    {
        yield return new WaitForSeconds(delay);
        _shootPause = true;
    }

    public void OnHome()
    {
        pause.SetActive(false);
        // Restores timeScale before loading, otherwise the main page would start frozen.
        Time.timeScale = 1;
        _pause = true;
        Application.LoadLevel("mainPage");
    }


}
