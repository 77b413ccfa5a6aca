/*
 * When MAIN.upd_achiv is set, shows the first MAIN.n_achiv achievement objects, hides the rest,
 * and clears the flag.
 */
using UnityEngine;

public class achiv_ctrl : MonoBehaviour {
	
	public GameObject[] achiv;

	void Update () {
		if (MAIN.upd_achiv){
			for (int i= 0; i < achiv.Length; i++){
				achiv[i].SetActive(false);
			}
			
			for (int i = 0; i < MAIN.n_achiv; i++){
				achiv[i].SetActive(true);
			}
			MAIN.upd_achiv = false;
		}
	}
}
