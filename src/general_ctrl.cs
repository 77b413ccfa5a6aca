/*
 * Every half second, shows red_line if any marble sits below y 13.8 and hides it otherwise.
 */
using UnityEngine;

public class general_ctrl : MonoBehaviour {

	public GameObject red_line;
	
	void Start () {
		InvokeRepeating("redline", 0.0f, 0.5f);
	}
	
	void redline () {
		GameObject[] marbles = GameObject.FindGameObjectsWithTag("marble");
		bool line = false;
		for ( int i=0; i<marbles.Length; i++ ) {
			if ( marbles[i].transform.position.y < 13.8f ) {
				line = true;
				break;
			}
		}
		red_line.SetActive(line);
	}
}
