/*
 * Runs one bubble of a bubble-shooter grid, from spawn to removal. Start sets up cover, fire
 * effect, timers and hidden or invisible looks. OnCollisionEnter2D stops a launched bubble and
 * snaps it to the grid with align and doublecheck. It then calls colorize, whose flood fill in
 * check_destroy marks a large enough same-name group with stable false. Update turns every such
 * bubble into a falling body, runs the bomb countdown and removes bubbles that leave the play
 * area. Bubbles share state through static MAIN fields (launched, check_stab, score, lost,
 * tiro_n), and all group matching works on name substrings such as "notr", "nc", "empty" and
 * "destroyunder".
 */
using UnityEngine;
using System.Collections;

public class marble : MonoBehaviour
{
	/* set in inspector */
	public string nome = "marble_";

	public bool covered;
	public bool explosive; // if true shows a fire texture on top of the bubble
	public bool hidden;		//	bubble will be selflightening after it immediately hit something
	public bool invisible;	// opacity will change if it's close to other marbles
	
	public bool stable = true;
	/// <summary>
	/// Values the code uses are "placed", "launch", "falling", "explode" and "under"; Update, ph
	/// and OnCollisionEnter2D branch on them.
	/// </summary>
	public string status = "placed";
	public bool explode_after = true;

	public AudioClip pop1;

	/// <summary>
	/// -1 means no countdown and lets ph run; -2 is replaced in Start by a random 15 to 50; a
	/// positive value counts down once per shot while bombtext is set.
	/// </summary>
	public int bomb_timer = -1;
	public GameObject obj_double;
	public GameObject obj_cover;
	public Sprite[] spr_double;

	public GameObject attached;
	public TextMesh bombtext;
	/* ---------------- */
	
	[HideInInspector]
	public Vector3 move_direction = Vector3.zero;
	/// <summary>
	/// Base spacing for every neighbour probe: diam/1.7 ≈ 0.47 for touching, diam/1.3 ≈ 0.62 for
	/// side cells, diam/2 = 0.4 for a half-cell shift.
	/// </summary>
	public float diam = 0.8f;
	public string type_hit = string.Empty;

	//All bubbles are not created or after a launch from shooter has fallen down
	public bool herefrombeginning = true;

	CircleCollider2D ccol;
	bool destroyed;

	SpriteRenderer sr;
	Rigidbody2D rgd;
	/// <summary>
	/// Scale from Start that Update eases back to and that the collider radius is corrected
	/// against.
	/// </summary>
	Vector3 fscale = Vector3.zero;
	/// <summary>
	/// Overlay spawned by ph where two bubbles sit on one point; removed when they separate or this
	/// bubble falls.
	/// </summary>
	GameObject md_placeholder;
	GameObject o_cover;
	/// <summary>
	/// Current opacity of the glass bubble, stepped by Time.deltaTime each frame in Update.
	/// </summary>
	float alpha;
	/// <summary>
	/// Set once a shrink-and-destroy coroutine starts; it stops the scale reset in Update and the
	/// overlap checks in ph.
	/// </summary>
	bool must_decrease;
	/// <summary>
	/// True only for bubbles that fell without being exploded; counted into MAIN.falled_bubs when
	/// they pass below y 8.
	/// </summary>
	bool falled;
	/// <summary>
	/// Last MAIN.tiro_n seen, so the bomb timer loses one step per new shot, not one per frame.
	/// </summary>
	int otiro;
	AudioClip booff;

	AudioClip firex;
	GameObject expl;

	/// <summary>
	/// Filled by check_destroy with the connected same-name group and then grown by explosive
	/// members in colorize.
	/// </summary>
	ArrayList chain = new ArrayList();

