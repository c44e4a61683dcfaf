/*
 * Runs the play stage. While the static playing flag is set, Update spawns the enemy prefab at a
 * fixed point each time SpawnInterval elapses. On every frame it also picks the interval and a
 * random Enemy.spd from the current score band. Play sets the flag and removes the explanation
 * panel and window. Gameover clears the flag, shows the flash and after one second asks
 * SceneLoadManager for the result scene.
 */
using UnityEngine;

public class StageManager : MonoBehaviour {

	private float currentInterval;
	public float SpawnInterval = 0.8f;
	public static bool playing;
	public GameObject enemy;
	private GameObject flash;
	private GameObject sceneloadmanager;

	void Awake () {
		flash = GameObject.Find ("Flash");
	}

	void Start () {
		GameObject.Find ("GameFeat").SendMessage ("invisibleIconAd");
		sceneloadmanager = GameObject.Find ("SceneLoadManager");
		flash.gameObject.SetActive(false);
		playing = false;
		if(GoogleAnalytics.instance){
			GoogleAnalytics.instance.LogScreen("ステージ画面");
		}
	}

	void Update () {
		if(playing){
			currentInterval += Time.deltaTime;
			// The timer resets to zero instead of keeping the remainder, so at 60 fps a 0.8 s
			// interval spawns roughly every 48 to 49 frames.
			if(SpawnInterval < currentInterval) {
				currentInterval = 0f;
				Instantiate(enemy, new Vector3(0.0f, 10f, -0.75f), Quaternion.identity);
			}
		}

		// The bands do not overlap, so only one applies: a score of 30 falls in 26-40 and gives
		// 0.6 s and a speed of 15-20.
		if(0 <= Score.score && Score.score <= 10 ){
			SpawnInterval = 0.8f;
			Enemy.spd = Random.Range(10.0f, 15.0f);
		}
		if(11 <= Score.score && Score.score <= 25 ){
			SpawnInterval = 0.7f;
			Enemy.spd = Random.Range(12.5f, 17.5f);
		}
		if(26 <= Score.score && Score.score <= 40 ){
			SpawnInterval = 0.6f;
			Enemy.spd = Random.Range(15.0f, 20.0f);
		}
		if(41 <= Score.score && Score.score <= 55 ){
			SpawnInterval = 0.55f;
			Enemy.spd = Random.Range(17.5f, 22.5f);
		}
		if(56 <= Score.score && Score.score <= 70 ){
			SpawnInterval = 0.5f;
			Enemy.spd = Random.Range(20.0f, 25.0f);
		}
		if(71 <= Score.score && Score.score <= 100 ){
			SpawnInterval = 0.45f;
			Enemy.spd = Random.Range(22.5f, 27.5f);
		}
		if(101 <= Score.score ){
			SpawnInterval = 0.4f;
			Enemy.spd = Random.Range(25.0f, 30.0f);
		}
	}
	
	void Play () {
		playing = true;
		Destroy(GameObject.Find("ExplainPanel"));
		Destroy(GameObject.Find("ExplainWindow"));
		
	}
	
	void Gameover () {
		playing = false;
		flash.gameObject.SetActive(true);
		Invoke("Loading", 1);
	}
	void Loading() {
		sceneloadmanager.SendMessage ("GoToResult");
	}
}
