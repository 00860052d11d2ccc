// Stands in for DaikonForge VoIP: the microphone input component, with no microphone behind it.
namespace DaikonForge.VoIP
{
	public class MicrophoneInputDevice : UnityEngine.MonoBehaviour { }
}
