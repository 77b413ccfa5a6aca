/*
 * Draws an animated modal panel with OnGUI and responds to taps according to its action string.
 * Once appare is true, the panel height tsy grows to fs*hei pixels, and it shrinks back when
 * closing becomes nonzero; each direction takes half a second. Taps are flipped into GUI
 * coordinates and tested against the same rectangles OnGUI draws. Scene loads are scheduled one
 * second later so the closing animation can play. The counterscore coroutine stores a new best
 * score and counts the displayed score up.
 */
using UnityEngine;
using System.Collections;

public class message : MonoBehaviour {

	public string mex = string.Empty;
	public string action = string.Empty;
	public string to_level = "-1";
	public Texture2D tex;
	/// <summary>
	/// This is the panel height in multiples of fs, so the open panel is fs*hei pixels tall.
	/// </summary>
	public int hei = 6;
	public AudioClip au_s;
	public AudioClip au_m;
	
	private GUISkin guiskin;
	private float tsy;
	/// <summary>
	/// Zero means open; any other value shrinks the panel and blocks further tap handling.
	/// </summary>
	public int closing = 0;
	private float score;
	public bool appare = false;
	private int fs;
	private bool showmul = true;
	
	void Start () {
		guiskin = (GUISkin)Resources.Load("guitext");
		// The panel appears after one second even if nothing sets appare first.
		Invoke("ap", 1.0f);
		// The base font size is one thirtieth of the screen height, for example 32 on a 960-pixel
		// screen, and it also sizes the panel.
		fs = Screen.height / 30;
	}
	
	void ap (){
		appare = true;
	}
	