	#region Main Functions
	void Start ()
	{
		if(covered)
		{
			// The cover is parented to the bubble so it moves with it; Update destroys it once
			// covered turns false.
			o_cover = (GameObject)Instantiate( obj_cover, transform.position, transform.rotation);
			o_cover.transform.parent = transform;
		}

		if(explosive)
		{
			GameObject emitter = (GameObject)Resources.Load("stuff/ef_explosive");
			// The fire effect is kept even when hidden hides the other children; expl and firex
			// stay null for non-explosive bubbles, which is what Update tests before playing the
			// blast.
			GameObject explosive_fx = (GameObject)Instantiate (emitter, transform.position, Quaternion.Euler(0,0,345));
			explosive_fx.transform.parent = transform;
			expl = (GameObject)Resources.Load("stuff/expl");
			firex = (AudioClip)Resources.Load("stuff/fire_expl");
		}
		gameObject.name = nome;

		ccol = GetComponent<CircleCollider2D>();
	
		sr = GetComponent<SpriteRenderer>();
		rgd = GetComponent<Rigidbody2D>();

		fscale = transform.localScale;

		// Every bubble is reparented under the object tagged "level", so a scene without one
		// throws here.
		transform.parent = GameObject.FindWithTag("level").transform;
		// ph polls for overlaps five times a second; doublecheck re-snaps the position to the grid
		// every 2 s after a 5 s delay.
		InvokeRepeating("ph",0.2f,0.2f);
		InvokeRepeating("doublecheck", 5, 2);

		// The int overload of Random.Range excludes the upper bound, so the result is 15 to 50.
		if(bomb_timer == -2) bomb_timer = Random.Range(15,51);
		if(bomb_timer > 999) bomb_timer = 999;

		booff = (AudioClip)Resources.Load("stuff/bomb_off");

		if(status == "launch")
		{
			// A launched bubble is drawn at 70% size; Update keeps the launch scale because it
			// only eases back to fscale when status is not "launch".
			transform.localScale *= 0.70f;
			ccol.radius = 0.4f;
		}
		
		// A bubble with a countdown is never hidden.
		if(bomb_timer > 0) hidden = false;

		if(invisible || hidden)
		{
			foreach(Transform child in transform)
			{
				// Hidden bubbles keep their cover and fire effect children visible; invisible ones
				// lose every child.
				if(hidden && child.gameObject.name.Contains("cover")) {}
				else if(hidden && child.gameObject.name.Contains("ef_explosive")) {}
				else child.gameObject.SetActive(false);
			}
		}

		if(hidden)
		{
			Color c = sr.color;
			c.a = 0;
			sr.color = c;
			// washidden lets Update fade the bubble in after something sets hidden to false.
			washidden = true;
		}
	}

	bool washidden;
	void Update()
	{
		if(MAIN.is_tutorial) return;

		Transform t = transform;
		// A resting bubble that reaches below y 12 either ends the game or, for "destroyunder"
		// names or after a win, is dropped and queued for a stability check.
		if(t.position.y < 12 && tag == "marble" && stable == true && status == "placed")
		{
			if(!nome.Contains("destroyunder") && !MAIN.won)
			{
				MAIN.lost = true;
				// Changing status stops this branch from running again next frame.
				status = "under";
			}
			else
			{
				stable = false;
				MAIN.check_stab = gameObject;
			}
		}

		if(stable == true && !must_decrease)
		{
			if(status != "launch") transform.localScale = Vector3.Lerp(transform.localScale, fscale, Time.deltaTime * 11);
			// The local radius is divided by the scale ratio so the world radius stays 0.45 ×
			// fscale while the scale animates; at 0.7 of fscale the radius becomes about 0.64.
			ccol.radius = 0.45f / (transform.localScale.x / fscale.x);
		}




		// o_cover still exists in the frame Destroy is called, so the effect spawns once and the
		// test fails from the next frame on.
		if(o_cover && !covered)
		{
			GameObject emitter = (GameObject)Resources.Load("cover_destr");
			GameObject em2 = (GameObject)Instantiate (emitter, o_cover.transform.position, Quaternion.identity);
			em2.transform.parent = transform;
			Destroy(o_cover, 0);
		}

		// The destroyed flag makes this release run only once: the body turns dynamic with
		// gravity, gets an integer impulse of x in −3..2 and y in 1..2, loses its tag and adds 100
		// score.
		if(stable == false && destroyed == false)
		{
			if(md_placeholder) Destroy(md_placeholder, 0);
			if(expl) 
			{

				Instantiate(expl, transform.position, Quaternion.identity);
				if(firex) AudioSource.PlayClipAtPoint(firex, Vector3.zero);
			}

			ccol.enabled = false;
			rgd.isKinematic = false;

			rgd.gravityScale = 1;
			rgd.AddForce(new Vector2(Random.Range(-3, 3), Random.Range(1, 3)), ForceMode2D.Impulse);
			sr.color = new Color(1,1,1,0.8f);

			// Only bubbles that drop without being part of an explosion count as fallen.
			if(status != "explode") falled = true;

			status = "falling";
		
			tag = "Untagged";
			ccol.enabled = false;		

			MAIN.score += 100;
			destroyed = true;
		}

		if(hidden == false && washidden)
		{
			Color c = sr.color;
			// Opacity rises by deltaTime, so a revealed bubble reaches full opacity in about one
			// second.
			if(c.a < 1) c.a += Time.deltaTime;
			sr.color = c;
		}
		// Launched bubbles move by translation at 16 units per second along move_direction, not
		// through the rigidbody.
		if(status == "launch") transform.Translate(move_direction * Time.deltaTime * 16);

		if(invisible && nome == "marble_glass_notr_nc_stab_destroyunder")
		{
			// The glass bubble fades in when any tagged bubble without "nc" in its name is within
			// diam/1.5 ≈ 0.53 and fades out otherwise; c only reaches 0 or 1 because of the break.
			Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, diam/1.5f);
			
			int c = 0;
			for(int i = 0; i < cols.Length; i++)
			{
				if(cols[i].tag == "marble" && !cols[i].name.Contains("nc"))
				{
					c++;
					break;
				}
			}
			

			if(c > 0)
			{
				if(alpha < 1) 
					alpha += Time.deltaTime;
			}
			if(c == 0)
			{
				if(alpha > 0) 
					alpha -= Time.deltaTime;
			}
			
			sr.color = new Color(1, 1, 1, alpha);
		}

