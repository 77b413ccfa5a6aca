/*
 * Runs the player's launcher. Update aims the cannon while the left or right lower part of the
 * screen is held, and fires the queued marble on a tap in the lower middle band. next then
 * prepares the following colours and hands off to abb. Colours come from coda in order while it
 * lasts, then at random, and next rerolls until the upcoming colour matches a marble on the board.
 * After start_abbassa shots, every abb_freq-th shot lowers marbles, solids and portals by 0.7, and
 * top_pf_shake jiggles the top bar on the two shots before. The shared MAIN flags launched,
 * wait_boss and check_stab order these steps against boss_ctrl spawns.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class cannon : MonoBehaviour {

	public SpriteRenderer next1sr;
	public SpriteRenderer next2sr;
	public GameObject[] marbles;
	public GameObject exitb;
	public AudioClip shoot;
	public AudioClip au_dropped;
	Sprite[] balls;
	int next_index;
	int next2_index;
	public int abb_freq = 10;
	public int start_abbassa = 200;
	GameObject[] objs;
	float linear_rot;
	bool endanim;
	float tf_y;
	public int[] coda; //this is the array of balls color in order, you can modify it from the unity editor
	int coda_index = 1;
	
	void Start () {
		balls = new Sprite[marbles.Length];
		for ( int i=0; i<marbles.Length; i++ ) balls[i] = marbles[i].GetComponent<SpriteRenderer>().sprite;
		if ( coda.Length == 0 ) next2_index = Random.Range(0,balls.Length);
		else next2_index = coda[0];
		StartCoroutine( next() );
		tf_y = GameObject.FindWithTag("toppf_visual").transform.position.y;
		StartCoroutine( top_pf_shake() );
		Instantiate(exitb,new Vector3(-4.01f,18.209f,0),Quaternion.identity);
		if ( abb_freq < 2 ) abb_freq = 2;
		// An empty file is created at MAIN.cheatpath on entering a level. If init.check_connection
		// still finds it at the next start, it takes one life and deletes the file.
		if ( !File.Exists(MAIN.cheatpath) ) {
			FileStream fs = File.Create(MAIN.cheatpath);
			fs.Close();
		}
	}
	
	void Update () {
		next1sr.sprite = balls[next_index];
		next2sr.sprite = balls[next2_index];
		if ( MAIN.launched ) next1sr.sprite = null;
		if ( Input.GetMouseButton(0) && !MAIN.is_tutorial && !MAIN.stop ) {
			Vector2 mp = Input.mousePosition;
			if ( mp.y < Screen.height/2 ) {
				float delta = 300*MAIN.sensibility;
				// Holding in the right or left 40% of the lower half turns the cannon at 300 ×
				// sensibility units per second.
				if ( mp.x > Screen.width - (Screen.width/2.5f) ) linear_rot += delta*Time.deltaTime;
				if ( mp.x <= Screen.width/2.5f ) linear_rot -= delta*Time.deltaTime;
			}
		}
		// linear_rot is clamped to just under half the screen width and mapped to the range -1 to
		// 1, so the barrel swings up to 80 degrees either way. On a 1000 px screen, a linear_rot
		// of 245 gives lmap 0.49 and a z rotation of -39.2 degrees.
		linear_rot = Mathf.Clamp(linear_rot,-Screen.width/2+10,Screen.width/2-10);
		float lmap = linear_rot/(Screen.width/2f);
		transform.rotation = Quaternion.Euler(0,0,-80*lmap);
		if ( !MAIN.launched && endanim == false && (!MAIN.lost && !MAIN.won) && !MAIN.is_tutorial && !MAIN.stop ) {
			if ( MAIN.check_stab == null ) {
				if ( Input.GetMouseButtonDown(0) ) {
					Vector2 mp = Input.mousePosition;
					if ( mp.y < Screen.height/2 && mp.x > Screen.width/2.5f && mp.x < Screen.width - (Screen.width/2.5f) ) {
						// A shot is only taken while at least one tagged marble remains.
						int notrem = GameObject.FindGameObjectsWithTag("marble").Length;
						if ( notrem > 0 ) {
							GameObject g = Instantiate(marbles[next_index],transform.position, Quaternion.identity ) as GameObject;
							MAIN.lastlaunched = g;
							marble m = g.GetComponent<marble>();
							m.status = "launch";
							m.herefrombeginning = false;
							// Euler z is wrapped to -180 to 180 and shifted by 90 degrees so an
							// unrotated barrel fires straight up. z 330 becomes -30, then 60
							// degrees, giving direction (0.5, 0.87).
							float angle = transform.rotation.eulerAngles.z;
							if ( angle > 180 ) angle -= 360;
							angle += 90;
							angle *= Mathf.Deg2Rad;
							Rigidbody2D rg = m.GetComponent<Rigidbody2D>();
							rg.isKinematic = false;
							rg.gravityScale = 0;
							m.move_direction = new Vector2( Mathf.Cos(angle),Mathf.Sin(angle) );
							MAIN.launched = true;
							AudioSource.PlayClipAtPoint (shoot,Vector3.zero);
							// tiro_n drives both the boss_ctrl disturbances and the lowering
							// schedule.
							MAIN.tiro_n ++;
							StartCoroutine( next() );
							StartCoroutine( cann_anim() );
						}
					}
				}
			}
		}
	}
	
	IEnumerator cann_anim () {
		// dt is captured once, so both phases run the same number of steps and the scale ends
		// where it started.
		float dt = Time.deltaTime;
		endanim = true;
		Vector3 sc = transform.localScale;
		float t = 0;
		while ( t < 0.1f ) {
			sc.x += 2.6f*dt;
			sc.y -= 2.5f*dt;
			transform.localScale = sc;
			t += dt;
			yield return new WaitForEndOfFrame();
		}
		t = 0;
		while ( t < 0.1f ) {
			sc.x -= 2.6f*dt;
			sc.y += 2.5f*dt;
			transform.localScale = sc;
			t += dt;
			yield return new WaitForEndOfFrame();
		}
		endanim = false;
	}

	IEnumerator next () {
		yield return new WaitForEndOfFrame();
		// wait_boss holds boss_ctrl.en back until abb clears it.
		MAIN.wait_boss = true;
		while ( MAIN.launched ) yield return new WaitForEndOfFrame();
		bool isin = false;
		bool change2 = false;
		while ( !isin ) {
			if ( coda.Length == 0 ) {
				if ( change2 == false ) next_index = next2_index;
				next2_index = Random.Range(0,balls.Length);
				string p2n = marbles[next2_index].name;
				while ( p2n.Contains("notr") ) {
					next2_index = Random.Range(0,balls.Length);
					p2n = marbles[next2_index].name;
				}
			}
			else {
				if ( coda_index >= coda.Length ) {
					if ( change2 == false ) next_index = next2_index;
					next2_index = Random.Range(0,balls.Length);
					string p2n = marbles[next2_index].name;
					while ( p2n.Contains("notr") ) {
						next2_index = Random.Range(0,balls.Length);
						p2n = marbles[next2_index].name;
					}
				}
				else {
					// coda_index starts at 1 because Start already took coda[0].
					if ( change2 == false ) next_index = next2_index;
					next2_index = coda[coda_index];
					coda_index ++;
				}
			}
			// Marbles whose names contain nc, notr or empty don't count. With none left, rerolling
			// stops instead of looping forever.
			GameObject[] march = GameObject.FindGameObjectsWithTag("marble");
			int march_len = march.Length;
			for ( int i=0; i<march.Length; i++ ) {
				if ( march[i].name.Contains("nc") == true ) march_len -= 1;
				else if ( march[i].name.Contains("notr") == true ) march_len -= 1;
				else if ( march[i].name.Contains("empty") == true ) march_len -= 1;
			}
			if ( march_len <= 0 ) break; //i'll break to prevent the loop of death, when there are no more marbles to delete
			string newn = marbles[next2_index].name;
			// The upcoming colour is accepted if its name contains notr or equals the name of a
			// marble on the board.
			if ( newn.Contains("notr") == true ) isin = true;
			else {
				for ( int i=0; i<march.Length; i++ ) {
					if ( march[i].name == newn ) { isin = true; break; }
				}
			}
			// After the first miss, change2 keeps next_index fixed so only the upcoming slot is
			// redrawn.
			if ( isin == false ) change2 = true;
			else break;
		}
		StartCoroutine( abb() );
	}
	
	IEnumerator abb () {
		// With start_abbassa 200 and abb_freq 10, the board drops on shots 210, 220 and so on.
		// launched is held true while check_stab clears, which blocks firing.
		if ( MAIN.tiro_n > start_abbassa ) {
			if ( MAIN.tiro_n%abb_freq == 0 ) {
				MAIN.launched = true;
				yield return new WaitForSeconds(0.1f);
				while ( MAIN.check_stab != null ) yield return new WaitForEndOfFrame();
				MAIN.launched = false;
				MAIN.abbass ++;
				AudioSource.PlayClipAtPoint (au_dropped,Vector3.zero);
				GameObject[] m = GameObject.FindGameObjectsWithTag("marble");
				for ( int i=0; i<m.Length; i++ ) m[i].transform.Translate(0,-0.7f,0);
				GameObject[] m2 = GameObject.FindGameObjectsWithTag("solid");
				for ( int i=0; i<m2.Length; i++ ) m2[i].transform.Translate(0,-0.7f,0);
				GameObject[] m3 = GameObject.FindGameObjectsWithTag("portal_in");
				for ( int i=0; i<m3.Length; i++ ) {
					m3[i].transform.position += new Vector3(0,-0.7f,0);
				}
				GameObject[] m4 = GameObject.FindGameObjectsWithTag("portal_out");
				for ( int i=0; i<m4.Length; i++ ) {
					m4[i].transform.position += new Vector3(0,-0.7f,0);
				}
				// tf_y is refreshed so the shake centres on the lowered bar.
				tf_y = GameObject.FindWithTag("toppf_visual").transform.position.y;
			}
		}
		MAIN.wait_boss = false;
	}
	
	IEnumerator top_pf_shake () {
		GameObject[] tf = GameObject.FindGameObjectsWithTag("toppf_visual");
		int r = 1;
		while ( true ) {
			if ( MAIN.tiro_n > start_abbassa ) {
				// With abb_freq 10, the bar offsets on shots 208 and 209 and then snaps back to
				// tf_y. abb_freq is at least 2, so these remainders are never negative.
				if ( MAIN.tiro_n%abb_freq == abb_freq-2 ) {
					r *= -1;
					for ( int i=0; i<tf.Length; i++ ) {
						Vector2 p = tf[i].transform.position;
						p.y = tf_y + (r*0.03f);
						tf[i].transform.position = p;
					}
					yield return new WaitForSeconds(0.3f);
				}
				if ( MAIN.tiro_n%abb_freq == abb_freq-1 ) {
					r *= -1;
					for ( int i=0; i<tf.Length; i++ ) {
						Vector2 p = tf[i].transform.position;
						p.y = tf_y + (r*0.03f);
						tf[i].transform.position = p;
					}
					yield return new WaitForSeconds(0.05f);
				}
				for ( int i=0; i<tf.Length; i++ ) {
					Vector2 p = tf[i].transform.position;
					p.y = tf_y;
					tf[i].transform.position = p;
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
