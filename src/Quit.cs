/*
 * Closes the running application when QuitApp is called, such as from a button.
 */
using UnityEngine;

public class Quit : MonoBehaviour {

	public void QuitApp () {
		Application.Quit ();
	}
}
