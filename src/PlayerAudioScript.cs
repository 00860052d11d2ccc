/*
 * Plays the assigned clip on the assigned audio source through playClip.
 */
using UnityEngine;

public class PlayerAudioScript : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip audioClip;

    public void playClip()
    {
        audioSource.clip = audioClip;
        audioSource.Play();
    }
}
