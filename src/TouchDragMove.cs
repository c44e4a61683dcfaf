/*
 * Lets a single finger drag this object along x during play. A touch that begins with a raycast
 * hit on an object of the same name starts the drag. Later move events put x at the finger's world
 * x, with y fixed at -4.3 and z at 0.
 */
using UnityEngine;

public class TouchDragMove : MonoBehaviour {

	private bool playertouch;
	public float distance = 100;

	void Start () {
		playertouch = false;
	}

	void Update () {
		if (Input.touchCount == 1 && StageManager.playing) {

			Touch t = Input.GetTouch(0);
			Vector3 pos =Camera.main.ScreenToWorldPoint(t.position);

			if(t.phase == TouchPhase.Began){

				Ray ray = Camera.main.ScreenPointToRay(t.position);

				RaycastHit hit = new RaycastHit();

				if(Physics.Raycast(ray,out hit,distance)){

					if(this.name==hit.transform.name){

						playertouch=true;

					}else{

						playertouch=false;

					}
				}
			}
			if(t.phase == TouchPhase.Moved && playertouch){

				this.transform.position = new Vector3(pos.x, -4.3f, 0);

			}
		}
	}
}
