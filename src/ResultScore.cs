/*
 * Shows this run's catch count on the result screen. Start copies Score.score into
 * StartUp.nowScore and starts StartUp's upload coroutine. Update redraws the label from nowScore
 * on every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;

public class ResultScore : MonoBehaviour {

	Text text;
	private StartUp startObj;

	void Awake() {
        GameObject setupObj = GameObject.Find("Setup");
        if(setupObj != null){
            startObj = setupObj.GetComponent<StartUp> ();
        } else {
			Debug.Log ("StartUp Empty!");
			Application.LoadLevel("Start");
		}
	}

	void Start () {
		text = GetComponent<Text> ();
		startObj.nowScore = Score.score;
		StartCoroutine( startObj.ExterminationNumUpdate() );
	}
	
	// Update is called once per frame
	void Update () {
		text.text = startObj.nowScore + " 匹";
	}
}
