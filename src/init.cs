/*
 * Title screen that loads saved data and checks the server. If connected, it credits lives earned
 * since the last saved time, saves, and enables the play tap.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class init : MonoBehaviour {

	public TextMesh textmesh;
	public SpriteRenderer srb;
	public GameObject loading;
	public GameObject button_play;
	public AudioClip bplay;
	bool connected;
	bool play;

	void Start () {
		StartCoroutine( MAIN.LOADDATA() );
		StartCoroutine( check_connection() );
	}
	
	IEnumerator check_connection () {
		WWW w = new WWW("http://bubble-server.example/bubblepop/connection.php");
		yield return w;
		if ( w.text == "1" ) connected = true;
		else connected = false;
		if ( connected == true ) {
			WWW t = new WWW("http://bubble-server.example/bubblepop/time.php");
			yield return t;
			while ( MAIN.load_finish == false ) yield return new WaitForEndOfFrame();
			// int.Parse throws if the server reply is not a number.
			int servertime = int.Parse(t.text);
			//these are the lives which you got while you weren't playing
			int primavita = MAIN.vitaogni - MAIN.current_time%MAIN.vitaogni;
			int difftime = servertime - MAIN.current_time; //time passed since you last quit game
			int new_lives = 0;
			// With vitaogni 600, current_time 1000 and servertime 2500: primavita is 600 − 400 =
			// 200. difftime 1500 covers it, which gives one life and leaves 1300. 1300 / 600 adds
			// 2 more, so 3 lives in total.
			if ( difftime >= primavita ) {
				new_lives ++;
				difftime -= primavita;
			}
			new_lives += difftime/MAIN.vitaogni;
			string path = MAIN.cheatpath;
			//loss of a life
			if ( File.Exists(path) ) {
				new_lives -= 1;
				File.Delete(path);
			}
			MAIN.vite += new_lives;
			// Lives are kept between 0 and 5 after the credit and the file penalty.
			MAIN.vite = Mathf.Clamp(MAIN.vite,0,5);
			MAIN.current_time = servertime;
			yield return new WaitForEndOfFrame();
			MAIN.SAVEDATA();
			yield return new WaitForSeconds(0.5f);
			if ( loading ) loading.SetActive(false);
			if ( button_play ) button_play.SetActive(true);
			textmesh.text = "PLAy";
			play = true;
		}
		else {
			loading.SetActive(false);
			textmesh.text = "No Connection.";
		}
	}
	
	void Update () {
		if ( play ) {
			if ( srb ) {
				Color c = srb.color;
				// The backdrop fades in at 0.5 alpha per second until it reaches 70/255.
				if ( c.a < 70.0f/255.0f ) c.a += Time.deltaTime/2;
				srb.color = c;
			}
			if ( Input.GetMouseButtonDown(0) ) {
				AutoFade.LoadLevel("map",0.5f,0.5f,Color.white);
				AudioSource.PlayClipAtPoint(bplay,Vector3.zero);
				play = false;
			}
		}
	}
}
