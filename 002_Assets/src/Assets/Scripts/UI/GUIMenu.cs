/*
 * Logs a message when Escape is released or the on-screen button is clicked.
 */
using UnityEngine;

public class GUIMenu : MonoBehaviour {
	
	private void Update() {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			Debug.Log(KeyCode.Escape);
		}
	}
	
	private void OnGUI() {
		if (GUILayout.Button("Big Big Button")) {
			Debug.Log("A Ha...");
		}
	}
}
