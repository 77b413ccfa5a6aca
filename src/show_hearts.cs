/*
 * Shows up to five life hearts in a row, with a countdown to the next life. The seconds left come
 * from MAIN.current_time modulo MAIN.vitaogni. When that reaches 1 or less, addv runs once after
 * 1.1 s and adds a life if there are fewer than five. upd_hea then replaces all five hearts with
 * full or empty prefabs 0.64 units apart, each scaling in from zero.
 */
using UnityEngine;
using System.Collections;

public class show_hearts : MonoBehaviour {

	public GameObject hea_full;
	public GameObject hea_empty;
	public TextMesh text;
	
	private bool upd = false;
	
	private float step = 0.64f;
	
	private GameObject[] H = new GameObject[5];
	
	void Start () {
		upd_hea ();
		text.color = new Color(0, 0, 0, 0);
	}
	
	void Update () {
		
		Color c = text.color;
		if (c.a < 1){
			c.a += Time.deltaTime;
			text.color = c;
		}

		// For example, vitaogni 600 and current_time 1250 give 600 - 50 = 550 seconds.
		int seconds_left = MAIN.vitaogni - (MAIN.current_time % MAIN.vitaogni);
		
		if (MAIN.vite < 5){
			text.text = MAIN.timerformat(seconds_left);
		}else{
			text.text = string.Empty;
		}
		
		// upd stops the timer from scheduling addv again while it stays at 1 during the 1.1 s
		// wait.
		if (seconds_left <= 1 && !upd){
			upd = true;
			Invoke ("addv", 1.1f);
		}
	}
	
	void addv () {
		
		if (MAIN.vite < 5){
			MAIN.vite++;
			upd_hea ();
		}
		
		upd = false;
		
	}
	
	void upd_hea () {
		Vector2 pos = transform.position;
		for (int i = 1; i <= 5; i++) {
			GameObject hea = H[i-1];
			if (hea) Destroy (hea, 0.0f);
			if (MAIN.vite >= i) {
				GameObject h = (GameObject)Instantiate (hea_full, pos + new Vector2(step*(i-1), 0), Quaternion.identity);
				h.transform.parent = transform;
				H[i-1] = h;
				StartCoroutine (pop_in(h));
			} else {
				GameObject h = (GameObject)Instantiate (hea_empty, pos + new Vector2(step*(i-1), 0), Quaternion.identity);
				h.transform.parent = transform;
				H[i-1] = h;
				StartCoroutine (pop_in(h));
			}
		}

	}
	
	IEnumerator pop_in (GameObject g){
		Vector3 sc = g.transform.localScale;
		g.transform.localScale = Vector3.zero;
		while(true){
			if (!g) break;
			g.transform.localScale = Vector3.Lerp(g.transform.localScale, sc, Time.deltaTime);
			if (g.transform.localScale.x > sc.x - 0.0001f) break;
			yield return new WaitForEndOfFrame();
		}
	}
}
