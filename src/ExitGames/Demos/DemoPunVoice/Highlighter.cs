/*
 * Configures voice audio for a networked avatar's world-space canvas. Awake picks local or remote
 * setup by PhotonView ownership. Update periodically turns remote avatars toward the main camera,
 * and LateUpdate keeps the canvas yawed with its world camera. startListening and startTalking
 * switch the local player between hearing and transmitting.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ExitGames.Demos.DemoPunVoice
{
	[RequireComponent(typeof(Canvas))]
	public class Highlighter : MonoBehaviour 
	{
		private Canvas canvas;
	
		[SerializeField]
		private PhotonVoiceRecorder recorder = null;
		
		[SerializeField]
		private PhotonVoiceSpeaker speaker = null;
		
		[SerializeField]
		private AudioSource myAudioSource = null;
		
		[SerializeField]
		private AudioListener myAudioListener = null;
		
		[SerializeField]
		Image recorderSprite = null;
		
		[SerializeField]
		Image speakerSprite = null;
		
		[SerializeField]
		Text bufferLagText = null;
			
		private bool showSpeakerLag;

		private AudioSource[] sourcesAudio;
		
		[SerializeField]
		private PhotonView thisView = null;
		
		/// <summary>
		/// Holds a StateOfNoise value as an int; only startListening and startTalking change it.
		/// </summary>
		private int stateOfNoise=(int)StateOfNoise.listening;

		public OthersTalking otherAudioList;
		public int myQuietID;

		public GameObject pushToTalk;

		void Awake ()
		{
			this.canvas = this.GetComponent<Canvas>();
			// Falls back to the main camera so LateUpdate has a camera to align with.
			if (this.canvas != null && this.canvas.worldCamera == null) 
			{
				this.canvas.worldCamera = Camera.main;
			}
			
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				iPhoneSpeaker.ForceToSpeaker();
			}
			

			// thisView must be assigned in the inspector. Ownership decides whether the recorder
			// stays available (local) or is disabled (remote).
			if (thisView.isMine) 
			{
				mySetup();
			}
			else
			{
				otherSetup ();
			}
		}
		
		int delayCounter=0;
		int delayToListenCounter=0;
		GameObject focusCamera;
		int i=0;
		public int mycounter=0;

		void Update() 
		{
			if (!thisView.isMine) 
			{
				i++;
				// i runs from 1 to 51 and resets, so the tag search and re-aim happen once every
				// 51 frames instead of every frame.
				if( i > 50)
				{
					focusCamera = GameObject.FindGameObjectWithTag("MainCamera");
					i=0;
					transform.LookAt(focusCamera.transform);
					// LookAt aims the forward axis at the camera; adding 180 degrees of yaw
					// reverses that facing.
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + 180f, transform.eulerAngles.z);
				}
			}
			
			float[] spectrum = new float[256];
			
			// Fills 256 samples of channel 0 from the mixed listener output; the loop then keeps
			// the largest sample in max.
			AudioListener.GetOutputData(spectrum, 0);
			float max = 0.0f;
			foreach (float f in spectrum) 
			{
				if(f > max)
				{
					max = f;
				}
			}
		}
		
		void LateUpdate() 
		{
			if (this.canvas == null || this.canvas.worldCamera == null)
			{
				return;
			}
			
			// Only the camera's yaw is copied, so the canvas stays upright while turning with the
			// view.
			this.transform.rotation = Quaternion.Euler(0, this.canvas.worldCamera.transform.eulerAngles.y, 0);
		}

		public void startListening()
		{
			recorder.Transmit=false;
			myAudioListener.enabled=true;
			this.stateOfNoise=(int)StateOfNoise.listening;
		}

		public void startTalking()
		{
			// The local listener is off for as long as Transmit is on, and startListening turns it
			// back on.
			myAudioListener.enabled=false;
			recorder.Transmit=true;
			this.stateOfNoise=(int)StateOfNoise.talking;
		}

		
		public void mySetup()
		{
			recorder.Transmit=false;
			speaker.enabled=true;
			myAudioSource.enabled = true;
			myAudioSource.volume=1;
			AudioListener.volume = 1f;
			myAudioListener.enabled = true;
			// Looked up by scene object name; it stays null if no object named "PushToTalk"
			// exists.
			pushToTalk=GameObject.Find("PushToTalk");

		}

		public void otherSetup()
		{
			// Remote copies disable the recorder component outright rather than only clearing
			// Transmit.
			recorder.enabled=false;
			speaker.enabled=true;
			myAudioSource.enabled = true;
			myAudioSource.volume=1;
			AudioListener.volume = 1f;
			myAudioListener.enabled = true;
		}


	}
}
