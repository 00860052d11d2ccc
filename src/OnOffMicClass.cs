/*
 * Photon remote procedure calls that switch this object's microphone input device on or off;
 * switching off also logs the PhotonView owner.
 */
using UnityEngine;

using DaikonForge.VoIP;

public class OnOffMicClass : MonoBehaviour {
    [PunRPC]
    public void MicsOn() {
        this.GetComponent<MicrophoneInputDevice>().enabled = true;
    }
    [PunRPC]
    public void turnOffMics() {
        this.GetComponent<MicrophoneInputDevice>().enabled = false;
        Debug.Log(this.GetComponent<PhotonView>().ownerId+"  This is who got the call");
        Debug.Log("off with the mics!!!!!!!!!!!!!!!!!!!");
    }
}
