/*
 * Keeps a lifetime total of catches in PlayerPrefs. Awake loads it, Start adds this run's
 * Score.score and saves it, and Update shows the total.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;

public class ResultTotalScore : MonoBehaviour {

	public static int totalscore;
	public static string totalscorekey;
	Text text;
	
	void Awake() {
		totalscorekey = "totalSocre";
		totalscore = PlayerPrefs.GetInt (totalscorekey, 0);
	}

	void Start() {
		text = GetComponent<Text> ();
		totalscore = totalscore + Score.score;
		PlayerPrefs.SetInt (totalscorekey, totalscore);
		PlayerPrefs.Save ();
	}
	
	void Update () {
		text.text = totalscore + "";
	}
}
