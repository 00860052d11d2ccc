/*
 * Keeps this object active only on desktop players and the Windows editor; on other platforms it
 * is deactivated at start.
 */
using UnityEngine;

public class ShowOnStanalone : MonoBehaviour
{
    void Start()
    {

        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {

        } else
        {
            gameObject.SetActive(false);
        }
    }
}
