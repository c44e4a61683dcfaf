/*
 * Draws a full-screen black texture to fade the scene in when it starts. After MoveScene sets a
 * target, it fades back out and loads that scene. One alpha value is shared by both phases, and
 * the fade-out cannot begin until the fade-in has brought alpha to zero.
 */
using UnityEngine;

public class FadeController : MonoBehaviour
{
	public Texture2D blackTexture;

	private float alpha;
	public enum FADE_SCENE
	{
		NO_FADE,
		FADE_OUT_TITLE,
		FADE_OUT_RESULT,
		FADE_OUT_STAGE
	};

	public FADE_SCENE fadeoutToScene;

	private bool fadeInFlg;

    private void Start()
    {
        fadeoutToScene = FADE_SCENE.NO_FADE;
        alpha = 1.0f;
        fadeInFlg = true;
    }



    public void MoveScene(FADE_SCENE moveToScene)
    {
        fadeoutToScene = moveToScene;
    }

    private void OnGUI()
	{
		if (fadeInFlg)
		{
			// Each call moves alpha by the frame time, clamped so that one long frame steps it by
			// at most 1.
			float fadeActionSpeed = Mathf.Clamp01(Time.deltaTime);
			
			alpha -= fadeActionSpeed;
			
			GUI.color = new Color(0,0,0,alpha);
			
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),blackTexture);
			
			if(alpha <=0){
				fadeInFlg = false;
			}
		}
		
		else if (fadeoutToScene > FADE_SCENE.NO_FADE)
		{
			float fadeActionSpeed = Mathf.Clamp01(Time.deltaTime);
			
			alpha += fadeActionSpeed;
			
			GUI.color = new Color(0, 0, 0, alpha);
			
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),blackTexture);

			if (alpha > 1.0f)
			{
				switch (fadeoutToScene)
				{
				case FADE_SCENE.FADE_OUT_TITLE:
					Application.LoadLevel("Title");
					break;
				case FADE_SCENE.FADE_OUT_RESULT:
					Application.LoadLevel("Result");
					break;
				case FADE_SCENE.FADE_OUT_STAGE:
					Application.LoadLevel("Stage");
					break;
				}
			}
		}
	} 
}
