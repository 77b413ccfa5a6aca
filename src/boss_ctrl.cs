/*
 * Spawns extra marbles from the spwn point to disrupt play, driven by counters shared through
 * MAIN. Update watches MAIN.tiro_n, and every disturb_freq shots it starts en, which launches a
 * partial row upward until end_the_loop runs out. For the two shots before each of those rows it
 * slides dist_guy in toward x -2.63. bomb_explode drains MAIN.entry_lines one full row at a time,
 * falled relaunches one marble per MAIN.falled_bubs, and cazzed fires mega_incazzed rows once
 * fewer than 14 marbles remain. For a boss, sprites from ico show anger, loss and win, and
 * ico_norm restores ico[0] after a delay.
 */
using UnityEngine;
using System.Collections;

public class boss_ctrl : MonoBehaviour {

	public bool is_boss;

	public int mega_incazzed;

	public bool rilancia;
	public bool throw_hidden;
	
	public int disturb_freq = 10;
	public int end_the_loop = 15;
	bool fatto;
	
	public float inst_chance = 0.6f;

	public float chance_covered;
	public Transform spwn;
	public Transform dist_guy;
	SpriteRenderer sr;
	float distg_x;
	SpriteRenderer srg;
	public AudioClip pup;
	bool mincz;
	public Sprite[] dg_ico;
	public Sprite[] ico;

	public GameObject[] marbles_throw;

	void Start () {
		// A zero frequency would make the int modulo in Update throw, so it becomes 10000 instead.
		if ( disturb_freq == 0 ) disturb_freq = 10000;
		// With a boss present, a copy on the main camera clears spwn, so Update returns early and
		// bomb_explode is not started here.
		if ( GameObject.FindWithTag("boss") && gameObject.tag == "MainCamera" ) spwn = null;
		sr = GetComponent<SpriteRenderer>();
		if ( spwn ) StartCoroutine( bomb_explode() );
		if ( is_boss ) {
			sr.sprite = ico[2];
			Invoke("ico_norm",5);
			// falled loops for the object's whole life, so it is only started for bosses with
			// rilancia set.
			if ( rilancia ) StartCoroutine( falled() );
		}
		if ( dist_guy ) {
			// The home x is stored so Update can ease dist_guy back out.
			distg_x = dist_guy.position.x;
			srg = dist_guy.GetComponent<SpriteRenderer>();
			srg.sprite = dg_ico[0];
		}
	}
	
	void Update () {
		if ( !spwn || marbles_throw.Length == 0 ) return;
		if ( dist_guy && !is_boss ) {
			// With disturb_freq 10, shots 8 and 9 give remainders of at least 8, so dist_guy moves
			// in during both; dg_ico[0] shows on shot 8 and dg_ico[1] on shot 9.
			if ( MAIN.tiro_n%disturb_freq >= disturb_freq - 2 && !MAIN.won && !MAIN.lost && end_the_loop > 0 ) {
				if ( MAIN.tiro_n%disturb_freq == disturb_freq - 2 ) srg.sprite = dg_ico[0];
				else srg.sprite = dg_ico[1];
				Vector2 p = dist_guy.transform.position;
				p.x = Mathf.Lerp( p.x, -2.63f, Time.deltaTime );
				dist_guy.transform.position = p;
			}
			else {
				Vector2 p = dist_guy.transform.position;
				p.x = Mathf.Lerp( p.x, distg_x, Time.deltaTime );
				// The idle sprite returns once x is no more than 0.2 above home.
				if ( p.x <= distg_x + 0.2f ) srg.sprite = dg_ico[0];
				dist_guy.transform.position = p;
			}
		}
		// mincz keeps cazzed from starting twice, and falled pauses while it is set.
		if ( mega_incazzed > 0 && !mincz ) {
			GameObject[] march = GameObject.FindGameObjectsWithTag("marble");
			if ( march.Length < 14 ) {
				StartCoroutine( cazzed() );
				mincz = true;
			}
		}
		if ( is_boss&& MAIN.lost ) sr.sprite = ico[2];
		else if ( is_boss && MAIN.won ) sr.sprite = ico[3];
		else {
			if ( end_the_loop <= 0 ) return;
			if ( MAIN.tiro_n%disturb_freq == 0 ) {
				// Update runs every frame while tiro_n stays the same, so fatto lets each matching
				// shot count fire once. tiro_n > 0 skips the start, where 0 % n is 0, and
				// !launched waits until the player's marble has settled.
				if ( !fatto && !MAIN.launched && MAIN.tiro_n > 0 ) { 
					StartCoroutine( en() ); 
					if ( is_boss ) {
						sr.sprite = ico[2];
						Invoke("ico_norm",4);
					}
					fatto = true;
				}
			}
			else fatto = false; 
		}
	}
	
	IEnumerator falled () {
		while ( true ) {
			while ( MAIN.falled_bubs > 0 ) {
				while ( mincz == true ) yield return new WaitForEndOfFrame();
				// These breaks leave only the inner loop, and the outer loop polls again each
				// second.
				if ( MAIN.won || MAIN.lost ) break;
				if ( marbles_throw.Length == 0 ) break;
				shoot_one_rand();
				MAIN.falled_bubs -= 1;
				yield return new WaitForSeconds(0.2f);
			}
			yield return new WaitForSeconds(1);
		}
	}

