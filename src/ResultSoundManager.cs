/*
 * Plays result-screen audio: the first AudioSource on this object starts at Start, and the second
 * plays once per Button message.
 */
using UnityEngine;

 public class ResultSoundManager : MonoBehaviour {

	public static AudioSource sound01;
	public static AudioSource sound02;

	private void Start() {
		AudioSource[] sources = GetComponents<AudioSource> ();
		sound01 = sources [0];
		sound02 = sources [1];
		sound01.Play ();
	}

	private void Update() {

	}

	private void Button() {
		sound02.PlayOneShot (sound02.clip);
	}

}
