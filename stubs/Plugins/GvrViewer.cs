// Stands in for the Google VR SDK's GvrViewer: the VR-mode switch, with no headset behind it.
public class GvrViewer : UnityEngine.MonoBehaviour
{
	public bool VRModeEnabled { get; set; }
}