		if(bombtext )
		{
			// A bomb that starts falling drops its label and sound and never counts again.
			if(status == "falling")
			{
				bombtext.text = string.Empty;
				bombtext = null;
				AudioSource.PlayClipAtPoint(booff, Vector3.zero);
			}
			else
			{
				// Counting waits until no shot is in flight and no stability check is pending.
				if(bomb_timer > 0 && MAIN.launched == false && MAIN.check_stab == null)
				{
					bombtext.text = bomb_timer.ToString();
					if(otiro != MAIN.tiro_n) bomb_timer--;
					otiro = MAIN.tiro_n;
				}	
				
				if(bomb_timer <= 0)
				{
					bombtext.text = string.Empty;
					// An expiring bomb adds two entry lines, uncovers itself and shrinks away;
					// clearing bombtext stops this from running again.
					if(stable )
					{
						covered = false;
						MAIN.entry_lines += 2;
						AudioSource.PlayClipAtPoint(booff, Vector3.zero);
						bombtext = null;
						sr.sprite = null;
						
						StartCoroutine(destroying(5));
					}
				}
			}
		}


		// Past y 8 the bubble is gone; a launched bubble that leaves this way clears MAIN.launched
		// so the next shot can be fired.
		if(t.position.y < 8)
		{
			if(falled) MAIN.falled_bubs++;
			if(status == "launch") MAIN.launched = false;
			Destroy(this.gameObject); 
		}
		if(t.position.y > 19.5f) Destroy(this.gameObject);


		// Invisible bubbles are exempt from the side limits at x ±3.
		if(!invisible)
		{
			if(t.position.x < -3) Destroy(this.gameObject);
			if(t.position.x > 3) Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Waits 1.5 s, then eases the scale toward zero at rate t per second; Destroy is deferred to
	/// the end of the frame, so check_stab is still set to the camera object after the loop.
	/// </summary>
	IEnumerator destroying(float t)
	{
		must_decrease = true;
		yield return new WaitForSeconds(1.5f);

		while(true)
		{
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * t);
			yield return new WaitForEndOfFrame();
			
			if(transform.localScale.x < 0.001f) {Destroy(gameObject, 0); break;}
		}

		MAIN.check_stab = Camera.main.gameObject;
		Destroy(gameObject, 0);
	}

