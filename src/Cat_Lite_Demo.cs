/*
 * Orbits the main camera around the world origin at 40 degrees per second while rotation is on;
 * the CamRotate UI callback flips that flag and shows or hides the check text to match.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Cat_Lite_Demo : MonoBehaviour
{
    public Text camRotateCheck;

    private bool camRotate = true;

	void Start ()
    {
        
    }

	void Update ()
    {
        if (camRotate == true)
        {
            Camera.main.transform.RotateAround(Vector3.zero, Vector3.up, 40 * Time.deltaTime);
        }
    }

    public void CamRotate()
    {
        if (camRotate == true)
        {
            camRotate = false;
            camRotateCheck.gameObject.SetActive(false);
        }
        else
        {
            camRotate = true;
            camRotateCheck.gameObject.SetActive(true);
        }
    }
}
