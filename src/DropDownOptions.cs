using UnityEngine;

/// <summary>
/// The in-room options menu; found by the avatar to hide and show it.
/// </summary>
public class DropDownOptions : MonoBehaviour
{
}
