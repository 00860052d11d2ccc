using UnityEngine;
using System.Runtime.InteropServices;

public class iPhoneSpeaker : MonoBehaviour {

#if UNITY_IOS

	[DllImport("__Internal")]
	private static extern void forceToSpeaker();
#endif

	//The function that you would call to set the speaker to functioning
	//Call this after you have successfully joined your chatroom
	public static void ForceToSpeaker () {
		#if UNITY_IOS
		forceToSpeaker();
		#endif
	}
}
