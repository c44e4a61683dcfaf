/*
 * Holds the current run's score in a static field that other scripts read, and resets it at Start.
 * On each frame it saves any new high score to PlayerPrefs before drawing the score.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;

public class Score : MonoBehaviour {

	public static int score;	//得点
	public static int highscore;
	public static string highscorekey;
	Text text;
	
	void Awake() {
		highscorekey = "highScore";
	}

	void Start () {
		text = GetComponent<Text> ();
		score = 0;
		highscore = PlayerPrefs.GetInt (highscorekey, 0);
	}
	
	void Update () {
		if(highscore < score) {
			highscore = score;
			PlayerPrefs.SetInt (highscorekey, highscore);
			PlayerPrefs.Save ();
		}
		text.text = score + "";
	}
}
