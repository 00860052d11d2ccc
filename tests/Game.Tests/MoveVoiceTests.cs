/*
 * Tests avatar controllers, camera helpers and voice components by building game objects by hand
 * and stepping EngineLoop. Input comes from the EngineLoop key set, its named axes, its platform
 * field and the InControl active device, all set before stepping. Components are added while their
 * objects are inactive, and fields are filled before activation. Assertions then read transforms,
 * Animator flags, recorder Transmit, AudioListener.volume and private fields through reflection.
 */
using DaikonForge.VoIP;
using ExitGames.Demos.DemoPunVoice;
using Jallator.LoginSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	public class MoveVoiceTests
	{
		/// <summary>My avatar, its controller of type T, in a room scene with a main camera and a VR viewer.</summary>
		static T Avatar<T>(int owner = 1) where T : ThirdPersonController
		{
			Start();
			Settle();
			PlayerPrefs.SetString("disconnect", "true");
			new GameObject("GvrViewer").AddComponent<GvrViewer>();
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			camera.transform.position = new Vector3(0, 10, -10);
			var go = new GameObject("Avatar") { tag = "Player" };
			// The object stays inactive while its parts and myTransmitter are set, so Unity's
			// Awake and OnEnable only run once everything is in place, at SetActive(true).
			go.SetActive(false);
			go.AddComponent<PhotonView>().ownerId = owner;
			go.AddComponent<Rigidbody>();
			go.AddComponent<Animator>();
			go.AddComponent<Pickup>();
			new GameObject("Highlighter").transform.SetParent(go.transform, false);
			T controller = go.AddComponent<T>();
			controller.myTransmitter = go.AddComponent<PhotonVoiceRecorder>();
			go.SetActive(true);
			EngineLoop.Step();
			return controller;
		}

		/// <summary>
		/// The key is held for exactly the given number of steps and released afterwards, so later
		/// steps run with the key up.
		/// </summary>
		static void Hold(KeyCode key, int frames)
		{
			EngineLoop.Keys.Add(key);
			for (int i = 0; i < frames; i++) EngineLoop.Step();
			EngineLoop.Keys.Remove(key);
		}

		[Fact]
		public void KeysTurnClimbWalkAndScaleTheAvatar()
		{
			ThirdPersonController avatar = Avatar<ThirdPersonController>();
			Hold(KeyCode.RightArrow, 45);
			// 45 steps of the right arrow turn the avatar to 90 degrees, 2 degrees per step on
			// average.
			Assert.Equal(90f, avatar.transform.eulerAngles.y, 2);
			Hold(KeyCode.Space, 10);
			Assert.True(avatar.transform.position.x > 0.5f);
			Assert.True(avatar.GetComponent<Animator>().GetBool("IsWalking"));
			Hold(KeyCode.UpArrow, 10);
			Assert.True(avatar.transform.position.y > 0.3f);
			float y = avatar.transform.position.y;
			// The right stick is set directly on the InControl active device for ten steps, and
			// must lift the avatar more than UpArrow did.
			InControl.InputManager.ActiveDevice.RightStickY.Value = 1;
			for (int i = 0; i < 10; i++) EngineLoop.Step();
			InControl.InputManager.ActiveDevice.RightStickY.Value = 0;
			Assert.True(avatar.transform.position.y > y + 0.3f);
			Hold(KeyCode.Plus, 1);
			// One step of Plus scales the avatar to 1.2.
			Assert.Equal(1.2f, avatar.transform.localScale.x, 3);
			EngineLoop.Step();
			// With no keys held for a step, walking turns off.
			Assert.False(avatar.GetComponent<Animator>().GetBool("IsWalking"));
			Assert.Equal(8, avatar.gameObject.layer);
		}

		[Fact]
		public void LeavingTheBoundaryPushesTheAvatarBackAndZReturnsToTheSpawn()
		{
			ThirdPersonController avatar = Avatar<ThirdPersonController>();
			var spawn = new GameObject("Spawn Point Character");
			spawn.transform.position = new Vector3(1, 2, 3);
			// The avatar is placed at z 200.5. Three steps must push it back below 190.
			avatar.transform.position = new Vector3(0, 10, 200.5f);
			Hold(KeyCode.Space, 3);
			Assert.True(avatar.transform.position.z < 190);
			Hold(KeyCode.Z, 1);
			// Positions are compared as formatted strings, which round each component, so tiny
			// float differences don't fail the test.
			Assert.Equal(new Vector3(1, 2, 3).ToString(), avatar.transform.position.ToString());
		}

		[Fact]
		public void TheOrthographicCameraFollowsAtItsOffset()
		{
			OrthographicController avatar = Avatar<OrthographicController>();
			avatar.transform.position = new Vector3(4, 0, 0);
			EngineLoop.Step();
			// An avatar at x 4 puts the camera at x 0.4, a tenth of the avatar's x, while y and z
			// stay at the camera's starting 10 and -10.
			Assert.Equal(new Vector3(0.4f, 10, -10).ToString(), Camera.main.transform.position.ToString());
		}

		[Fact]
		public void MouseLookClampsThePitch()
		{
			Start();
			var go = new GameObject("Look");
			go.AddComponent<Rigidbody>();
			var look = go.AddComponent<MouseLook>();
			EngineLoop.Axes["Mouse Y"] = 10;
			EngineLoop.Axes["Mouse X"] = 2;
			for (int i = 0; i < 10; i++) EngineLoop.Step();
			// Euler angles wrap into 0..360, so 300 reads as -60. Both axes settle there after ten
			// steps at fixed input.
			Assert.Equal(300f, go.transform.localEulerAngles.x, 2);
			Assert.Equal(300f, go.transform.localEulerAngles.y, 2);
			Assert.True(go.GetComponent<Rigidbody>().freezeRotation);
		}

		[Fact]
		public void OnlyMyViewKeepsItsCameraAndMovesAlongIt()
		{
			Start();
			// Builds a viewer owned by the given id. The view and camera are set before activation
			// so the component sees them when it starts.
			MoveForward Make(int owner)
			{
				var go = new GameObject("Viewer");
				go.SetActive(false);
				var mover = go.AddComponent<MoveForward>();
				mover.myView = go.AddComponent<PhotonView>();
				mover.myView.ownerId = owner;
				var cam = new GameObject("Camera");
				cam.transform.SetParent(go.transform, false);
				mover.mainCamera = cam.AddComponent<Camera>();
				go.SetActive(true);
				return mover;
			}
			MoveForward mine = Make(1), theirs = Make(2);
			Hold(KeyCode.Space, 5);
			// Five steps of Space move my viewer to z 1, 0.2 per step on average.
			Assert.Equal(1f, mine.transform.position.z, 3);
			// The other owner's viewer turns its camera off and does not move.
			Assert.False(theirs.mainCamera.gameObject.activeSelf);
			Assert.Equal(0f, theirs.transform.position.z);
			// On a phone, my view switches on the scene's VR viewer, which starts off.
			EngineLoop.Platform = RuntimePlatform.Android;
			var viewer = new GameObject("GvrViewer");
			viewer.AddComponent<GvrViewer>();
			viewer.SetActive(false);
			// A new viewer of mine, made with the platform set to Android, must switch the
			// inactive GvrViewer on within one step.
			Make(1);
			EngineLoop.Step();
			Assert.True(viewer.activeSelf);
		}

		[Fact]
		public void StoppingTheCircleOnlyActsWhileCircling()
		{
			Start();
			var circle = new GameObject("Camera").AddComponent<CameraCirclePlayer>();
			var stop = new GameObject("Stop").AddComponent<StopCircling>();
			// Calling EndCircling before GoCircle must leave circling off. After GoCircle,
			// EndCircling must turn it off again.
			stop.EndCircling();
			Assert.False(circle.circleGoing);
			circle.GoCircle();
			stop.EndCircling();
			Assert.False(circle.circleGoing);
		}

		[Fact]
		public void ShiftOrAPadButtonTalksAndMutesTheRoom()
		{
			ThirdPersonController avatar = Avatar<ThirdPersonController>();
			EngineLoop.Keys.Add(KeyCode.LeftShift);
			EngineLoop.Step();
			Assert.True(avatar.myTransmitter.Transmit);
			// While my avatar transmits, the listener volume drops to 0, and it goes back to 1 on
			// release.
			Assert.Equal(0f, AudioListener.volume);
			EngineLoop.Keys.Clear();
			EngineLoop.Step();
			Assert.False(avatar.myTransmitter.Transmit);
			Assert.Equal(1f, AudioListener.volume);
			// A pad button also turns transmit on. The button flag is cleared after the step so it
			// doesn't leak into later steps.
			InControl.InputManager.ActiveDevice.AnyButtonIsPressed = true;
			EngineLoop.Step();
			InControl.InputManager.ActiveDevice.AnyButtonIsPressed = false;
			Assert.True(avatar.myTransmitter.Transmit);
		}

		/// <summary>A voice label as the avatar carries it: canvas, view, recorder, speaker, sound and listener.</summary>
		static T Voice<T>(int owner, System.Action<T> set = null) where T : MonoBehaviour
		{
			var go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			go.AddComponent<Canvas>();
			var view = go.AddComponent<PhotonView>();
			view.ownerId = owner;
			var b = new Host.SceneBuilder("Voice");
			T voice = b.AddTo<T>(go);
			// SetField writes the named field on the component by name, including private fields.
			EngineLoop.SetField(voice, "thisView", view);
			if (set != null) set(voice);
			b.Wire();
			go.SetActive(true);
			EngineLoop.Step();
			return voice;
		}

		[Fact]
		public void TheSpeechBubbleShowsWhileTalkingOrHeard()
		{
			Start();
			var mine = Voice<SpeechBubble>(1);
			// recorder is private, so it is read through reflection.
			var recorder = (PhotonVoiceRecorder)typeof(SpeechBubble).GetField("recorder", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(mine);
			// Before anyone talks, my recorder isn't detecting and the bubble is hidden.
			Assert.False(recorder.Detect || mine.speechBubble.activeSelf);
			recorder.Transmit = true;
			EngineLoop.Step();
			Assert.True(mine.speechBubble.activeSelf);
			// Another player's avatar: its talk label and bubble share one recorder and speaker.
			PhotonVoiceRecorder voice = null;
			// The callback adds a Highlighter through a second builder and gives it and the bubble
			// the same recorder and speaker. It also shares the bubble's view, so both parts watch
			// one voice.
			var theirs = Voice<SpeechBubble>(2, bubble =>
			{
				var label = new Host.SceneBuilder("Label");
				Highlighter highlighter = label.AddTo<Highlighter>(bubble.gameObject);
				voice = bubble.gameObject.AddComponent<PhotonVoiceRecorder>();
				var speaker = bubble.gameObject.AddComponent<PhotonVoiceSpeaker>();
				foreach (MonoBehaviour part in new MonoBehaviour[] { bubble, highlighter })
				{
					EngineLoop.SetField(part, "recorder", voice);
					EngineLoop.SetField(part, "speaker", speaker);
				}
				EngineLoop.SetField(highlighter, "thisView", bubble.GetComponent<PhotonView>());
				label.Wire();
			});
			// For another owner the shared recorder starts disabled, and the bubble starts hidden.
			Assert.False(theirs.speechBubble.activeSelf || voice.enabled);
			voice.Transmit = true;
			EngineLoop.Step();
			Assert.True(theirs.speechBubble.activeSelf);
		}

		[Fact]
		public void TheTalkListenLabelSwitchesTransmitAndListener()
		{
			Start();
			var mine = Voice<Highlighter>(1);
			var listener = (AudioListener)typeof(Highlighter).GetField("myAudioListener", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(mine);
			var recorder = (PhotonVoiceRecorder)typeof(Highlighter).GetField("recorder", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(mine);
			mine.startTalking();
			// Talking turns transmit on and my listener off. Listening reverses both.
			Assert.True(recorder.Transmit && !listener.enabled);
			mine.startListening();
			Assert.True(!recorder.Transmit && listener.enabled);
			var theirs = Voice<Highlighter>(2);
			// Another owner's recorder is disabled.
			Assert.False(((PhotonVoiceRecorder)typeof(Highlighter).GetField("recorder", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(theirs)).enabled);
		}

		[Fact]
		public void QuietTrackingMutesMeWhileOthersTalkAndLabelsOthersMuted()
		{
			Start();
			var room = new GameObject("Room").AddComponent<OthersTalking>();
			EngineLoop.Step();
			MicrophoneInputDevice mic = null;
			// A microphone device is added and stored in the private myMic field before wiring.
			var mine = Voice<HighlighterDaikon>(1, d => { mic = d.gameObject.AddComponent<MicrophoneInputDevice>(); EngineLoop.SetField(d, "myMic", mic); });
			var source = (AudioSource)typeof(HighlighterDaikon).GetField("thisSource", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(mine);
			// AddCharacter returns the id used below to ask whether the others are quiet.
			int other = room.AddCharacter(false);
			source.clip = new AudioClip();
			source.Play();
			EngineLoop.Step();
			// Once my source plays a clip, a step mutes it, and the room reports the others as not
			// quiet.
			Assert.True(source.mute);
			Assert.False(room.AreOthersQuiet(other));
			var theirs = Voice<HighlighterDaikon>(2);
			Assert.Equal(" I am muted!", ((Text)typeof(HighlighterDaikon).GetField("nameText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(theirs)).text);
			Assert.True(room.IsRoomQuiet() == false);
		}

		[Fact]
		public void RemoteCallsSwitchTheMicrophone()
		{
			Start();
			var go = new GameObject("Voice");
			go.AddComponent<PhotonView>();
			var mic = go.AddComponent<MicrophoneInputDevice>();
			var rpc = go.AddComponent<OnOffMicClass>();
			rpc.turnOffMics();
			Assert.False(mic.enabled);
			rpc.MicsOn();
			Assert.True(mic.enabled);
			// ForceToSpeaker is called only to show it runs here; nothing is asserted after it.
			iPhoneSpeaker.ForceToSpeaker();
		}
	}
}
