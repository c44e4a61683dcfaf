using UnityEngine;

public class Enemy : MonoBehaviour
{

	private Vector3 direction;
	private float x;
	public static float spd;

	private void Start()
	{
		x = Random.Range(-2.0f, 2.0f);
		// Normalizing keeps speed equal to spd whatever x is. For example, (2,-1) still moves at
		// spd.
		direction = new Vector3(x, -1.0f, 0); // falling direction

		rigidbody.velocity = direction.normalized * spd;
	}

	private void Update()
	{

	}

	private void OnTriggerEnter(Collider tri)
	{
		// fall off the stage
		if (tri.gameObject.tag == "Bottom")
		{
            GameObject.Find("StageSoundManager").SendMessage("Death"); // death sound
			StageSoundManager.sound03.Stop(); // bgm stop
			GameObject.Find("StageManager").SendMessage("Gameover");

			// get all objects tagged Enemy
			GameObject[] objs = GameObject.FindGameObjectsWithTag("Enemy");
			
			// Reset all objects velocity
			foreach (GameObject obj in objs)
			{
				// Freezes every remaining enemy once the game is over.
				obj.rigidbody.velocity = Vector3.zero;
			}
		}

		if (tri.gameObject.tag == "Player")
		{
			GameObject.Find("StageSoundManager").SendMessage("GetScore"); // get score sound
			Destroy(gameObject);
			// Destroy is deferred to the end of the frame, so this line still runs.
			Score.score++;
		}
	}
}
