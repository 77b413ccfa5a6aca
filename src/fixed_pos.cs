using UnityEngine;

public class fixed_pos : MonoBehaviour {
	
	public string coo = "x";
	private int rx = 600;
	private int ry = 1024;

	void Start () {
		
		Vector3 p = transform.position;
		
		if (coo == "x"){
			// Scales positions set up for a 600-wide layout to the current screen width; the y
			// case scales a 1024-high layout to the screen height.
			float offset = Screen.width / (MAIN.todpi(rx) * 1.0f);
			p.x = p.x * offset;
		}
		
		if (coo == "y"){
			float offset = Screen.height / (MAIN.todpi(ry) * 1.0f);
			p.y = p.y * offset;
		}

		transform.position = p;		
	}
}
