/*
 * Slides a sprite sideways while fading it to transparent white over one second, then destroys the
 * object.
 */
using UnityEngine;

public class cover_destroy : MonoBehaviour {
	
	private SpriteRenderer sr;
	public float dirx = 0.2f;
	private float alpha = 1;

	void Start () {
		sr = GetComponent<SpriteRenderer>();
	}
	
	void Update () {
		transform.Translate(dirx*Time.deltaTime, 0, 0);
		alpha = alpha - Time.deltaTime;
		sr.color = new Color(1,1,1,alpha);
		if (alpha <= 0){
			Destroy(gameObject, 0);
		}
	}
}
