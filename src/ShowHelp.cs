/*
 * Toggles the help menu; closing it also hides every detail instruction child.
 */
using UnityEngine;

public class ShowHelp : MonoBehaviour
{
    public GameObject helpMenu;
    public GameObject detailInstructions;

    public void ClickHelp()
    {
        helpMenu.SetActive(!helpMenu.GetActive());
        if (!helpMenu.gameObject.GetActive())
        {           
            // The details are collapsed so the help menu always reopens without any of them
            // showing.
            for (int i = 0; i < detailInstructions.transform.childCount; i++)
            {
                detailInstructions.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
