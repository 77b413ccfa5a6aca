/*
 * Fades this AudioSource up from silence toward the target volume at one volume unit per second.
 */
using UnityEngine;

public class audio0to1 : MonoBehaviour {
	
	private AudioSource au;
	public float to = 1.0f;

	void Start () {
		au = GetComponent<AudioSource>();
		au.volume = 0.0f;
	}
	
	void Update () {
		if (au.volume < to){
			au.volume =  au.volume + Time.deltaTime;
		}
	}
}