	/// <summary>
	/// Shows a double-colour overlay where bubbles overlap on this bubble's centre, skipped for
	/// "notr" names and any bubble with a bomb timer.
	/// </summary>
	void ph()
	{
		if(must_decrease == true) return;
		if(bomb_timer != -1) return;

		Transform t = transform;
		if(!nome.Contains("notr"))
		{
			if(!md_placeholder)
			{
				Vector2 testpos = t.position;
				// This bubble's own collider is among the results, so more than one hit means at
				// least one overlap.
				Collider2D[] colls = Physics2D.OverlapPointAll(testpos);
				
				string colorcols = string.Empty;
				if(colls.Length>1)
				{
					for(int i = 0; i < colls.Length; i++)
					{
						if(colls[i].tag == "marble")
						{
							// Name suffixes after "marble_" are joined in collider order; bubbles
							// named marble_1 and marble_3 give "13" or "31", and md_setspr treats
							// both alike.
							colorcols += colls[i].name.Replace("marble_", string.Empty);
						}
					}
					
					
					if(colorcols.Length > 1)
					{
						md_placeholder = (GameObject)Instantiate(obj_double, testpos, Quaternion.identity);
						md_placeholder.GetComponent<SpriteRenderer>().sprite = md_setspr(colors: colorcols);
					}
					
				}
				else
				{
					Destroy(md_placeholder, 0);
				}
			}
			else
			{
				Vector2 testpos = t.position;
				Collider2D[] colls = Physics2D.OverlapPointAll(testpos);
				
				if(colls.Length < 2)
				{
					// The overlay goes once fewer than two colliders remain under the centre.
					Destroy(md_placeholder, 0);
				}

			}
		}
	}

	/*Portal check*/
	void OnTriggerEnter2D(Collider2D col)
	{
		// Only bubbles launched during play use portals; the exit is the "portal_out" whose second
		// '_' part equals the entry's.
		if(col.gameObject.tag == "portal_in" && herefrombeginning == false)
		{
			string[] idportal = col.gameObject.name.Split('_');
			
			GameObject[] all = GameObject.FindGameObjectsWithTag("portal_out");
			GameObject outport = null;
			for(int i = 0; i < all.Length; i++)
			{
				string[] outid = all[i].name.Split('_');
				if(outid[1] == idportal[1])
				{
					outport = all[i];
					break;
				}
			}
			
			if(outport)
			{
				Vector2 ntp = outport.transform.position;
				Collider2D[] cols = Physics2D.OverlapCircleAll(ntp,0.1f);
			
				// The bubble jumps only when at most one collider sits within 0.1 of the exit.
				if(cols.Length <= 1)
				{
					float zr = outport.transform.rotation.eulerAngles.z* Mathf.Deg2Rad;
					float inr = col.gameObject.transform.rotation.eulerAngles.z* Mathf.Deg2Rad;

					zr += inr;
					// The exit and entry rotations are added to the current angle; with both at 0
					// and move_direction (0,1), acos(0) and asin(1) are π/2, giving (0,1) again.
					Vector2 newd = new Vector2(Mathf.Cos(zr+Mathf.Acos(move_direction.x)), Mathf.Sin(zr+Mathf.Asin(move_direction.y)));
					
					transform.position = ntp;
					move_direction = newd;
					move_direction = move_direction.normalized;

					StartCoroutine(ritorna(ntp));
				}
			}
		}
	}
	/// <summary>
	/// After 3 s, a launched bubble still within 0.2 of the exit point shrinks away and triggers a
	/// stability check.
	/// </summary>
	IEnumerator ritorna(Vector2 p)
	{
		yield return new WaitForSeconds(3);
		Collider2D[] cols = Physics2D.OverlapCircleAll(p,0.2f);
		for(int i = 0; i < cols.Length; i++)
		{
			if(cols[i].gameObject == gameObject && !herefrombeginning)
			{
				if(md_placeholder) Destroy(md_placeholder, 0);

				while(true)
				{
					must_decrease = true;
					transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime*10);
					yield return new WaitForEndOfFrame();
					
					if(transform.localScale.x < 0.001f) {MAIN.check_stab = Camera.main.gameObject; Destroy(gameObject, 0); break;}
				}
			}
		}
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		// Only a bubble in flight reacts to contacts; resting bubbles ignore them.
		if(status != "launch") return;
		if(MAIN.is_tutorial) return;

