using UnityEngine;

/// <summary>
/// The local player's avatar and the friend it goes to.
/// </summary>
public class myPlayerObject : MonoBehaviour
{
	public GameObject myPlayerGameObject;
	public GameObject myFiendGameObject;

	/// <summary>
	/// Fills both from the avatars in the room: the one whose view is mine, and another player's.
	/// </summary>
	void Update()
	{
		foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
		{
			PhotonView view = player.GetComponent<PhotonView>();
			if (view == null) {
				continue;
			}
			if (view.isMine) {
				myPlayerGameObject = player;
			} else if (myFiendGameObject == null) {
				myFiendGameObject = player;
			}
		}
	}
}
