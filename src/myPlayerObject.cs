using UnityEngine;

/// <summary>
/// The local player's avatar and the friend it goes to.
/// </summary>
public class myPlayerObject : MonoBehaviour
{
	public GameObject myPlayerGameObject;
	public GameObject myFiendGameObject;
}
