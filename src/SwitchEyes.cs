using UnityEngine;

public class SwitchEyes : MonoBehaviour {

    public GvrViewer theViewer;

	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
    }
}
