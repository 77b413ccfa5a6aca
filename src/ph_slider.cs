/*
 * A drag-to-set slider for the global volume or sensitivity. The pointer's x position, measured
 * inside a border of one sixth of the screen width, maps to the value, which is then clamped and
 * shown on a TextMesh.
 */
using UnityEngine;

public class ph_slider : MonoBehaviour {

	public TextMesh tmesh;
	public string action = string.Empty;
	private float border = 50;
	
	void Start () {
		border = Screen.width / 6;
		if (action == "volume"){
			tmesh.text = "VoLUME: " + (Mathf.RoundToInt(MAIN.volume * 100)).ToString() + "%";
		}
		
		if (action == "sens"){
			tmesh.text = "SENSIBILITy: " + (Mathf.RoundToInt(MAIN.sensibility * 100)).ToString() + "%";
		}		
	}
	
	void OnMouseDrag () {
		Vector2 pos = Input.mousePosition;
		if (action == "volume"){
			// The label is refreshed before the new value is computed, so it shows the previous
			// drag frame's value.
			tmesh.text = "VoLUME: " + (Mathf.RoundToInt(MAIN.volume *100)).ToString() + "%";
			if (pos.x > border && pos.x < Screen.width){
				// For example, with width 600 the border is 100, so x 400 gives (400-100)/400 =
				// 0.75.
				MAIN.volume = (pos.x - border) / (Screen.width - (border * 2));
			}
			MAIN.volume = Mathf.Clamp(MAIN.volume, 0.0f, 1.0f);
			AudioListener.volume = MAIN.volume;
		}
		
		if (action == "sens"){
			tmesh.text = "SENSIBILITy: " + (Mathf.RoundToInt(MAIN.sensibility *100)).ToString() + "%";
			if (pos.x > border && pos.x < Screen.width){
				// Sensitivity uses a narrower span and is clamped to 0.5 to 2. With width 600, x
				// 300 gives (300-100)/(400-200) = 1.0.
				MAIN.sensibility = (pos.x - border) / ((Screen.width/1.5f) - (border * 2));
			}		
			MAIN.sensibility = Mathf.Clamp(MAIN.sensibility, 0.5f, 2.0f);
		}		
	}
}
