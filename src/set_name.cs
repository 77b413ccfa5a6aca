/*
 * Renames this GameObject to nome when the scene starts.
 */
using UnityEngine;

public class set_name : MonoBehaviour {
	
	public string nome = string.Empty;
	
	void Start () {
		this.name = nome;
	}
}
