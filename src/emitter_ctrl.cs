/*
 * Turns particle emission on only while the main camera is within 10 vertical units of the
 * emitter's starting height.
 */
using UnityEngine;

public class emitter_ctrl : MonoBehaviour {
	
	private ParticleSystem ps;
	private float my;

	void Start () {
		ps = GetComponent<ParticleSystem>();
		my = transform.position.y;
	}
	
	void Update () {
		float py = Camera.main.transform.position.y;
		if (Mathf.Abs(my - py) < 10){
			ps.enableEmission = true;
		}else{
			ps.enableEmission = false;
		}
	}
}
