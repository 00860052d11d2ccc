// Stands in for InControl: one input device that is always there; sticks read 0 until the host moves them.
namespace InControl
{
	public class InputControl
	{
		public float Value { get; set; }
	}

	public class InputDevice
	{
		public InputControl LeftStickX { get; } = new InputControl();
		public InputControl LeftStickY { get; } = new InputControl();
		public InputControl RightStickY { get; } = new InputControl();
		public bool AnyButtonIsPressed { get; set; }
	}

	public static class InputManager
	{
		public static InputDevice ActiveDevice { get; } = new InputDevice();
	}
}
