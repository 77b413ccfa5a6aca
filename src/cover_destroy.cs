using UnityEngine;

public class cover_destroy : MonoBehaviour {
	
	private SpriteRenderer sr;
	public float dirx = 0.2f;
	private float aa = 1;

	void Start () {
		sr = GetComponent<SpriteRenderer>();
	}
	
	void Update () {
		transform.Translate(dirx*Time.deltaTime, 0, 0);
		aa = aa - Time.deltaTime;
		// Alpha starts at 1 and drops by 1 per second, so the object is gone after about a second.
		sr.color = new Color(1,1,1,aa);
		if (aa <= 0){
			Destroy(gameObject, 0);
		}
	}
}
