/*
 * Opens the configured URL when this object's collider is clicked.
 */
using UnityEngine;

public class click_open_link : MonoBehaviour {
	
	public string link;

	void OnMouseDown () {
		Application.OpenURL (link);
	}

}
