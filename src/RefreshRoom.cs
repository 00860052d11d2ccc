/*
 * Saves this object's position and rotation to PlayerPrefs along with a disconnect flag, then
 * leaves the Photon network.
 */
using UnityEngine;
using UnityEngine.UI;


public class RefreshRoom : MonoBehaviour
{
    public void Refresh()
    {
            // PlayerPrefs holds no booleans, so the flag is stored as the string "true".
            PlayerPrefs.SetString("disconnect", "true");
            PlayerPrefs.SetFloat("PositionX", transform.position.x);
            PlayerPrefs.SetFloat("PositionY", transform.position.y);
            PlayerPrefs.SetFloat("PositionZ", transform.position.z);
            PlayerPrefs.SetFloat("RotationX", transform.eulerAngles.x);
            PlayerPrefs.SetFloat("RotationY", transform.eulerAngles.y);
            PlayerPrefs.SetFloat("RotationZ", transform.eulerAngles.z);
            PhotonNetwork.Disconnect();
    }
}
