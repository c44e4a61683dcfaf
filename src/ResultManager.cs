/*
 * Handles the result screen's buttons: retry, back to title, tweet the score, and a call that asks
 * the GameFeat object to load its page. Awake looks up the StartUp component on the Setup object
 * and loads the Start scene if that object is absent. Start sends ad messages to GameFeat and logs
 * the screen view. Retry and BackToTitle change scenes through SceneLoadManager and play a click
 * through ResultSoundManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;

public class ResultManager : MonoBehaviour {

	private StartUp startObj;
	GameObject sceneloadmanager;

	void Awake(){
        GameObject setupObj = GameObject.Find("Setup");
		if(setupObj != null){
            startObj = setupObj.GetComponent<StartUp> ();
		} else {
			Debug.Log ("StartUp Empty!");
			Application.LoadLevel("Start");
		}
	}

	private void Start() {
		GameObject.Find ("GameFeat").SendMessage ("loadPoupGF");
		GameObject.Find ("GameFeat").SendMessage ("visibleIconAd");
		sceneloadmanager = GameObject.Find ("SceneLoadManager");
		if(GoogleAnalytics.instance){
			GoogleAnalytics.instance.LogScreen("ゴキブリリザルト画面"); }
	}

	void Update() {

	}

	void Retry() {
		sceneloadmanager.SendMessage ("GoToStage");
		GameObject.Find ("ResultSoundManager").SendMessage ("Button");
	}

	void MoreApp() {
		GameObject.Find ("GameFeat").SendMessage ("loadGF");
	}

	void Tweet() {
		string msg = "【ゴキげっと】" 
			+ Score.score + "匹捕獲したよ！"
			+ "【最高記録" + Score.highscore +"匹】\n" 
			+ "ゴキブリ滅亡まであと" + startObj.remaining + "匹！\n"
			+ "http://goo.gl/p5cdAQ" + " #ゴキげっと" + " #ゴキブリ";
		// The message is URL-escaped so the Japanese text, newlines and # characters survive as
		// the text query parameter.
		string url = "http://twitter.com/intent/tweet?text=" + WWW.EscapeURL(msg);
		Application.OpenURL(url);
	}

	void BackToTitle() {
		sceneloadmanager.SendMessage ("GoToTitle");
		GameObject.Find ("ResultSoundManager").SendMessage ("Button");
	}
}
