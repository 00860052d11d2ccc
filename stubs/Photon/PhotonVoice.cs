// Stands in for Photon Voice v1: the recorder and speaker components, with no audio network behind them.
using UnityEngine;

public static class PhotonVoiceNetwork
{
	public static void Disconnect() { }
}

public class PhotonVoiceRecorder : MonoBehaviour
{
	public bool Transmit { get; set; }
	public bool Detect { get; set; }
	public bool IsTransmitting { get { return isActiveAndEnabled && Transmit; } }
}

public class PhotonVoiceSpeaker : MonoBehaviour
{
	/// <summary>Plays while the avatar's recorder has Transmit on (the voice loops back in-process), on every copy of the avatar.</summary>
	public bool IsPlaying
	{
		get { var recorder = GetComponent<PhotonVoiceRecorder>(); return isActiveAndEnabled && recorder != null && recorder.Transmit; }
	}
}
