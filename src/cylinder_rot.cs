/*
 * Spins the object about its Y axis at rot degrees per second.
 */
using UnityEngine;

public class cylinder_rot : MonoBehaviour {
	
	public float rot = 1f;

	void Update () {
		transform.Rotate (0, rot * Time.deltaTime, 0);
	}
}
