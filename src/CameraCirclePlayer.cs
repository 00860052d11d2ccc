using UnityEngine;

/// <summary>
/// Circles the camera around the player while circleGoing is set; GoCircle starts or stops it.
/// </summary>
public class CameraCirclePlayer : MonoBehaviour
{
	public bool circleGoing;
	public Transform player;
	public float degreesPerSecond = 20;

	public void GoCircle()
	{
		circleGoing = !circleGoing;
	}

	void Update()
	{
		if (circleGoing && player != null) {
			transform.RotateAround(player.position, Vector3.up, degreesPerSecond * Time.deltaTime);
		}
	}
}
