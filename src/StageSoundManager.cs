using UnityEngine;

 public class StageSoundManager : MonoBehaviour {

	public static AudioSource sound01;
	public static AudioSource sound02;
	public static AudioSource sound03;

	private void Start() {
		AudioSource[] sources = GetComponents<AudioSource> ();
		// Needs at least three AudioSources in order: 0 scores, 1 death, 2 played at start.
		sound01 = sources [0];
		sound02 = sources [1];
		sound03 = sources [2];
		sound03.Play ();
	}

	private void Update() {

	}

	/// <summary>
	/// Reached only by name through SendMessage.
	/// </summary>
	private void GetScore() {
		sound01.PlayOneShot (sound01.clip);
	}

	private void Death() {
		sound02.PlayOneShot (sound02.clip);
	}

}
