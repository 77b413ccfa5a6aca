/*
 * Sways a sprite sideways around its starting x, using a sine of camera and object height scaled
 * by a random per-object rate. It also tints the sprite from the sine and cosine of its y, with
 * faint alpha.
 */
using UnityEngine;

public class oval_color : MonoBehaviour {
	
	private Vector2 p;
	private float rate;
	private SpriteRenderer sr;

	void Start () {
		p = transform.position;
		rate = Random.Range(1.0f, 1.2f);
		sr = GetComponent<SpriteRenderer>();
	}
	
	void Update () {
		Vector2 t = transform.position;
		t.x = p.x + posx_offset();
		transform.position = t;
		
		float delta = t.y / 5;
		float r = Mathf.Sin(delta);
		float g = Mathf.Cos(delta);
		float b = (Mathf.Sin(delta) + Mathf.Cos(delta)) / 2;
		
		sr.color = new Color(r, g, b, Mathf.Abs(r + g - b) / 12);
	}
	
	
	/// <summary>
	/// The result always lies between -0.5 and 0.5.
	/// </summary>
	float posx_offset (){
		return (Mathf.Sin((Camera.main.transform.position.y / 12) + ((transform.position.y/2) * rate))/2);
	}
	
	
}
