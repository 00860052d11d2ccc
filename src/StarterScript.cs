using System;
using UnityEngine;

public class StarterScript : MonoBehaviour
{
    public Boolean uiExists;
    // Use this for initialization
    void Start()
    {

        // An existing object named "UI" is made visible and flagged through uiExists. That object
        // must carry a CanvasGroup.
        GameObject ui = GameObject.Find("UI");
        if (ui != null)
        {            
            (ui.GetComponent(typeof(CanvasGroup)) as CanvasGroup).alpha = 1.0f;
            uiExists = true;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
