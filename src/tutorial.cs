/*
 * Holds the tutorial overlay until the first tap. It then hides its own children and switches on
 * each child of level in turn, 0.05 s apart with a pop sound. Finally it clears MAIN.is_tutorial
 * and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class tutorial : MonoBehaviour {
	
	public GameObject level;
	public AudioClip pop;
	
	private GameObject[] bubs;
	private bool close = false;

	void Start () {
		MAIN.is_tutorial = true;
		bubs = new GameObject[level.transform.childCount];
		int j = 0;
		foreach (Transform child in level.transform){
			bubs[j] = child.gameObject;
			j++;
		}
	}
	
	void Update () {
	
		// close stops any later tap from starting the reveal sequence a second time.
		if (!close)
		if (Input.GetMouseButtonDown(0)){
			StartCoroutine (appa());
			close = true;
		}
	}
	
	IEnumerator appa (){
		foreach (Transform child in transform){
			child.gameObject.SetActive(false);
		}
		int i = 0;
		while (i < bubs.Length){
			bubs[i].SetActive(true);
			AudioSource.PlayClipAtPoint(pop, Vector3.zero);
			yield return new WaitForSeconds(0.05f);
			
			i++;
		}
		MAIN.is_tutorial = false;
		Destroy (gameObject, 0.0f);
	}
}
