// Stands in for the DetectHeadset plugin: no wired headset is ever plugged in here.
public static class DetectHeadset
{
	public static bool Detect() { return false; }
}
