using UnityEngine;
using DaikonForge.VoIP;

/// <summary>
/// The local voice: talking while the microphone input is on.
/// </summary>
public class MyLocalVoiceController : MonoBehaviour
{
	[SerializeField] MicrophoneInputDevice microphone;

	public bool isTalking()
	{
		return microphone != null && microphone.isActiveAndEnabled;
	}
}
