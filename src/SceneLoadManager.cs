/*
 * Turns GoToTitle, GoToStage and GoToResult messages into FadeController fade-out scene moves; the
 * FadeController must be on the same object.
 */
using UnityEngine;

public class SceneLoadManager : MonoBehaviour {
	private FadeController fade;

	void Start () {
		fade = this.gameObject.GetComponent<FadeController>();
	}

	void Update () {

	}

	void GoToTitle() { fade.MoveScene(FadeController.FADE_SCENE.FADE_OUT_TITLE); }
	void GoToStage() { fade.MoveScene(FadeController.FADE_SCENE.FADE_OUT_STAGE); }
	void GoToResult() { fade.MoveScene(FadeController.FADE_SCENE.FADE_OUT_RESULT); }
}
