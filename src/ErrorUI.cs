/*
 * Keeps a single ErrorUI object alive across scene loads and destroys any later duplicate in
 * Awake.
 */
using UnityEngine;

public class ErrorUI : MonoBehaviour {
	
	private static ErrorUI Instance;
	void Awake () {
		DontDestroyOnLoad(transform.gameObject);
		if (Instance == null){
			Instance = this;
		}else{
			DestroyImmediate(base.gameObject);
		}
	}
	
}
