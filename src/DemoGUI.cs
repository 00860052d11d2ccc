/*
 * Draws two IMGUI buttons: one toggles recording from the default microphone into a non-looping
 * 100-second, 44100 Hz clip, and the other calls iPhoneSpeaker.ForceToSpeaker.
 */
using UnityEngine;

public class DemoGUI : MonoBehaviour {
	AudioClip newClip;
	bool _started;
	
	void Start () {
		_started = false;
	}

	void Break()
	{
		if(Microphone.IsRecording(null))
		{
			End();
		}
		_started = true;
		newClip = Microphone.Start(null, false, 100, 44100);
	}
	
	void End()
	{
		_started = false;
		Microphone.End(null);
	}
	
	void OnGUI () {
		if ( GUI.Button( new Rect( 100, 100, 100, 50 ), _started ? "End" : "Break" ) ) {
			if(!_started)
			{
				Break();
			}
			else
			{
				End();
			}
		}

		if ( GUI.Button( new Rect( 100, 250, 100, 50 ), "Fix") ) {
			iPhoneSpeaker.ForceToSpeaker();
		}
	}
}
