// Stands in for the Photon Voice demo classes the scripts build on: BaseController, ChangePOV, CharacterInstantiation.
using System;
using UnityEngine;

namespace ExitGames.Demos.DemoPunVoice
{
	public abstract class BaseController : MonoBehaviour
	{
		protected Animator animator;
		protected Rigidbody rigidBody;
		protected Transform camTrans;

		protected virtual void Start()
		{
			Init();
			SetCamera();
		}

		protected virtual void Init()
		{
			rigidBody = GetComponent<Rigidbody>();
			animator = GetComponent<Animator>();
		}

		protected virtual void SetCamera()
		{
			Camera cam = Camera.main;
			if (cam != null) camTrans = cam.transform;
		}

		/// <summary>Each physics step, the view's own player moves by the input axes.</summary>
		protected virtual void FixedUpdate()
		{
			if (GetComponent<PhotonView>().isMine) Move(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		}

		protected abstract void Move(float h, float v);
	}

	public class ChangePOV : MonoBehaviour
	{
		public delegate void OnCameraChanged(Camera newCamera);
		public static event OnCameraChanged CameraChanged;
		public Camera firstPersonCamera;
		public Camera thirdPersonCamera;

		public void FirstPersonMode() { Switch(firstPersonCamera, thirdPersonCamera); }
		public void ThirdPersonMode() { Switch(thirdPersonCamera, firstPersonCamera); }

		void Switch(Camera on, Camera off)
		{
			if (off != null) off.enabled = false;
			if (on != null) on.enabled = true;
			if (CameraChanged != null) CameraChanged(on);
		}
	}

	/// <summary>Spawns the local avatar from its prefab once the room is joined.</summary>
	public class CharacterInstantiation : MonoBehaviour
	{
		public GameObject prefab;
		public GameObject o;

		/// <summary>A scene loaded into a room already joined spawns at once.</summary>
		void Start()
		{
			if (o == null && PhotonNetwork.connectionStateDetailed == ClientState.Joined) OnJoinedRoom();
		}

		void OnJoinedRoom()
		{
			if (prefab == null) return;
			// The avatar is the local player's before it wakes.
			foreach (PhotonView view in prefab.GetComponentsInChildren<PhotonView>(true)) view.ownerId = PhotonNetwork.LocalPlayerID;
			o = Instantiate(prefab);
		}
	}
}
