/*
 * Extends the third-person controller so the camera keeps its starting offset from the player and
 * eases back toward it after each move.
 */
using UnityEngine;

namespace ExitGames.Demos.DemoPunVoice
{
	public class OrthographicController : ThirdPersonController 
	{
		Vector3 offset;
		public float smoothing = 5f;
		
		
		protected override void Init() 
		{
			base.Init ();
		}
		
		protected override void SetCamera () 
		{
			base.SetCamera();
			// Captured once when the camera is set and reused by every later follow.
			offset = camTrans.position - transform.position;
		}
		
		protected override void Move(float h, float v) 
		{
			base.Move(h, v);
			CameraFollow();
		}
		
		void CameraFollow() 
		{
			Vector3 targetCamPos = transform.position + offset;
			// With smoothing 5 at 60 fps, each move closes about 8% of the remaining gap (5/60 ≈
			// 0.083).
			camTrans.position = Vector3.Lerp(camTrans.position, targetCamPos, smoothing * Time.deltaTime);
		}
	}
}
