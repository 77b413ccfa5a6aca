/*
 * Fades an object's alpha in while it sits inside a vertical band that moves with the main camera,
 * and fades it out when the object leaves that band. Start takes the original colour from the
 * first source it finds, checked in this order: a named material colour property, a
 * SpriteRenderer, a TextMesh, then a ParticleSystem start colour. It hides the last three at once.
 * Update then eases the alpha each frame, toward zero outside the band or back toward the captured
 * alpha inside it.
 */
using UnityEngine;

public class achiv_alpha : MonoBehaviour {

	/// <summary>
	/// When set, this names the shader colour property to fade, and the material path then wins
	/// over every other component.
	/// </summary>
	public string prop = string.Empty;
	
	private SpriteRenderer sr;
	private TextMesh tm;
	private ParticleSystem ps;
	private Material mat;
	private Color start_c;
	
	/// <summary>
	/// These band edges are relative to the camera, and Update adds delta to both of them.
	/// </summary>
	private float limit_up = 17.8f;
	private float limit_do = 11.5f;
	private float delta = 14.7f;
	
	void Start () {
		sr = GetComponent<SpriteRenderer>();
		tm = GetComponent<TextMesh>();
		ps = GetComponent<ParticleSystem>();
		
		// The material colour is not zeroed here, so a material-driven object starts fully
		// visible.
		if (prop != string.Empty){
			mat = GetComponent<Renderer>().material;
			start_c = mat.GetColor(prop);
		}else			
		if (sr){
			start_c = sr.color;
			Color c = sr.color;
			c.a = 0;
			sr.color = c;
		}else
		if (tm){
			start_c = tm.color;
			Color c = tm.color;
			c.a = 0;
			tm.color = c;			
		}else
		if (ps){
			start_c = ps.startColor;
			Color c = ps.startColor;
			c.a = 0;
			ps.startColor = c;
		}		
	}
	
	
	void Update () {
		// With the camera at y 20, delta is 5.3, so the object is visible between y 16.8 and y
		// 23.1.
		delta = Camera.main.transform.position.y - 14.7f;
		float plus_y  = limit_up + delta;
		float minus_y = limit_do + delta;
		
		Vector2 p = transform.position;
		
		if (p.y > plus_y){
			if (mat){
				Color c = mat.GetColor(prop);
				// Each frame closes deltaTime*8 of the remaining gap, about 13% at 60 fps, so
				// alpha approaches the target without landing on it exactly.
				c.a = Mathf.Lerp(c.a, 0.0f, 	Time.deltaTime * 8);
				mat.SetColor(prop, c);
			}
			if (sr){
				Color c = sr.color;
				c.a = Mathf.Lerp(c.a, 0.0f, 	Time.deltaTime * 8);
				sr.color = c;
			}
			if (tm){
				Color c = tm.color;
				c.a = Mathf.Lerp(c.a, 0.0f, 	Time.deltaTime * 8);
				tm.color = c;
			}
			if (ps){
				Color c = ps.startColor;
				c.a = Mathf.Lerp(c.a, 0.0f, 	Time.deltaTime * 8);
				ps.startColor = c;			
			}
			
		}else
		if (p.y < minus_y){

			if (mat){
				Color c = mat.GetColor(prop);
				c.a = Mathf.Lerp(c.a, 0.0f, 	Time.deltaTime * 8);
				mat.SetColor(prop, c);
			}
			if (sr){
				Color c = sr.color;
				c.a = Mathf.Lerp(c.a, 0.0f, 	Time.deltaTime * 8);
				sr.color = c;
			}
			if (tm){
				Color c = tm.color;
				c.a = Mathf.Lerp(c.a, 0.0f, 	Time.deltaTime * 8);
				tm.color = c;
			}
			if (ps){
				Color c = ps.startColor;
				c.a = Mathf.Lerp(c.a, 0.0f, 	Time.deltaTime * 8);
				ps.startColor = c;			
			}			
		}else{

			if (mat){
				Color c = mat.GetColor(prop);
				// Every component present is eased toward the one alpha captured in Start,
				// including components Start left untouched.
				c.a = Mathf.Lerp(c.a, start_c.a, 	Time.deltaTime * 8);
				mat.SetColor(prop, c);
			}
			if (sr){
				Color c = sr.color;
				c.a = Mathf.Lerp(c.a, start_c.a, 	Time.deltaTime * 8);
				sr.color = c;
			}
			if (tm){
				Color c = tm.color;
				c.a = Mathf.Lerp(c.a, start_c.a, 	Time.deltaTime * 8);
				tm.color = c;
			}
			if (ps){
				Color c = ps.startColor;
				c.a = Mathf.Lerp(c.a, start_c.a, 	Time.deltaTime * 8);
				ps.startColor = c;			
			}			
		}
	}
}
