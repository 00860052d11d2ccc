/*
 * Opens the license and privacy policy document with the system's URL handler.
 */
using UnityEngine;



public class PrivacyPolicy : MonoBehaviour {

	public void LinkToPolicy () {
		Application.OpenURL("http://www.vrstudio.example/files/License_Agreement__Privacy_Policy.pdf");
	}
}