	void Update () {
		
		if (!appare) return;
		
		if (closing == 0){
			// The panel grows at twice its target height per second. For example, fs 32 and hei 6
			// give a target of 192 px reached at 384 px/s in 0.5 s, and the next line clamps any
			// overshoot.
			if (tsy < fs*hei) tsy += (fs*(hei*2)) * Time.deltaTime;
			if (tsy > fs*hei) tsy = fs*hei;
		}else{
			if (tsy > 0) tsy -= (fs*(hei*2)) * Time.deltaTime;
			if (tsy < 0) tsy = 0;
		}

		// Checking closing here stops a second tap from firing another action while the panel
		// closes.
		if (Input.GetMouseButtonDown(0) && closing == 0){
			if (action == "clickreload"){
				Vector2 tap = Input.mousePosition;
				// Input.mousePosition has its origin at the bottom left while GUI rects use the
				// top left, so y is flipped before hit-testing.
				tap.y = Screen.height - tap.y;
				// These match the Back and Retry buttons drawn in OnGUI, placed just below the
				// panel and each a third of the panel height tall.
				Rect backb = new Rect(50, (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3);
				Rect retryb = new Rect((Screen.width / 2 + 10), (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3);
				if (tap.x > retryb.x && tap.y > retryb.y && tap.x < retryb.x+retryb.width && tap.y < retryb.y+retryb.height){
					closing = 1;
					Invoke("reload_lev", 1.0f);
				}
				if (tap.x > backb.x && tap.y > backb.y && tap.x < backb.x+backb.width && tap.y < backb.y+backb.height){
					closing = 1;
					MAIN.SAVEDATA();
					// Back saves before leaving, while Retry only reloads.
					Invoke("to_map", 1.0f);
				}
			}
			
			if (action == "clicktonext"){
			
				int lvl = int.Parse(Application.loadedLevelName);
				// This runs on every tap, before the buttons are tested. With current_level 3 in
				// scene 3, current_level becomes 4; a later tap sees 4 > 3 and leaves it
				// unchanged.
				if (MAIN.current_level <= lvl){
					MAIN.current_level++;
				}			
			
				Vector2 tap = Input.mousePosition;
				tap.y = Screen.height - tap.y;
				Rect backb = new Rect(50, (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3);
				Rect nextb = new Rect((Screen.width / 2 + 10), (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3);
				if (tap.x > nextb.x && tap.y > nextb.y && tap.x < nextb.x+nextb.width && tap.y < nextb.y+nextb.height){
					closing = 1;
					MAIN.SAVEDATA();
					Invoke("next_lev", 1.0f);
				}
				if (tap.x > backb.x && tap.y > backb.y && tap.x < backb.x+backb.width && tap.y < backb.y+backb.height){
					closing = 1;
					MAIN.SAVEDATA();
					Invoke("to_map", 1.0f);
				}
			}
			
			if (action == "dismiss"){
				closing = 1;
			}
			
			if (action == "askexitmap"){
				Vector2 tap = Input.mousePosition;
				tap.y = Screen.height - tap.y;
				// Taps outside the panel's vertical extent are ignored. The left half means Yes:
				// it costs a life, saves, and returns to the map. The right half means No: it
				// resumes play and removes the panel after the close animation.
				if (tap.y > (Screen.height /2) - tsy/2 && tap.y < (Screen.height /2) + tsy/2){
					closing = 1;
					if (tap.x < Screen.width/2){
						MAIN.vite--;
						MAIN.SAVEDATA();
						Invoke("to_map", 1.0f);
					}else{
						MAIN.stop = false;
						Destroy (gameObject, 1.0f);	
					}
				}
			}
			
			if (action == "clicktolevel"){
				Vector2 tap = Input.mousePosition;
				tap.y = Screen.height - tap.y;
				// A tap outside the preview panel, or any tap when there is no target level, closes
				// it and gives back map scrolling instead of loading the level.
				if (to_level != "-1" && tap.y > (Screen.height /2) - tsy/2 && tap.y < (Screen.height /2) + tsy/2 && tap.x > 50 && tap.x < (Screen.width) - 50){
					closing = 1;
					Invoke("tolevel", 1.0f);
				}else{
					closing = 1;
					// res_wl runs at 0.9 s, just before the 1 s destroy, and clears
					// MAIN.viewing_level.
					Invoke("res_wl", 0.9f);
					Camera.main.GetComponent<cam_menu>().stop_scroll = false;
					Destroy (gameObject, 1.0f);	
				}
			}
		}
	}
	
	
	/// <summary>
	/// Deletes the file at MAIN.cheatpath, if it exists, before each scene change this panel makes.
	/// </summary>
	void clear_cheatpath (){
		if (System.IO.File.Exists(MAIN.cheatpath)){
			System.IO.File.Delete(MAIN.cheatpath);
		}
	}
	void res_wl (){
		MAIN.viewing_level = false;
	}
	
	void reload_lev (){
		clear_cheatpath ();
		// With no lives left, Retry goes to the map instead of reloading.
		if (MAIN.vite > 0){
			AutoFade.LoadLevel (Application.loadedLevelName, 0.5f, 0.5f, Color.black);
		}else{
			AutoFade.LoadLevel ("map", 0.5f, 0.5f, Color.black);
		}
		MAIN.lost = false;
		MAIN.won = false;
	}
	
	void tolevel (){
		if (to_level == "-1") return;
		clear_cheatpath ();
		AutoFade.LoadLevel (to_level, 0.5f, 0.5f, Color.black);
	}
	
	void to_map (){
		clear_cheatpath ();
		AutoFade.LoadLevel ("map", 0.5f, 0.5f, Color.black);
	}
	
	void next_lev (){
		clear_cheatpath ();
		int ll = int.Parse(Application.loadedLevelName);
		// Scene names are level numbers, so level 7 loads scene "8"; after the last level, play
		// goes to the map.
		if (ll != MAIN.LAST_LEVEL){
			 AutoFade.LoadLevel ((ll +1).ToString(), 0.5f, 0.5f, Color.black);
		}else{
			AutoFade.LoadLevel ("map", 0.5f, 0.5f, Color.black);
		}		
		MAIN.lost = false;
		MAIN.won = false;
	}
	
	/// <summary>
	/// Waits until the panel appears plus 0.3 s, then multiplies MAIN.score by timer_mul. If the
	/// result beats the old record, it is stored rounded in records at index scene number minus
	/// one. The on-screen score then counts up using the unmultiplied value.
	/// </summary>
	public IEnumerator counterscore () {
		while (!appare){
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds (0.3f);
		float mscor = MAIN.score;
		MAIN.score = MAIN.score * MAIN.timer_mul;
		
		int lv = int.Parse(Application.loadedLevelName) -1 ;
		float oreco = (float)MAIN.records[lv];
		if (MAIN.score > oreco){
			MAIN.records[lv] = Mathf.Round(MAIN.score);
		}
		
		// Each step adds half of what remains, and the last step adds anything under 2, with a
		// tick sound each time. For 100 the steps are 50, 25, 12.5, 6.25, 3.125, 1.5625 and
		// 1.5625, seven in all.
		while (mscor > 0){
			float part = mscor / 2;
			if (mscor < 2){
				part = mscor;
			}			
			score = score + part;
			mscor = mscor - part;
			AudioSource.PlayClipAtPoint(au_s, Vector3.zero);
			yield return new WaitForSeconds (0.05f);
		}
		
		yield return new WaitForSeconds (2.5f);
		// After 2.5 s the multiplier is folded into the displayed score, and the separate "xN"
		// suffix is hidden.
		if (MAIN.timer_mul > 1){
			showmul = false;
			score = score * MAIN.timer_mul;
			AudioSource.PlayClipAtPoint(au_m, Vector3.zero);
		}		
	}
	
	void OnGUI(){
		GUI.skin = guiskin;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.skin.label.fontSize = fs;
		// The panel background is centred vertically with 50-pixel side margins, and its height is
		// the animated tsy.
		GUI.DrawTexture (new Rect(50, (Screen.height /2) - (tsy / 2), (Screen.width - 100), tsy), tex);
		
		if (action == "askexitmap"){
			GUI.skin.label.fontSize = Mathf.RoundToInt(fs*0.7f);
			GUI.Label (new Rect(50, (Screen.height /2) - (tsy / 2), (Screen.width - 100), tsy), mex);
		}else
		if (action == "clicktolevel"){
			GUI.skin.label.fontSize = Mathf.RoundToInt(fs*0.7f);
			// The record text size is the reduced font divided by 1.3; for example, fs 32 gives 22
			// and then 17.
			int fs_rec_value = Mathf.RoundToInt(GUI.skin.label.fontSize / 1.3f);
			string messaggetto = mex;
			if (to_level != "-1"){
				int ll = int.Parse(to_level);
				// to_level counts from 1, while records is indexed from zero.
				float recc = (float)MAIN.records[ll-1];
				messaggetto = messaggetto.Replace("@record","<color=orange><size="+fs_rec_value.ToString()+">" + MAIN.migliaia(Mathf.Round(recc).ToString("f0")) + "</size></color>");
			}else{
				messaggetto = messaggetto.Replace("@record","<color=orange><size="+fs_rec_value.ToString()+">0</size></color>");
			}
			
			GUI.Label (new Rect(50, (Screen.height /2) - (tsy / 2), (Screen.width - 100), tsy), messaggetto);		
		}else{
		
			string messaggio = mex;
			
			string multi = string.Empty;
			// The multiplier suffix shows only for a result that was not lost and has a multiplier
			// above 1, and only until counterscore folds it in.
			if (showmul && !MAIN.lost && MAIN.timer_mul > 1){
				multi = "<color=green> x" + MAIN.timer_mul.ToString() + "</color>";
			}
			// @score is replaced by the animated score field, not by MAIN.score.
			messaggio = messaggio.Replace("@score","<color=red>" + MAIN.migliaia(score.ToString("F0")) + "</color>");
			GUI.Label (new Rect(50, (Screen.height /2) - (tsy / 2), (Screen.width - 100), tsy), messaggio + multi);
			
			if (action == "clicktonext"){
				GUI.skin.label.fontSize = Mathf.RoundToInt(fs*0.7f);
				GUI.DrawTexture (new Rect(50, (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3), tex);
				GUI.DrawTexture (new Rect((Screen.width / 2 + 10), (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3), tex);
				GUI.Label (new Rect(50, (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3), "Back");
				GUI.Label (new Rect((Screen.width / 2 + 10), (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3), "Next");
			}else if (action == "clickreload"){
				GUI.skin.label.fontSize = Mathf.RoundToInt(fs*0.7f);
				GUI.DrawTexture (new Rect(50, (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3), tex);
				GUI.DrawTexture (new Rect((Screen.width / 2 + 10), (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3), tex);
				GUI.Label (new Rect(50, (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3), "Back");
				GUI.Label (new Rect((Screen.width / 2 + 10), (Screen.height / 2 + tsy/2) , (Screen.width / 2 - 60), tsy/3), "Retry");
			}			
		}
	}
}