	IEnumerator cazzed () {
		yield return new WaitForSeconds(0.2f);
		if ( is_boss ) {
			sr.sprite = ico[2];
			Invoke("ico_norm",4);
		}
		while ( mega_incazzed > 0 ) {
			StartCoroutine( en() );
			mega_incazzed -= 1;
			AudioSource.PlayClipAtPoint (pup,Vector3.zero);
			if ( MAIN.lost ) break;
			yield return new WaitForSeconds (0.6f);
		}
		yield return new WaitForSeconds(0.3f);
		// Clearing mincz after the last row lets falled resume.
		mincz = false;
		yield break;
	}	

	IEnumerator en () {
		int thrown = 0;
		// wait_boss stays true from cannon.next until abb finishes, so a row never spawns while
		// the board is being lowered.
		yield return new WaitForSeconds(0.1f);
		while ( MAIN.wait_boss ) yield return new WaitForEndOfFrame();
		while ( MAIN.check_stab ) yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.15f);
		if ( !MAIN.won && !MAIN.lost ) {
			for ( int i=0; i<7; i++ ) {
				// Each of the seven columns spawns with probability inst_chance, so 0.6 gives
				// about 4.2 marbles on average.
				if ( Random.Range(0.0f,1.0f) > inst_chance ) continue;
				thrown ++;
				GameObject g = Instantiate (marbles_throw[Random.Range(0,marbles_throw.Length)],spwn.position + new Vector3(MAIN.diam*i,0,0),Quaternion.identity) as GameObject;
				marble mm = g.GetComponent<marble>();
				mm.status = "launch";
				mm.herefrombeginning = false;
				mm.explode_after = false;
				if ( throw_hidden ) {
					mm.hidden = true;
					mm.covered = true;
				}
				// A chance_covered of 0 never covers, because the roll is at least 0.01.
				if ( Random.Range(0.01f,1.0f) < chance_covered ) mm.covered = true;
				Rigidbody2D rg = mm.GetComponent<Rigidbody2D>();
				rg.isKinematic = false;
				rg.gravityScale = 0;
				mm.move_direction = new Vector2( 0.0f,1.0f );
			}
		}
		// launched is only set when something spawned, but end_the_loop counts down even when the
		// whole row was skipped.
		if ( thrown > 0 ) MAIN.launched = true;
		end_the_loop -= 1;
	}
	
	public IEnumerator bomb_explode () {
		while ( true ) {
			bool wait = false;
			while ( MAIN.entry_lines > 0 && marbles_throw.Length > 0 ) {
				wait = true;
				// launched is held true for every pending row so the cannon cannot fire in
				// between.
				MAIN.launched = true;
				for ( int i=0; i<7; i++ ) {
					GameObject g = Instantiate (marbles_throw[Random.Range(0,marbles_throw.Length)],spwn.position + new Vector3(MAIN.diam*i,0,0),Quaternion.identity) as GameObject;
					marble mm = g.GetComponent<marble>();
					mm.status = "launch";
					mm.herefrombeginning = false;
					mm.explode_after = false;
					if ( Random.Range(0.01f,1.0f) < chance_covered ) mm.covered = true;
					Rigidbody2D rg = mm.GetComponent<Rigidbody2D>();
					rg.isKinematic = false;
					rg.gravityScale = 0;
					mm.move_direction = new Vector2( 0.0f,1.0f );
				}
				MAIN.entry_lines -= 1;
				AudioSource.PlayClipAtPoint (pup,Vector3.zero);
				yield return new WaitForSeconds(0.5f);
			}
			yield return new WaitForSeconds(0.1f);
			// launched is released only when this pass spawned rows, so a flag set by the cannon
			// is left alone.
			if ( wait ) { 
				yield return new WaitForSeconds(0.3f);
				MAIN.launched = false; 
			}
		}
	}
	
	void shoot_one_rand () {
		GameObject g;
		// The int Random.Range excludes 8, giving columns 0 to 7.
		g = Instantiate (marbles_throw[Random.Range(0,marbles_throw.Length)],spwn.position + new Vector3(MAIN.diam*Random.Range(0,8),0,0),Quaternion.identity) as GameObject;
		marble mm = g.GetComponent<marble>();
		mm.status = "launch";
		mm.herefrombeginning = false;
		mm.explode_after = false;
		if ( Random.Range(0.01f,1.0f) < chance_covered ) mm.covered = true;
		Rigidbody2D rg = mm.GetComponent<Rigidbody2D>();
		rg.isKinematic = false;
		rg.gravityScale = 0;
		mm.move_direction = new Vector2( 0.0f,1.0f );
	}
	
	void ico_norm () {
		if ( !is_boss ) return;
		// The loss and win sprites stay once either is set.
		if ( MAIN.lost || MAIN.won ) return;
		sr.sprite = ico[0];
	}
}
