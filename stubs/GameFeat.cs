// Stand-in for the ad SDK's script on the object "GameFeat": it shows no ads, and logs each call.
using UnityEngine;

public class GameFeat : MonoBehaviour {

	void loadPoupGF() { Debug.Log("GameFeat: loadPoupGF"); }
	void visibleIconAd() { Debug.Log("GameFeat: visibleIconAd"); }
	void invisibleIconAd() { Debug.Log("GameFeat: invisibleIconAd"); }
	void loadGF() { Debug.Log("GameFeat: loadGF"); }
}
