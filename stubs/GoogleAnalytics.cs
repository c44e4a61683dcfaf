// Stand-in for the analytics SDK's script: it sends nothing, and logs each screen that the game reports.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour {

	public static GoogleAnalytics instance;

	void Awake() {
		instance = this;
	}

	public void LogScreen(string title) {
		Debug.Log("GoogleAnalytics: " + title);
	}
}
