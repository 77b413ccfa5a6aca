/*
 * Scrolls the map camera vertically. On entry it may ease from MAIN.curr_map_y toward the current
 * level's marker, saving its height as it goes. Touch drags then scroll it with inertia, held
 * between y 14.7 and MAIN.map_max_y.
 */
using UnityEngine;

public class cam_menu : MonoBehaviour {

	public bool stop_scroll;
	public float movey;
	
	bool moved;
	
	float toy;

	void Start () {
		transform.position = new Vector3(0,MAIN.curr_map_y,-10);
		// No auto-scroll happens for levels below 3 or when the camera is already below 14.7.
		// Otherwise toy is the height of the level object named after current_level, or map_max_y
		// if no such object is found.
		if ( transform.position.y < 14.7f || MAIN.current_level < 3 ) {
			moved = true;
		}
		else {
			GameObject[] levs = GameObject.FindGameObjectsWithTag("level");
			bool f = false;
			for ( int i=0; i<levs.Length; i++ ) {
				if ( levs[i].name == MAIN.current_level.ToString() ) {
					toy = levs[i].transform.position.y;
					f = true;
					break;
				}
			}
			if ( f == false ) toy = MAIN.map_max_y;
		}
	}
	
	void Update () {
		// All scrolling freezes while an action is selected.
		if ( MAIN.action_selected != string.Empty ) return;
		if ( !moved ) {
			if ( transform.position.y < 14.7f ) moved = true;
			transform.position = Vector3.Lerp(transform.position, new Vector3(0,toy,-10),Time.deltaTime ); 
			MAIN.curr_map_y = transform.position.y;
		}
		if ( !stop_scroll ) {
			if ( Input.GetMouseButtonDown(0) ) {
				movey = 0;
				moved = true;
			}
			if ( Input.touchCount > 0 && Input.GetMouseButton(0) ) {
				float my = Input.GetTouch(0).deltaPosition.y/160;
				movey += my;
			}
			float ypos = transform.position.y;
			if ( ypos > 14.7f + movey ) {
				if ( ypos < MAIN.map_max_y + movey ) transform.Translate(0,-movey,0);
			}
			else if ( Mathf.Abs(movey) > 0 ) movey *= -0.1f;
			else transform.Translate(0,0.001f,0);
			if ( ypos > MAIN.map_max_y - movey ) {
				if ( Mathf.Abs(movey) > 0 ) movey *= -0.1f;
				transform.position = Vector3.Lerp(transform.position, new Vector3(0,MAIN.map_max_y-0.05f,-10),Time.deltaTime*5);
			}
			// movey decays toward zero each frame, so a drag coasts to a stop.
			movey = Mathf.Lerp(movey,0,4*Time.deltaTime);
		}
	}
}
