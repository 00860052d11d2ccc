/*
 * Destroys myUI at start if myStarter has already reported that a UI exists.
 */
using UnityEngine;

public class StarterCheck : MonoBehaviour
{
    [SerializeField]
    private StarterScript myStarter;
    [SerializeField]
    private GameObject myUI;

    void Start() {
        if (myStarter.uiExists) {
            Destroy(myUI);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
