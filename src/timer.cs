/*
 * Counts MAIN.current_time up each second and, outside the map scene, adds a life up to 5 each
 * time it nears a multiple of MAIN.vitaogni.
 */
using UnityEngine;

public class timer : MonoBehaviour {

    private bool upd;

	private string level_name = string.Empty;

	void Start () {

		InvokeRepeating("tim",1.0f,1.0f);

		level_name = Application.loadedLevelName;
		
	}
	
	void tim () {

        MAIN.current_time++;

	}

    void Update() {

		if (level_name == "map") {
			return;
		}

        int s = MAIN.vitaogni - (MAIN.current_time % MAIN.vitaogni);

        // upd allows one pending addv per cycle.
        if (s <= 1 && !upd) {

            upd = true;
			Invoke("addv" , 1.1f);
        }


    }

    void addv() {
        if (MAIN.vite < 5) { MAIN.vite++; }
		upd = false;
    }

}