		if(col.gameObject.tag != "marble")
		{
			if(col.gameObject.tag != "solid")
			{
				// Contacts that are neither bubbles nor "solid" reverse the horizontal motion.
				move_direction.x *= -1;
				
				AudioSource.PlayClipAtPoint(pop1, transform.position);
			}
			else //hit the top so place the collided marble
			{
				// The glass bubble shatters on the top instead of sticking.
				if(nome.Contains("marble_glass_notr_nc"))
				{
					AudioClip gbreak = (AudioClip)Resources.Load("stuff/glass_break");
					GameObject breakg = (GameObject)Resources.Load("stuff/ef_brokeglass");

					AudioSource.PlayClipAtPoint(gbreak, Vector3.zero);

					GameObject b = (GameObject)Instantiate(breakg, transform.position, Quaternion.identity);
					Destroy(b, 2);

					Destroy(gameObject, 0);
					return;
				}

				rgd.isKinematic = true;
				rgd.gravityScale = 1;

				status = "placed";
				// cs is delayed 0.05 s so the stability check sees the bubble after align has
				// moved it.
				Invoke("cs",0.05f);

				AudioSource.PlayClipAtPoint(pop1, transform.position);
				MAIN.launched = false;
				
				align(col, true);
				colorize(nome);
				
				// Touching neighbours within diam/1.7 react: a covered one loses its cover unless
				// this bubble is covered, and a hidden one is revealed when this bubble was
				// launched in play.
				Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, diam / 1.7f);
				for(int i = 0; i < cols.Length; i++)
				{
					if(cols[i].gameObject == this.gameObject) continue;
					
					marble mscr = cols[i].gameObject.GetComponent<marble>();

					if(!mscr) continue;
					
					if(mscr.covered) //is a covered marble
					{
						if(!covered) //this launched made it's way clearly
							mscr.covered = false;
					}
					else //just a normal marble
					{
						if(!herefrombeginning)
							if(mscr.hidden) mscr.hidden = false;
					}
				}

				ccol.radius = .5f;
			}
		}
		else
		{
			marble me = col.gameObject.GetComponent<marble>();
			// Two bubbles both in flight do not stick to each other.
			if(me && me.status == "launch") return;

			rgd.isKinematic = true;
			rgd.gravityScale = 1;
			
			status = "placed";

			MAIN.launched = false;
			AudioSource.PlayClipAtPoint(pop1, transform.position);

			ccol.radius = 0.45f;
			Invoke("cs",0.05f);

			align(col, false);
			colorize(nome);


			Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, diam/1.7f);
			for(int i = 0; i < cols.Length; i++)
			{
				if(cols[i].gameObject == this.gameObject) continue;
				
				marble mscr = cols[i].gameObject.GetComponent<marble>();

				if(!mscr) continue;

				if(mscr.covered) //is a covered marble
				{
					if(!covered) //this launched made it's way clearly
						mscr.covered = false;
				}
				else //just a normal marble
				{
					if(!herefrombeginning)
						if(mscr.hidden) mscr.hidden = false;
				}
			}
			
			// align runs a second time, starting from the position the first pass left.
			align(col, false);

		}
	}

	/// <summary>
	/// Hands this bubble to MAIN as the next stability check target.
	/// </summary>
	void cs()
	{
		MAIN.check_stab = this.gameObject;
	}
	#endregion
	#region Sub functions
	/// <summary>
	/// Snaps a landed bubble into a grid of 0.7-high rows; y 13.9 gives round(19.86) = 20 rows, so
	/// 14.0, and x 0.55 gives round(1.375) × 0.4 = 0.4.
	/// </summary>
	void align(Collision2D b, bool istop)
	{
		Vector2 align = transform.position;
		float x_align = align.x;
		align.y = Mathf.RoundToInt(align.y / 0.7f) * 0.7f;
		
		// Above y 19 the bubble is moved one row down.
		if(align.y > 19)
		{
			align.y -= 0.7f;
		}		

		if(!istop) align.x = Mathf.RoundToInt(align.x / 0.4f) * 0.4f;
		else align.x = Mathf.RoundToInt((align.x+0.01f) / 0.8f) * 0.8f;


		int dir = 1;
		bool canfix = true;

		if(move_direction.y < 0) dir = -1;
		// Probes the cell about 0.67 ahead in the direction of travel, then the two diagonal cells
		// 0.33 to each side; x_align records which side the found neighbour was probed from.
		Collider2D pos = Physics2D.OverlapPoint(align + new Vector2(0, (diam/1.2f)*dir));
				
		if(!pos)
		{
			pos = Physics2D.OverlapPoint(align + new Vector2(-(diam/2.4f), diam/1.2f)*dir);
			x_align -= (diam/2.4f);
		}
		if(!pos)
		{
			pos = Physics2D.OverlapPoint(align + new Vector2((diam/2.4f), diam/1.2f)*dir);
			x_align += (diam/2.4f);
		}
		
		if(pos && !istop)
		{
			Vector2 ritrovato = pos.transform.position;
			Collider2D r = Physics2D.OverlapPoint(align + new Vector2(diam/1.3f, 0));
			Collider2D l = Physics2D.OverlapPoint(align - new Vector2(diam/1.3f, 0));
			
			// Positions are compared as text to one decimal, so 0.40 and 0.41 count as the same
			// column.
			if(ritrovato.x.ToString("F1") == align.x.ToString("F1"))
			{
				// When the neighbour shares this column, the bubble shifts half a diameter to the
				// side where x_align points, or to the other side if a bubble already sits there.
				if(move_direction.x < 0)
				{
					if(x_align < ritrovato.x)
					{
						if(!l) align.x -= (diam/2);
						else align.x += (diam/2);
					}
					else
					{
						if(!r) align.x += (diam/2);
						else align.x -= (diam/2);
					}
				}
				else
				{
					if(x_align < ritrovato.x)
					{
						if(!l) align.x -= (diam/2);
						else align.x += (diam/2);
					}
					else
					{
						if(!r) align.x += (diam/2);
						else align.x -= (diam/2);
					}
				}
			}
			else
				canfix = false;
		}

		// A side neighbour at exactly half a diameter, not below this row, sets x from its own
		// position, so the two stay 0.4 apart without rounding drift.
		if(!istop)
		{
			Collider2D r = Physics2D.OverlapPoint(align + new Vector2(diam/1.3f, 0));
			Collider2D l = Physics2D.OverlapPoint(align - new Vector2(diam/1.3f, 0));

			if(r)
			{
				Vector2 ritrovato = r.transform.position;
				if(ritrovato.x.ToString("F1") == (align.x+(diam/2)).ToString("F1") && align.y <= ritrovato.y)
				{
					align.x = ritrovato.x - (diam/2);
				}
			}
			if(l)
			{
				Vector2 ritrovato = l.transform.position;
				if(ritrovato.x.ToString("F1") == (align.x-(diam/2)).ToString("F1") && align.y <= ritrovato.y)
				{
					align.x = ritrovato.x + (diam/2);
				}
			}

			// With no side neighbour, a bubble that lands below the one it hit is put one row
			// (0.7) under it and, when canfix, half a diameter left or right of it.
			if(!r && !l)
			{
				Vector2 ictus = b.transform.position;
				if(align.y < ictus.y)
				{
					if(canfix)
					{
						align.x =Mathf.RoundToInt(align.x / .8f)*.8f;
						if(align.x > ictus.x)
							align.x = ictus.x + (diam/2);
						else
							align.x = ictus.x - (diam/2);
					}

					align.y = ictus.y - .7f;				
				}
			}
		}

		
		transform.position = align;
		// doublecheck re-snaps the final position 0.05 s later.
		Invoke("doublecheck", 0.05f);
	}

	void doublecheck()
	{
		Vector2 align = transform.position;
		align.y = Mathf.RoundToInt(align.y / 0.7f) * 0.7f;
		// Even rows snap x to multiples of 0.4 and odd rows to multiples of 0.8.
		if(get_riga()%2 == 0) align.x = Mathf.RoundToInt(align.x / 0.4f) * 0.4f;
		else align.x = Mathf.RoundToInt(align.x / 0.8f) * 0.8f;

		transform.position = align;
	}

	int get_riga()
	{
		// Row number counted down from MAIN.STARTY, starting at 1 and shifted by MAIN.abbass; with
		// STARTY 18, abbass 0 and y 16.6 it gives round(2) + 1 = 3.
		return Mathf.RoundToInt((MAIN.STARTY-transform.position.y)/0.7f)+1-MAIN.abbass;
	}

	void colorize(string to)
	{
		// Bubbles with explode_after false never recolour neighbours or start chains.
		if(!explode_after) return;

		Vector2 align = transform.position;
		if(!base.name.Contains("notr"))
		{
			if(!MAIN.puzzlebubble)
			{
				// Outside puzzle mode, each touching uncovered bubble of another name without
				// "notr" is replaced by a fresh copy of the prefab named `to`, placed at its
				// position.
				Collider2D[] cols = Physics2D.OverlapCircleAll(align, diam/1.3f);
				for(int i = 0; i < cols.Length; i++)
				{
					// Bubbles already of this colour, the landed one included, are left as they are.
					if(cols[i].name == to) continue;
					marble mscr = cols[i].GetComponent<marble>();
					
					if(mscr && mscr.covered == false && cols[i].tag == "marble" && !cols[i].name.Contains("notr"))
					{
						GameObject toc = (GameObject)Resources.Load(to);	
						GameObject ct = (GameObject)Instantiate(toc, cols[i].transform.position, Quaternion.identity);
						ct.name = ct.name.Replace("(Clone)", string.Empty);
						
						StartCoroutine(MAIN.audioplay(pop1, Random.Range(0, 0.04f)));
						Destroy(cols[i].gameObject, 0);
					}
				}
			}
			
			chain.Clear();
			if(nome.Contains("empty")) {}
			else check_destroy(this.gameObject, diam/1.7f);
			
			// A group of at least MAIN.chain bubbles is marked to explode; Update drops each one
			// on the next frame.
			if(chain.Count >= MAIN.chain)
			{
				for(int i = 0; i < chain.Count; i++)
				{
					GameObject member = (GameObject)chain[i];
					marble cscr = member.GetComponent<marble>();
					
					// Explosive members also pull in same-name bubbles within diam × 2.2; added
					// ones extend chain.Count, so this loop reaches them too, while covered ones
					// only lose their cover.
					if(cscr.explosive)
					{
						Collider2D[] cls = Physics2D.OverlapCircleAll(member.transform.position, diam * 2.2f);
						for(int c = 0; c < cls.Length; c++)
						{
							GameObject go = cls[c].gameObject;
							if(chain.Contains(go))
								continue;
							
							if(nome.Contains(go.name))
							{
								marble mscr = go.GetComponent<marble>();
								if(!mscr.covered)
									chain.Add(go);
								else
									mscr.covered = false;
							}
						}
					}
					
					cscr.stable = false;
					cscr.status = "explode";
				}
			}
		}
		
		GameObject golocal = null;
		// The magic bubble takes the first tagged, non-"notr" bubble it touches and explodes every
		// bubble whose name that one contains, then itself.
		Collider2D[] c2 = Physics2D.OverlapCircleAll(align, diam/1.7f);
		for(int i = 0; i < c2.Length; i++)
		{
			if(c2[i].tag == "marble" && !c2[i].name.Contains("notr")) 
			{
				golocal = c2[i].gameObject; break;
			}
		}
		
		if(nome == "marble_magic_notr" && golocal)
		{
			GameObject[] all = GameObject.FindGameObjectsWithTag("marble");
			for(int i = 0; i < all.Length; i++)
			{
				if(golocal.name.Contains(all[i].name) && !all[i].name.Contains("notr"))
				{
					marble allm = all[i].GetComponent<marble>();
					allm.stable = false; allm.status = "explode";
				}
			}
			stable = false;
			status = "explode";
		}	
	}

	/// <summary>
	/// Recursive flood fill: each uncovered, tagged bubble within d whose name matches this
	/// bubble's, or with "empty" on either side, joins chain and is searched from in turn; the
	/// Contains check stops revisits.
	/// </summary>
	void check_destroy(GameObject sou, float d)
	{
		Vector2 pos = sou.transform.position;
		Collider2D[] cols = Physics2D.OverlapCircleAll(pos, d);
		for(int i = 0; i < cols.Length; i++)
		{
			GameObject go = cols[i].gameObject;
			marble mscr = go.GetComponent<marble>();

			if(go.tag != "marble") continue;
			if(mscr.covered) continue;

			// A magic bubble touched by the last launched bubble explodes every bubble whose name
			// contains this one's.
			if(go.name == "marble_magic_notr" && MAIN.lastlaunched == sou)
			{
				GameObject[] all = GameObject.FindGameObjectsWithTag("marble");
				for(int c = 0; c < all.Length; c++)
				{
					if(all[c].name.Contains(nome) && !all[c].name.Contains("notr"))
					{
						marble allm = all[c].GetComponent<marble>();
						allm.stable = false; allm.status = "explode";
					}
				}
				mscr.stable = false;
			}
			
			if(go.name.Contains("notr")) continue;
			if(go.name.Contains(nome) || nome.Contains(go.name) || nome.Contains("empty") || go.name.Contains("empty"))
			{
				if(!chain.Contains(go))
				{
					chain.Add(go);
					check_destroy(go, diam/1.7f);	
				}
			}
		}
	}
	#endregion

	#region Sprite Setters
	/// <summary>
	/// Maps two suffix digits in either order to one of 28 overlay sprites; "13" and "31" both
	/// return index 1, and any other string returns this bubble's current sprite.
	/// </summary>
	Sprite md_setspr(string colors)
	{
		#region sprite_setting
		if(colors == "12" || colors == "21")
		{
			return spr_double[0];
		}
		else if(colors == "13" || colors == "31")
		{
			return spr_double[1];
		}
		else if(colors == "14" || colors == "41")
		{
			return spr_double[2];
		}
		else if(colors == "15" || colors == "51")
		{
			return spr_double[3];
		}
		else if(colors == "16" || colors == "61")
		{
			return spr_double[4];
		}
		else if(colors == "17" || colors == "71")
		{
			return spr_double[5];
		}
		else if(colors == "18" || colors == "81")
		{
			return spr_double[6];
		}
		
		else if(colors == "23" || colors == "32")
		{
			return spr_double[7];
		}
		else if(colors == "24" || colors == "42")
		{
			return spr_double[8];
		}
		else if(colors == "25" || colors == "52")
		{
			return spr_double[9];
		}
		else if(colors == "26" || colors == "62")
		{
			return spr_double[10];
		}
		else if(colors == "27" || colors == "72")
		{
			return spr_double[11];
		}
		else if(colors == "28" || colors == "82")
		{
			return spr_double[12];
		}
		
		else if(colors == "34" || colors == "43")
		{
			return spr_double[13];
		}
		else if(colors == "35" || colors == "53")
		{
			return spr_double[14];
		}
		else if(colors == "36" || colors == "63")
		{
			return spr_double[15];
		}
		else if(colors == "37" || colors == "73")
		{
			return spr_double[16];
		}
		else if(colors == "38" || colors == "83")
		{
			return spr_double[17];
		}
		
		else if(colors == "45" || colors == "54")
		{
			return spr_double[18];
		}
		else if(colors == "46" || colors == "64")
		{
			return spr_double[19];
		}
		else if(colors == "47" || colors == "74")
		{
			return spr_double[20];
		}
		else if(colors == "48" || colors == "84")
		{
			return spr_double[21];
		}
		
		else if(colors == "56" || colors == "65")
		{
			return spr_double[22];
		}
		else if(colors == "57" || colors == "75")
		{
			return spr_double[23];
		}
		else if(colors == "58" || colors == "85")
		{
			return spr_double[24];
		}
		
		else if(colors == "67" || colors == "76")
		{
			return spr_double[25];
		}
		else if(colors == "68" || colors == "86")
		{
			return spr_double[26];
		}
		
		else if(colors == "78" || colors == "87")
		{
			return spr_double[27];
		}
		
		//Different from a double one
		return sr.sprite;
		#endregion
	}
	#endregion
}
