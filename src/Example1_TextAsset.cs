/*
 * Shows a loading label, waits one frame, converts the assigned OBJ text through ObjReader (with
 * the MTL text when one is set), then hides the label.
 */
using UnityEngine;
using System.Collections;

public class Example1_TextAsset : MonoBehaviour {

	public TextAsset objFile;
	public TextAsset mtlFile;

	IEnumerator Start(){

		GUIText loadingText = (GameObject.Find("LoadingText")).GetComponent<GUIText>();
		loadingText.enabled = true;
		loadingText.text = "Loading...";
		// Yields one frame so the label can be drawn before the conversion runs.
		yield return null;

		if(mtlFile != null)
			ObjReader.use.ConvertString(objFile.text, mtlFile.text);
		else
			ObjReader.use.ConvertString(objFile.text);

		loadingText.enabled = false;
	}
}
