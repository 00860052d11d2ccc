/*
 * move places the player object one unit along each axis from the friend object, then turns it to
 * face the friend.
 */
using UnityEngine;

using Jallator.LoginSystem;
using UnityEngine.UI;
using Newtonsoft.Json;



public class MoveToFriend : MonoBehaviour
{
    public myPlayerObject theTwo;

    public void move()
    {
        theTwo.myPlayerGameObject.transform.position = theTwo.myFiendGameObject.transform.position + new Vector3(1, 1, 1);
        theTwo.myPlayerGameObject.transform.LookAt(theTwo.myFiendGameObject.transform);

    }
}
