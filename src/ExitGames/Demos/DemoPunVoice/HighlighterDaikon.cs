/*
 * Drives the per-player voice indicator for the DaikonForge setup. Start registers the player with
 * the shared OthersTalking registry. Update writes whether this player is talking into that
 * registry and toggles the mic, audio source and listener from it. LateUpdate keeps the canvas
 * facing the current world camera, which ChangePOV events replace while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.VoIP;

namespace ExitGames.Demos.DemoPunVoice
{
	[RequireComponent(typeof(Canvas))]
	public class HighlighterDaikon : Photon.MonoBehaviour 
	{
		private Canvas canvas;


		[SerializeField]
		Text nameText = null;
		
	
		[SerializeField]
		MyLocalVoiceController daikonComponent = null;
	
		[SerializeField]
		MicrophoneInputDevice myMic = null;
		
	
		[SerializeField]
		Image recorderSprite = null;
		
		[SerializeField]
		Image speakerSprite = null;
		
		[SerializeField]
		Text bufferLagText = null;

		
		[SerializeField]
		AudioSource thisSource;
		
		[SerializeField]
		AudioListener thisListener;
		
		[SerializeField]
		OthersTalking othersQuiet;
		
		private int playerIDTalking = 0;
		
		public bool amIQuiet=false;
		
		
		[SerializeField]
		private PhotonView thisView = null;

		public bool micsAreOn=true;
		
		
		
		private bool showSpeakerLag;
		
		private int myVoiceID;
		
		float preVolume;
		
		int framesLoud=0;

		
		public void Start()
		{
			// Start needs an OthersTalking in the scene. myVoiceID is the index this instance
			// reads and writes in its othersQuiet array.
			othersQuiet = FindObjectOfType(typeof(OthersTalking)) as OthersTalking;
			
			myVoiceID = othersQuiet.AddCharacter(true);

			if(this.thisView.isMine)
			{
				thisSource.mute=false;
				thisListener.enabled = true;
			}
		}
		
		private void OnEnable()
		{
			// Paired with the removal in OnDisable, so a disabled or destroyed highlighter stops
			// receiving camera changes.
			ChangePOV.CameraChanged += this.ChangePOV_CameraChanged;
		}
		
		private void OnDisable()
		{
			ChangePOV.CameraChanged -= this.ChangePOV_CameraChanged;
		}
		
		private void VoiceDemoUI_DebugToggled(bool debugMode)
		{
			this.showSpeakerLag = debugMode;
		}
		
		private void ChangePOV_CameraChanged(Camera camera)
		{
			this.canvas.worldCamera = camera;
		}
		
		/// <summary>
		/// Awake runs before Start, so the canvas camera is set before registration.
		/// </summary>
		void Awake ()
		{
			this.canvas = this.GetComponent<Canvas>();

			if (this.canvas != null && this.canvas.worldCamera == null) 
			{
				this.canvas.worldCamera = Camera.main;
			}
			
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				iPhoneSpeaker.ForceToSpeaker();
			}
			
			
			
			if (!this.thisView.isMine)
			{
				this.nameText.text = " I am muted!";
			}
		}
		
		void Update() 
		{
			// There are three cases. If the source is not playing, the owner re-enables mic, sound
			// and listener. If the owner's entry is false, sound is muted and the listener turned
			// off. Otherwise the mic goes off and the owner's sound and listener come back on.
			if(!this.thisSource.isPlaying)
			{
				if(this.thisView.isMine)
				{
					myMic.enabled=true;
					thisSource.mute=false;
					thisListener.enabled = true;
				}
				else
				{
					Debug.Log ("Does this ever happen?");
				}
			}
			else if(thisView.isMine && othersQuiet.othersQuiet[myVoiceID]== false )
			{
				thisSource.mute=true;
				thisListener.enabled = false;
			}
			else
			{
				myMic.enabled=false;
				if(thisView.isMine)
				{
					thisSource.mute=false;
					thisListener.enabled = true;
				}
			}

			//somebody is talking
			if (this.daikonComponent.isTalking())
			{
				// Talking writes false (not quiet) to this player's shared entry and shows the
				// recorder sprite; silence writes true and hides it. The audio branch above reads
				// the entry before this write, so it acts on the previous frame's value.
				micsAreOn=false;
				
				amIQuiet=false;
				
				othersQuiet.othersQuiet[myVoiceID] = amIQuiet;
				
				this.recorderSprite.gameObject.SetActive(true);
			}
			else
			{
				this.recorderSprite.gameObject.SetActive(false);
				
				amIQuiet=true;
				
				othersQuiet.othersQuiet[myVoiceID]=amIQuiet;
			}
		}
		
		void LateUpdate() 
		{
			if (this.canvas == null || this.canvas.worldCamera == null)
			{
				return;
			}
			
			// Only yaw is copied so the canvas stays upright.
			this.transform.rotation = Quaternion.Euler(0, this.canvas.worldCamera.transform.eulerAngles.y, 0);
		}
	}
}
