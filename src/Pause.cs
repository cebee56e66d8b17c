/*
 * Freezes time and shows the pause screen while enabled, with a one-in-five ad chance; disabling
 * it resumes.
 */
using UnityEngine;

public class Pause : MonoBehaviour {
	void OnEnable()
	{
		Time.timeScale = 0;
		MainController.Instance.ui.pause.SetActive (true);
		if (UnityEngine.Random.value <= 0.2f)
			Ads.Instance.ShowAd ();
	}
	void OnDisable()
	{
		Time.timeScale = 1;
		MainController.Instance.ui.pause.SetActive (false);
	}
}
