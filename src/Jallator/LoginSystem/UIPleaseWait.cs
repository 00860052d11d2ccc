/*
 * A waiting widget that logs when it is shown or closed, and that can close itself after a delay
 * when its timeout coroutine is run.
 */
using System.Collections;
using System.Collections.Generic;
using Jallator.UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jallator.LoginSystem
{
	public class UIPleaseWait : UIWidget
	{
		protected override void OnStart()
		{
			base.OnStart();
		}
		public override void Show(){
			base.Show ();
			Debug.Log ("HOLDON WINDOW IS ON!!!!!!!!");
		}
		public override void Close(){
			base.Close ();
			Debug.Log ("HOLDON WINDOW IS Closing!!!!!!!!");
		}
		/// <summary>
		/// Yields 45 one-second WaitForSeconds steps, so about 45 seconds of scaled time, before
		/// calling Close.
		/// </summary>
		public IEnumerator timeOut(){
			for (int i = 0; i < 45; i++) {
				yield return new WaitForSeconds (1);
			}
			Close ();
		}
	}
}
