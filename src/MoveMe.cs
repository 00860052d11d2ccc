using UnityEngine;

public class MoveMe : MonoBehaviour {

	public GameObject target;

	// Use this for initialization
	void OnEnable () {
		// Snaps to the target each time this is enabled, not every frame.
		transform.position = target.transform.position;
	}
}
