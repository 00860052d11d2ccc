/*
 * Shows a speech bubble over an avatar while voice is active. Remote avatars show it while their
 * speaker is playing, and the local avatar while its recorder is transmitting. Remote bubbles are
 * also periodically turned toward the camera tagged MainCamera.
 */
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.VoIP;

namespace ExitGames.Demos.DemoPunVoice
{
	[RequireComponent(typeof(Canvas))]
	public class SpeechBubble : MonoBehaviour 
	{
		[SerializeField]
		AudioSource myAudioSource = null;
		
		public GameObject speechBubble = null;
		
		
		[SerializeField]
		private PhotonView thisView = null;
		
		
		[SerializeField]
		private PhotonVoiceRecorder recorder = null;
		
		[SerializeField]
		private PhotonVoiceSpeaker speaker = null;
		
		GameObject focusCamera;
		int i=0;
		
		void Start()
		{
			
			// Only the owner's recorder has Detect cleared here.
			if (thisView.isMine)
			{
				recorder.Detect = false;
			}
			
		}
		
		
		void Update() 
		{
			if (!thisView.isMine) 
			{
				i++;
				// Counts 1 to 51 and resets, so the camera search and re-aim run once every 51
				// frames.
				if( i > 50)
				{
					focusCamera = GameObject.FindGameObjectWithTag("MainCamera");
					i=0;
					transform.LookAt(focusCamera.transform);
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + 180f, transform.eulerAngles.z);
				}
			}
			
			
			if (!thisView.isMine) 
			{
				// Remote avatars follow the incoming speaker's playback; the local branch below
				// uses the recorder's transmit state instead.
				if(speaker.IsPlaying)
				{
					speechBubble.SetActive(true);
				}
				else
				{
					speechBubble.SetActive(false);
				}
			}
			else
				if (recorder.IsTransmitting)
			{
				speechBubble.SetActive(true);
			}
			else
			{
				speechBubble.SetActive(false);
			}			
		}
	}
}
