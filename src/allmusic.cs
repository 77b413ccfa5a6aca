/*
 * Plays a random clip at start, except in scenes whose numeric name is a multiple of five.
 */
using UnityEngine;

public class allmusic : MonoBehaviour {
	
	public AudioClip[] mus;

	void Start () {
		AudioSource au = GetComponent<AudioSource>();
		int lv = int.Parse(Application.loadedLevelName);
		if (lv % 5 != 0){
			au.clip = mus[Random.Range(0, mus.Length)];
			au.Play();
		}

	}
}
