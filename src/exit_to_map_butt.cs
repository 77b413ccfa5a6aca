/*
 * Toggles a quit-to-map confirmation. The first click spawns a message panel with the askexitmap
 * action and pauses the game through MAIN.stop. The next click closes the panel and resumes play.
 */
using UnityEngine;

public class exit_to_map_butt : MonoBehaviour {

	public GameObject mex;

	private bool isopen = false;
	private GameObject m;
	
	void OnMouseDown () {
 		if (MAIN.is_tutorial || MAIN.won || MAIN.lost) return;
 		// If the panel was destroyed elsewhere, the toggle resets so the next click opens a new
 		// panel.
 		if (!m) isopen = false;
		
		if (!isopen){
			m = (GameObject)Instantiate(mex, Vector3.zero, Quaternion.identity);
			message me = m.GetComponent<message>();
			me.action = "askexitmap";
			me.mex = "Quit to Map?\nYou will lose a life\n<color=red>Yes        No</color>";
			me.appare = true;
			isopen = true;
			MAIN.stop = true;
		}else{
			if (m){
				message me = m.GetComponent<message>();
				me.closing = 1;
				MAIN.stop = false;
			}
			isopen = false;
		}
	}
}
