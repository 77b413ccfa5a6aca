/*
 * Runs one level's win, loss and falling logic through shared MAIN statics. Awake resets those
 * statics, and Start schedules the repeating calls and fades the music in. Update fires the win
 * once check_won counts no marbles left to clear, and fires the loss once MAIN.lost turns true.
 * The stability coroutine wakes whenever MAIN.check_stab is set. It marks each placed marble
 * stable or not by searching its touching chain for a stab marble or solid collider, then scores
 * the unstable count.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class motor : MonoBehaviour {

	public AudioClip popf;

	public Transform mex_pos;
	public GameObject mex_obj;

	public AudioClip au_lost;
	public AudioClip au_win;
	public AudioClip au_popl;

	public SpriteRenderer io_ico;
	public Sprite[] me;

	public Transform mul_pos;
	public GameObject mul_obj;
	public Sprite[] mul_spr;

	public string io_status="normal";

	private bool cur_stab;

	/// <summary>
	/// Marbles already reached in the current check_stability search, cleared per root marble so
	/// each is visited once and cycles end.
	/// </summary>
	private ArrayList visited = new ArrayList();

    private bool won;
    private bool lost;

    private AudioSource thisau;

    private bool levelstart;

    private float mlaunch;

    private int cur_m;



	void Awake(){

		// Starts at 10; tmdec lowers it by one every 8 seconds, never below 1.
		MAIN.timer_mul = 10;

		MAIN.score = 0;

		MAIN.tiro_n = 0;

		MAIN.lost = false;
		MAIN.won = false;
		MAIN.abbass = 0;
		MAIN.stop = false;
		MAIN.viewing_level = false;
	}
	
	void Start () {

		StartCoroutine(stability());
		InvokeRepeating ("io_anim", 7.0f, 7.0f);
		InvokeRepeating ("check_won", 1.0f, 0.5f);


		InvokeRepeating ("tmdec", 8.0f, 8.0f);

		// Scene names must be integers, since int.Parse throws otherwise.
		int lln = int.Parse (Application.loadedLevelName);

		// Levels not divisible by 5 spawn the music prefab, while levels 5, 10 and so on use this
		// object's AudioSource; volume starts at 0 for Update's fade-in.
		if (lln % 5 != 0) {
			GameObject m = (GameObject)Resources.Load ("music");

			GameObject music = (GameObject)Instantiate (m, Vector3.zero, Quaternion.identity);
			thisau = music.GetComponent<AudioSource> ();
			thisau.volume = 0;
		} else {
			thisau = GetComponent<AudioSource>();
			thisau.volume=0;
		}

        // Counting at once sets cur_m before the first Update; otherwise its default 0 would
        // trigger the win immediately.
        check_won();

	}

	void tmdec(){

		if (!MAIN.won && !MAIN.is_tutorial && MAIN.timer_mul>1) {

			MAIN.timer_mul--;

		}

	}

	void Update(){

		if (!levelstart) {
			// Volume rises 0.2 per second, so 0.4 is reached after about two seconds.
			thisau.volume += Time.deltaTime / 5;
			if (thisau.volume > 0.4f) {
				levelstart = true;
			}
		}


		if(MAIN.is_tutorial){ return; }

		if (MAIN.launched) {
			mlaunch+=Time.deltaTime;
		} else {
			mlaunch=0;
		}
		// MAIN.launched is cleared once it has stayed true for more than 2 seconds.
		if (mlaunch > 2.0f) {
			MAIN.launched = false;
		}

        //won
        if (!won && cur_m==0 && !MAIN.lost) {

            // No marbles are left to clear, so every marble is set to explode and the win message
            // is spawned.
            GameObject[] go = GameObject.FindGameObjectsWithTag("marble");
            for (int i = 0; i < go.Length; i++) {

                marble m = go[i].GetComponent<marble>();

                m.stable = false;
                m.status = "explode";

            }

            io_status = "win";
            io_anim();

            AudioSource.PlayClipAtPoint(au_win, Vector3.zero);

            GameObject mm = (GameObject)Instantiate(mex_obj, mex_pos.position, Quaternion.identity);
            message ms = mm.GetComponent<message>();
            ms.mex = "Lv. "+Application.loadedLevelName+" cleared!\n@score";
            ms.action="clicktonext";

			StartCoroutine (ms.counterscore());

            MAIN.won = true;
            won = true;
        }
        //~(won)


		if (lost || won) {
			// Fades the music out at 1.0 per second after either outcome.
			thisau.volume -= Time.deltaTime;
		}


		// The local lost flag makes this branch run once per loss.
		if (!lost && MAIN.lost) {

			io_status = "lost";
			io_anim();

			lost = true;

			StartCoroutine (lost_process ());

		}

		
	}


	IEnumerator lost_process(){
		
		AudioSource.PlayClipAtPoint (au_lost, Vector3.zero);
		
		MAIN.vite--;


		yield return new WaitForSeconds (2.0f);

		GameObject m = (GameObject)Instantiate (mex_obj, mex_pos.position, Quaternion.identity);
		message ms = m.GetComponent<message>();
		string mx = "Level "+Application.loadedLevelName+" Lost\n ";
		// One filled heart per remaining life, hollow ones up to 5: with vite 3, three filled and
		// two hollow.
		for(int i=0; i<MAIN.vite; i++){
			mx+="❤ ";
		}
		for(int i=0; i<5-MAIN.vite; i++){
			mx+="♡ ";
		}
		ms.mex=mx;
		ms.action="clickreload";
		
		
		GameObject[] go = GameObject.FindGameObjectsWithTag ("marble");
		for (int i=0; i<go.Length; i++) {
			go[i].GetComponent<SpriteRenderer>().color = new Color(0.2f,0.2f,0.2f,0.8f);
			AudioSource.PlayClipAtPoint (au_popl, Vector3.zero);
			yield return new WaitForSeconds(0.1f);
		}

	}
	

    void check_won() {

        // Only marbles whose name lacks "nc" count toward the win.
        cur_m = 0;

        GameObject[] go = GameObject.FindGameObjectsWithTag("marble");
        for (int i = 0; i < go.Length; i++) {
            if (!go[i].name.Contains("nc")) {
                cur_m++;
            }
        }

    }
	
	IEnumerator stability(){
		
		while (true) {
			yield return new WaitForEndOfFrame();
			
			if(MAIN.check_stab!=null){
				
				yield return new WaitForSeconds(0.01f);
				
				MAIN.current_falling=0;

				foreach(GameObject B in GameObject.FindGameObjectsWithTag("marble")) {

				// Each root marble gets a fresh search, because cur_stab and visited are shared
				// with check_stability.
				visited.Clear();

				cur_stab=false;

				if(!B){ continue;}
				marble m = B.GetComponent<marble>();




				if(m && m.status=="placed" && !m.nome.Contains("stab")){

					if(!MAIN.is_tutorial){
						check_stability(B);
					}else{
						cur_stab=true;
					}

					m.stable = cur_stab;

					if(!cur_stab){

						MAIN.current_falling++;

					}

				}

					// Yields once per marble, so one pass spreads over as many frames as there are
					// marbles.
					yield return new WaitForEndOfFrame();

				}


				if(!MAIN.is_tutorial && MAIN.current_falling>0){

					StartCoroutine(MAIN.audioplay(popf,Random.Range(0.0f,0.04f)));
				
					GameObject m = (GameObject)Instantiate (mul_obj, mul_pos.position, Quaternion.identity);

					// With 3 falling marbles this shows mul_spr[2] and adds 2^3*10 = 80; counts
					// above 20 are treated as 20.
					int cf= Mathf.Clamp(MAIN.current_falling,1,20);

					m.GetComponent<SpriteRenderer>().sprite = mul_spr[cf-1];

					MAIN.score += Mathf.Pow(2,cf) * 10;

				}
				


				
				MAIN.check_stab = null;
				
				
			}
			
			
		}
		
	}
	
	void check_stability(GameObject B){
		
		
		Collider2D[] hitColliders = Physics2D.OverlapCircleAll(B.transform.position, MAIN.diam/1.5f);
		int i = 0;
		while (i < hitColliders.Length) {
			GameObject bb = hitColliders[i].gameObject;
			if(bb!=B){
				if(bb.tag=="marble"){
					
					// A stab marble or solid collider anywhere in the chain sets cur_stab; return
					// ends only this call, but cur_stab stays true.
					if(bb.name.Contains("stab")){
						cur_stab = true;
						return;
					}else{
						
						if(!visited.Contains(bb)){
							visited.Add(bb);
							check_stability(bb);
						}
						
					}
					
				}else if(bb.tag=="solid"){
					cur_stab=true;
					return;
				}
				
			}
			i++;
		}
		
	}



	void io_anim(){

		if (io_status == "normal") {

			int r=last_riga();

			// Rows 7 and deeper pick sprites 4-6, shallower rows pick 0-3.
			if(r<7){
				io_ico.sprite = me[Random.Range (0, 4)];
			}else{
				io_ico.sprite = me[Random.Range (4, 7)];
			}


		}

		if (io_status == "lost") {
			io_ico.sprite = me[7];
		}
		if (io_status == "worried") {
			io_ico.sprite = me[Random.Range (4, 7)];
		}
		if (io_status == "win") {
			io_ico.sprite = me[Random.Range (8, 10)];
		}
		
	}

	int last_riga(){

		GameObject[] go = GameObject.FindGameObjectsWithTag ("marble");
		int max = 0;
		for (int i=0; i<go.Length; i++) {
			// Rows are counted down from MAIN.STARTY in 0.7 steps, so 2.1 below gives row 3; max
			// never drops below 0.
			int r=Mathf.RoundToInt((MAIN.STARTY-go[i].transform.position.y)/0.7f);
			if(r>max){
				max=r;
			}
		}

		return max;

	}

}
