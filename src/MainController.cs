/*
 * Keeps this object across scene loads and the screen awake until quit.
 */
using UnityEngine;

public class MainController : MonoBehaviour {

	private void Awake(){
		DontDestroyOnLoad (gameObject);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void OnApplicationQuit() {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

}
